/*
 * Header cell that shows its data's category. SetData expects a HeaderData, since the as cast
 * yields null for any other Data.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    public class CellViewHeader : CellView
    {

        private HeaderData _headerData;
        public UnityEngine.UI.Text categoryText;

        public override void SetData(Data data)
        {
            base.SetData(data);
            _headerData = data as HeaderData;

            categoryText.text = _headerData.category;
        }
    }
}
