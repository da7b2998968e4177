/*
 * Row cell that fills in a name, an avatar loaded from Resources by its path, and a high score,
 * all taken from a RowData.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace EnhancedScrollerDemos.MultipleCellTypesDemo
{
    public class CellViewRow : CellView
    {

        private RowData _rowData;

        public UnityEngine.UI.Text userNameText;
        public UnityEngine.UI.Image userAvatarImage;
        public UnityEngine.UI.Text userHighScoreText;

        public override void SetData(Data data)
        {
            base.SetData(data);
            _rowData = data as RowData;

            userNameText.text = _rowData.userName;
            userAvatarImage.sprite = Resources.Load<Sprite>(_rowData.userAvatarSpritePath);
            // The n0 format adds group separators and no decimals, so 1234567 shows as 1,234,567
            // under an English culture.
            userHighScoreText.text = string.Format("{0:n0}", _rowData.userHighScore);
        }
    }
}
