/*
 * Shows a Scrabble market leaderboard. Start requests the leaderboard for the market id saved in
 * PlayerPrefs, sending the saved bearer token as the Authorization header. It fills the user's own
 * rank and score, then clones the first child row once per ranker and starts separate downloads
 * for each row's rank icon and profile picture. Start also loads the player's picture from its
 * saved address and shows the saved nickname. Each ranker is also appended to ScrbLeaderBoardList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityNative.Toasts.Example;

public class ScrabbleManager : MonoBehaviour
{

    public TextMeshProUGUI playername, playerscore, playerrank;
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

    public Image playerimg;

    public List<SMLeaderBoard> ScrbLeaderBoardList;

    void Start()
    {
        scrabbleleaderboard();
        StartCoroutine(getplayerpic());
        playername.text = PlayerPrefs.GetString("nickname");

    }
    public void scrabbleleaderboard()
    {

        StartCoroutine(getscrbleaderboard());
    }
    IEnumerator getscrbleaderboard()
    {
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string market_id = PlayerPrefs.GetString("active-scrabble-market-id");
        var uri = RootBazConstants.baseurl + "scrb-get-leaderboard/" + market_id;
        Debug.Log("uri" + uri);
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            // Only a connection error stops here; any other result, such as an HTTP error status,
            // goes on to parse the body.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                JSONNode ScrbMarketdata = JSON.Parse(request.downloadHandler.text);
                // The first child is the template row; clones are added after it, and it is
                // destroyed once all of them have been made.
                GameObject mainrow = transform.GetChild(0).gameObject;
                // Rows are built only when the serialized status node reads true.
                if (ScrbMarketdata["status"].ToString() == "true")
                {
                    //-----------------rankuser-------------------
                    JSONNode ScrbMarketNodeobj = ScrbMarketdata["user_rank"];
                    playerrank.text = ScrbMarketNodeobj["rank"].Value;
                    playerscore.text = ScrbMarketNodeobj["score"].Value;
                    //---------------leaderboard-row1-----------
                    for (int i = 0; i < ScrbMarketdata["rankers_list"].Count; i++)
                    {

                        JSONNode ScrbMarketNodeobj2 = ScrbMarketdata["rankers_list"][i];

                        // Value strings become JSONNode here and are turned back into strings when
                        // stored in the SMLeaderBoard fields.
                        JSONNode playername = ScrbMarketNodeobj2["player_name"].Value;

                        JSONNode score = ScrbMarketNodeobj2["score"].Value;
                        JSONNode is_active = ScrbMarketNodeobj2["is_active"].Value;
                        string rank = ScrbMarketNodeobj2["rank"].Value;
                        string rankimg = ScrbMarketNodeobj2["rank_icon"].Value;
                        string playerprofileimg = ScrbMarketNodeobj2["profile_pic"].Value;
                        ScrbLeaderBoardList.Add(new SMLeaderBoard
                        {
                            rank = rank,
                            playername = playername,
                            score = score,
                            is_active = is_active,
                            playerimg = playerprofileimg,
                            rankimg = rankimg,
                        });
                        GameObject row = Instantiate(mainrow, transform);
                        // Row layout: child 1 holds the name text, child 3 the rank icon Image,
                        // and child 0's first grandchild the player Image.
                        row.transform.GetChild(1).GetComponent<TMP_Text>().text = playername;
                        GameObject rowrankimage = row.transform.GetChild(3).GetComponent<Image>().gameObject ;
                        GameObject rowplayerimg = row.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().gameObject ;
                        StartCoroutine(loadrankimage(rankimg, rowrankimage));
                        StartCoroutine(loadrankimage(playerprofileimg, rowplayerimg));
                        
                    }
                    // Destroy removes the template at the end of the frame, after the clones have
                    // already copied it.
                    Destroy(mainrow);
                }
            }
        }

    }
    /// <summary>
    /// Downloads an image and sets it on obj's Image as a sprite covering the whole texture,
    /// pivoted at its center with 100 pixels per unit; rank icons and profile pictures both go
    /// through here.
    /// </summary>
    IEnumerator loadrankimage(string profilepath, GameObject obj)
    {
        WWW www = new WWW(profilepath);
        yield return www;
        Sprite spr = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        obj.GetComponent<Image>().sprite = spr;
        www.Dispose();
    }
    IEnumerator getplayerpic()
    {
        string profilepath = PlayerPrefs.GetString("player_pic");
        WWW www = new WWW(profilepath);
        yield return www;
        Sprite spr = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        playerimg.sprite = spr;
    }
   
}
