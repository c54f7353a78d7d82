using System;
using UnityEngine;

namespace TorriVik.RummySport
{
    public class CommonFunctions : SingletonMonoBehaviour<CommonFunctions>
    {
        #region Preferences

        private const string SoundPrefKey = "SoundPref";
        private const string VibrationPrefKey = "VibrationPref";
        private const string VolumePrefKey = "VolumePref";

        public void SetSoundPref(OnOffOption option)
        {
            PlayerPrefs.SetInt(SoundPrefKey, (int)option);
        }

        public OnOffOption GetSavedSoundPref()
        {
            return (OnOffOption)PlayerPrefs.GetInt(SoundPrefKey, (int)OnOffOption.ON);
        }

        public void SetVibrationPref(OnOffOption option)
        {
            PlayerPrefs.SetInt(VibrationPrefKey, (int)option);
        }

        public OnOffOption GetSavedVibrationPref()
        {
            return (OnOffOption)PlayerPrefs.GetInt(VibrationPrefKey, (int)OnOffOption.ON);
        }

        public void SetVolumePref(float volume)
        {
            PlayerPrefs.SetFloat(VolumePrefKey, volume);
        }

        public float GetVolumeValue()
        {
            return PlayerPrefs.GetFloat(VolumePrefKey, 1);
        }

        #endregion

        #region Formatting

        /// <summary>
        /// A name longer than maxLength keeps its first maxLength characters and ends in "..".
        /// </summary>
        public string GetTruncatedPlayerName(string playerName, int maxLength)
        {
            return playerName.Length > maxLength ? playerName.Substring(0, maxLength) + ".." : playerName;
        }

        /// <summary>
        /// Indian short form: under 1000 as it is, then K (thousand), L (lakh) and Cr (crore)
        /// with at most two decimals, cut rather than rounded, e.g. 1250000 is "12.5L".
        /// </summary>
        public string GetAmountAbreviation(double amount, bool shortForm)
        {
            if (!shortForm || amount < 1000)
                return amount.ToString();
            if (amount < 100000)
                return Shorten(amount, 1000) + "K";
            if (amount < 10000000)
                return Shorten(amount, 100000) + "L";
            return Shorten(amount, 10000000) + "Cr";
        }

        private static string Shorten(double amount, double unit)
        {
            return (Math.Floor(amount / unit * 100) / 100).ToString("0.##");
        }

        #endregion
    }
}
