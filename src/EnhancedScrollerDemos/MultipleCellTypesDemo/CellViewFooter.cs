namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    /// <summary>
    /// The footer cell has nothing of its own to display
    /// </summary>
    public class CellViewFooter : CellView
    {
    }
}
