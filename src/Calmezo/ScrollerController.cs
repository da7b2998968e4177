/*
 * Shows a list of ScrollerData rows in an EnhancedScroller as cells of one fixed height.
 * ScrollerController answers the scroller's count, size and view requests. It fills a view only
 * when the scroller reports that the view has become visible, and clears its image when it is
 * hidden. ScrollerView shows four texts and an image downloaded from the row's URL, and it frees
 * each downloaded sprite and texture when the cell is cleared or reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;

namespace Calmezo
{

    public class ScrollerCallback
    {

        public delegate void CallbackHandler(string s1, string s2, string s3, string s4);
    }

    public class ScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
    {

        private SmallList<ScrollerData> _data;

        public EnhancedScroller scroller;

        public float altura;

        public EnhancedScrollerCellView cellViewPrefab;

        void Start()
        {
            scroller.Delegate = this;
            scroller.cellViewVisibilityChanged = CellViewVisibilityChanged;

            // Starts empty so GetNumberOfCells returns 0 until definirDados is called; a
            // definirDados call made before Start would be replaced by this list.
            _data = new SmallList<ScrollerData>();


        }

        /// <summary>
        /// Replaces the whole row list and has the scroller rebuild its cells from it.
        /// </summary>
        public void definirDados(SmallList<ScrollerData> dados)
        {
            _data = dados;
            scroller.ReloadData();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return altura;

        }
        /// <summary>
        /// Reuses a recycled view or makes one from cellViewPrefab; the row's data is applied later
        /// by CellViewVisibilityChanged, not here.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            ScrollerView cellView = scroller.GetCellView(cellViewPrefab) as ScrollerView;





            cellView.name = "Cell " + dataIndex.ToString();
            return cellView;

        }

        private void CellViewVisibilityChanged(EnhancedScrollerCellView cellView)
        {
            var scrollerView = cellView as ScrollerView;

            if (cellView.active)
            {
                scrollerView.SetData(_data[cellView.dataIndex]);
            }
            else
            {
                scrollerView.ClearImage();
            }
        }


    }

    public class ScrollerData
    {

        public string id;
        public string imgUrl;
        public string texto1;
        public string texto2;
        public string texto3;
        public string texto4;
        public ScrollerCallback.CallbackHandler callback;

    }



    public class ScrollerView : EnhancedScrollerCellView
    {
        public string id;

        public Sprite imgPadrao;
        public Image img1;
        public float img1_largura;

        public float img2_altura;

        public Text texto1;
        public Text texto2;
        public Text texto3;
        public Text texto4;

        public ScrollerCallback.CallbackHandler callback;

        public void SetData(ScrollerData data)
        {

            // Stops any download still running for the row this recycled view showed before, so it
            // cannot overwrite the new row's image.
            StopAllCoroutines();
            ClearImage();


            if (data.imgUrl != null && data.imgUrl.Length > 0)
            {
                carregarTextos(data);
                StartCoroutine(LoadRemoteImage(data));
            }
            else
            {
                
                carregarTextos(data);
                
            }
        }


        /// <summary>
        /// Passes the id and the first three texts; callback stays null until carregarTextos has
        /// run for this view.
        /// </summary>
        public void clickBotao()
        {

            callback(id, texto1.text, texto2.text, texto3.text);

        }


        void carregarTextos(ScrollerData data)
        {

            callback = data.callback;
            id = data.id;

            texto1.text = data.texto1;
            texto2.text = data.texto2;
            texto3.text = data.texto3;
            texto4.text = data.texto4;

        }
        public IEnumerator LoadRemoteImage(ScrollerData data)
        {
            var path = data.imgUrl;

            // Start a download of the given URL
            var www = new WWW(path);


            // Wait for download to complete
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                ClearImage();
            }
            else
            {
                                      

                Texture2D texture = www.texture;
                // The pivot is the bottom-left corner and img1_largura is used as pixels per unit,
                // so a 256-pixel-wide texture with img1_largura 256 is one unit wide.
                img1.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0, 0), img1_largura);



            }

            www.Dispose();
            carregarTextos(data);
        }

        /// <summary>
        /// Destroys only sprites and textures made by LoadRemoteImage, never the default imgPadrao,
        /// because textures created at runtime stay in memory until destroyed.
        /// </summary>
        public void ClearImage()
        {
            if (img1.sprite != imgPadrao && img1.sprite != null)
            {
                Destroy(img1.sprite.texture);
                Destroy(img1.sprite);
            }
            img1.sprite = imgPadrao;

        }
    }
}
