namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    /// <summary>
    /// This is the data that will be displayed in our header cell
    /// </summary>
    public class HeaderData : Data
    {
        /// <summary>
        /// Label text shown by CellViewHeader.
        /// </summary>
        public string category;
    }
}
