/*
 * Turns the player's key-to-string data into typed answers: a missing key reads as an empty
 * string, an unparsable number as 0, and an unknown KYC state as NOT_SUBMITTED. The bank list and
 * avatar are built once in the constructor from the data given then. After that, the payment token
 * is the only thing that changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace TorriVik.RummySport
{
    /// <summary>
    /// The player's read-only data as PlayFab keeps it: a string value for each key.
    /// </summary>
    public class PlayerData
    {
        /// <summary>
        /// Kept as passed in rather than copied, so later changes to the caller's dictionary show
        /// up in Get.
        /// </summary>
        private readonly Dictionary<string, string> data;
        /// <summary>
        /// Never empty once the constructor finishes.
        /// </summary>
        private readonly BankDetails[] bankDetails;
        private readonly Sprite avatarSprite;
        private string paymentToken;

        /// <summary>
        /// BankDetails is a JSON list; a player who has added none gets one empty entry.
        /// </summary>
        public PlayerData(Dictionary<string, string> data)
        {
            this.data = data;
            string bankJson = Get("BankDetails");
            // A missing key reads as "" and becomes "[]", an empty array that then gets one empty
            // entry; malformed JSON throws JsonException out of the constructor.
            bankDetails = JsonSerializer.Deserialize<BankDetails[]>(bankJson == string.Empty ? "[]" : bankJson);
            if (bankDetails.Length == 0)
                bankDetails = new BankDetails[] { new BankDetails() };
            // The sprite carries only a name, which is empty when no Avatar is set.
            avatarSprite = new Sprite { name = Get("Avatar") };
        }

        private string Get(string key)
        {
            return data.TryGetValue(key, out string value) ? value : string.Empty;
        }

        private double GetNumber(string key)
        {
            // A failed parse leaves 0, so "abc" or a missing key gives 0. The invariant culture
            // reads "12.5" as 12.5 in every locale.
            double.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            return value;
        }

        #region Profile

        public string GetPlayfabID()
        {
            return Get("PlayFabId");
        }

        public string GetNickName()
        {
            return Get("NickName");
        }

        public Sprite GetAvatarSprite()
        {
            return avatarSprite;
        }

        public string GetEmailID()
        {
            return Get("Email");
        }

        public string GetMobileNumber()
        {
            return Get("MobileNumber");
        }

        #endregion

        #region Wallet

        public double GetGoldVal()
        {
            return GetNumber("GoldVal");
        }

        public double GetGoldWinningVal()
        {
            return GetNumber("GoldWinningVal");
        }

        public double GetSilverVal()
        {
            return GetNumber("SilverVal");
        }

        public KYCStatusState GetKYCStatus()
        {
            // The parse is case-sensitive, so "approved" fails and gives NOT_SUBMITTED, while a
            // numeric "2" parses as APPROVED.
            Enum.TryParse(Get("KYCStatus"), out KYCStatusState status);
            return status;
        }

        public BankDetails[] GetBankDetails()
        {
            // Returns the array itself, so a caller's edits change this player's data.
            return bankDetails;
        }

        public string GetAccountNumber()
        {
            // The first account, whose number is empty when the player has added none.
            return bankDetails[0].AccNumber;
        }

        /// <summary>
        /// Whether the bank account is approved.
        /// </summary>
        public bool GetAccountStatus()
        {
            // An exact, case-sensitive match; "approved" gives false.
            return Get("AccountStatus") == "APPROVED";
        }

        /// <summary>
        /// Makes a new token for a payment request and keeps it.
        /// </summary>
        public string SetPaymentToken()
        {
            // 32 hex digits without hyphens, new on each call, replacing the previous token.
            paymentToken = Guid.NewGuid().ToString("N");
            return paymentToken;
        }

        public string GetPaymentWithdrawUrl()
        {
            return Get("PaymentWithdrawUrl");
        }

        #endregion

        #region InfoLinks

        public string GetContactUs()
        {
            return Get("ContactUs");
        }

        public string GetTermsUrl()
        {
            return Get("TermsUrl");
        }

        public string GetPrivacyPolicyUrl()
        {
            return Get("PrivacyPolicyUrl");
        }

        public string GetResponsibleGamingUrl()
        {
            return Get("ResponsibleGamingUrl");
        }

        public string GetRefundPolicy()
        {
            return Get("RefundPolicy");
        }

        #endregion
    }
}
