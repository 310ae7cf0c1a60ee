/*
 * Drives the bank withdrawal panel: it loads saved bank details into the input fields, saves edits
 * back to the portal API, and validates and submits a withdrawal request. Getbankdetail switches
 * the panel into withdrawal mode, prefills email and amount from PlayerPrefs and starts the fetch;
 * Savebankdetail and bankWithDrawal post the form. Each network coroutine shows Loader while it
 * runs and hides it when done, and all of them read the bearer token from PlayerPrefs. The
 * withdrawable limit is the stored winning balance rounded down to a whole number.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityNative.Toasts.Example;
using UnityEngine.Networking;

public class Bankdetails : MonoBehaviour
{
    public GameObject Loader;
    public static Bankdetails bst;
    public GameObject ButtonWithdraw;
    public GameObject ButtonSaveDetail;
    public GameObject emailss;
    public GameObject amountss;
    public GameObject withdraw_details;

    [SerializeField]
    private TMP_InputField holdername;
    [SerializeField]
    private TMP_InputField acountnumber;
    [SerializeField]
    private TMP_InputField ifsccode;
    [SerializeField]
    private TMP_InputField email;
    [SerializeField]
    private TMP_InputField amount;



    /// <summary>
    /// Hides the save button and shows the withdraw button with the email and amount rows, before
    /// the fetch fills the bank fields.
    /// </summary>
    public void Getbankdetail()
    {
        ButtonSaveDetail.SetActive(false);
        ButtonWithdraw.SetActive(true);
        emailss.SetActive(true);
        amountss.SetActive(true);
        email.text = PlayerPrefs.GetString("email");
        // The balance is stored as text and floored, so a stored 250.75 prefills 250.
        long balance = System.Convert.ToInt64(System.Math.Floor(System.Convert.ToDouble(PlayerPrefs.GetString("winningbalance"))));
        amount.text = balance.ToString() ;
        StartCoroutine(GetBankDetails());
        Debug.Log("Data save Bank details");
    }

    /// <summary>
    /// Only logs whether the typed amount fits within the floored balance; it changes no state.
    /// </summary>
    public void Getuserinput()
    {
        double withdrawAmount = System.Convert.ToDouble(amount.text);
        if (System.Convert.ToInt64(System.Math.Floor(System.Convert.ToDouble(PlayerPrefs.GetString("winningbalance")))) < withdrawAmount)
        {
 
            Debug.Log("can not  Withdrawl Amount=" + withdrawAmount.ToString());
            return;
        }
        Debug.Log("can Withdrawl Amount=" + withdrawAmount.ToString());
    }

    /// <summary>
    /// Posts whatever the three bank fields currently hold, with no checks of its own.
    /// </summary>
    public void Savebankdetail()
    {
        StartCoroutine(UpdateBankDetails());
        
        Debug.Log("Data save Bank details");
    }

    public void bankWithDrawal()
    {
        

        // Later checks overwrite val, so the request is also gated on msg staying empty: any
        // failed check blocks it, and the toast shows the last message set.
        bool val = false;
        string msg = "";

        if (holdername.text == "")
        {
            msg = " Enter account holder name";
            val = false;
        }
        else if (acountnumber.text == "")
        {
            msg = " Enter account number";
            val = false;
        }
        else if (ifsccode.text == "")
        {
            msg = " Enter ifsc code";
            val = false;
        }

        if (email.text != "")
        {
            string mailid = email.text;

            if (new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$").Match(mailid).Success)
            {
                val = true;
            }
            else
            {
                msg = " Enter valid email Id ";
                val = false;
            }
        }
        else
        {
            msg = " Enter email id";
            val = false;
        }

        if (amount.text == "")
        {
            msg = " Enter withdrowl amount ";
            val = false;
        }
        else
        {
            double withdrawAmount = System.Convert.ToDouble(amount.text);
            // The typed amount is compared with the floored balance: with 250.75 stored, 250 is
            // allowed but 250.5 is too high.
            if (System.Convert.ToInt64(System.Math.Floor(System.Convert.ToDouble(PlayerPrefs.GetString("winningbalance")))) < withdrawAmount)
            {
                msg = " Withdrowl amount is to high ";
                val = false;
            }
            else
            {
                val = true;
            }
        }

        if (val && msg == "")
        {

            StartCoroutine(WithdrowlAmount());

           
            
        }
        else
        {
            UnityNativeToastsHelper.ShowLongToast(msg);
        }
       
    }


    IEnumerator GetBankDetails()
    {
        // Loader stays visible for the whole round trip, parsing included, and is hidden at the
        // end whatever the result.
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/get-user-bank-details";

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);

            yield return request.SendWebRequest();

            // Only a connection error gets the network toast; other results are parsed as the
            // reply.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");

            }

            else
            {
                Debug.Log("downloadHandler=" + request.downloadHandler.text);
                var N = JSON.Parse(request.downloadHandler.text);
                var status = N["status"].ToString();
                // The three fields are filled only when the reply's status is true; otherwise they
                // keep what they held.
                if (status == "true")
                {
                    
                    holdername.text = N["data"]["holder_name"].Value;
                    acountnumber.text = N["data"]["account_number"].Value;
                    ifsccode.text = N["data"]["ifsc_code"].Value;
                    
                }

            }
        }
        // Reached after the using block has disposed the request, on both paths.
        Loader.SetActive(false);

    }

    IEnumerator UpdateBankDetails()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/save-user-bank-details";

        WWWForm form = new WWWForm();
        form.AddField("holder_name", holdername.text);
        form.AddField("account_number", acountnumber.text);
        form.AddField("ifsc_code", ifsccode.text);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", bearertoken);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");

            }

            else
            {
                Debug.Log("downloadHandler=" + request.downloadHandler.text);
                var N = JSON.Parse(request.downloadHandler.text);
                var status = N["status"].ToString();

                // On success the save button and the withdraw details panel are hidden; on failure
                // the server's message is shown as a toast.
                if (status == "true")
                {
                    ButtonSaveDetail.SetActive(false);
                    string msg = " Bank Details Sucessfully Updated ";
                    withdraw_details.SetActive(false);
                    UnityNativeToastsHelper.ShowLongToast(msg);
                }
                else
                {
                    string msg = N["message"].Value;
                    Debug.Log("msg desplay" + msg);
                    UnityNativeToastsHelper.ShowLongToast(msg);


                }
            }

        }
        Loader.SetActive(false);
    }

    IEnumerator WithdrowlAmount()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/widthdraw-amount";

        // Posts the bank fields together with email and amount exactly as typed, after
        // bankWithDrawal has checked them.
        WWWForm form = new WWWForm();
        form.AddField("holder_name", holdername.text);
        form.AddField("account_number", acountnumber.text);
        form.AddField("ifsc_code", ifsccode.text);
        form.AddField("email", email.text);
        form.AddField("withdrawal_amount", amount.text);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", bearertoken);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                UnityNativeToastsHelper.ShowLongToast("Network error, Please try again!");

            }

            else
            {
                var N = JSON.Parse(request.downloadHandler.text);
                var status = N["status"].ToString();
                // Success closes the withdraw details panel; any other status shows the server's
                // message.
                if (status == "true")
                {
                    
                    string msg = "Amount is under process and it will be cradited in your A/c";
                    withdraw_details.SetActive(false);
                    UnityNativeToastsHelper.ShowLongToast(msg);
                }
                else
                {
                    string msg = N["message"].Value;
                    Debug.Log("msg desplay" + msg);
                    UnityNativeToastsHelper.ShowLongToast(msg);


                }
            }

        }
        Loader.SetActive(false);

    }



}
