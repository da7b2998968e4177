using UnityEngine;
using EnhancedUI.EnhancedScroller;
using System.Collections;

namespace EnhancedScrollerDemos.RemoteResourcesDemo
{
    public class CellView : EnhancedScrollerCellView
    {
        public UnityEngine.UI.Image cellImage;
        public Sprite defaultSprite;

        /// <summary>
        /// This sets the data for this cell view
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetData(Data data)
        {
            // The download runs as a coroutine owned by this cell, so it stops if the cell's
            // object is disabled. A download still running for the cell's earlier data is stopped.
            StopAllCoroutines();
            StartCoroutine(LoadRemoteImage(data));
        }
        public IEnumerator LoadRemoteImage(Data data)
        {
                    string path = data.imageUrl;
                    WWW www = new WWW(path);
                    // Resumes only after the download has finished.
                    yield return www;
                    // The texture must be at least imageDimensions in size; pivot is bottom-left
                    // and one unit spans the width, e.g. 128 px wide gives 128 pixels per unit.
                    if (string.IsNullOrEmpty(www.error))
                    {
                        cellImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, data.imageDimensions.x, data.imageDimensions.y), new Vector2(0, 0), data.imageDimensions.x);
                    }
                    www.Dispose();
                }

        /// <summary>
        /// This will reset the cell image to the default settings
        /// </summary>
        public void ClearImage()
        {
            // Restores the placeholder sprite.
            cellImage.sprite = defaultSprite;
        }
    }
}
