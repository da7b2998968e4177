namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    /// <summary>
    /// This is the data that will be displayed in our footer cell
    /// </summary>
    public class FooterData : Data
    {
        // this is just empty to serve as an example of having no data if nothing was needed for where the cell is located
    }
}
