/*
 * Builds a jagged PieceType array with size1 separate rows of size2 default-valued entries.
 */
namespace Dama
{
	internal static class RectangularArrays
	{
		internal static PieceType[][] ReturnRectangularPieceTypeArray(int size1, int size2)
		{
			PieceType[][] newArray = new PieceType[size1][];
			for (int array1 = 0; array1 < size1; array1++)
			{
				newArray[array1] = new PieceType[size2];
			}

			return newArray;
		}
	}
}
