/*
 * Spawns a copy of popupPrefab at zero scale under the scene object named Canvas, which Start
 * finds, then calls Open on its Popup component.
 */
using UnityEngine;

namespace Calmezo
{
	public class PopupOpener : MonoBehaviour {
		public GameObject popupPrefab;
		
		protected Canvas m_canvas;
		
		protected void Start() {
			m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		}
		
		public virtual void OpenPopup() {
			GameObject popup = Instantiate(popupPrefab);
			popup.SetActive(true);
			popup.transform.localScale = Vector3.zero;
			popup.transform.SetParent(m_canvas.transform, false);
			popup.GetComponent<Popup>().Open();
		}
	}
}
