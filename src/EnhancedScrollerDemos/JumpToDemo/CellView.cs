using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.JumpToDemo
{
    /// <summary>
    /// Cells are recycled, so SetData must overwrite the text every time.
    /// </summary>
    public class CellView : EnhancedScrollerCellView
    {
        public UnityEngine.UI.Text cellText;

        /// <summary>
        /// This sets the data for this cell view
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetData(Data data)
        {
            cellText.text = data.cellText;
        }
    }
}
