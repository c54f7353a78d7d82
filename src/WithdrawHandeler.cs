/*
 * Runs a withdrawal form. The player sets an amount through a text field, plus and minus buttons
 * or preset toggles, and the submit button posts the request with the first saved bank account to
 * the withdraw address from player data. Every input path writes one shared amountValue, which is
 * clamped or checked against minValue and maxValue and mirrored back into the input text and the
 * toggles. ShowMe resets the bounds to 100 and 10000, clears the amount and toggles, and shows an
 * overlay until both KYC and bank details are approved. Submit is disabled while an error or
 * request is in progress, and DoShowErrorMsg re-enables it after a second.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TorriVik.RummySport
{
    public class WithdrawHandeler : UIHandler
    {
        #region References
        public TMP_Text BankName;
        public TextMeshProUGUI amount;
        /// <summary>
        /// Current withdrawal amount, shared by the input field, the plus and minus buttons, the
        /// quick toggles and the submit check; OnWithDrawBtnClick re-reads it from the input text
        /// before validating.
        /// </summary>
        private float amountValue;
        public int spriteIndex;

        [SerializeField] private Toggle withdrawToggle;
        [SerializeField] private TMP_InputField amountInput;
        [SerializeField] private TMP_Text errorTxt;
        [SerializeField] private GameObject infoTxtGo;
        [SerializeField] private Button submitGo;
        [SerializeField] int minValue = 100;
        [SerializeField] int maxValue = 1000;
        #endregion

        #region RummyBlue
        [Header("Rummy Blue Variables")]

        public RectTransform MovingPanel;
        public float YOffPos = 2500f;

        public Button AddBtn;
        public Button SubBtn;

        private Tween TopTween;
        private Tween BottomTween;

        #endregion
        #region Cool Cards Rummy
        [Header("Rummy Blue Area End")]
        [Space]
        [Header("Cool Cards Rummy Variables")]
        public List<QuickDepositData> QuickDepositToggles = new List<QuickDepositData>();
        public TMP_Text AccountNumberTxt;
        public TMP_Text PlayerNameTxt;
        public GameObject OverlayPanel;
        public GameObject KYCOverlayDetails;
        public GameObject BankOverlayDetails;
        public TMP_Text KYCMsgTxt;
        public TMP_Text BankMsgTxt;
        public GameObject KYCButton;
        public GameObject BankButton;
        [SerializeField] private Image KYCStatusIcn;
        [SerializeField] private Image BankStatusIcn;
        [SerializeField] private Sprite[] statusIconList;
        [SerializeField] private GameObject Withdrawpopup;
        #endregion
        #region Rummy Color & Rummy Knight & R_Pink

        public ToggleGroup ToggleManager;

        /// <summary>
        /// Preset amounts are matched by index against the Amount toggles in OnEndEditRummyColor,
        /// so Amount needs at least as many entries.
        /// </summary>
        [Space]
        public int[] defaultAmounts = new int[] { 100, 250, 500, 1000, 5000, 10000 };

        [Header("Cool Cards Rummy Area End")]
        [Space]
        [Header("Rummy Color & Rummy Knight & R_Pink Variables")]
        public Button KycBt;
        public Button addBankBt;
        public bool isCurrencySymboolNeedl = true;
        #endregion
        #region Rummy Scifi

        [Header("Rummy Scifi Variables")]
        public GameObject SubPanelOverlay;
        public TextMeshProUGUI moneyText;
        #endregion
        void Awake()
        {
            // Runtime listeners are replaced, so each click on the submit button calls
            // OnWithDrawBtnClick once.
            submitGo.onClick.RemoveAllListeners();
            submitGo.onClick.AddListener(OnWithDrawBtnClick);

            if (QuickDepositToggles.Count > 0)
            {
                foreach (QuickDepositData data in QuickDepositToggles)
                {
                    data.QuickToggle.onValueChanged.RemoveAllListeners();
                    // When a quick toggle turns on with a new value, that value becomes
                    // amountValue and passes through OnEndEditInput, which validates it and
                    // re-syncs all toggles. Toggles switched off there reach this listener with
                    // false and are ignored, and the inequality check skips a toggle whose value
                    // is already the amount. Blocking switch-off keeps the chosen preset selected.
                    data.QuickToggle.onValueChanged.AddListener((bool toggleValue) =>
                     {
                         if (toggleValue)
                         {
                             if (data.ToggleValue != amountValue)
                             {
                                 ToggleManager.allowSwitchOff = false;
                                 amountValue = data.ToggleValue;
                                 amountInput.text = amountValue.ToString();
                                 OnEndEditInput(amountInput.text);
                             }
                         }
                     });
                }
            }

            // The static Instance points at the most recently awakened handler; it is set only
            // here.
            WithdrawHandeler.Instance = this;
        }

        public override void HideMe()
        {
            SingletonMonoBehaviour<UIController>.Instance.RemoveFromOpenPages(this);
            gameObject.SetActive(false);
            // Deactivation triggers OnDisable, which clears the amount text; the submit button is
            // then greyed out.
            SetSubmitBtn(false);
        }
        public override void OnBack()
        {
            // Resets the portrait menu toggle and returns to the home page when those objects
            // exist, then hides the form.
            if (SingletonMonoBehaviour<UIController>.Instance.rummyportraitmenu != null)
            {
                SingletonMonoBehaviour<UIController>.Instance.rummyportraitmenu.ResetToggele();
            }
            if (MenuTab.instance != null)
            {
                MenuTab.instance.OpenHomePage();
            }
            HideMe();
        }
        public void Onclosebutton()
        {
            HideMe();
            SingletonMonoBehaviour<UIController>.Instance.WalletScreen?.ShowMe();
        }
        public void OnPlusBtnClick()
        {
            // Adds one minValue step and clamps the result. With bounds 100 and 10000, 0 becomes
            // 100 and 9950 becomes 10000; at or above maxValue nothing changes.
            if (amountValue < maxValue)
            {
                amountValue = Mathf.Clamp(amountValue + minValue, minValue, maxValue);
                amountInput.text = amountValue.ToString();
                SetSubmitBtn(amountValue >= minValue);
            }
        }

        public void OnStartEdit()
        {
            // Switch-off is allowed briefly so every amount toggle can be off at once while the
            // player types. Indices 0 to 5 are used, so Amount needs six entries.
            AmountToggle.allowSwitchOff = true;
            AmountToggle.SetAllTogglesOff(true);
            Amount[0].isOn = false;
            Amount[1].isOn = false;
            Amount[2].isOn = false;
            Amount[3].isOn = false;
            Amount[4].isOn = false;
            Amount[5].isOn = false;
            AmountToggle.allowSwitchOff = false;
        }
        public Toggle[] Amount;
        public ToggleGroup AmountToggle;
        public override void ShowMe()
        {

            // Overrides the serialized bounds on every open, so every check here uses the range
            // 100 to 10000.
            minValue = 100;
            maxValue = 10000;

            SingletonMonoBehaviour<UIController>.Instance.AddToOpenPages(this);
            // Activation runs OnEnable, which enables submit and refreshes player data; the
            // SetSubmitBtn(false) at the end of ShowMe disables submit again until a valid amount
            // is entered.
            gameObject.SetActive(true);
            amount.text = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldWinningVal().ToString();
            UpdatePlayerData();
            KYCandBankStatusCheck();
            // Switch-off must be allowed before the loop, or the toggle group could keep one quick
            // toggle on.
            ToggleManager.allowSwitchOff = true;
            foreach (QuickDepositData quickdata in QuickDepositToggles)
            {
                quickdata.QuickToggle.isOn = false;
            }
            amountValue = 0;
            amountInput.text = string.Empty;
            SetSubmitBtn(false);
        }

        private bool StoreBtnClicks;
        public void OnEndEditRummyColor()
        {
            // Clears the amount toggles and turns on only the one whose preset equals amountValue.
            // With the default list, 500 selects Amount[2] and 300 leaves all toggles off.
            // StoreBtnClicks is true only during this sync.
            StoreBtnClicks = true;
            AmountToggle.allowSwitchOff = true;
            AmountToggle.SetAllTogglesOff(true);
            for (int i = 0; i < defaultAmounts.Length; i++)
            {
                Amount[i].isOn = false;
                if (amountValue == defaultAmounts[i])
                {
                    Amount[i].isOn = true;
                }
            }
            AmountToggle.allowSwitchOff = false;
            StoreBtnClicks = false;
        }

        public void ResetPanel()
        {
            // Moves the panel down by setting both its top and bottom offsets to minus YOffPos;
            // its height and horizontal offsets stay unchanged.
            MovingPanel.offsetMax = new Vector2(MovingPanel.offsetMax.x, -YOffPos);
            MovingPanel.offsetMin = new Vector2(MovingPanel.offsetMin.x, -YOffPos);
        }
        void OnEnable()
        {
            SetSubmitBtn(true);
            errorTxt.text = string.Empty;
            errorTxt.gameObject.SetActive(false);
            SingletonMonoBehaviour<GameController>.Instance.onPlayerDataChanged += UpdatePlayerData;
            UpdatePlayerData();
        }
        public void ForUpdateDetailofKYCButtonandAddBankButton()
        {
        }
        void OnDisable()
        {
            SingletonMonoBehaviour<GameController>.Instance.onPlayerDataChanged -= UpdatePlayerData;
            // Clears the amount text on every deactivation, though amountValue keeps its last
            // value.
            amountInput.text = string.Empty;
        }
        /// <summary>
        /// Uses only the first bank-details entry; an empty array is skipped.
        /// </summary>
        public void UpdatePlayerData()
        {
            // With isCurrencySymboolNeedl true, the winning value is shown as plain ToString text;
            // otherwise it goes through GetAmountAbreviation.
            if (isCurrencySymboolNeedl)
            {
                amount.text = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldWinningVal().ToString();
            }
            else
            {
                amount.text = SingletonMonoBehaviour<CommonFunctions>.Instance.GetAmountAbreviation(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldWinningVal(), true);
            }
            Debug.Log("111111" + SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData?.ToString());
            Debug.Log("22222" + SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()?.ToString());
            Debug.Log("33333" + BankName?.ToString());
            Debug.Log("44444" + SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails().Length.ToString());
            Debug.Log("55555" + (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails().Length == 0 || string.IsNullOrEmpty(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[0].AccNumber)));
            // Shows "BankName (AccNumber)" from the first entry only when both parts are non-empty
            // and BankName is assigned; otherwise the previous text stays.
            if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails().Length != 0 && SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[0].BankName != "" && BankName != null && SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[0].AccNumber != "")
            {
                BankName.text = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[0].BankName + " (" + SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[0].AccNumber + ")";
            }
        }


        #region Button_Onclicks




        public void OnSubBtnClick()
        {
            // Steps down only when amountValue is at least twice minValue, so the result never
            // drops below minValue: 250 becomes 150, while 150 stays put.
            if (amountValue >= (minValue * 2))
            {
                LoggerUtils.Log("DECRESS");
                amountValue = Mathf.Clamp(amountValue - minValue, minValue, maxValue);
                amountInput.text = amountValue.ToString();
                SetSubmitBtn(amountValue >= minValue);
                SubBtn.interactable = amountValue >= minValue;
            }
            ButtonsActivator();
        }

        public void OnAddBtnClick()
        {
            // Uses the same step and clamp as OnPlusBtnClick and also updates the minus button;
            // ButtonsActivator then refreshes both buttons even when nothing changed.
            if (amountValue < maxValue)
            {
                LoggerUtils.Log("INCRESS");
                amountValue = Mathf.Clamp(amountValue + minValue, minValue, maxValue);
                amountInput.text = amountValue.ToString();
                SubBtn.interactable = amountValue >= minValue;
                SetSubmitBtn(amountValue >= minValue);
            }
            ButtonsActivator();
        }

        public void ButtonsActivator()
        {
            // Add stays usable below maxValue and subtract at or above minValue, so with
            // amountValue 0 and minValue 100 only Add is usable.
            AddBtn.interactable = amountValue < maxValue;
            SubBtn.interactable = amountValue >= minValue;
        }

        public void OnEndEditInput(string value)
        {
            // For unparseable text such as "abc", TryParse leaves 0 and the fallback sets minValue
            // (100). The value is written back to the field, re-checked by OnEditValueInputFld and
            // matched against the quick toggles.
            if (!float.TryParse(value, out amountValue))
                amountValue = minValue;
            amountInput.text = amountValue.ToString();
            OnEditValueInputFld();
            CheckToggleMatch();
        }
        #endregion

        private void KYCandBankStatusCheck()
        {
            // Both flags start false and only an approved status sets them, so any other status
            // leaves the overlay up and the withdraw popup hidden.
            bool kycDetailsApproved = false;
            bool bankDetailsApproved = false;

            if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus() == KYCStatusState.APPROVED)
            {
                kycDetailsApproved = true;
                KYCOverlayDetails.SetActive(false);
            }
            else if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetKYCStatus() == KYCStatusState.PENDING_FOR_APPROVAL)
            {
                // Pending KYC hides the KYC button and shows the waiting message; any status other
                // than approved or pending shows the button with the fill-in message.
                KYCButton.SetActive(false);
                KYCMsgTxt.text = "KYC details must get approved to proceed further";
            }
            else
            {
                KYCButton.SetActive(true);
                KYCMsgTxt.text = "Please fill the KYC details to continue for the Withdrawal process";

            }
            if (SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetAccountStatus())
            {
                bankDetailsApproved = true;
                BankOverlayDetails.SetActive(false);
            }
            else if (!SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetAccountStatus() && !string.IsNullOrWhiteSpace(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails()[SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails().Length - 1].AccNumber))
            {
                // A pending bank approval is inferred from the last bank-details entry having a
                // non-blank account number; the button is then hidden.
                BankButton.SetActive(false);
                BankMsgTxt.text = "Bank details must get approved to proceed further";
            }
            else
            {
                BankButton.SetActive(true);

                BankMsgTxt.text = "Please fill the Bank details to continue for the Withdrawal process";
            }

                // The overlay and the withdraw popup are exact opposites: the popup shows only
                // when both KYC and bank details are approved.
                OverlayPanel.SetActive(!kycDetailsApproved || !bankDetailsApproved);
                Withdrawpopup.SetActive(kycDetailsApproved && bankDetailsApproved);
        }

        public void OnWithDrawBtnClick()
        {
            // Submit is disabled first, so repeated clicks cannot start a second request; each
            // error path re-enables it after DoShowErrorMsg's one-second wait.
            SetSubmitBtn(false);
            LoggerUtils.LogError(amountValue.ToString());
            // Re-reads the field and replaces amountValue; an unparseable value gives 0, which
            // then fails the minimum check.
            float.TryParse(amountInput.text, out amountValue);
            // Checks run in this order: minimum, maximum, balance. With bounds 100 and 10000 and
            // winnings of 300, 50 gives the minimum error, 20000 the maximum error and 500 Low
            // balance.
            if (amountValue < minValue)
            {
                StartCoroutine(DoShowErrorMsg("Withdraw amount can't be less than min amount"));
                return;
            }

            if (amountValue > maxValue)
            {
                StartCoroutine(DoShowErrorMsg("Withdraw amount can't be greater than max amount"));
                return;
            }

            if (amountValue > SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetGoldWinningVal())
            {
                StartCoroutine(DoShowErrorMsg("Low balance"));
                return;
            }

            StartCoroutine(OnClickWithdraw());
        }

        IEnumerator OnClickWithdraw()
        {
            SingletonMonoBehaviour<UIController>.Instance.ShowLoading();
            var bankDetails = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetBankDetails();

            JSONNode joBankDetailData = new JSONObject();
            // Bank details come from the first entry, so at least one entry must exist.
            joBankDetailData.Add("account_name", bankDetails[0].AccName);
            joBankDetailData.Add("account_no", bankDetails[0].AccNumber);
            joBankDetailData.Add("bank_name", bankDetails[0].BankName);
            joBankDetailData.Add("ifsc_code", bankDetails[0].IfscCode);

            List<KeyValuePojo> getCollectParams = new List<KeyValuePojo>();
            // The bank details are sent as one JSON string field alongside the other form fields;
            // amount is sent as amountValue's float text.
            getCollectParams.Add(new KeyValuePojo("BankDetails", joBankDetailData.ToString()));
            getCollectParams.Add(new KeyValuePojo("amount", amountValue.ToString()));
            getCollectParams.Add(new KeyValuePojo("email", SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetEmailID()));
            getCollectParams.Add(new KeyValuePojo("phone", SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetMobileNumber()));
            getCollectParams.Add(new KeyValuePojo("isGame", "1"));
            getCollectParams.Add(new KeyValuePojo("gameName", "Cool Cards 13"));
            getCollectParams.Add(new KeyValuePojo("uniqueId", SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetPlayfabID()));
            getCollectParams.Add(new KeyValuePojo("paymentToken", SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.SetPaymentToken()));
            getCollectParams.Add(new KeyValuePojo("name*", SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetNickName()));

            string url = SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetPaymentWithdrawUrl();
            LoggerUtils.Log(url);
            // The request starts after a one-second wait, during which submit stays disabled.
            yield return new WaitForSeconds(1);
            // Form-data POST that gives up after 20 seconds.
            SingletonMonoBehaviour<WebApiManager>.Instance.GetNetWorkCall(NetworkCallType.POST_METHOD_USING_FORMDATA,
                url,
                getCollectParams, (bool isSuccess, string error, string body) =>
                {
                    SingletonMonoBehaviour<UIController>.Instance.HideLoading();
                    if (!isSuccess)
                    {
                        LoggerUtils.LogError(error);
                        // A transport failure shows both the alert and the inline error; the
                        // inline error also re-enables submit.
                        SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("Something went wrong, please try again later!", "Payment failed!", "#A43341");
                        StartCoroutine(DoShowErrorMsg("Something went wrong, please try again later!"));
                    }
                    else
                    {
                        LoggerUtils.Log(body);
                        JSONNode jdata = JSONObject.Parse(body);
                        // Only code 200 in the body counts as success; other codes show the
                        // failure message and give submit back.
                        if (jdata["code"] == 200)
                        {
                            if (SingletonMonoBehaviour<UIController>.Instance.rummyportraitmenu != null)
                            {
                                SingletonMonoBehaviour<UIController>.Instance.rummyportraitmenu.ResetToggele();
                            }
                            // Success closes the form, returns to the home page, refreshes
                            // read-only player data with an empty key list and then shows the
                            // success alert; submit stays disabled because HideMe turns it off.
                            HideMe();
                            MenuTab.instance.OpenHomePage();
                            SingletonMonoBehaviour<PlayFabManager>.Instance.FetchPlayerReadOnlyData(new List<string>(), (PlayFabControllerError a) =>
                            {

                            });
                            SingletonMonoBehaviour<GameController>.Instance.alertWindow.ShowMessage("Withdraw amount request sent successfully", "Payment Success!", "#33A46B");
                        }
                        else
                        {
                            StartCoroutine(DoShowErrorMsg("Something went wrong, please try again later!"));
                        }
                    }
                }, 20);
            
        }

        /// <summary>
        /// float.Parse throws on non-numeric text; the negative branch resets to 0.
        /// </summary>
        public void OnEditValueInputFld()
        {
            // An empty or blank field counts as 0, and the text is rewritten so the field shows 0.
            if (string.IsNullOrWhiteSpace(amountInput.text) || float.Parse(amountInput.text) < 0)
            {
                amountValue = 0;
                amountInput.text = amountValue.ToString();
            }
            else
            {
                amountValue = float.Parse(amountInput.text);
            }
            // Values above maxValue are clamped and written back, so 15000 becomes 10000. Values
            // below minValue are kept, such as 5 on the way to 500.
            if (amountValue > maxValue)
            {
                amountValue = maxValue;
                amountInput.text = amountValue.ToString();
            }
            else if (amountValue < minValue)
            {
                //let the player add extra digit
                amountInput.text = amountValue.ToString();
            }

            // Submit is enabled only inside the inclusive range, so 50 leaves it off while 100 or
            // 10000 turn it on.
            SetSubmitBtn(amountValue >= minValue && amountValue <= maxValue);
        }

        private void SetSubmitBtn(bool state)
        {
            submitGo.interactable = state;
            // Greys out the first TMP_Text under the button along with the interactable flag, so
            // the button needs such a child.
            submitGo.GetComponentInChildren<TMP_Text>().color = state ? Color.white : Color.gray;
        }

        /// <summary>
        /// Must be run through StartCoroutine. It shows the message for one second, then re-enables
        /// submit and hides the text.
        /// </summary>
        public IEnumerator DoShowErrorMsg(string msg)
        {
            errorTxt.text = msg;
            errorTxt.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            SetSubmitBtn(true);
            errorTxt.text = string.Empty;
            errorTxt.gameObject.SetActive(false);
        }

        private void CheckToggleMatch()
        {
            // Switch-off is allowed first so the group can hold every toggle off when no preset
            // matches, then locked again once a match is found. An amount of 250 with presets 100,
            // 250 and 500 leaves only the 250 toggle on.
            if (ToggleManager != null)
            {
                ToggleManager.allowSwitchOff = true;
            }
            if (QuickDepositToggles.Count > 0)
            {
                foreach (QuickDepositData quickdata in QuickDepositToggles)
                {
                    // Turning a toggle off reaches its Awake listener with false, which the
                    // listener ignores; the matching toggle's value already equals amountValue, so
                    // no loop forms.
                    quickdata.QuickToggle.isOn = quickdata.ToggleValue == amountValue;
                    if (quickdata.QuickToggle.isOn)
                    {
                        ToggleManager.allowSwitchOff = false;
                    }
                }
            }
        }
        #region Singleton
        public static WithdrawHandeler Instance;
        #endregion
    }
}
