/*
 * Drives a settings panel. Toggle and slider callbacks save sound, vibration and volume
 * preferences through CommonFunctions and copy the sound and vibration flags onto GameController.
 * The link buttons open addresses taken from the current player data. ShowMe registers the page
 * with UIController, slides the background in and loads the saved preferences back into the
 * controls, while HideMe unregisters and deactivates it. OnSliderValueChanged reads
 * GameController.isSound, so the sound toggle's handler must run first for the slider to respect a
 * muted state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TorriVik.RummySport
{
    public class SettingsHandler : UIHandler
    {
        #region ActionMethods

        [Header("*******Toggle Button Variables******")]
        [SerializeField] private Toggle _toggleSound;
        [SerializeField] private Toggle _toggleVibrate;
        [SerializeField] private Slider _volumeSlider;
        public Image bg;
        public GameObject Slider;
        /// <summary>
        /// Reads the toggle's state after it has changed. Turning sound on saves ON and sets
        /// AudioListener.volume to 1, not to the saved slider value; turning it off saves OFF and
        /// mutes to 0.
        /// </summary>
        public void Toggle_Sound_On_Off()
        {
            if (_toggleSound.isOn)
            {
                SingletonMonoBehaviour<CommonFunctions>.Instance.SetSoundPref(OnOffOption.ON);
                SingletonMonoBehaviour<GameController>.Instance.isSound = true;
                AudioListener.volume = 1;
            }
            else
            {
                SingletonMonoBehaviour<CommonFunctions>.Instance.SetSoundPref(OnOffOption.OFF);
                AudioListener.volume = 0;
                SingletonMonoBehaviour<GameController>.Instance.isSound = false;
            }
        }

        /// <summary>
        /// Only saves the vibration preference and copies it onto GameController.isVibrate; no
        /// vibration is triggered here.
        /// </summary>
        public void Toggle_Vibrate_On_Off()
        {
            Debug.Log(_toggleVibrate.isOn);
            if (_toggleVibrate.isOn)
            {
                SingletonMonoBehaviour<CommonFunctions>.Instance.SetVibrationPref(OnOffOption.ON);
                SingletonMonoBehaviour<GameController>.Instance.isVibrate = true;
            }
            else
            {
                SingletonMonoBehaviour<CommonFunctions>.Instance.SetVibrationPref(OnOffOption.OFF);
                SingletonMonoBehaviour<GameController>.Instance.isVibrate = false;
            }
        }

        /// <summary>
        /// Slider value becomes AudioListener.volume while sound is on, so the slider range should
        /// stay within 0 to 1; with sound off the value is only saved.
        /// </summary>
        public void OnSliderValueChanged(float val)
        {
            AudioListener.volume = SingletonMonoBehaviour<GameController>.Instance.isSound ? val : 0;
            SingletonMonoBehaviour<CommonFunctions>.Instance.SetVolumePref(val);
        }

        #endregion

        #region PageOpenLinks

        public void OpenContactUs()
        {
            Application.OpenURL(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetContactUs());
        }

        public void OpenTermsLink()
        {
            Application.OpenURL(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetTermsUrl());
        }

        public void OpenPrivacyLink()
        {
            Application.OpenURL(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetPrivacyPolicyUrl());
        }

        public void OpenResponsibleGamingLink()
        {
            Application.OpenURL(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetResponsibleGamingUrl());
        }

        /// <summary>
        /// Unlike the other link methods, this address is fixed in code rather than read from the
        /// current player data.
        /// </summary>
        public void OpenLearnMoreLink()
        {
            Application.OpenURL("http://play-guide.example/how-to-play");
        }
        public void OpenReFundLink()
        {
            Application.OpenURL(SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData.GetRefundPolicy());
        }
        #endregion

        #region Overriders

        /// <summary>
        /// Removes the page from UIController's open-page list, then deactivates it; OnBack takes
        /// the same path.
        /// </summary>
        public override void HideMe()
        {
            SingletonMonoBehaviour<UIController>.Instance.RemoveFromOpenPages(this);
            gameObject.SetActive(false);
        }

        public override void ShowMe()
        {
            gameObject.SetActive(true);
            SingletonMonoBehaviour<UIController>.Instance.AddToOpenPages(this);
            // Slides the background to anchored position (0, 0) over 0.4 seconds; bg is optional
            // and skipped when unassigned.
            if (bg != null)
                bg.rectTransform.DOAnchorPos(new Vector3(0, 0), 0.4f);
            // Setting isOn raises the toggle's onValueChanged event when the value actually
            // changes, so any handler wired to it runs again with the saved state. The vibration
            // toggle below must be assigned, because it is used without a null check.
            if (_toggleSound != null)
                _toggleSound.isOn = (SingletonMonoBehaviour<CommonFunctions>.Instance.GetSavedSoundPref() == OnOffOption.ON);
            _toggleVibrate.isOn = SingletonMonoBehaviour<CommonFunctions>.Instance.GetSavedVibrationPref() == OnOffOption.ON;
            // Assigning value raises the slider's onValueChanged event when it differs from the
            // current value.
            if (_volumeSlider != null)
                _volumeSlider.value = SingletonMonoBehaviour<CommonFunctions>.Instance.GetVolumeValue();
        }
        public override void OnBack()
        {
            HideMe();
        }
        #endregion

        #region RummyBlue

        [Header("Rummy Blue Variables")]
        public RectTransform PanelTransform;

        public float XOffPos = 1200;
        public float XSlidePos = 1000f;

        private Tween LeftOffsetTween;
        private Tween RightOffsetTween;
        public bool IsInGame;
        public Image PanelBG;

        private Tween SlideTween;

        #endregion
        #region Rummy Citys

        [Header("Rummy City Variables")]
        public RectTransform Settingspanel;
        public RectTransform inGameSettingspanel;
        #endregion
    }
}
