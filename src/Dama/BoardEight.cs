/*
 * Sets up the 8x8 starting position that the move logic in Board works on. The constructor
 * allocates the outer row array and then calls createBoard. createBoard resets the game-over and
 * selection flags, starts an empty move history and fills every row. Only squares where row and
 * column parity match, or differ when the board is flipped, hold pieces; these are the same
 * squares pieceAt treats as playable.
 */
using System.Collections.Generic;

namespace Dama
{
    /// <summary>
    /// Board to play with 8 x 8 (BO 8)
    /// </summary>
    public class BoardEight : Board
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dama.BoardEight"/> class.
        /// </summary>
        public BoardEight()
        {
			// Only the outer array is allocated here; createBoard fills in each row.
			this.pieces = new PieceType [ROWS][];
			this.createBoard();
        }

        // ---------------------------------------------------------------------

        /// <summary>
        /// Initializes the board with pieces in position.
        /// </summary>
        public override void createBoard()
        {
            gameOver = false;
            hasPieceSelected = false;

            // A new list drops any earlier moves, so undo cannot step back past this starting
            // position.
            moveHistory = new List<Move>();

            // Flipping swaps which diagonal is playable: with it on, (0,1) takes a piece and (0,0)
            // stays empty; with it off, the reverse holds.
            if (Settings.isFlipBoard)
            {
                for (int i = 0; i < ROWS; i++)
                {
                    pieces[i] = new PieceType[COLS];
                    for (int j = 0; j < COLS; j++)
                    {
                        if (i % 2 == j % 2)
                        {
                            pieces[i][j] = PieceType.EMPTY_SQUARE;
                        }
                        else
                        {
                            // Pieces are placed by column, not by row. Columns 0 to 2 go to player
                            // 1 and columns 5 to 7 to player 2, with columns 3 and 4 left empty.
                            // Each column has 4 playable squares, so each side starts with 3 times
                            // 4, which is 12 pieces.
                            if (j < 3)
                            {
                                pieces[i][j] = PieceType.PLAYER_1_NORMAL;
                            }
                            else if (j > 4)
                            {
                                pieces[i][j] = PieceType.PLAYER_2_NORMAL;
                            }
                            else
                            {
                                pieces[i][j] = PieceType.EMPTY_SQUARE;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < ROWS; i++)
                {
                    pieces[i] = new PieceType[COLS];
                    for (int j = 0; j < COLS; j++)
                    {
                        if (i % 2 != j % 2)
                        {
                            pieces[i][j] = PieceType.EMPTY_SQUARE;
                        }
                        else
                        {
                            if (j < 3)
                            {
                                pieces[i][j] = PieceType.PLAYER_1_NORMAL;
                            }
                            else if (j > 4)
                            {
                                pieces[i][j] = PieceType.PLAYER_2_NORMAL;
                            }
                            else
                            {
                                pieces[i][j] = PieceType.EMPTY_SQUARE;
                            }
                        }
                    }
                }
            }
        }
    }
}
