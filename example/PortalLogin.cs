/*
 * Builds the login panels under Canvas and hooks their buttons to one LoginForm. In Wire it then
 * hands that form, by name, the objects and components it uses: its own panels here and the shared
 * panels Scenes makes. Build keeps the form in a static field for Wire, and Scenes calls Wire only
 * after every part's Build.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login part of the Portal scene: LoginForm and its phone, terms, OTP and PIN panels, the
/// loader, and the balance and nickname texts LoginForm writes into the shared panels.
/// </summary>
public static class PortalLogin
{
    /// <summary>
    /// Set by Build and read by Wire; Wire before Build would find it null.
    /// </summary>
    static LoginForm form;

    public static void Build()
    {
        var canvas = Ui.Get("Canvas");
        form = Ui.Add<LoginForm>("LoginForm", canvas);

        var mobileInput = Ui.Obj("MobileInput", canvas, false);
        Ui.TmpInput("mobile", mobileInput);
        Ui.Button("loginButton", mobileInput).onClick.AddListener(form.OnLoginButtonClicked);
        Ui.Text("inputField", mobileInput);
        Ui.Text("DisplayNumber", mobileInput);

        var tearm = Ui.Obj("Tearm", canvas, false);
        // One toggle each for age, state and conditions, all handed to the form in Wire.
        foreach (var name in new[] { "age", "state", "conditions" }) Ui.Toggle(name, tearm);
        Ui.Button("TearmAccept", tearm).onClick.AddListener(form.AcceptTearmCondition);

        var otpForm = Ui.Obj("OTPForm", canvas, false);
        Ui.Tmp("otpsentmsg", otpForm);
        Ui.Tmp("otprecNumber", otpForm);
        Ui.TmpInput("otp", otpForm);
        Ui.Button("OTPSubmit", otpForm).onClick.AddListener(form.BtnSubmitOTP);
        Ui.Button("changenumberButton", otpForm).onClick.AddListener(form.changenumber);
        Ui.Tmp("timeText", otpForm);
        Ui.Button("OTPresend", otpForm, false).onClick.AddListener(form.ClickedRecentOtp);
        // The counter starts at 30 and gets the timeText label and the OTPresend button made
        // above.
        var clock = Ui.Add<CounterClock30sec>(otpForm);
        Ui.Set(clock, "timeRemaining", 30f);
        Ui.SetComponents(clock, "timeText");
        Ui.SetObjects(clock, "OTPresend");

        Ui.Obj("MPin", canvas, false);
        Ui.TmpInput("InputVrfPin", Ui.Obj("MpinVerify", canvas, false));
        Ui.TmpInput("inputnewpin", Ui.Obj("MPin_Set", canvas, false));
        Ui.TmpInput("Inputmpinotp", Ui.Obj("MPin_frgOtp", canvas, false));

        var loader = Ui.Image("Loader", canvas, false);
        loader.sprite = Ui.Sprite("loader");
        Ui.Add<rotatetotate>(loader.gameObject);

        // mainpage, Scrabbledashboard and Snakedashboard already exist as shared panels, so these
        // balance and nickname texts land inside panels other parts fill.
        var main = Ui.Get("mainpage");
        foreach (var name in new[] { "Nickname", "nickname2", "walletbalancebtn", "walletbalancebtn2" }) Ui.Tmp(name, main);
        Ui.Tmp("walletbalScrab", Ui.Get("Scrabbledashboard"));
        Ui.Tmp("walletbalSnake", Ui.Get("Snakedashboard"));
    }

    public static void Wire()
    {
        // Besides the panels made above, the form gets shared panels such as Wallet, Addbalance
        // and the Snake panels, which Scenes makes before any part is built.
        Ui.SetObjects(form, "inputField", "DisplayNumber", "Loader",
            "Wallet", "UserProfileMenu", "UserProfile", "PanelProfileDetail", "Settings", "StatisticsScrabble",
            "Closemrkthistry", "withdrawdetails", "Addbalance", "RazorPayPaymentPanel", "Canvasvideodisplay",
            "RulesConditions", "Notification", "scrinbox", "snkSettings", "snkStatistics", "snkClosemrkthistry",
            "Snakedashboard", "snkinbox", "IntroNConfirmation", "snkIntroNConfirmation",
            "MobileInput", "MPin", "MpinVerify", "MPin_Set", "MPin_frgOtp", "OTPForm", "mainpage",
            "Scrabbledashboard", "Tearm", "otprecNumber");
        // Components from the objects made above, including the three terms toggles and the four
        // balance texts.
        Ui.SetComponents(form, "age", "state", "conditions", "mobile", "otp", "inputnewpin", "InputVrfPin",
            "Inputmpinotp", "walletbalancebtn2", "walletbalancebtn", "walletbalScrab", "walletbalSnake",
            "nickname2", "Nickname", "otpsentmsg", "loginButton");
    }
}
