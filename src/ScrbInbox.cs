/*
 * Shows the player's inbox messages and unread count, then sends a request marking them read.
 * Start chains three requests that each send the stored bearer token. The first fetches the
 * message list and clones a row for each message, the second writes the unread count into
 * msg_count, and the third is the status change, which is started last so the count reflects the
 * state before marking.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class ScrbInbox : MonoBehaviour
{
    [Serializable]
    public class SMInbox
    {
        public string msg;
        public string datetime;
        public string is_read;
    }

    /// <summary>
    /// Appended in response order, one entry per message row.
    /// </summary>
    public List<SMInbox> ScrbMsg;
    public GameObject Loader;
    /// <summary>
    /// Assigned in the Inspector and activated on load, then replaced by this object's first child,
    /// which serves as the row template.
    /// </summary>
    public GameObject scrbinbox;
    public TextMeshProUGUI msg_count;

    IEnumerator Start()
    {
        // The list loads first, then the unread count, and only then are the messages marked as
        // read; the loader is hidden once the list is in.
        yield return StartCoroutine(getscrbinbox());
        yield return StartCoroutine(scrbinboxcount());
        StartCoroutine(changescrbinboxstatus());
    }

    IEnumerator getscrbinbox()
    {
        Loader.SetActive(true);

        var token = PlayerPrefs.GetString("bearertoken");
        var url = "https://staging.gameapi.example/restapi/api/v1/users-inbox?game_id=1";

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var obj = JSON.Parse(request.downloadHandler.text);
                // Rows are built only when status is true; otherwise the list stays empty and the
                // template is not destroyed.
                if (obj["status"].AsBool)
                {
                    scrbinbox.SetActive(true);
                    // Clones copy the active state of child 0, so activating the assigned object
                    // above carries over only when it is that same child.
                    scrbinbox = this.transform.GetChild(0).gameObject;
                    for (int i = 0; i < obj["data"].Count; i++)
                    {
                        var val = obj["data"][i];
                        string msg = val["message"].Value;
                        string datetime = val["created_at"].Value;
                        string is_read = val["is_read"].Value;

                        ScrbMsg.Add(new SMInbox
                        {
                            msg = msg,
                            datetime = datetime,
                            is_read = is_read
                        });
                        GameObject prefab = Instantiate(scrbinbox, this.transform);
                        prefab.transform.GetChild(0).GetComponent<TMP_Text>().text = msg;
                    }
                    // Removing the template leaves only the cloned message rows under this object.
                    Destroy(scrbinbox);
                }
            }
        }
        Loader.SetActive(false);
    }

    /// <summary>
    /// Sends a GET to the status-change endpoint; its outcome does not change anything on screen.
    /// </summary>
    IEnumerator changescrbinboxstatus()
    {
        var token = PlayerPrefs.GetString("bearertoken");
        var url = "https://staging.gameapi.example/restapi/api/v1/change-inbox-msg-status?game_id=1";

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();

            switch (request.result)
            {
                case UnityWebRequest.Result.Success:
                    break;
            }
        }
    }

    IEnumerator scrbinboxcount()
    {
        var token = PlayerPrefs.GetString("bearertoken");
        var url = "https://staging.gameapi.example/restapi/api/v1/users-inbox-count";

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var obj = JSON.Parse(request.downloadHandler.text);

                // ToString gives the node's JSON text, so only a JSON boolean true matches; a
                // quoted "true" serializes with quotes and falls through to the empty count.
                if (obj["status"].ToString() == "true")
                {
                    var unread_count = obj["unread_count"].Value;
                    msg_count.text = unread_count;
                }
                else
                {
                    msg_count.text = "";
                }
            }
        }
        // Hides the loader again after the count request, whether or not that request succeeded.
        Loader.SetActive(false);
    }
}
