/*
 * Fetches the avatar list from the portal API, builds one button per avatar by cloning this
 * object's first child, and posts the chosen avatar back when a button is pressed. Start launches
 * the fetch. Each clone gets its index through AddAvtarListener, ItemClicked maps that index to an
 * id through MasterAvatarList, and postuseravatar sends that id. Images load in their own
 * coroutines, so buttons can appear before their pictures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityNative.Toasts.Example;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;
using TMPro;


public class Avtardefaultlist : MonoBehaviour
{   
    /// <summary>
    /// Filled in response order, so its positions match the indexes handed to the buttons only if
    /// the list starts empty.
    /// </summary>
    public List<AvatarList> MasterAvatarList;
    [System.Serializable]
    public class AvatarList
    {
        public string id;
        public string avatar_path;
    }

    void Start()
    {
        StartCoroutine(loadavatarlist());
    }

    IEnumerator loadavatarlist()
    {
        // The stored token is sent as the whole Authorization header value, exactly as kept in
        // PlayerPrefs.
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/avatar-list";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            // Only a connection error is caught here; any other result, an HTTP error included,
            // goes on to be parsed.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                JSONNode N = JSON.Parse(request.downloadHandler.text);

                Debug.Log(N["data"]);


                // The first child is the template: it is cloned once per entry and destroyed after
                // the loop, so an empty data array leaves no buttons.
                GameObject template = transform.GetChild(0).gameObject;
                for (int i = 0; i < N["data"].Count; i++)
                {
                    var avatarliststructure = N["data"][i];
                    JSONNode avatarid = avatarliststructure["id"].Value;
                    string avatarimage = avatarliststructure["avatar_path"].Value;
                    MasterAvatarList.Add(new AvatarList()
                    {

                        id = avatarid,
                        avatar_path = avatarimage
                    });

                    
                    GameObject g = Instantiate(template, transform);
                    
                    // An empty path keeps whatever picture the template already had.
                    if (avatarimage != "")
                    {
                        StartCoroutine(loadimage(avatarimage, g));


                    }

                    // The index is passed by value into the listener, so each button keeps its own
                    // i rather than the loop's final value.
                    g.GetComponent<Button>().AddAvtarListener(i, ItemClicked);
                }
                Destroy(template);
            }
        }
    }
    void ItemClicked(int itemIndex)
    {
       
        Debug.Log("------------item " +itemIndex.ToString() + " clicked---------------");
        var id = MasterAvatarList[itemIndex].id;
        Debug.Log("avaterid"+ id);       
        StartCoroutine(postuseravatar(id));
        

        
    }

    IEnumerator postuseravatar(string avatarid)
    {
        
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/update-user-avatar";

        WWWForm form = new WWWForm();
        form.AddField("avatar_id", avatarid);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", bearertoken);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));

            }

            else
            {
                JSONNode N = JSON.Parse(request.downloadHandler.text);
                var status = N["status"].ToString();

                Debug.Log(N);

                // Success means the status node's text form is exactly true; anything else shows
                // the invalid-field toast.
                if (status == "true")
                {
                    
                    UnityNativeToastsHelper.ShowLongToast("Avatar set successfully.");
                   
                }
                else
                {

                    UnityNativeToastsHelper.ShowLongToast("Please update valid field.");
                    Debug.Log("Profile panel Detail is not active");
                }

            }
        }
    }
    IEnumerator loadimage(string imgurl, GameObject g)
    {
        // This is the clone's own object, whose Image receives a sprite spanning the whole
        // texture, centred, at 100 pixels per unit.
        GameObject image = g.transform.GetComponent<Image>().gameObject;
        WWW www = new WWW(imgurl);
        yield return www;
        Texture2D texture = www.texture;
        www.Dispose();
        image.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);




    }







}
