using UnityEngine;

namespace TorriVik.RummySport
{
    /// <summary>
    /// Base of the pages: an open page is active and listed in UIController's open pages.
    /// </summary>
    public class UIHandler : MonoBehaviour
    {
        public virtual void ShowMe()
        {
            SingletonMonoBehaviour<UIController>.Instance.AddToOpenPages(this);
            gameObject.SetActive(true);
        }

        public virtual void HideMe()
        {
            SingletonMonoBehaviour<UIController>.Instance.RemoveFromOpenPages(this);
            gameObject.SetActive(false);
        }

        public virtual void OnBack()
        {
            HideMe();
        }
    }
}
