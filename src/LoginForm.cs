/*
 * Drives the app's phone-number login, MPIN steps and back-button handling by switching panel
 * GameObjects on and off and calling a REST backend through UnityWebRequest coroutines. On Start,
 * a bearer token saved in PlayerPrefs is checked with the server. A valid token leads to a game
 * dashboard if the player left a market game less than 10 seconds ago, and to the MPIN check
 * otherwise. A missing or rejected token leads to mobile number entry. A new login goes through
 * the mobile number, the OTP request, the terms toggles, OTP verification (which saves the token)
 * and then MPIN set or verify, and every request after OTP verification reads that saved token. A
 * forgotten MPIN is reset through a second OTP, and a verified MPIN caches the profile and
 * balances that Start shows on the next launch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using System;
using SimpleJSON;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Android;
using UnityNative.Toasts.Example;
public class LoginForm : MonoBehaviour
{
    public static LoginForm lfm;
    /// <summary>
    /// Which game the player last left and when, both read from PlayerPrefs in Start;
    /// checktokenvalidity and Recallfrommarketgame compare the game against "scrabble" and
    /// "snakegame", and checktokenvalidity parses the time with DateTime.Parse.
    /// </summary>
    public string redirectmarketgame,redirectmarketgamedatetime;
    /// <summary>
    /// Built in otpverify as "Bearer " plus the server token and then saved to PlayerPrefs; every
    /// later request reads the saved copy, not this field.
    /// </summary>
    string bearertoken;
    
    public string MobileNumber; 
    public GameObject inputField;
    public GameObject DisplayNumber;
    /// <summary>
    /// Shown in Start and in otpverify; the request coroutines hide it again when they end.
    /// </summary>
    public GameObject Loader;
    ////////panel 
    public GameObject Wallet;
    public GameObject UserProfileMenu, UserProfile;
    public GameObject PanelProfileDetail;
    public GameObject Settings;
    public GameObject StatisticsScrabble;
    public GameObject Closemrkthistry;
    public GameObject withdrawdetails;
    public GameObject Addbalance;
    public GameObject RazorPayPaymentPanel;
    public GameObject Canvasvideodisplay;
    public GameObject RulesConditions;
    public GameObject Notification;
    public GameObject scrinbox;
    public GameObject snkSettings;
    public GameObject snkStatistics;
    public GameObject snkClosemrkthistry;
    public GameObject Snakedashboard;
    public GameObject snkinbox;
    public GameObject IntroNConfirmation;
    public GameObject snkIntroNConfirmation;

    /// <summary>
    /// Terms toggles on the Tearm panel; Login turns all three off when it opens that panel, and
    /// AcceptTearmCondition needs all three on before the OTP form appears.
    /// </summary>
    [Space, SerializeField]
    private Toggle age, state, conditions;
    /// <summary>
    /// Input fields in order: mobile number, 6-digit OTP, new 4-digit MPIN, 4-digit MPIN to verify,
    /// and the 6-digit OTP for an MPIN reset; their lengths are checked in the matching keypress
    /// handlers and coroutines.
    /// </summary>
    public TMP_InputField mobile, otp, inputnewpin, InputVrfPin, Inputmpinotp;
    /// <summary>
    /// The login panels below are switched as a set, with each step hiding the others and showing
    /// one, so a new panel has to be added to every such block.
    /// </summary>
    public GameObject MobileInput;
    public GameObject MPin;
    public GameObject MpinVerify;
    public GameObject MPin_Set;
    public GameObject MPin_frgOtp;
    public GameObject OTPForm;
    public GameObject mainpage;
    public GameObject Scrabbledashboard;
	public GameObject Tearm;
    public GameObject otprecNumber;
    
	public 	TextMeshProUGUI walletbalancebtn2, walletbalancebtn, walletbalScrab, walletbalSnake;
	public 	TextMeshProUGUI nickname2, Nickname,otpsentmsg;
    [SerializeField] Button loginButton;
	[SerializeField] public ToastFactory ToastFactory;
	WWWForm form;
	/// <summary>
	/// Bearer token read from PlayerPrefs in Start; an empty string means there is no saved login.
	/// </summary>
	public string existingtoken;
    public string existingmpin;
    public bool termmm;
    
    /// <summary>
    /// Escape closes the first open panel found in this order and then returns, so one press backs
    /// out of one layer; overlay panels are checked before the dashboards, and the dashboards
    /// before the main page.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Wallet.activeInHierarchy)
            {
                print("Back=" + Wallet);
                Wallet.SetActive(false);
                return;
            }
            if (snkIntroNConfirmation.activeInHierarchy)
            {
                snkIntroNConfirmation.SetActive(false);
                return;
            }
            if (IntroNConfirmation.activeInHierarchy)
            {
                IntroNConfirmation.SetActive(false);
                return;
            }
            if (StatisticsScrabble.activeInHierarchy)
            {
                StatisticsScrabble.SetActive(false);
                return;
            }
            if (Settings.activeInHierarchy)
            {
                Settings.SetActive(false);
                return;
            }
            if (PanelProfileDetail.activeInHierarchy)
            {
                PanelProfileDetail.SetActive(false);
                return;
            }
            // Backing out of UserProfile reopens PanelProfileDetail instead of only closing the
            // profile.
            if (UserProfile.activeInHierarchy)
            {
                PanelProfileDetail.SetActive(true);
                UserProfile.SetActive(false);

                return;
            }
            if (withdrawdetails.activeInHierarchy)
            {
                withdrawdetails.SetActive(false);
                return;
            }
            if (Addbalance.activeInHierarchy)
            {
                Addbalance.SetActive(false);
                return;
            }
            // The payment panel also has its web view closed through SampleWebView.swb before the
            // panel is hidden.
            if (RazorPayPaymentPanel.activeInHierarchy)
            {
                SampleWebView.swb.WebClose();
                RazorPayPaymentPanel.SetActive(false);
                return;
            }
            if (Canvasvideodisplay.activeInHierarchy)
            {
                Canvasvideodisplay.SetActive(false);
                return;
            }
            if (RulesConditions.activeInHierarchy)
            {
                RulesConditions.SetActive(false);
                return;
            }
            if (Notification.activeInHierarchy)
            {
                Notification.SetActive(false);
                return;
            }
            if (snkClosemrkthistry.activeInHierarchy)
            {
                snkClosemrkthistry.SetActive(false);
                return;
            }
            if (snkStatistics.activeInHierarchy)
            {
                snkStatistics.SetActive(false);
                return;
            }
            if (snkSettings.activeInHierarchy)
            {
                snkSettings.SetActive(false);
                return;
            }
            
            if (scrinbox.activeInHierarchy)
            {
                scrinbox.SetActive(false);
                return;
            }            
            if (snkinbox.activeInHierarchy)
            {
                snkinbox.SetActive(false);
                return;
            }
            
            if (UserProfileMenu.activeInHierarchy)
            {
                UserProfileMenu.SetActive(false);
                return;
            }
            // A game dashboard goes back to the main page only when the main page, wallet and
            // profile panels are all closed; the dashboard's market history panel is hidden with
            // it.
            if (Scrabbledashboard.activeInHierarchy && !mainpage.activeInHierarchy && !Wallet.activeInHierarchy
            && !UserProfileMenu.activeInHierarchy && !UserProfile.activeInHierarchy)
            {
                Scrabbledashboard.SetActive(false);
                Closemrkthistry.SetActive(false);
                mainpage.SetActive(true);
                print("mainpage is active from Scrabble");
                return;
            }
            if (Snakedashboard.activeInHierarchy && !mainpage.activeInHierarchy && !Wallet.activeInHierarchy
          && !UserProfileMenu.activeInHierarchy && !UserProfile.activeInHierarchy)
            {
                print("quit called from snake" );      
                Snakedashboard.SetActive(false);
                snkClosemrkthistry.SetActive(false);
                mainpage.SetActive(true);
                return;
            }
            // With the main page open, these two cases only log and consume the key press; nothing
            // is hidden and the app does not quit.
            if (mainpage.activeInHierarchy && Scrabbledashboard.activeInHierarchy
                && !Wallet.activeInHierarchy && !UserProfileMenu.activeInHierarchy 
                && !UserProfile.activeInHierarchy && !PanelProfileDetail.activeInHierarchy)
            {
                print("quit called from on  Scrabble");
                return;
            }
            if (mainpage.activeInHierarchy && !Scrabbledashboard.activeInHierarchy
                && !Wallet.activeInHierarchy && !UserProfileMenu.activeInHierarchy 
                && !UserProfile.activeInHierarchy && !PanelProfileDetail.activeInHierarchy)
            {
                print("quit called from off Scrabble");
                return;
            }
        }
    }
    /// <summary>
    /// Shows the loader, fills the wallet and nickname labels from PlayerPrefs, and then chooses
    /// between token validation and the mobile login page.
    /// </summary>
    void Start()
    {
        Loader.SetActive(true);
        // An empty or "00" saved balance shows "00" on all four wallet labels; any other value is
        // shown on all four as it is.
        if (PlayerPrefs.GetString("walletbalance") == null || PlayerPrefs.GetString("walletbalance") == "00" ||
            PlayerPrefs.GetString("walletbalance") == "")
        {
            walletbalancebtn.text = "00";
            walletbalancebtn2.text = "00";
            walletbalScrab.text = "00";
            walletbalSnake.text = "00";
        }
        else
        {
            walletbalancebtn.text = PlayerPrefs.GetString("walletbalance");
            walletbalancebtn2.text = PlayerPrefs.GetString("walletbalance");
            walletbalScrab.text = PlayerPrefs.GetString("walletbalance");
            walletbalSnake.text = PlayerPrefs.GetString("walletbalance");
        }
        // When no nickname is saved, the greeting falls back to "Friends".
        if (PlayerPrefs.GetString("nickname") == null || PlayerPrefs.GetString("nickname") == "")
        {
            Nickname.text = "Friends";
            nickname2.text = "Friends";
        }
        else
        {
            Nickname.text = PlayerPrefs.GetString("nickname");
            nickname2.text = PlayerPrefs.GetString("nickname");
        }
        // The login button stays disabled until Mobilenumberkeypress sees exactly 10 characters.
        loginButton.interactable = false;
        existingtoken = PlayerPrefs.GetString("bearertoken");
        // PlayerPrefs.GetString returns an empty string for a missing key, so a length of 0 means
        // no token was saved, or it was removed by DeleteAll in checktokenvalidity.
        int tokenLength = existingtoken.Length;
        Debug.Log("tokenLength== " + tokenLength.ToString());
        // The redirect values are read before the token check starts, because checktokenvalidity
        // uses them to decide where the player lands.
        redirectmarketgame = PlayerPrefs.GetString("redirectmarketgame");
        redirectmarketgamedatetime = PlayerPrefs.GetString("redirectmarketgamedatetime");
        if (tokenLength != 0)
        {
            StartCoroutine(checktokenvalidity());
        }
        else
        {
            Mobileloginpage();
            Debug.Log(existingtoken);
            Debug.Log("tokenLengthMobileloginpage== " + tokenLength.ToString());
        }
        
    }
    /// <summary>
    /// Goes back from the OTP step to mobile entry with the field cleared; the saved token is left
    /// as it is.
    /// </summary>
    public void changenumber()
    {
        mobile.text = null;
        OTPForm.SetActive(false);
        MobileInput.SetActive(true);
    }
    /// <summary>
    /// Opens the dashboard named by redirectmarketgame, as read in Start, and hides the login
    /// panels for the two known games; any other value opens the Scrabble dashboard without hiding
    /// them.
    /// </summary>
    public void Recallfrommarketgame()
    {
        if (redirectmarketgame == "scrabble")
        {
            Debug.Log("from scrabblemarket game");
            UnityNativeToastsHelper.ShowLongToast("from scrabble game");
            MobileInput.SetActive(false);
            MPin_frgOtp.SetActive(false);
            MPin.SetActive(false);
            MPin_Set.SetActive(false);
            MpinVerify.SetActive(false);
            Scrabbledashboard.SetActive(true);
        }
        else if (redirectmarketgame == "snakegame")
        {
            MobileInput.SetActive(false);
            MPin_frgOtp.SetActive(false);
            MPin.SetActive(false);
            MPin_Set.SetActive(false);
            MpinVerify.SetActive(false);
            Snakedashboard.SetActive(true);
        }
        else
        {
            Scrabbledashboard.SetActive(true);
        }
    }
    /// <summary>
    /// Runs as the number is typed: at exactly 10 characters it enables the button and sends the
    /// OTP request straight away, so the button is a second way to send the same request; any other
    /// length disables the button.
    /// </summary>
    public void Mobilenumberkeypress()
    {
        if (mobile.text.Length == 10)
        {
            loginButton.interactable = true;
            StartCoroutine(Login());
        }
        else
        {
            loginButton.interactable = false;
        }
    }
    public void OnLoginButtonClicked()
    {
        StartCoroutine(Login());
    }
    /// <summary>
    /// Requests an OTP for the typed number; on success it resets the terms toggles and shows the
    /// Tearm panel, where AcceptTearmCondition then opens the OTP form.
    /// </summary>
    IEnumerator Login()
    {

        if (mobile.text != null)
        {
            // Any length of 10 or more passes here, but the keypress handler fires only at exactly
            // 10; an 11-character paste, for example, is sent only through the button.
            if (mobile.text.Length >= 10)

            {
                string url = "https://staging.games-portal.example/restapi/api/v1/request-otp";
                WWWForm form = new WWWForm();
                form.AddField("mobile", mobile.text);
                form.AddField("user_login_type", "app");
                // The using block disposes of the request when the coroutine leaves it, which
                // happens after the response has been handled.
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    yield return request.SendWebRequest();
                    // Only ConnectionError counts as a failure; every other result, including HTTP
                    // error codes, goes on to parsing the body.
                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        MobileInput.SetActive(true);
                        UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
                        Debug.Log(request.result);
                    }
                    else
                    {
                        Debug.Log(request.downloadHandler.text);

                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        // The text form of the status node has to equal true exactly; any other
                        // value, or a missing status, returns to mobile entry without a message.
                        if (node["status"].ToString() == "true")
                        {
                            string msg = "Please check OTP sent to : " + mobile.text;
                            age.isOn = false;
                            state.isOn = false;
                            conditions.isOn = false;
                            Tearm.SetActive(true);
                            otpsentmsg.text = msg;
                            MobileInput.SetActive(false);
                        }
                        else if (node["status"].ToString() != "true")
                        {
                            OTPForm.SetActive(false);
                            MobileInput.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                MobileInput.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter valid mobile number ");
            }
        }
        else
        {
            MobileInput.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter mobile number ");
        }

    }
    public void ClickedRecentOtp()
    {
        StartCoroutine(OtpRecent());
    }
    /// <summary>
    /// The resend path sends the same request as Login, but on success it restarts the countdown on
    /// CounterClock30sec.Clock30 and updates the message instead of switching panels; a status that
    /// is not true shows nothing.
    /// </summary>
    IEnumerator OtpRecent()
    {

        if (mobile.text != null)
        {
            if (mobile.text.Length >= 10)

            {
                string url = "https://staging.games-portal.example/restapi/api/v1/request-otp";
                WWWForm form = new WWWForm();
                form.AddField("mobile", mobile.text);
                form.AddField("user_login_type", "app");
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        MobileInput.SetActive(true);
                        UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
                        Debug.Log(request.result);
                    }
                    else
                    {
                        Debug.Log(request.downloadHandler.text);

                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        if (node["status"].ToString() == "true")
                        {
                            CounterClock30sec.Clock30.restartstartClock();
                            string msg = "OTP resend on your number :" + mobile.text;
                            UnityNativeToastsHelper.ShowLongToast(msg);
                            otpsentmsg.text = msg;
                        }
                    }
                }
            }
            else
            {
                MobileInput.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter valid mobile number ");
            }
        }
        else
        {
            MobileInput.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter mobile number ");
        }

    }
    public void QuitGame()
    {
        Application.Quit();
    }
    /// <summary>
    /// Copies the legacy Text on inputField into DisplayNumber; it reads neither the mobile TMP
    /// field nor PlayerPrefs.
    /// </summary>
    public void StoreNumber()
    {
        MobileNumber = inputField.GetComponent<Text>().text;
        DisplayNumber.GetComponent<Text>().text = MobileNumber;
        Debug.Log(MobileNumber);
    }
    /// <summary>
    /// Submits as soon as the OTP field holds 6 characters; BtnSubmitOTP sends the same request
    /// when pressed.
    /// </summary>
    public void otpkeypress()
    {
        if (otp.text.Length == 6)
        {
            StartCoroutine(otpverify());
        }
    }
    public void BtnSubmitOTP()
    {
        StartCoroutine(otpverify());
    }
    /// <summary>
    /// Verifies the mobile number and OTP together; on success it stores the returned token and
    /// moves on to the MPIN check, and otherwise it keeps the OTP form open and shows a toast.
    /// </summary>
    IEnumerator otpverify()
    {
        if (otp.text != null)
        {
            if (otp.text.Length == 6)
            {
                Loader.SetActive(true);
                string url = "https://staging.games-portal.example/restapi/api/v1/verify-otp";
                WWWForm form = new WWWForm();
                form.AddField("mobile", mobile.text);
                form.AddField("otp", otp.text);
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        Loader.SetActive(false);
                        UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
                        
                    }
                    else
                    {
                        Loader.SetActive(false);
                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        if (node["status"].ToString() == "true")
                        {
                            // The prefix is stored together with the token, so later requests can
                            // put the saved string straight into the Authorization header.
                            bearertoken = "Bearer " + node["userdata"]["token"].Value;
                            // Both branches save the new token and then call Mpinpage; the token
                            // has to be written first, because the coroutine behind Mpinpage reads
                            // it from PlayerPrefs.
                            if (PlayerPrefs.GetString("bearertoken") == null)
                            {
                                OTPForm.SetActive(false);
                                PlayerPrefs.SetString("bearertoken", bearertoken);
                                Mpinpage();
                            }
                            else
                            {
                                OTPForm.SetActive(false);
                                PlayerPrefs.SetString("bearertoken", "");
                                PlayerPrefs.SetString("bearertoken", bearertoken);
                                Mpinpage();
                            }

                        }
                        else if (node["status"].ToString() != "true")
                        {
                            // The OTP field keeps what was typed, so editing it back to 6
                            // characters triggers otpkeypress again.
                            OTPForm.SetActive(true);
                            print("Credencial not match");
                            UnityNativeToastsHelper.ShowLongToast("OTP not match. Please enter valid OTP.");
                        }
                    }
                }
            }
            else
            {
                OTPForm.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter 6 digit OTP code");
            }
        }
        else
        {
            OTPForm.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter 6 digit OTP code");
        }
    }
    public void Mpinpage()
    {
        StartCoroutine(checkoldmpin());
    }
    /// <summary>
    /// Asks the server whether this account already has an MPIN: a true status opens MPIN verify,
    /// any other status opens MPIN set, and a connection error returns to mobile login.
    /// </summary>
    IEnumerator checkoldmpin()
    {
        string bearer = PlayerPrefs.GetString("bearertoken");
        string uri = "https://staging.games-portal.example/restapi/api/v1/check-mpin";
        // A GET that carries only the Authorization header, so the server identifies the account
        // by the token and not by the mobile number.
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            //setting headers   
            request.SetRequestHeader("Authorization", bearer);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
                Mobileloginpage();
            }
            else
            {
                JSONNode node = JSON.Parse(request.downloadHandler.text);
                Debug.Log(node);
                if (node["status"].ToString() == "true")
                {
                    MobileInput.SetActive(false);
                    MPin_frgOtp.SetActive(false);
                    MPin.SetActive(false);
                    MPin_Set.SetActive(false);
                    MpinVerify.SetActive(true);
                }
                else
                {
                    MobileInput.SetActive(false);
                    MPin_frgOtp.SetActive(false);
                    MPin.SetActive(false);
                    MpinVerify.SetActive(false);
                    MPin_Set.SetActive(true);
                }

            }
        }
        // Every path reaches this line, so the loader shown by Start or otpverify is cleared once
        // the MPIN panel has been chosen.
        Loader.SetActive(false);
    }
    /// <summary>
    /// Submits the new MPIN as soon as it reaches 4 characters, the same way otpkeypress does at 6.
    /// </summary>
    public void setNewMpinkeypress()
    {
        if (inputnewpin.text.Length == 4)
        {
            StartCoroutine(NewMpin());
        }
    }
    public void SetNewMpin()
    {
        StartCoroutine(NewMpin());
    }
    /// <summary>
    /// Sends the new 4-digit MPIN with the saved token; success opens MPIN verify so the player
    /// then enters the PIN to log in, and any other status keeps the set panel with an Invalid PIN
    /// toast.
    /// </summary>
    IEnumerator NewMpin()
    {
        if (inputnewpin.text != null)
        {
            if (inputnewpin.text.Length == 4)
            {
                string bearer = PlayerPrefs.GetString("bearertoken");
                string url = "https://staging.games-portal.example/restapi/api/v1/set-mpin";
                WWWForm form = new WWWForm();
                form.AddField("mpin", inputnewpin.text);
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    //setting headers      
                    request.SetRequestHeader("Authorization", bearer);
                    yield return request.SendWebRequest();

                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        Debug.LogError(string.Format("Error: {0}", request.error));
                        UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
                    }
                    else
                    {
                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        Debug.Log(node);
                        if (node["status"].ToString() == "true")
                        {
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(false);
                            MPin.SetActive(false);
                            MPin_Set.SetActive(false);
                            MpinVerify.SetActive(true);
                        }
                        else
                        {
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(false);
                            MPin.SetActive(false);
                            MpinVerify.SetActive(false);
                            MPin_Set.SetActive(true);
                            UnityNativeToastsHelper.ShowLongToast("Invalid PIN");
                        }
                    }
                }
            }
            else
            {
                MPin_Set.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter 4 digit PIN");
            }
        }
        else
        {
            MPin_Set.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter 4 digit PIN");
        }
        Loader.SetActive(false);
    }
    public void MPinvrkeypress()
    {
        // Submits the MPIN to verify as soon as it reaches 4 characters.
        if (InputVrfPin.text.Length == 4)
        {
            StartCoroutine(MPin_vrf_frg());
        }
    }
    public void MPin_vrf()
    {
        StartCoroutine(MPin_vrf_frg());
    }
    /// <summary>
    /// Last login step: checks the 4-digit MPIN and, on a true status, caches the returned profile
    /// and balances, clears every login input and toggle, and opens the main page.
    /// </summary>
    IEnumerator MPin_vrf_frg()
    {
        if (InputVrfPin.text != null)
        {
            if (InputVrfPin.text.Length == 4)
            {
                string bearer = PlayerPrefs.GetString("bearertoken");
                string url = "https://staging.games-portal.example/restapi/api/v1/verify-mpin";
                WWWForm form = new WWWForm();
                form.AddField("mpin", InputVrfPin.text);
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    //setting headers    
                    request.SetRequestHeader("Authorization", bearer);

                    yield return request.SendWebRequest();

                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        Debug.LogError(string.Format("Error: {0}", request.error));
                        MpinVerify.SetActive(true);
                        UnityNativeToastsHelper.ShowLongToast("Network error. Please try again!");
                    }
                    else
                    {
                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        Debug.Log(node);
                        if (node["status"].ToString() == "true")
                        {
                            // These keys form the local cache; Start reads walletbalance and
                            // nickname from it on the next launch.
                            PlayerPrefs.SetString("username", node["name"].Value);
                            PlayerPrefs.SetString("nickname", node["nickname"].Value);
                            PlayerPrefs.SetString("email", node["email"].Value);
                            PlayerPrefs.SetString("userid", node["user_id"].Value);
                            PlayerPrefs.SetString("depositbalance", node["depositbalance"].Value);
                            PlayerPrefs.SetString("winningbalance", node["winningbalance"].Value);
                            PlayerPrefs.SetString("bonusamount", node["bonusamount"].Value);
                            PlayerPrefs.SetString("walletbalance", node["walletbalance"].Value);
                            PlayerPrefs.SetString("player_pic", node["profile_pic"].Value);
                            // Only the two main wallet labels are refreshed here; the Scrabble and
                            // Snake labels keep the text Start gave them.
                            walletbalancebtn.text = node["walletbalance"].Value;
                            walletbalancebtn2.text = node["walletbalance"].Value;
                            // The greeting gets a trailing comma here, while Start shows the saved
                            // nickname without one.
                            Nickname.text = node["nickname"].Value + ",";
                            nickname2.text = node["nickname"].Value + ",";
                            // Clearing the fields and toggles means that any later return to the
                            // login panels, for example after a rejected token, starts with them
                            // empty.
                            InputVrfPin.text = "";
                            otp.text = "";
                            inputnewpin.text = "";
                            Inputmpinotp.text = "";
                            mobile.text = "";
                            age.isOn = false;
                            state.isOn = false;
                            conditions.isOn = false;
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(false);
                            MPin.SetActive(false);
                            MPin_Set.SetActive(false);
                            MpinVerify.SetActive(false);
                            OTPForm.SetActive(false);
                            mainpage.SetActive(true);
                            print("Mpin is verified and true");
                        }
                        else
                        {
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(false);
                            MPin.SetActive(false);
                            MPin_Set.SetActive(false);
                            MpinVerify.SetActive(true);
                            print("Mpin is not verified and false");
                            UnityNativeToastsHelper.ShowLongToast("Mpin is not verified. Please enter 4 digit MPIN");
                        }
                    }
                }

            }
            else
            {
                MpinVerify.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter 4 digit MPIN");
            }
        }
        else
        {
            MpinVerify.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter 4 digit MPIN");

        }
        Loader.SetActive(false);
    }
    /// <summary>
    /// Shows mobile entry and hides the MPIN panel and the loader; it is called from Start when
    /// there is no token, from checkoldmpin on a network error, and after a rejected token.
    /// </summary>
    public void Mobileloginpage()
    {
        MobileInput.SetActive(true);
        MPin.SetActive(false);
        Loader.SetActive(false);
    }
    public void Sendmpinotp()
    {
        StartCoroutine(sendMPinotpmsg());
    }
    /// <summary>
    /// Starts the forgotten-MPIN path by asking the server to send an OTP to the token's account;
    /// on success the reset OTP panel replaces MPIN verify, and on failure MPIN verify stays open.
    /// </summary>
    IEnumerator sendMPinotpmsg()
    {
        string bearer = PlayerPrefs.GetString("bearertoken");
        string uri = "https://staging.games-portal.example/restapi/api/v1/forget-mpin";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            //setting headers   
            request.SetRequestHeader("Authorization", bearer);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
                MpinVerify.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Network error. Please try again!");
            }
            else
            {
                JSONNode node = JSON.Parse(request.downloadHandler.text);
                Debug.Log(node);
                if (node["status"].ToString() == "true")
                {
                    MobileInput.SetActive(false);
                    MPin_frgOtp.SetActive(true);
                    MPin.SetActive(false);
                    MPin_Set.SetActive(false);
                    MpinVerify.SetActive(false);
                }
                else
                {
                    MobileInput.SetActive(false);
                    MPin_frgOtp.SetActive(false);
                    MPin.SetActive(false);
                    MPin_Set.SetActive(false);
                    MpinVerify.SetActive(true);
                    UnityNativeToastsHelper.ShowLongToast("Something went wrong. Please try again!");
                }

            }
        }
        Loader.SetActive(false);
    }
    public void verifyMpinotpkeypress()
    {
        if (Inputmpinotp.text.Length == 6)
        {
            StartCoroutine(MPinotpverify());
        }
    }
    public void verifyMpinotp()
    {
        StartCoroutine(MPinotpverify());
    }
    /// <summary>
    /// Checks the reset OTP; success opens MPIN set, so the reset then continues through NewMpin
    /// and MPin_vrf_frg just like a first-time PIN.
    /// </summary>
    IEnumerator MPinotpverify()
    {
        if (Inputmpinotp.text != null)
        {
            if (Inputmpinotp.text.Length == 6)
            {
                string bearer = PlayerPrefs.GetString("bearertoken");
                string url = "https://staging.games-portal.example/restapi/api/v1/verify-forget-mpin";
                WWWForm form = new WWWForm();
                form.AddField("mpin_otp", Inputmpinotp.text);
                using (UnityWebRequest request = UnityWebRequest.Post(url, form))
                {
                    //setting headers    
                    request.SetRequestHeader("Authorization", bearer);
                    yield return request.SendWebRequest();

                    if (request.result == UnityWebRequest.Result.ConnectionError)
                    {
                        Debug.LogError(string.Format("Error: {0}", request.error));
                        MPin_frgOtp.SetActive(true);
                        UnityNativeToastsHelper.ShowLongToast("Something went wrong. Please try again!");
                    }
                    else
                    {
                        JSONNode node = JSON.Parse(request.downloadHandler.text);
                        Debug.Log(node);
                        if (node["status"].ToString() == "true")
                        {
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(false);
                            MPin.SetActive(false);
                            MPin_Set.SetActive(true);
                            MpinVerify.SetActive(false);
                        }
                        else
                        {
                            MobileInput.SetActive(false);
                            MPin_frgOtp.SetActive(true);
                            MPin.SetActive(false);
                            MPin_Set.SetActive(false);
                            MpinVerify.SetActive(false);
                            UnityNativeToastsHelper.ShowLongToast("Otp not match. Please enter valid OTP!");
                        }
                    }
                }
            }
            else
            {
                MPin_frgOtp.SetActive(true);
                UnityNativeToastsHelper.ShowLongToast("Please enter 6 digit OTP code");
            }

        }
        else
        {
            MPin_frgOtp.SetActive(true);
            UnityNativeToastsHelper.ShowLongToast("Please enter 6 digit OTP code");

        }
        Loader.SetActive(false);

    }
    /// <summary>
    /// Checks the toggles in the order age, state, conditions and reports only the first one that
    /// is off; with age on and state off, for example, only the state message appears. With all
    /// three on, it hides the terms panel and opens the OTP form.
    /// </summary>
    public void AcceptTearmCondition()
    {
        if (age.isOn == false)
        {
            UnityNativeToastsHelper.ShowLongToast("Please confirm that you are 18+");
            Debug.Log("Please confirm that you are 18+");
        }
        else if (state.isOn == false)
        {
            UnityNativeToastsHelper.ShowLongToast("Please confirm that you are not form Banned State");
            Debug.Log("Please confirm that you are not form Banned State");
        }
        else if (conditions.isOn == false)
        {
            UnityNativeToastsHelper.ShowLongToast("Please Accept our T&C ");
            Debug.Log("Please Accept our T&C ");
        }
        else
        {
            Tearm.SetActive(false);
            OTPForm.SetActive(true);
        }


    }

    /// <summary>
    /// Validates the saved token; a true status leads to a game dashboard or the MPIN check, and
    /// any other status wipes PlayerPrefs and returns to mobile login.
    /// </summary>
    IEnumerator checktokenvalidity()
    {
        string bearer = PlayerPrefs.GetString("bearertoken");
        string uri = "https://staging.games-portal.example/restapi/api/v1/validate-token";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            //setting headers   
            request.SetRequestHeader("Authorization", bearer);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
                Loader.SetActive(false);
                // Yielding false only hands a value to the coroutine runner; after a connection
                // error, this method opens no login panel.
                yield return false;
            }
            else
            {
                Loader.SetActive(false);
                JSONNode node = JSON.Parse(request.downloadHandler.text);

                if (node["status"].ToString() == "true")
                {
                    // The dashboard shortcut needs a saved time less than 10 seconds old: a time
                    // saved 4 seconds ago gives 4 < 10 and opens the dashboard, while one saved 15
                    // seconds ago leads to the MPIN check.
                    if (redirectmarketgamedatetime.Length != 0)
                    {
                        DateTime completedDate = DateTime.Parse(redirectmarketgamedatetime);
                        if ((DateTime.Now - completedDate).TotalSeconds < 10)
                        {
                            if (redirectmarketgame == "scrabble")
                            {
                                MobileInput.SetActive(false);
                                MPin_frgOtp.SetActive(false);
                                MPin.SetActive(false);
                                MPin_Set.SetActive(false);
                                MpinVerify.SetActive(false);
                                Scrabbledashboard.SetActive(true);
                                // After the panel is shown, the dashboard's market list is
                                // refreshed through the ScrbMarketList.scrmb instance.
                                ScrbMarketList.scrmb.Scrmrktupdatelist();
                                print("Scrabble Dashboard set deactive");
                            }

                            else if (redirectmarketgame == "snakegame")
                            {
                                MobileInput.SetActive(false);
                                MPin_frgOtp.SetActive(false);
                                MPin.SetActive(false);
                                MPin_Set.SetActive(false);
                                MpinVerify.SetActive(false);
                                Snakedashboard.SetActive(true);
                                // The Snake dashboard's market list is refreshed the same way,
                                // through SnakeMarketList.snkmb.
                                SnakeMarketList.snkmb.Snkmrktupdatelist();
                                print("Snake Dashboard set deactive");
                            }
                            else
                            {
                                // A recent redirect to a game name other than the two known ones
                                // falls back to the MPIN check.
                                Mpinpage();
                            }
                        }
                        else
                        {
                            Mpinpage();
                        }
                    }
                    else
                    {

                        Mpinpage();
                    }
                }
                else
                {
                    // DeleteAll removes every saved key, not just the token, so the cached
                    // balance, nickname and redirect values are also gone on the next Start.
                    PlayerPrefs.DeleteAll();
                    Mobileloginpage();
                    print("oK False");
                }
            }
        }
    }
}
