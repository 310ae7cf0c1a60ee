/*
 * Drives the login scenes end to end, with a fresh Harness for each test. Each test boots the app,
 * types into fields and calls handlers by name with text commands. It then checks which panels are
 * active, what the stub server received, and what PlayerPrefs and the toasts hold. A test that
 * needs another server branch (status false, no PIN, rejected token) writes that answer with
 * Answer before booting, so the first request already gets it. Tests run one at a time because the
 * harness sets process-wide environment variables and resets the shared engine state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Phone login, terms, OTP and its countdown, PIN set/verify/reset, start-up, back key.</summary>
public class LoginTests
{
    /// <summary>
    /// Walks from boot to the OTP form. A ten-digit number sends request-otp and opens the terms
    /// panel, then all three toggles are ticked and accepted. The tests that start here expect the
    /// shipped answers to let every step succeed.
    /// </summary>
    static void ToOtpForm(Harness h)
    {
        h.Start();
        h.Run("set mobile 9876543210", "call LoginForm Mobilenumberkeypress",
            "set age true", "set state true", "set conditions true", "call LoginForm AcceptTearmCondition");
    }

    /// <summary>
    /// Age is ticked before the number is sent, so finding it off once Tearm is shown proves that
    /// opening the terms panel clears the toggles. The OTP message repeats the number that was
    /// sent.
    /// </summary>
    [Fact]
    public void RequestOtpOpensTermsWithTogglesCleared()
    {
        using var h = new Harness();
        h.Start();
        Assert.True(h.Active("MobileInput"));
        h.Run("set age true", "set mobile 9876543210", "call LoginForm Mobilenumberkeypress");
        var r = Assert.Single(h.Requests("request-otp"));
        Assert.Equal("9876543210", r.Form["mobile"]);
        Assert.Equal("app", r.Form["user_login_type"]);
        Assert.True(h.Active("Tearm"));
        Assert.False(h.Active("MobileInput"));
        Assert.False(h.Obj("age").GetComponent<Toggle>().isOn);
        Assert.Equal("Please check OTP sent to : 9876543210", h.Text("otpsentmsg"));
    }

    /// <summary>
    /// Nine digits, one short of ten, send nothing and leave the login button non-interactable.
    /// Clicking it still reaches the handler, which toasts the warning, so the length check in the
    /// handler is what keeps the request from going out.
    /// </summary>
    [Fact]
    public void ShortNumberToastsAndSendsNothing()
    {
        using var h = new Harness();
        h.Start();
        h.Run("set mobile 987654321", "call LoginForm Mobilenumberkeypress");
        Assert.Empty(h.Requests("request-otp"));
        Assert.False(h.Obj("loginButton").GetComponent<Button>().interactable);
        h.Run("click loginButton");
        Assert.Equal("Please enter valid mobile number", h.Toasts.Last());
        Assert.Empty(h.Requests("request-otp"));
        Assert.True(h.Active("MobileInput"));
    }

    /// <summary>
    /// The request is sent exactly once, so staying on the number comes from the status false
    /// answer and not from a local check.
    /// </summary>
    [Fact]
    public void RequestOtpStatusFalseStaysOnMobileInput()
    {
        using var h = new Harness();
        h.Answer("request-otp", "{\"status\": false}");
        h.Start();
        h.Run("set mobile 9876543210", "click loginButton");
        Assert.Single(h.Requests("request-otp"));
        Assert.True(h.Active("MobileInput"));
        Assert.False(h.Active("Tearm"));
    }

    [Fact]
    public void AllTermsTickedOpensOtpForm()
    {
        using var h = new Harness();
        ToOtpForm(h);
        Assert.False(h.Active("Tearm"));
        Assert.True(h.Active("OTPForm"));
    }

    /// <summary>
    /// Each row leaves exactly one toggle off, and the toast names that missing confirmation. Tearm
    /// stays open and the OTP form stays closed. The toast strings are matched exactly as the app
    /// shows them.
    /// </summary>
    [Theory]
    [InlineData("false", "true", "true", "Please confirm that you are 18+")]
    [InlineData("true", "false", "true", "Please confirm that you are not form Banned State")]
    [InlineData("true", "true", "false", "Please Accept our T&C")]
    public void UntickedTermToasts(string age, string state, string conditions, string toast)
    {
        using var h = new Harness();
        h.Start();
        h.Run("set mobile 9876543210", "call LoginForm Mobilenumberkeypress",
            "set age " + age, "set state " + state, "set conditions " + conditions, "click TearmAccept");
        Assert.Equal(toast, h.Toasts.Last());
        Assert.True(h.Active("Tearm"));
        Assert.False(h.Active("OTPForm"));
    }

    /// <summary>
    /// hasPin becomes the check-mpin status: true opens the PIN check, false opens PIN setup. The
    /// token saved from verify-otp must be the one sent as Authorization on check-mpin, which shows
    /// that the token is saved before the PIN check runs.
    /// </summary>
    [Theory]
    [InlineData("true", "MpinVerify", "MPin_Set")]
    [InlineData("false", "MPin_Set", "MpinVerify")]
    public void VerifyOtpSavesTokenAndChecksPin(string hasPin, string opens, string closed)
    {
        using var h = new Harness();
        h.Answer("check-mpin", "{\"status\": " + hasPin + "}");
        ToOtpForm(h);
        h.Run("set otp 123456", "call LoginForm otpkeypress");
        var r = Assert.Single(h.Requests("verify-otp"));
        Assert.Equal("9876543210", r.Form["mobile"]);
        Assert.Equal("123456", r.Form["otp"]);
        Assert.Equal("Bearer stub-token-0001", PlayerPrefs.GetString("bearertoken"));
        Assert.Equal("Bearer stub-token-0001", Assert.Single(h.Requests("check-mpin")).Authorization);
        Assert.True(h.Active(opens));
        Assert.False(h.Active(closed));
        Assert.False(h.Active("OTPForm"));
    }

    /// <summary>
    /// Stopping the server after closing the OTP form makes the PIN check fail to connect. The
    /// expected fallback is the network toast and a return to the phone login.
    /// </summary>
    [Fact]
    public void PinCheckConnectionErrorToastsAndShowsPhoneLogin()
    {
        using var h = new Harness();
        ToOtpForm(h);
        h.Run("close OTPForm");
        h.Server.Stop();
        h.Run("call LoginForm Mpinpage");
        Assert.Equal("Network error, Please try again!", h.Toasts.Last());
        Assert.True(h.Active("MobileInput"));
    }

    /// <summary>
    /// Five digits toast locally and send no request. Six wrong digits do reach verify-otp, and its
    /// status false keeps the OTP form open and saves no token, so bearertoken stays empty.
    /// </summary>
    [Fact]
    public void WrongOrShortOtpToasts()
    {
        using var h = new Harness();
        h.Answer("verify-otp", "{\"status\": false}");
        ToOtpForm(h);
        h.Run("set otp 12345", "click OTPSubmit");
        Assert.Equal("Please enter 6 digit OTP code", h.Toasts.Last());
        Assert.Empty(h.Requests("verify-otp"));
        h.Run("set otp 654321", "call LoginForm otpkeypress");
        Assert.Equal("OTP not match. Please enter valid OTP.", h.Toasts.Last());
        Assert.True(h.Active("OTPForm"));
        Assert.Equal("", PlayerPrefs.GetString("bearertoken"));
    }

    /// <summary>
    /// The countdown starts at 30 seconds, so after 10 it reads 00:20. Another 21 makes 31, past
    /// zero, so the text clears and resend shows. Resend sends a second request-otp and restarts at
    /// 30, so one second later it reads 00:29 and resend is hidden again.
    /// </summary>
    [Fact]
    public void OtpCountdownEndsInResendWhichRestartsIt()
    {
        using var h = new Harness();
        ToOtpForm(h);
        Assert.Equal("(Wait 00:30 sec)", h.Text("timeText"));
        Assert.False(h.Active("OTPresend"));
        h.Run("wait 10");
        Assert.Equal("(Wait 00:20 sec)", h.Text("timeText"));
        h.Run("wait 21");
        Assert.True(h.Active("OTPresend"));
        Assert.Equal("", h.Text("timeText"));
        h.Run("click OTPresend");
        Assert.Equal(2, h.Requests("request-otp").Count);
        Assert.Equal("OTP resend on your number :9876543210", h.Toasts.Last());
        h.Run("wait 1");
        Assert.Equal("(Wait 00:29 sec)", h.Text("timeText"));
        Assert.False(h.Active("OTPresend"));
    }

    /// <summary>
    /// A saved token plus check-mpin false lands on PIN setup at boot. set-mpin must carry that
    /// saved token, since no OTP was verified in this run.
    /// </summary>
    [Fact]
    public void SetPinOpensPinCheck()
    {
        using var h = new Harness();
        h.Answer("check-mpin", "{\"status\": false}");
        h.StartWithToken();
        Assert.True(h.Active("MPin_Set"));
        h.Run("set inputnewpin 4321", "call LoginForm setNewMpinkeypress");
        var r = Assert.Single(h.Requests("set-mpin"));
        Assert.Equal("4321", r.Form["mpin"]);
        Assert.Equal("Bearer test-token", r.Authorization);
        Assert.True(h.Active("MpinVerify"));
        Assert.False(h.Active("MPin_Set"));
    }

    /// <summary>
    /// Two digits toast and send nothing. Four digits reach set-mpin, whose status false toasts
    /// Invalid PIN and leaves setup open.
    /// </summary>
    [Fact]
    public void SetPinRefusedOrShortToasts()
    {
        using var h = new Harness();
        h.Answer("check-mpin", "{\"status\": false}");
        h.Answer("set-mpin", "{\"status\": false}");
        h.StartWithToken();
        h.Run("set inputnewpin 12", "call LoginForm SetNewMpin");
        Assert.Equal("Please enter 4 digit PIN", h.Toasts.Last());
        Assert.Empty(h.Requests("set-mpin"));
        h.Run("set inputnewpin 1234", "call LoginForm SetNewMpin");
        Assert.Equal("Invalid PIN", h.Toasts.Last());
        Assert.True(h.Active("MPin_Set"));
        Assert.False(h.Active("MpinVerify"));
    }

    /// <summary>
    /// Every login input and toggle is filled first, so the end can check that a successful
    /// verify-mpin empties them all and turns the toggles off. The shipped profile gives the
    /// nickname Ash, shown with a trailing comma, and its fields are copied into the PlayerPrefs
    /// keys listed.
    /// </summary>
    [Fact]
    public void VerifyPinSavesProfileAndOpensMainPage()
    {
        using var h = new Harness();
        h.StartWithToken();
        h.Run("set mobile 9876543210", "set otp 123456", "set inputnewpin 1111", "set Inputmpinotp 222222",
            "set age true", "set state true", "set conditions true", "set InputVrfPin 1234", "call LoginForm MPinvrkeypress");
        Assert.Equal("1234", Assert.Single(h.Requests("verify-mpin")).Form["mpin"]);
        Assert.True(h.Active("mainpage"));
        Assert.False(h.Active("MpinVerify"));
        Assert.Equal("Ash,", h.Text("Nickname"));
        Assert.Equal("Ash,", h.Text("nickname2"));
        Assert.Equal("200.50", h.Text("walletbalancebtn"));
        Assert.Equal("200.50", h.Text("walletbalancebtn2"));
        foreach (var (key, value) in new[] { ("username", "Asha Rao"), ("nickname", "Ash"), ("email", "asha@mail.example"),
            ("userid", "42"), ("depositbalance", "100.50"), ("winningbalance", "80.00"), ("bonusamount", "20.00"),
            ("walletbalance", "200.50"), ("player_pic", "https://staging.playzone.example/images/profile.png") })
            Assert.Equal(value, PlayerPrefs.GetString(key));
        foreach (var input in new[] { "mobile", "otp", "inputnewpin", "Inputmpinotp", "InputVrfPin" })
            Assert.Equal("", h.Text(input));
        foreach (var toggle in new[] { "age", "state", "conditions" })
            Assert.False(h.Obj(toggle).GetComponent<Toggle>().isOn);
    }

    /// <summary>
    /// MPin_vrf and MPinvrkeypress both reach the PIN check. Two digits toast with no request. A
    /// refused 9999 keeps the PIN check open, and because the profile is never saved, walletbalance
    /// stays empty.
    /// </summary>
    [Fact]
    public void WrongOrShortPinToasts()
    {
        using var h = new Harness();
        h.Answer("verify-mpin", "{\"status\": false}");
        h.StartWithToken();
        h.Run("set InputVrfPin 12", "call LoginForm MPin_vrf");
        Assert.Equal("Please enter 4 digit MPIN", h.Toasts.Last());
        Assert.Empty(h.Requests("verify-mpin"));
        h.Run("set InputVrfPin 9999", "call LoginForm MPinvrkeypress");
        Assert.Equal("Mpin is not verified. Please enter 4 digit MPIN", h.Toasts.Last());
        Assert.True(h.Active("MpinVerify"));
        Assert.False(h.Active("mainpage"));
        Assert.Equal("", PlayerPrefs.GetString("walletbalance"));
    }

    /// <summary>
    /// Forgot-PIN sends forget-mpin with the saved token and opens the OTP panel. The typed OTP is
    /// posted as mpin_otp, and success leads to PIN setup.
    /// </summary>
    [Fact]
    public void ForgottenPinLeadsToSetPin()
    {
        using var h = new Harness();
        h.StartWithToken();
        h.Run("call LoginForm Sendmpinotp");
        Assert.Equal("Bearer test-token", Assert.Single(h.Requests("forget-mpin")).Authorization);
        Assert.True(h.Active("MPin_frgOtp"));
        Assert.False(h.Active("MpinVerify"));
        h.Run("set Inputmpinotp 123456", "call LoginForm verifyMpinotpkeypress");
        Assert.Equal("123456", Assert.Single(h.Requests("verify-forget-mpin")).Form["mpin_otp"]);
        Assert.True(h.Active("MPin_Set"));
        Assert.False(h.Active("MPin_frgOtp"));
    }

    /// <summary>
    /// A status false from verify-forget-mpin toasts and keeps the OTP panel open instead of moving
    /// on to setup.
    /// </summary>
    [Fact]
    public void ForgottenPinWrongOtpToastsAndStays()
    {
        using var h = new Harness();
        h.Answer("verify-forget-mpin", "{\"status\": false}");
        h.StartWithToken();
        h.Run("call LoginForm Sendmpinotp", "set Inputmpinotp 000000", "call LoginForm verifyMpinotp");
        Assert.Equal("Otp not match. Please enter valid OTP!", h.Toasts.Last());
        Assert.True(h.Active("MPin_frgOtp"));
        Assert.False(h.Active("MPin_Set"));
    }

    /// <summary>
    /// Cached wallet balance and nickname show at boot, before any PIN is entered. The same balance
    /// fills all four balance texts, the game ones included. An empty cache shows the defaults 00
    /// and Friends. validate-token is sent once with the saved token, and the loader is hidden
    /// afterwards.
    /// </summary>
    [Theory]
    [InlineData("55.00", "Bob", "55.00", "Bob")]
    [InlineData("", "", "00", "Friends")]
    public void SavedTokenShowsCacheAndOpensPinCheck(string balance, string nickname, string shownBalance, string shownName)
    {
        using var h = new Harness();
        PlayerPrefs.SetString("walletbalance", balance);
        PlayerPrefs.SetString("nickname", nickname);
        h.StartWithToken();
        Assert.Equal("Bearer test-token", Assert.Single(h.Requests("validate-token")).Authorization);
        foreach (var text in new[] { "walletbalancebtn", "walletbalancebtn2", "walletbalScrab", "walletbalSnake" })
            Assert.Equal(shownBalance, h.Text(text));
        Assert.Equal(shownName, h.Text("Nickname"));
        Assert.Equal(shownName, h.Text("nickname2"));
        Assert.True(h.Active("MpinVerify"));
        Assert.False(h.Active("MobileInput"));
        Assert.False(h.Active("Loader"));
    }

    /// <summary>
    /// The hand-back time is stored in round-trip ("o") format. A hand-back 2 seconds old opens
    /// that game's dashboard and requests its market list. One 20 seconds old is ignored and the
    /// PIN check opens instead. So the cut-off lies somewhere between 2 and 20 seconds.
    /// </summary>
    [Theory]
    [InlineData("scrabble", 2, "Scrabbledashboard", "scrb-open-market-list")]
    [InlineData("snakegame", 2, "Snakedashboard", "snake-open-market-list")]
    [InlineData("scrabble", 20, "MpinVerify", null)]
    public void HandBackFromGameOpensDashboardWhenRecent(string game, int secondsAgo, string opens, string marketList)
    {
        using var h = new Harness();
        PlayerPrefs.SetString("redirectmarketgame", game);
        PlayerPrefs.SetString("redirectmarketgamedatetime", DateTime.Now.AddSeconds(-secondsAgo).ToString("o"));
        h.StartWithToken();
        Assert.True(h.Active(opens));
        if (marketList != null)
        {
            Assert.NotEmpty(h.Requests(marketList));
            Assert.False(h.Active("MpinVerify"));
        }
        else Assert.False(h.Active("Scrabbledashboard"));
    }

    /// <summary>
    /// A rejected token empties more than the token: the nickname stored beforehand is gone too.
    /// </summary>
    [Fact]
    public void RejectedTokenClearsPrefsAndShowsPhoneLogin()
    {
        using var h = new Harness();
        h.Answer("validate-token", "{\"status\": false}");
        PlayerPrefs.SetString("nickname", "Bob");
        h.StartWithToken();
        Assert.Equal("", PlayerPrefs.GetString("bearertoken"));
        Assert.Equal("", PlayerPrefs.GetString("nickname"));
        Assert.True(h.Active("MobileInput"));
        Assert.False(h.Active("MpinVerify"));
    }

    /// <summary>
    /// With no saved token, boot goes straight to the phone login and never calls validate-token.
    /// </summary>
    [Fact]
    public void NoTokenShowsPhoneLoginWithoutCheck()
    {
        using var h = new Harness();
        h.Start();
        Assert.True(h.Active("MobileInput"));
        Assert.False(h.Active("Loader"));
        Assert.Empty(h.Requests("validate-token"));
    }

    /// <summary>
    /// Without a saved token the phone login is showing. A named game replaces it with that game's
    /// dashboard. An empty name opens the Scrabble dashboard but leaves the phone login active.
    /// </summary>
    [Theory]
    [InlineData("scrabble", "Scrabbledashboard", false)]
    [InlineData("snakegame", "Snakedashboard", false)]
    [InlineData("", "Scrabbledashboard", true)]
    public void RecallFromMarketGameOpensNamedDashboard(string game, string opens, bool loginStays)
    {
        using var h = new Harness();
        PlayerPrefs.SetString("redirectmarketgame", game);
        h.Start();
        h.Run("call LoginForm Recallfrommarketgame");
        Assert.True(h.Active(opens));
        Assert.Equal(loginStays, h.Active("MobileInput"));
    }

    /// <summary>
    /// Escape closes the most recent panel first: Wallet, then Settings, then the dashboard.
    /// Closing the dashboard reopens the main page.
    /// </summary>
    [Theory]
    [InlineData("Scrabbledashboard")]
    [InlineData("Snakedashboard")]
    public void BackKeyClosesOnePanelAPressThenDashboardReturnsToMainPage(string dashboard)
    {
        using var h = new Harness();
        h.StartAtMainPage();
        Assert.True(h.Active("mainpage"));
        Assert.Equal("Ash,", h.Text("Nickname"));
        h.Run("close mainpage", "open " + dashboard, "open Settings", "open Wallet", "key Escape");
        Assert.False(h.Active("Wallet"));
        Assert.True(h.Active("Settings"));
        h.Run("key Escape");
        Assert.False(h.Active("Settings"));
        Assert.True(h.Active(dashboard));
        h.Run("key Escape");
        Assert.False(h.Active(dashboard));
        Assert.True(h.Active("mainpage"));
    }

    /// <summary>
    /// Paying 100 from Addbalance opens the payment panel with a visible web view. The first Escape
    /// closes only Addbalance. The second closes the payment panel, clears the amount and destroys
    /// the WebViewObject.
    /// </summary>
    [Fact]
    public void BackKeyOnPaymentPanelClosesWebView()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open Addbalance", "set payableamount 100", "call Addbalance clickonbuttonpay");
        Assert.True(h.Active("RazorPayPaymentPanel"));
        Assert.True(h.Obj("WebViewObject").GetComponent<WebViewObject>().GetVisibility());
        h.Run("key Escape");
        Assert.False(h.Active("Addbalance"));
        Assert.True(h.Active("RazorPayPaymentPanel"));
        h.Run("key Escape");
        Assert.False(h.Active("RazorPayPaymentPanel"));
        Assert.Equal("", h.Text("payableamount"));
        Assert.DoesNotContain(EngineHost.AllGameObjects(), g => g.name == "WebViewObject");
    }

    /// <summary>
    /// Escape from the profile editor goes back to the profile detail rather than the main page,
    /// and the next Escape closes that too.
    /// </summary>
    [Fact]
    public void BackKeyFromProfileEditorReopensProfileDetail()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open UserProfile", "key Escape");
        Assert.False(h.Active("UserProfile"));
        Assert.True(h.Active("PanelProfileDetail"));
        h.Run("key Escape");
        Assert.False(h.Active("PanelProfileDetail"));
    }

    /// <summary>
    /// Change-number clears the typed number and returns to the number panel. StoreNumber copies
    /// inputField into DisplayNumber. QuitGame only raises the host's QuitRequested flag, which
    /// starts out false.
    /// </summary>
    [Fact]
    public void SmallLoginActions()
    {
        using var h = new Harness();
        ToOtpForm(h);
        h.Run("click changenumberButton");
        Assert.Equal("", h.Text("mobile"));
        Assert.True(h.Active("MobileInput"));
        Assert.False(h.Active("OTPForm"));
        h.Run("set inputField 9123456780", "call LoginForm StoreNumber");
        Assert.Equal("9123456780", h.Text("DisplayNumber"));
        Assert.False(EngineHost.QuitRequested);
        h.Run("call LoginForm QuitGame");
        Assert.True(EngineHost.QuitRequested);
    }
}
