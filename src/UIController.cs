/*
 * Keeps the open pages ordered by when each was last opened, fed by UIHandler's ShowMe and HideMe.
 * On Escape, it sends OnBack to the most recent one. The loading panel is a plain object switched
 * on and off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorriVik.RummySport
{
    /// <summary>
    /// Knows the pages and which are open; the back key goes to the page opened last.
    /// </summary>
    public class UIController : SingletonMonoBehaviour<UIController>
    {
        #region Pages
        public UIHandler bankPanel;
        public WithdrawHandeler WithdrawPanel;
        public UIHandler KycPanel;
        public UIHandler HistoryPanel;
        public UIHandler DepositPanel;
        public WalletHandeler WalletScreen;
        public MenuTab rummyportraitmenu;
        public GameObject loadingPanel;
        #endregion

        private readonly List<UIHandler> openPages = new List<UIHandler>();

        public void AddToOpenPages(UIHandler page)
        {
            // Removing first means a reopened page moves to the end without a duplicate: opening
            // A, then B, then A leaves [B, A].
            openPages.Remove(page);
            openPages.Add(page);
        }

        public void RemoveFromOpenPages(UIHandler page)
        {
            openPages.Remove(page);
        }

        public void ShowLoading()
        {
            loadingPanel.SetActive(true);
        }

        public void HideLoading()
        {
            loadingPanel.SetActive(false);
        }

        void Update()
        {
            // With no open page, Escape does nothing.
            if (Input.GetKeyDown(KeyCode.Escape) && openPages.Count > 0)
            {
                // The default OnBack hides the page, which removes it from the list, so each
                // Escape closes one page.
                openPages[openPages.Count - 1].OnBack();
            }
        }
    }
}
