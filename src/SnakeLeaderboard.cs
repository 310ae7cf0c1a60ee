/*
 * Builds a leaderboard screen for one snake market. Start shows the stored nickname and starts two
 * downloads: the player's own picture and the leaderboard, requested with the stored bearer token
 * and active market id. When the reply's status is true, the player's rank and score fill the
 * header. Each ranker is then recorded in SnkLeaderBoardList and shown as a clone of this object's
 * first child, with its icons loaded by separate coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Snakeleaderboard : MonoBehaviour
{

    public TextMeshProUGUI playername, playerscore,playerrank;
    public Image playerimg;
    /// <summary>
    /// Gets one entry per ranker each time the leaderboard loads; the shown code only appends to
    /// it.
    /// </summary>
    public List<SMLeaderBoard> SnkLeaderBoardList;


    private void Start()
    {
        snkleaderboard();
        StartCoroutine(getplayerpic());
        playername.text = PlayerPrefs.GetString("nickname");
    }
    public void snkleaderboard()
    {
        StartCoroutine(getsnkleaderboard());
    }
    IEnumerator getsnkleaderboard()
    {
        string token = PlayerPrefs.GetString("bearertoken");
        string marketId = PlayerPrefs.GetString("active-snake-market-id");

        string uri = "https://staging.gamesite.example/restapi/api/v1/snake-get-leaderboard/" + marketId;
        Debug.Log("uri" + uri);
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {

            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();
            // Only a connection error stops here; any other reply text goes on to the parser.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError($"Error: {request.error}");
            }
            else
            {
                var data = JSON.Parse(request.downloadHandler.text);
                GameObject pref = transform.GetChild(0).gameObject;
                // ToString gives the node's JSON text, so this matches a JSON boolean true.
                if (data["status"].ToString() == "true")
                {
                    var rank = data["user_rank"];
                    playerrank.text = rank["rank"].Value;
                    playerscore.text = rank["score"].Value;
                    for(int i = 0; i < data["rankers_list"].Count; i++)
                    {
                        var innerData=data["rankers_list"][i];
                        // This local hides the playername field inside the loop, so the header
                        // label is left alone; the node converts back to a string where it is
                        // assigned.
                        var playername= (JSONNode)innerData["player_name"].Value;
                        var score= (JSONNode)innerData["score"].Value;
                        var is_active= (JSONNode)innerData["is_active"].Value;
                        string rank2=innerData["rank"].Value;
                        string rankimg=innerData["rank_icon"].Value;
                        string playerimg=innerData["profile_pic"].Value;

                        SnkLeaderBoardList.Add(new SMLeaderBoard()
                        {
                            rank = rank2,
                            playername = playername,
                            score = score,
                            is_active = is_active,
                            playerimg = playerimg,
                            rankimg = rankimg,

                        });
                        // Clones land under this object after the template, which stays at child
                        // index 0 until it is destroyed below.
                        GameObject g = Instantiate(pref, this.transform);
                        g.transform.GetChild(1).GetComponent<TMP_Text>().text = playername;

                        // In each row, child 1 holds the name text, child 3 the rank icon, and
                        // child 0's nested first child the profile picture.
                        GameObject img = g.transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().gameObject;
                        GameObject Pimg = g.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().gameObject;
                        StartCoroutine(loadrankimage(rankimg, img));
                        StartCoroutine(loadrankimage(playerimg, Pimg));


                    }
                    // Runs only when the status is true, even with an empty list; all clones are
                    // made from this template before it goes.
                    Destroy(pref);
                }
               
            }
        }
    }
    /// <summary>
    /// Downloads an image and puts it on obj's Image component; each row starts two of these
    /// independently, so they finish in any order.
    /// </summary>
    IEnumerator loadrankimage(string profilepath, GameObject obj)
    {
        WWW www = new WWW(profilepath);
        yield return www;
        // The rect covers the whole texture, e.g. 64 by 64 pixels gives Rect(0, 0, 64, 64), with a
        // centred pivot and 100 pixels per unit.
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(www.texture, new
        UnityEngine.Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f), 100);
        obj.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        www.Dispose();
    }
    IEnumerator getplayerpic()
    {
        string playerpics = PlayerPrefs.GetString("player_pic");
        WWW www = new WWW(playerpics);
        yield return www;
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(www.texture, new
        UnityEngine.Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f), 100);
        playerimg.sprite = sprite;
        www.Dispose();
    }
    /// <summary>
    /// Serializable so Unity shows the list entries in the inspector; every field keeps the raw
    /// string from the reply.
    /// </summary>
    [Serializable]
    public class SMLeaderBoard
    {
        public string rank;
        public string rankimg;
        public string playername;
        public string playerimg;
        public string score;
        public string is_active;
    }

}
