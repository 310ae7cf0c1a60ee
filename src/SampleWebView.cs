/*
 * Opens an in-app web view for paying a typed amount. clickonbuttonpay requires a non-empty
 * amount, shows the payment panel and starts OpenWebView. OpenWebView builds a payment address
 * from the amount and the stored userid, creates a WebViewObject, wires its callbacks and loads
 * the page. When a loaded page equals the payment base plus "success", the load callback calls
 * WebClose and hides the panel. The static swb points to whichever instance ran Awake last.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System;
using TMPro;

public class SampleWebView : MonoBehaviour

{
    public static SampleWebView swb;
    public string Url;
    public Text status;
    private WebViewObject webViewObject;
    public GameObject RazorPayPaymentPanel, Loader;
    public TMP_InputField payableamount;

    void Awake()
    {
        swb = this;
    }

    public void webviewdisplay()
    {
        StartCoroutine(OpenWebView());
    }
    public void WebClose()
    {
        webViewObject.ClearCookies();
        payableamount.text = "";
        Destroy(webViewObject.gameObject);
        webViewObject.SetVisibility(false);
    }
    /// <summary>
    /// Shows the loader until loading has been requested; it is hidden at the end of this
    /// coroutine, not when the page finishes loading.
    /// </summary>
    IEnumerator OpenWebView()
    {
        Loader.SetActive(true);
        string userid = PlayerPrefs.GetString("userid");
        // The amount and userid are joined into the query as plain text, so an amount of 500 gives
        // pay?amount=500&userid= followed by the stored id.
        Url = RootBazConstants.paymenturl + "pay?amount=" + payableamount.text + "&userid=" + userid;
        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        webViewObject.Init(
            cb: (msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
                // Messages, errors and HTTP errors all show in the status text and replay its
                // Animation, so status needs that component.
                status.text = msg;
                status.GetComponent<Animation>().Play();
            },
            err: (msg) =>
            {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
                status.text = msg;
                status.GetComponent<Animation>().Play();
            },
            httpErr: (msg) =>
            {
                Debug.Log(string.Format("CallOnHttpError[{0}]", msg));
                status.text = msg;
                status.GetComponent<Animation>().Play();
            },
            started: (msg) =>
            {
                Debug.Log(string.Format("CallOnStarted[{0}]", msg));
            },
            hooked: (msg) =>
            {
                Debug.Log(string.Format("CallOnHooked[{0}]", msg));
            },
            ld: (msg) =>
            {
                // Compared by exact string match, so a success address with any query string or
                // trailing slash does not close the view.
                string successUrl = RootBazConstants.paymenturl + "success";
                if (msg == successUrl)
                {
                    WebClose();
                    RazorPayPaymentPanel.SetActive(false);
                }
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                webViewObject.EvaluateJS("Unity.call('ua=' + navigator.userAgent)");
            }
        );

        webViewObject.SetMargins(5, 150, 5, 50,false);
        webViewObject.SetTextZoom(100);  // android only. cf. https://stackoverflow.com/questions/21647641/android-webview-set-font-size-string
        webViewObject.SetVisibility(true);

        if (Url.StartsWith("https"))
        {
            // Only spaces are escaped before loading.
            webViewObject.LoadURL(Url.Replace(" ", "%20"));
        }
        else
        {
            string[] exts = new string[] { ".jpg", ".js", ".html"  };
            foreach (string ext in exts)
            {
                // Each extension is swapped in for .html, so page.html is fetched as page.jpg,
                // page.js, then page.html; .html comes last because the loop loads it and stops
                // there.
                string url = Url.Replace(".html", ext);
                string src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
                string dst = System.IO.Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                // A streaming assets path holding a scheme, as on Android, cannot be read with
                // file APIs, so it is fetched with UnityWebRequest instead.
                if (src.Contains("://"))
                {  // for Android
                    var unityWebRequest = UnityWebRequest.Get(src);
                    yield return unityWebRequest.SendWebRequest();
                    result = unityWebRequest.downloadHandler.data;
                }
                else
                {
                    result = System.IO.File.ReadAllBytes(src);
                }
                System.IO.File.WriteAllBytes(dst, result);
                if (ext == ".html")
                {
                    webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }

        Loader.SetActive(false);
    }

    public void getamount(string amount)
    {
        payableamount.text= amount;
        Debug.Log("amount" + amount);
    }
    public void clickonbuttonpay()
    {
        if(payableamount.text != "")
        {
            RazorPayPaymentPanel.SetActive(true);
            webviewdisplay();
        }
        else
        {
            UnityNative.Toasts.Example.UnityNativeToastsHelper.ShowLongToast("Please Enter Amount");
            print("Please Enter Amount");
        }
        Debug.Log("amountbutton click" + payableamount.text);
    }
}
