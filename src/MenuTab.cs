using UnityEngine;
using UnityEngine.UI;

namespace TorriVik.RummySport
{
    /// <summary>
    /// The lobby's bottom menu.
    /// </summary>
    public class MenuTab : MonoBehaviour
    {
        public static MenuTab instance;
        public UIHandler homePage;
        public Toggle homeTab;

        void Awake()
        {
            instance = this;
        }

        public void OpenHomePage()
        {
            homePage.ShowMe();
        }

        /// <summary>
        /// Selects the home tab again.
        /// </summary>
        public void ResetToggele()
        {
            homeTab.isOn = true;
        }
    }
}
