/*
 * Each test drives the lobby scene through text commands passed to Program.Execute, such as "click
 * Object.Method", "toggle name on", "slide name 0.3", "type name text" and "back". It then checks
 * what the user would see through scene lookups and the captured console output. Before each test
 * the constructor points PlayFabSettings at a temporary copy of the default player data, with some
 * keys changed where needed, and reloads the program from it. Dispose restores the console and the
 * data path. Test parallelization is turned off because every test shares the console, that path
 * and the scene singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using PlayFab;
using TMPro;
using TorriVik.RummySport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scene that example/ loads as a user would, and checks what the user sees.
/// </summary>
public class LobbyTests : IDisposable
{
    /// <summary>
    /// Captured once, before any test redirects the path, so each Save starts from the untouched
    /// default data rather than from an earlier test's changes.
    /// </summary>
    private static readonly string DefaultPlayer = PlayFabSettings.PlayerDataFile;
    /// <summary>
    /// A fresh temporary file for each test instance; Save writes here and Dispose deletes it.
    /// </summary>
    private readonly string player = Path.GetTempFileName();
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    /// <summary>
    /// The console is redirected before Load so that anything printed while loading also lands in
    /// output, which the assertions search.
    /// </summary>
    public LobbyTests()
    {
        Console.SetOut(output);
        Load();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        PlayFabSettings.PlayerDataFile = DefaultPlayer;
        File.Delete(player);
    }

    /// <summary>Saves the default player's data with these keys and values changed.</summary>
    private void Save(params string[] changes)
    {
        var data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(DefaultPlayer));
        for (int i = 0; i < changes.Length; i += 2)
            data[changes[i]] = changes[i + 1];
        File.WriteAllText(player, JsonSerializer.Serialize(data));
        PlayFabSettings.PlayerDataFile = player;
    }

    private void Load(params string[] changes)
    {
        Save(changes);
        Program.Load();
    }

    /// <summary>
    /// Runs the commands in the order given.
    /// </summary>
    private static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Program.Execute(command);
    }

    private static string Text(string name) => Scene.Find<TMP_Text>(name).text;
    private static string Amount() => Scene.Find<TMP_InputField>("amountInput").text;
    /// <summary>
    /// Uses activeInHierarchy, so an object whose parent is hidden counts as not shown.
    /// </summary>
    private static bool Shown(string name) => Scene.Find(name).activeInHierarchy;
    private static bool On(string name) => Scene.Find<Toggle>(name).isOn;
    private static bool Pressable(string name) => Scene.Find<Button>(name).interactable;
    private static CommonFunctions Common => SingletonMonoBehaviour<CommonFunctions>.Instance;
    private static PlayerData Player => SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData;

    /// <summary>
    /// Binding to port 0 makes the OS choose a free port. The listener is stopped at once so the
    /// port can be used again, either by the payment server or as an address where nothing answers.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>A payment server on a free port that answers once; gives its address and the form it got.</summary>
    private static (string url, Task<string> form) PaymentServer(string answer)
    {
        string url = $"http://127.0.0.1:{FreePort()}/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task<string> form = Task.Run(() =>
        {
            HttpListenerContext context = listener.GetContext();
            // Decoding the whole body lets the assertions search for plain text such as
            // "amount=500&" and JSON with unescaped quotes.
            string body = WebUtility.UrlDecode(new StreamReader(context.Request.InputStream).ReadToEnd());
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
            context.Response.Close();
            listener.Close();
            return body;
        });
        return (url + "withdraw", form);
    }

    [Fact]
    public void StartLoadsThePlayerOpensHomeAndBackClosesThePageOpenedLast()
    {
        Assert.True(Shown("homePage"));
        Assert.Equal("Aditya Sharma", Player.GetNickName());
        // Settings is opened first and Wallet second, so back closes Wallet and leaves Settings
        // showing.
        Do("click SettingsHandler.ShowMe", "click WalletHandeler.ShowMe", "back");
        Assert.False(Shown("WalletHandeler"));
        Assert.True(Shown("SettingsHandler"));
    }

    [Fact]
    public void SettingsOpenWithSavedPreferencesAndClose()
    {
        // The preferences are saved before opening, so the checks below show that ShowMe reads
        // them back.
        Common.SetVibrationPref(OnOffOption.OFF);
        Common.SetVolumePref(0.4f);
        Do("click SettingsHandler.ShowMe");
        Assert.True(On("_toggleSound"));
        Assert.False(On("_toggleVibrate"));
        Assert.Equal(0.4f, Scene.Find<Slider>("_volumeSlider").value);
        // The stub's DOAnchorPos moves instantly, so the panel's final slide-in position can be
        // checked straight after opening.
        Assert.Equal(0, Scene.Find<Image>("bg").rectTransform.anchoredPosition.x);
        Do("click SettingsHandler.OnBack");
        Assert.False(Shown("SettingsHandler"));
    }

    [Fact]
    public void SoundToggleSavesAndSetsTheVolume()
    {
        Do("click SettingsHandler.ShowMe", "toggle _toggleSound off");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(SingletonMonoBehaviour<GameController>.Instance.isSound);
        Assert.Equal(OnOffOption.OFF, Common.GetSavedSoundPref());
        Do("toggle _toggleSound on");
        Assert.Equal(1, AudioListener.volume);
        Assert.True(SingletonMonoBehaviour<GameController>.Instance.isSound);
    }

    [Fact]
    public void VibrationToggleSaves()
    {
        Do("click SettingsHandler.ShowMe", "toggle _toggleVibrate off");
        Assert.False(SingletonMonoBehaviour<GameController>.Instance.isVibrate);
        Assert.Equal(OnOffOption.OFF, Common.GetSavedVibrationPref());
    }

    [Fact]
    public void VolumeSliderSetsAndSavesTheVolume()
    {
        Do("click SettingsHandler.ShowMe", "slide _volumeSlider 0.3");
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.3f, Common.GetVolumeValue());
        // With sound off, the slider still saves 0.5 but the listener volume stays at 0.
        Do("toggle _toggleSound off", "slide _volumeSlider 0.5");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0.5f, Common.GetVolumeValue());
    }

    [Fact]
    public void LinksOpenThePlayersAddresses()
    {
        Do("click SettingsHandler.ShowMe");
        foreach (var link in new Dictionary<string, string>
        {
            ["OpenContactUs"] = "https://support.rummy.example/contact",
            ["OpenTermsLink"] = "https://rummy.example/terms",
            ["OpenPrivacyLink"] = "https://rummy.example/privacy",
            ["OpenResponsibleGamingLink"] = "https://rummy.example/responsible-gaming",
            ["OpenReFundLink"] = "https://rummy.example/refund",
            ["OpenLearnMoreLink"] = "http://play-guide.example/how-to-play",
        })
        {
            Do("click SettingsHandler." + link.Key);
            // EndsWith checks that each click's OpenURL line is the newest output, not one left
            // over from an earlier link.
            Assert.EndsWith("OpenURL " + link.Value + Environment.NewLine, output.ToString());
        }
    }

    [Fact]
    public void WalletShowsThePlayerAndRedrawsWhenTheDataChanges()
    {
        Do("click WalletHandeler.ShowMe");
        // The name is cut to nine characters plus "..": "Aditya Sh" is nine characters, with the
        // space counted.
        Assert.Equal("Aditya Sh..", Text("PlayerName"));
        Assert.Equal("avatar_04", Scene.Find<Image>("ProfileImage").sprite.name);
        Assert.Equal("25.34K", Text("PlayerAmount"));
        Assert.Equal("12.5L", Text("ChipsBalance"));
        Assert.Equal("APPROVED", Text("kycStatus"));
        Assert.Equal("tick", Scene.Find<Image>("KYCIcon").sprite.name);
        // Only the file changes here. The fetch command re-reads it, and the wallet redraws with
        // the new gold value and with the status's underscores shown as spaces.
        Save("GoldVal", "999", "KYCStatus", "PENDING_FOR_APPROVAL");
        Do("click PlayFabManager.FetchPlayerReadOnlyData");
        Assert.Equal("999", Text("RealMoneyBalance"));
        Assert.Equal("PENDING FOR APPROVAL", Text("kycStatus"));
        Assert.Equal("untick", Scene.Find<Image>("KYCIcon").sprite.name);
        Do("click WalletHandeler.OnBack");
        Assert.False(Shown("WalletHandeler"));
    }

    [Fact]
    public void WalletButtonsCloseTheWalletAndOpenTheirPages()
    {
        foreach (var (method, page) in new[] { ("OnBankDetailsClicked", "bankPanel"), ("OnWithdrawPanelClicked", "WithdrawHandeler"), ("OnKycClicked", "KycPanel"), ("OnHistoryClicked", "HistoryPanel"), ("OnDepositClicked", "DepositPanel") })
        {
            // The wallet is reopened on each pass because the previous button closed it.
            Do("click WalletHandeler.ShowMe", "click WalletHandeler." + method);
            Assert.False(Shown("WalletHandeler"));
            Assert.True(Shown(page));
        }
    }

    [Fact]
    public void WithdrawButtonOpensTheWithdrawPageForAnApprovedPlayer()
    {
        Do("click WalletHandeler.ShowMe");
        // Invoking onClick goes through the listener actually wired to the button, not through a
        // handler named in a command.
        Scene.Find<Button>("withDrawButton").onClick.Invoke();
        Assert.True(Shown("WithdrawHandeler"));
    }

    [Fact]
    public void WithdrawButtonShowsTheAlertOfTheFirstStepThatFails()
    {
        foreach (var (message, change) in new[]
        {
            ("KYC details must get approved to proceed further", new[] { "KYCStatus", "PENDING_FOR_APPROVAL" }),
            ("KYC details required to proceed further", new[] { "KYCStatus", "" }),
            ("Bank details required to proceed further", new[] { "BankDetails", "[]" }),
            ("Bank details must get approved to proceed further", new[] { "AccountStatus", "PENDING" }),
        })
        {
            // Each Load starts from the default data, so each case breaks exactly one condition.
            // The cases run KYC pending, KYC missing, no bank entry and bank pending, and each
            // expects that step's own message.
            Load(change);
            Do("click WalletHandeler.ShowMe", "click WalletHandeler.OnWithDrawBtnClicked");
            Assert.Equal(message, Text("messageText"));
            Assert.False(Shown("WithdrawHandeler"));
        }
    }

    [Fact]
    public void WithdrawPageOpensClearedWithTheWinningsAndBank()
    {
        // Reopening the page clears the 500 typed during the first visit. The amount field is
        // empty, the preset toggle is off and submit is disabled.
        Do("click WithdrawHandeler.ShowMe", "type amountInput 500", "click WithdrawHandeler.ShowMe");
        Assert.Equal("5250", Text("amount"));
        Assert.Equal("City Bank (50100234567812)", Text("BankName"));
        Assert.Equal("", Amount());
        Assert.False(On("QuickDepositToggles2"));
        Assert.False(Pressable("submitGo"));
        Assert.False(Shown("OverlayPanel"));
        Assert.True(Shown("Withdrawpopup"));
        Do("type amountInput 5000");
        Assert.Equal("5000", Amount());
    }

    [Fact]
    public void OverlayCoversTheFormUntilKycAndBankAreApproved()
    {
        // Pending statuses hide the fill-in buttons and show "must get approved" messages. Empty
        // statuses and no bank entries show the buttons together with the "Please fill" messages.
        Load("KYCStatus", "PENDING_FOR_APPROVAL", "AccountStatus", "PENDING");
        Do("click WithdrawHandeler.ShowMe");
        Assert.True(Shown("OverlayPanel"));
        Assert.False(Shown("Withdrawpopup"));
        Assert.False(Shown("KYCButton"));
        Assert.Equal("KYC details must get approved to proceed further", Text("KYCMsgTxt"));
        Assert.False(Shown("BankButton"));
        Assert.Equal("Bank details must get approved to proceed further", Text("BankMsgTxt"));
        Load("KYCStatus", "", "AccountStatus", "", "BankDetails", "[]");
        Do("click WithdrawHandeler.ShowMe");
        Assert.True(Shown("OverlayPanel"));
        Assert.True(Shown("KYCButton"));
        Assert.Equal("Please fill the KYC details to continue for the Withdrawal process", Text("KYCMsgTxt"));
        Assert.True(Shown("BankButton"));
        Assert.Equal("Please fill the Bank details to continue for the Withdrawal process", Text("BankMsgTxt"));
    }

    [Fact]
    public void AmountStepsByTheMinimumWithinTheLimits()
    {
        // From empty, plus gives the minimum of 100 and add makes it 200. Two subtractions go 200
        // → 100 → 100, since the amount stops at the minimum. Then 9950 + 100 = 10050 is capped at
        // the 10000 maximum, which also disables AddBtn.
        Do("click WithdrawHandeler.ShowMe", "click WithdrawHandeler.OnPlusBtnClick");
        Assert.Equal("100", Amount());
        Do("click WithdrawHandeler.OnAddBtnClick");
        Assert.Equal("200", Amount());
        Do("click WithdrawHandeler.OnSubBtnClick", "click WithdrawHandeler.OnSubBtnClick");
        Assert.Equal("100", Amount());
        Do("type amountInput 9950", "click WithdrawHandeler.OnAddBtnClick");
        Assert.Equal("10000", Amount());
        Assert.False(Pressable("AddBtn"));
    }

    [Fact]
    public void TypedAmountSelectsItsQuickToggleAndAQuickToggleFillsTheAmount()
    {
        // Typing 250 turns on the first quick toggle and enables submit. Turning the third toggle
        // on writes 1000 and switches the first one off.
        Do("click WithdrawHandeler.ShowMe", "type amountInput 250");
        Assert.True(Pressable("submitGo"));
        Assert.True(On("QuickDepositToggles1"));
        Do("toggle QuickDepositToggles3 on");
        Assert.Equal("1000", Amount());
        Assert.False(On("QuickDepositToggles1"));
    }

    [Fact]
    public void TypedAmountOutsideTheRulesIsMended()
    {
        // The worked cases are "abc" → 100 (the minimum) and 20000 → 10000 (the maximum). 50 stays
        // as typed but keeps submit disabled, while 250.5 is accepted and enables submit.
        Do("click WithdrawHandeler.ShowMe", "type amountInput abc");
        Assert.Equal("100", Amount());
        Do("type amountInput 20000");
        Assert.Equal("10000", Amount());
        Do("type amountInput 50");
        Assert.Equal("50", Amount());
        Assert.False(Pressable("submitGo"));
        Do("type amountInput 250.5");
        Assert.True(Pressable("submitGo"));
    }

    [Fact]
    public void PresetTogglesClearOnStartEditAndSelectTheMatchOnEndEdit()
    {
        // End edit selects Amount2, the preset matching 500, and start edit clears the presets
        // again.
        Do("click WithdrawHandeler.ShowMe", "type amountInput 500", "click WithdrawHandeler.OnEndEditRummyColor");
        Assert.True(On("Amount2"));
        Do("click WithdrawHandeler.OnStartEdit");
        Assert.False(On("Amount2"));
    }

    [Fact]
    public async Task ValidWithdrawalPostsTheFormAndGoesHome()
    {
        var (url, form) = PaymentServer("{\"code\":200}");
        Load("PaymentWithdrawUrl", url);
        // Home is hidden first, so seeing it afterwards shows that the success path reopened it.
        Do("click WithdrawHandeler.ShowMe", "type amountInput 500", "click homePage.HideMe");
        // Save always starts from the default data, so the URL has to be given again. The balance
        // becomes 5250 − 500 = 4750, the winnings the player should have after this withdrawal.
        Save("PaymentWithdrawUrl", url, "GoldWinningVal", "4750");
        Do("click WithdrawHandeler.OnWithDrawBtnClick");
        // The five-second bound turns a request that never comes into a TimeoutException instead
        // of a hang.
        string posted = await form.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Contains("amount=500&", posted);
        Assert.Contains("uniqueId=7D1E3C9A52B4F806&", posted);
        Assert.Contains("\"account_no\":\"50100234567812\"", posted);
        Assert.Equal("Payment Success!", Text("titleText"));
        Assert.False(Shown("WithdrawHandeler"));
        Assert.False(Shown("loadingPanel"));
        Assert.True(Shown("homePage"));
        Assert.True(On("homeTab"));
        Assert.Equal(4750, Player.GetGoldWinningVal());
    }

    [Fact]
    public void RefusedWithdrawalShowsItsMessageThenSubmitComesBack()
    {
        Do("click WithdrawHandeler.ShowMe");
        // Trace of the three cases: 50 is below the 100 minimum, and 6000 exceeds the 5250
        // winnings. For the last, 20000 is written straight to the field after typing, so the
        // typing path's cap to 10000 never runs and the submit check itself sees an amount over
        // the maximum.
        foreach (var (typed, message) in new[] { ("50", "Withdraw amount can't be less than min amount"), ("6000", "Low balance"), ("", "Withdraw amount can't be greater than max amount") })
        {
            Do("type amountInput " + typed);
            if (typed == "")
                Scene.Find<TMP_InputField>("amountInput").text = "20000";
            Do("click WithdrawHandeler.OnWithDrawBtnClick");
            // The error text is checked in the console log because the text is hidden again by the
            // time the command returns.
            Assert.Contains($"WithdrawHandeler/errorTxt: \"{message}\"", output.ToString());
            Assert.False(Shown("errorTxt"));
            Assert.True(Pressable("submitGo"));
        }
        Assert.False(Shown("AlertWindow"));
    }

    [Fact]
    public void FailedWithdrawCallShowsTheFailure()
    {
        // Nothing listens on a freshly probed port, so the withdraw request fails to connect and
        // the failure path runs.
        Load("PaymentWithdrawUrl", $"http://127.0.0.1:{FreePort()}/withdraw");
        Do("click WithdrawHandeler.ShowMe", "type amountInput 500", "click WithdrawHandeler.OnWithDrawBtnClick");
        Assert.Equal("Payment failed!", Text("titleText"));
        Assert.Contains("WithdrawHandeler/errorTxt: \"Something went wrong, please try again later!\"", output.ToString());
        Assert.True(Shown("WithdrawHandeler"));
    }

    [Fact]
    public void LeavingTheWithdrawPage()
    {
        // The close button returns to the wallet it came from. Back, by contrast, goes home with
        // the home tab selected.
        Do("click WalletHandeler.ShowMe", "click WalletHandeler.OnWithDrawBtnClicked", "click WithdrawHandeler.Onclosebutton");
        Assert.False(Shown("WithdrawHandeler"));
        Assert.True(Shown("WalletHandeler"));
        Do("click homePage.HideMe", "click WithdrawHandeler.ShowMe", "click WithdrawHandeler.OnBack");
        Assert.False(Shown("WithdrawHandeler"));
        Assert.True(Shown("homePage"));
        Assert.True(On("homeTab"));
        Do("click WithdrawHandeler.ResetPanel");
        Assert.Equal(-2500, Scene.Find<RectTransform>("MovingPanel").offsetMin.y);
    }

    [Fact]
    public void AmountsShortenInTheIndianFormAndLongNamesAreCut()
    {
        Assert.Equal("999", Common.GetAmountAbreviation(999, true));
        Assert.Equal("1.5K", Common.GetAmountAbreviation(1500, true));
        Assert.Equal("2.5L", Common.GetAmountAbreviation(250000, true));
        // 34567890 is 3.4567890 crore, and it shows as 3.45, so extra digits are dropped rather
        // than rounded up to 3.46. In the same scheme 1500 → 1.5K and 250000 → 2.5L, while false
        // turns shortening off.
        Assert.Equal("3.45Cr", Common.GetAmountAbreviation(34567890, true));
        Assert.Equal("1500", Common.GetAmountAbreviation(1500, false));
        // A name no longer than the limit comes back unchanged, without "..".
        Assert.Equal("Ravi", Common.GetTruncatedPlayerName("Ravi", 9));
    }
}
