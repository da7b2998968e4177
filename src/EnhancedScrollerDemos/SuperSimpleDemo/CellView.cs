using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.SuperSimpleDemo
{
    /// <summary>
    /// The scroller reuses cell views, so each SetData call replaces the text of whatever cell was
    /// shown before.
    /// </summary>
    public class CellView : EnhancedScrollerCellView
    {
        public UnityEngine.UI.Text someTextText;

        /// <summary>
        /// This sets the data for this cell view
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetData (Data data)
        {
            someTextText.text = data.someText;
        }
    }
}
