/*
 * Fetches the signed-in user's profile from the portal API and shows it: six text fields from the
 * data node, then the profile picture as a sprite. Start and refreshstart launch the same
 * coroutine, and getuserprofilestart waits for loadimage before hiding Loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using TMPro;
using UnityEngine.UI;


public class GetUserProfile : MonoBehaviour
{
    public TextMeshProUGUI pname;
    public TextMeshProUGUI pplayernickname;
    public TextMeshProUGUI pplayerdob;
    public TextMeshProUGUI pplayermobile;
    public TextMeshProUGUI pplayeremail;
    public TextMeshProUGUI pplayercity;
    public Image defaultuseravtarimg;
    public static GetUserProfile GUP;
    public GameObject Loader;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(getuserprofilestart());
    }

    public void refreshstart()
    {
        StartCoroutine(getuserprofilestart());
    }


    IEnumerator getuserprofilestart()
    {
        Loader.SetActive(true);
        System.Threading.Thread.Sleep(500);

      
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameportal.example/restapi/api/v1/get-user-profile";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            // Any non-success result is only logged, leaving the fields as they were.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                // Only the data object is kept, so each field below reads a key inside it.
                JSONNode N =JSON.Parse(request.downloadHandler.text)["data"];

                Debug.Log("Okkkkk");
                Debug.Log(N);
                pname.text = N["name"].Value;
                pplayernickname.text = N["nick_name"].Value;
                pplayerdob.text = N["dob"].Value;
                pplayermobile.text = N["mobile"].Value;
                pplayercity.text = N["city_name"].Value;
                pplayeremail.text = N["email"].Value;

                string imagepath = N["profile_pic"].Value;
               
                // Waiting here keeps Loader on until the picture is set; loadimage also toggles
                // Loader itself.
                yield return StartCoroutine(loadimage(imagepath));

                
            }


        }
        // Hidden on both paths, after the using block has disposed the request.
        Loader.SetActive(false);
    }


    IEnumerator loadimage(string imageurl)
    {
        Loader.SetActive(true);
        WWW www = new WWW(imageurl);
        yield return www;
        Texture2D texture = www.texture;
        www.Dispose();
        // The sprite covers the whole downloaded texture, centred, at 100 pixels per unit.
        defaultuseravtarimg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        Loader.SetActive(false);
    }

 

}
