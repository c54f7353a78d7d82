/*
 * Shows the player's wallet summary and opens the bank, withdraw, KYC, history and deposit panels.
 * While enabled it subscribes to GameController.onPlayerDataChanged, so RefreshData redraws the
 * name, avatar, balances and KYC state whenever player data changes; it unsubscribes on disable.
 * Awake wires the withdraw button to a gate that opens the withdraw panel only when KYC is
 * approved and bank details exist and are approved; otherwise an alert names the missing step.
 * When isNeedHidePanner is set, each navigation hides the wallet before opening the next panel.
 */
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TorriVik.RummySport
{
    public class WalletHandeler : UIHandler
    {
        #region References
        public Image ProfileImage;
        public TextMeshProUGUI RealMoneyBalance;
        public TextMeshProUGUI ChipsBalance;
        public TextMeshProUGUI kycStatus;
        public TextMeshProUGUI PlayerAmount;
        public TextMeshProUGUI PlayerName;
        public WithdrawHandeler withdrawHandeler;
        public Image KYCIcon;
        public Button withDrawButton;
        public Sprite tick;
        public Sprite untick;
        /// <summary>
        /// When true, navigation methods close the wallet before showing the target panel, so the
        /// two are not open together.
        /// </summary>
        public bool isNeedHidePanner;
        #endregion

        void Awake()
        {
            if (withDrawButton)
            {
                // Runtime listeners are cleared before the withdraw gate is added, so it is not
                // registered twice.
                withDrawButton.onClick.RemoveAllListeners();
                withDrawButton.onClick.AddListener(OnWithDrawBtnClicked);
            }
        }
        public override void HideMe()
        {
            SingletonMonoBehaviour<UIController>.Instance.RemoveFromOpenPages(this);
            gameObject.SetActive(false);
        }
        public override void OnBack()
        {
            HideMe();
        }
        /// <summary>
        /// Works like the other On...Clicked methods: it hides the wallet if needed, then calls
        /// ShowMe on the matching panel held by UIController.
        /// </summary>
        public void OnBankDetailsClicked()
        {
            if (isNeedHidePanner)
            {
                HideMe();
            }
            SingletonMonoBehaviour<UIController>.Instance.bankPanel.ShowMe();
        }
        public void OnWithdrawPanelClicked()
        {
            if (isNeedHidePanner)
            {
                HideMe();
            }
            SingletonMonoBehaviour<UIController>.Instance.WithdrawPanel.ShowMe();
        }
        public void OnKycClicked()
        {
            if (isNeedHidePanner)
            {
                HideMe();
            }
            SingletonMonoBehaviour<UIController>.Instance.KycPanel.ShowMe();
        }
        public void OnHistoryClicked()
        {
            if (isNeedHidePanner)
            {
                HideMe();
            }
            SingletonMonoBehaviour<UIController>.Instance.HistoryPanel.ShowMe();
        }

        public void OnDepositClicked()
        {
            if (isNeedHidePanner)
            {
                HideMe();
            }
            SingletonMonoBehaviour<UIController>.Instance.DepositPanel.ShowMe();
        }

        public override void ShowMe()
        {
            // SetActive(true) triggers OnEnable, which subscribes and refreshes, so RefreshData
            // runs twice on each ShowMe.
            SingletonMonoBehaviour<UIController>.Instance.AddToOpenPages(this);
            gameObject.SetActive(true);
            RefreshData();
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the handler attached only
            // while the panel is active.
            SingletonMonoBehaviour<GameController>.Instance.onPlayerDataChanged += UpdatePlayerData;
            UpdatePlayerData();
        }

        void OnDisable()
        {
            SingletonMonoBehaviour<GameController>.Instance.onPlayerDataChanged -= UpdatePlayerData;
        }
        public void UpdatePlayerData()
        {
            RefreshData();
        }
        public void RefreshData()
        {
            // Reads every value fresh from GameController's current player data. The nickname is
            // passed to GetTruncatedPlayerName with a length of 9; the gold value fills both
            // PlayerAmount and RealMoneyBalance, and the silver value fills ChipsBalance.
            PlayerName.text = SingletonMonoBehaviour<CommonFunctions>.Instance.GetTruncatedPlayerName(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetNickName(), 9);
            ProfileImage.sprite = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetAvatarSprite();
            PlayerAmount.text = SingletonMonoBehaviour<CommonFunctions>.Instance.GetAmountAbreviation(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldVal(), true);
            // RealMoneyBalance, ChipsBalance and KYCIcon are optional and skipped when unassigned;
            // PlayerName, ProfileImage, PlayerAmount and kycStatus must be assigned.
            if (RealMoneyBalance)
                RealMoneyBalance.text = SingletonMonoBehaviour<CommonFunctions>.Instance.GetAmountAbreviation(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldVal(), true);
            if (ChipsBalance)
                ChipsBalance.text = SingletonMonoBehaviour<CommonFunctions>.Instance.GetAmountAbreviation(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetSilverVal(), true);
            // Shows the enum name with underscores turned into spaces, so PENDING_FOR_APPROVAL is
            // displayed as PENDING FOR APPROVAL.
            kycStatus.text = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus().ToString().Replace('_', ' ');
            if (KYCIcon != null)
            {
                // Only APPROVED gets the tick; every other status, including pending, shows
                // untick.
                if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus() == KYCStatusState.APPROVED)
                    KYCIcon.sprite = tick;
                else
                    KYCIcon.sprite = untick;
            }
        }
        /// <summary>
        /// Checks run in this order: KYC, then the bank account number, then account approval, and
        /// the first failure decides the alert. For example, approved KYC with an empty account
        /// number shows the bank-details-required alert without checking account status, and
        /// pending KYC stops at the KYC-approval alert.
        /// </summary>
        public void OnWithDrawBtnClicked()
        {
            if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus() == KYCStatusState.APPROVED)
            {
                if (!string.IsNullOrEmpty(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetAccountNumber()))
                {
                    if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetAccountStatus())
                    {
                        OnWithdrawPanelClicked();
                    }
                    else
                    {
                        SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("Bank details must get approved to proceed further", "ALERT", "#FFFFFF");
                    }
                }
                else
                {
                    SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("Bank details required to proceed further", "ALERT", "#FFFFFF");
                }
            }
            else if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus() == KYCStatusState.PENDING_FOR_APPROVAL)
            {
                SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("KYC details must get approved to proceed further", "ALERT", "#FFFFFF");
            }
            else
            {
                SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("KYC details required to proceed further", "ALERT", "#FFFFFF");
            }
        }
    }
}
