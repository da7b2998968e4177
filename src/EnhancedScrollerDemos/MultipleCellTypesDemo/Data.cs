namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    /// <summary>
    /// This is a parent class for the different types of cells that can be used in this scroller
    /// </summary>
    public class Data
    {

    }
}
