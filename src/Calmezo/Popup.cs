using DG.Tweening;
using UnityEngine;

namespace Calmezo
{
	/// <summary>
	/// A dialog box. The openers set its scale to zero before Open, which grows it to full size.
	/// </summary>
	public class Popup : MonoBehaviour {
		public float duracao = 0.3f;

		public void Open() {
			gameObject.SetActive(true);
			transform.DOScale(Vector3.one, duracao);
		}
	}
}
