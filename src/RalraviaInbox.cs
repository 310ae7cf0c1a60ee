/*
 * Shows the user's inbox from the portal API as a list built from this object's first child, then
 * tells the server the messages were seen, and separately fetches the unread count for a label.
 * Start runs getinbox to completion before changeinboxstatus. ScrbMsg keeps each message's text,
 * time and read flag in response order, while only the text reaches the UI clones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityNative.Toasts.Example;
using SimpleJSON;
using TMPro;
using UnityEngine.Networking;


public class RalraviaInbox : MonoBehaviour
{

    /// <summary>
    /// One inbox entry as returned by the API, with the read flag kept as text.
    /// </summary>
    [System.Serializable]
    public class bazInbox
    {
        public string msg;
        public string datetime;
        public string is_read;
    }
    public static RalraviaInbox bzinbox;
    public GameObject Loader;
    public GameObject ralraviainbox;
    [SerializeField]
    private TextMeshProUGUI msg_count;
    public List<bazInbox> ScrbMsg;

    IEnumerator Start()
    {  
        // The messages are marked read only once the list has been fetched.
        yield return StartCoroutine(getinbox());
        StartCoroutine(changeinboxstatus());
    }
    IEnumerator getinbox()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/users-inbox";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                JSONNode N = JSON.Parse(request.downloadHandler.text);
                // Nothing is built unless status parses as true.
                if (N["status"].AsBool)
                {
                    // The assigned object is switched on first, then the field is repointed to the
                    // first child, which serves as the template for every clone and is destroyed
                    // after the loop.
                    ralraviainbox.SetActive(true);  
                    ralraviainbox = transform.GetChild(0).gameObject;
                    for (int i = 0; i < N["data"].Count; i++)
                    {
                        var msgcontent = N["data"][i];
                        string message = msgcontent["message"].Value;
                        string date = msgcontent["created_at"].Value;
                        string readmsg = msgcontent["is_read"].Value;
                        ScrbMsg.Add(new bazInbox()
                        {

                           msg = message,
                           datetime = date,
                           is_read = readmsg,
                        });
                        GameObject g = Instantiate(ralraviainbox, transform);
                        // Each clone shows only the message text, in its own first child's
                        // TMP_Text.
                        g.transform.GetChild(0).gameObject.GetComponent<TMP_Text>().text = message;
                    }
                   Destroy(ralraviainbox);
                }
            }
        }
        // Loader is hidden whether or not the list was built.
        Loader.SetActive(false);
    }

    /// <summary>
    /// The reply is neither checked nor read.
    /// </summary>
    IEnumerator changeinboxstatus()
    {
        
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/change-inbox-msg-status";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

        }

    }
    public void ralraviainboxcount()
    {
        StartCoroutine(bazinboxcount());
    }
    IEnumerator bazinboxcount()
    {
        
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/users-inbox-count";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            // Any result except a connection error is parsed, so a connection error leaves the
            // label unchanged.
            if (request.result != UnityWebRequest.Result.ConnectionError)
            {
                JSONNode N = JSON.Parse(request.downloadHandler.text);
                
                // A status whose text form is true shows unread_count; any other status shows 0.
                if (N["status"].ToString() == "true")
                {
                    string msgcount = N["unread_count"].Value;
                    msg_count.text = msgcount;
                }
                else
                {
                    msg_count.text = "0";
                }
            }

        }



    }

}
