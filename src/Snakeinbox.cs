/*
 * Shows the snake game's inbox. Start runs three requests, each sending the stored bearer token:
 * the message list, the unread count and a call that changes message status. The list request
 * clones this object's first child once per message, puts the message text in it and records
 * message, time and read flag in SnkMsg. The count request writes the unread count to msg_count or
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SnakeInbox : MonoBehaviour
{
    public GameObject Loader, snkinbox;
    public TextMeshProUGUI msg_count;
    /// <summary>
    /// One entry per message, appended on each load.
    /// </summary>
    public List<SMInbox> SnkMsg;
    IEnumerator Start()
    {
        // The list loads first, then the unread count, and only then are the messages marked as
        // read, so the list and the count show them as they were before this visit.
        yield return StartCoroutine(getsnkinbox());
        yield return StartCoroutine(snkinboxcount());
        StartCoroutine(changesnkinboxstatus());
    }

    IEnumerator getsnkinbox()
    {
        Loader.SetActive(true);
        string token = PlayerPrefs.GetString("bearertoken");

        string uri = "https://staging.gamesite.example/restapi/api/v1/users-inbox?game_id=2";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {

            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError($"Error: {request.error}");
            }
            else
            {
                var data = JSON.Parse(request.downloadHandler.text);
                print("snake msg"+data.ToString());
                // Rows are built only when status reads as true; otherwise the assigned object and
                // the template are left as they are.
                if (data["status"].AsBool)
                {
                  
                    snkinbox.SetActive(true);
                    // The assigned object is shown first; the field is then pointed at this
                    // object's first child, which serves as the row template and is destroyed
                    // after the loop, so the field stops referring to the assigned object.
                    snkinbox = transform.GetChild(0).gameObject;
                    for (int i = 0; i < data["data"].Count; i++)
                    {
                        var innerData = data["data"][i];

                        string msg = innerData["message"].Value;
                        string datetime = innerData["created_at"].Value;
                        string is_read = innerData["is_read"].Value;

                        SnkMsg.Add(new SMInbox()
                        {
                            msg = msg,
                            datetime = datetime,
                            is_read = is_read,

                        });
                        // Each clone's first child must hold a TMP_Text; only the message is
                        // shown, while created_at and is_read are kept in SnkMsg alone.
                        TMP_Text messageText = Instantiate(snkinbox, transform).transform.GetChild(0).GetComponent<TMP_Text>();
                        messageText.text = msg;
                    }
                    Destroy(snkinbox);
                }
            }
        }
        // Both getsnkinbox and snkinboxcount hide the loader; Start runs them one after the other.
        Loader.SetActive(false);
    }
    IEnumerator changesnkinboxstatus()
    {
        string token = PlayerPrefs.GetString("bearertoken");

        string uri = "https://staging.gamesite.example/restapi/api/v1/change-inbox-msg-status?game_id=2";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {

            request.SetRequestHeader("Authorization", token);
            // The reply is not read; the using block disposes the request once it has been
            // answered.
            yield return request.SendWebRequest();
        }
    }
    IEnumerator snkinboxcount()
    {
        string token = PlayerPrefs.GetString("bearertoken");

        string uri = "https://staging.gamesite.example/restapi/api/v1/users-inbox-count";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {

            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.ConnectionError)
            {
                var data = JSON.Parse(request.downloadHandler.text);
                // ToString yields the node's JSON text, so only a JSON boolean true shows the
                // count, e.g. an unread_count of 3 appears as "3".
                if (data["status"].ToString() == "true")
                {
                    var count = data["unread_count"].Value;
                    msg_count.text = count;
                }
                else
                {
                    // Any other status clears the label; a connection error leaves its previous
                    // text.
                    msg_count.text = "";
                }
            }
        }
        Loader.SetActive(false);
    }

    /// <summary>
    /// Serializable so the inspector lists each message; all fields are raw reply strings.
    /// </summary>
    [Serializable]
    public class SMInbox
    {
        public string msg;
        public string datetime;
        public string is_read;
    }
}
