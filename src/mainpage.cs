/*
 * Drives the main page: on Start it asks the server which profile field is still required and,
 * separately, fetches the unread inbox count. A required name, nickname or email opens a popup
 * whose input UpdateRequiredField checks and UpdateNow posts back, while bank opens the bank
 * details panel. Without that status on Android, the app version is checked against the server's
 * and an update prompt may appear. requiredtextfield, set by CheckForPopup, decides validation and
 * the posted field, so the check must finish before the popup is submitted. MainPageRefresh
 * reloads nickname and wallet balance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UnityEngine.iOS;
using NativeCameraNamespace;
using System.Security.Policy;
using UnityEngine.Networking;
using System;
using SimpleJSON;
using System.Text.RegularExpressions;
using System.Collections;
using UnityNative.Toasts.Example;

public class mainpage : MonoBehaviour
{
    public SideMenuPanel SideMenuPanel;
    string jsonData;
    string bearertoken;
    public GameObject fieldpopup, ralraviapanel;
    public GameObject BankDetails, emailss, amountss, ButtonSaveDetail;
    public TextMeshProUGUI headerfield, subheaderfield;
    [SerializeField] TMP_InputField popinput;
    public string requiredtextfield;
    public GameObject ButtonUpdatprofile, ButtonAppUpdate;
    public GameObject Loader;
    public string appdownloadablelink;
    public TextMeshProUGUI WalletAmount, playernickname, msg_count;
    void Start()
    {
        StartCoroutine(CheckForPopup());
        StartCoroutine(bazinboxcount());
    }
    /// <summary>
    /// Shows the loader during the request and hides it afterwards, on success or failure; a failed
    /// request only shows a network error toast.
    /// </summary>
    IEnumerator CheckForPopup()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string uri = RootBazConstants.baseurl + "required-user-profile-fields";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success )
            {
                Debug.Log("Network error, Please try again!=");
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
            }
            else
            {
                JSONNode userdetail = JSON.Parse(request.downloadHandler.text);
                // The serialized status node must read true for the required-field branch; any
                // other status leads to the version check, on Android only.
                if (userdetail["status"].ToString() == "true")
                {
                    string requiredfield = userdetail["required_field"].Value;
                    requiredtextfield = requiredfield;
                    Debug.Log("requiredfield=" + requiredfield);

                    if (requiredfield == "name" )
                    {
                        fieldpopup.SetActive(true);
                        headerfield.text = "Buddy, your name is special to us";
                        subheaderfield.text= "Hey, may I know your name?";
                    }
                    if (requiredfield == "nickname")
                    {
                        fieldpopup.SetActive(true);
                        headerfield.text = "Nicknames are special";
                        subheaderfield.text = "Hey, may I know your nickname?";
                    }
                    if (requiredfield == "email")
                    {
                        fieldpopup.SetActive(true);
                        headerfield.text = "Let’s get in connect with email.";
                        subheaderfield.text = "Hey, may I have your email?";
                    }
                    // Bank shows the bank details panel with its email and amount parts hidden and
                    // the save button shown, instead of the text popup.
                    if (requiredfield == "bank")
                    {
                        BankDetails.SetActive(true);
                        emailss.SetActive(false);
                        amountss.SetActive(false);
                        ButtonSaveDetail.SetActive(true);
                        Debug.Log("FillFromPopup call from Mainpage");
                    }
                    
                }
                
                else if ( Application.platform == RuntimePlatform.Android ) {

                    string versionname = Application.version;
                    // Compared part by part (major, minor, ...), each part counting as a number.
                    string[] versionnumber = versionname.Split('.');
                    string[] serverparts = userdetail["appversion"]["version"].Value.Split('.');
                    long serverversion = 0, mobileversion = 0;
                    // Each part takes a slot of four decimal digits in one number; missing parts
                    // count as 0 and parts past the fourth are ignored. App 1.2 gives
                    // 1000200000000 and server 1.10 gives 1001000000000, so the server is newer
                    // and the prompt shows, whereas a text compare would rank 1.2 higher.
                    for (int i = 0; i < 4; i++)
                    {
                        serverversion = serverversion * 10000 + (i < serverparts.Length ? Convert.ToInt64(serverparts[i]) : 0);
                        mobileversion = mobileversion * 10000 + (i < versionnumber.Length ? Convert.ToInt64(versionnumber[i]) : 0);
                    }
                    if (serverversion > mobileversion) {

                        // The download link is kept so btnUpdateApp can open it, and the popup's
                        // profile button is swapped for the update button.
                        appdownloadablelink = userdetail["appversion"]["apk_path"].Value;
                        fieldpopup.SetActive(true);
                        headerfield.text = "Please Update your App";
                        subheaderfield.text = "New Feature Added Check now By Updating Ralravia App";
                        ButtonAppUpdate.SetActive(true);
                        ButtonUpdatprofile.SetActive(false);
                    }
                }
            }
        }
        Loader.SetActive(false);
    }
    public void MainPageRefresh()
    {
        StartCoroutine(getuserprofile());
    }
    IEnumerator getuserprofile()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string uri = RootBazConstants.baseurl + "get-user-profile";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                // Only the data object is read; nickname and wallet balance are shown as the raw
                // strings the server sends.
                JSONNode userdetails = JSON.Parse(request.downloadHandler.text)["data"];
                Debug.Log(userdetails);
                playernickname.text = userdetails["nick_name"].Value;
                WalletAmount.text = userdetails["wallet_balance"].Value;
            }
        }
        Loader.SetActive(false);
    }
    /// <summary>
    /// Opens the link saved by the version check and restores the popup's normal button state
    /// before hiding it.
    /// </summary>
    public void btnUpdateApp() {

        Application.OpenURL(appdownloadablelink);
        ButtonAppUpdate.SetActive(false);
        ButtonUpdatprofile.SetActive(true);
        fieldpopup.SetActive(false);
    }
    /// <summary>
    /// Validation depends on requiredtextfield: name and nickname need at least two characters, and
    /// email must match the pattern. Any other value, such as bank or an empty string, leaves valid
    /// false, so the toast shows an empty warning.
    /// </summary>
    public void UpdateRequiredField()
    {
        Debug.Log("requiredfield=" + requiredtextfield);
        Debug.Log("popinput=" + popinput.text);
        bool valid = false;
        string fieldwarndata = "";
        if (requiredtextfield == "name" || requiredtextfield == "nickname")
        {
            if (popinput.text != null )
            {

                // So Al passes and A fails; the length counts every character, including spaces.
                if (popinput.text.Length >= 2)
                {

                    valid = true;
                }
                else
                {
                    fieldwarndata = " Enter valid input field";
                    valid = false;
                }
            }
            else
            {
                fieldwarndata = " Enter valid input field";
                valid = false;
            }
        }
        if (requiredtextfield == "email")
        {
            string emailpattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
            string email = popinput.text;
            if (Regex.Match(email, emailpattern).Success)
            {
                valid = true;
            }
            else
            {
                fieldwarndata = " Enter valid email Id ";
                valid = false;
            }

        }
        if (valid)
        {

            StartCoroutine(UpdateNow());
        }
        else {

            UnityNativeToastsHelper.ShowLongToast(fieldwarndata);
        }
    }
    /// <summary>
    /// Posts the popup input under the server key for the required field: name as name, nickname as
    /// nick_name, email as email; any other value posts an empty form.
    /// </summary>
    IEnumerator UpdateNow()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string uri = RootBazConstants.baseurl + "update-required-user-profile-fields";
        WWWForm form = new WWWForm();
        if (requiredtextfield=="name")
        {
            form.AddField("name", popinput.text);
        } else if (requiredtextfield == "nickname")
        {
            form.AddField("nick_name", popinput.text);
        } else if (requiredtextfield == "email")
        {
            form.AddField("email", popinput.text);
        }
        
        using (UnityWebRequest request = UnityWebRequest.Post(uri, form))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            // Only a connection error counts as a network failure; other results have their body
            // parsed, and anything but a true status shows a server error toast.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");
            }
            else {
                Debug.Log("downloadHandler=" + request.downloadHandler.text);
                JSONNode jsonresponse = JSON.Parse(request.downloadHandler.text);
                if (jsonresponse["status"].ToString() == "true")
                {
                    fieldpopup.SetActive(false);
                    UnityNativeToastsHelper.ShowLongToast(requiredtextfield+" Updated ");
                }
                else
                {
                    UnityNativeToastsHelper.ShowLongToast(" Server Error ");
                }
            }
        }
        Loader.SetActive(false);
    }
    /// <summary>
    /// Clears the token, then removes every PlayerPrefs key, including the userid, nickname and
    /// market id that other screens read.
    /// </summary>
    public void UserLogout()
    {

        PlayerPrefs.SetString("bearertoken", "");
        PlayerPrefs.DeleteAll();
       
    }
    IEnumerator Logout()
    {
        LoginForm loginForm = new LoginForm();
        PlayerPrefs.SetString("bearertoken", "");
        loginForm.MobileInput.SetActive(true);
        yield return 0;
    }
    public void SidePanelAnim()
    {
        SideMenuPanel.playanimation();
    }
    IEnumerator bazinboxcount()
    {
        string bearertoken = PlayerPrefs.GetString("bearertoken");

        string uri = RootBazConstants.baseurl + "users-inbox-count";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            // A connection error leaves the count label unchanged, and a response whose status is
            // not true sets it to 0.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
            }
            else
            {
                JSONNode jsonresponse = JSON.Parse(request.downloadHandler.text);
                if (jsonresponse["status"].ToString() == "true")
                {
                    string unreadcount = jsonresponse["unread_count"].Value;
                    msg_count.text = unreadcount;
                }
                else
                {
                    msg_count.text = "0";
                }
            }
        }
    }
    
}
