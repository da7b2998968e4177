/*
 * Shows and hides a dialog through its Animator. Open activates the object and then fires the
 * "Open" trigger. Close only fires "Close"; the object stays active until Closed is called.
 */
using UnityEngine;

namespace Coffee.UIExtensions
{
    /// <summary>
    /// Demo of dialog transition.
    /// </summary>
    public class UIEffectDialogDemo : MonoBehaviour
    {
        public void Open()
        {
            gameObject.SetActive(true);
            // The trigger is set after SetActive(true) because an inactive object's Animator
            // cannot run the opening state.
            GetComponent<Animator>().SetTrigger("Open");
        }

        public void Close()
        {
            GetComponent<Animator>().SetTrigger("Close");
        }

        public void Closed()
        {
            gameObject.SetActive(false);
        }

        public void CaptureBackground()
        {
            GetComponentInChildren<UIEffectCapturedImage>().Capture();
        }
    }
}
