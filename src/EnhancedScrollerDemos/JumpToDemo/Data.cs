namespace EnhancedScrollerDemos.JumpToDemo
{
    /// <summary>
    /// This is the data that will be displayed in each cell
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Text copied into the cell's label by CellView.SetData.
        /// </summary>
        public string cellText;
    }
}
