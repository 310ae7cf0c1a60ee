// Stands in for the unity-webview plug-in (WebViewObject, a native browser view): a plain
// stand-in. LoadURL fetches the page through UnityWebRequest and reports it to the callbacks on the
// main loop: started, then ld with the URL, or httpErr with the HTTP status code, or err with the
// connection error. There is no renderer and no script engine, so EvaluateJS only logs the script.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    private Callback onJS, onError, onHttpError, onLoaded, onStarted, onHooked;
    private bool visibility;
    private int marginLeft, marginTop, marginRight, marginBottom;
    private bool marginsRelative;
    private int textZoom = 100;
    private int loadSerial;   // a newer LoadURL abandons the page still loading

    public void Init(Callback cb = null, Callback err = null, Callback httpErr = null, Callback ld = null,
        Callback started = null, Callback hooked = null)
    {
        onJS = cb; onError = err; onHttpError = httpErr; onLoaded = ld; onStarted = started; onHooked = hooked;
    }

    public void LoadURL(string url)
    {
        StartCoroutine(Load(url, ++loadSerial));
    }

    private IEnumerator Load(string url, int serial)
    {
        onStarted?.Invoke(url);
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (serial != loadSerial) yield break;
            if (request.result == UnityWebRequest.Result.Success) onLoaded?.Invoke(url);
            else if (request.result == UnityWebRequest.Result.ProtocolError) onHttpError?.Invoke(request.responseCode.ToString());
            else onError?.Invoke(request.error);
        }
    }

    public void EvaluateJS(string js)
    {
        Debug.Log("WebViewObject.EvaluateJS: " + js);
    }

    public void SetMargins(int left, int top, int right, int bottom, bool relative = false)
    {
        marginLeft = left; marginTop = top; marginRight = right; marginBottom = bottom; marginsRelative = relative;
    }

    public void SetTextZoom(int zoom) { textZoom = zoom; }

    public void SetVisibility(bool visible) { visibility = visible; }

    public bool GetVisibility() { return visibility; }

    // The stand-in's requests carry no cookies, so there are none to clear.
    public void ClearCookies() { Debug.Log("WebViewObject.ClearCookies"); }
}
