/*
 * Base cell view that only stores its data; the header and row cells override SetData and call it
 * first.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    public class CellView : EnhancedScrollerCellView
    {

        protected Data _data;

        public virtual void SetData(Data data)
        {
            _data = data;
        }
    }
}
