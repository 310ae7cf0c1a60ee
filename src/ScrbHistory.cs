/*
 * Shows the signed-in player's playing history. On start it shows the nickname from PlayerPrefs
 * and loads the profile picture, then requests the history list with the stored bearer token and
 * clones this object's first child once per entry to build a row. After the list, it requests
 * graph data into ScrbGraph and xy. GraphSetup then fills six date labels, six axis labels and six
 * circle heights, found by object name, but only when both lists hold at least six values. Row
 * icons load in their own coroutines, so rows appear before their images, and Loader stays visible
 * from the history request until the graph step ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SocialPlatforms;

public class ScrbHistory : MonoBehaviour
{

    public Image playerpic;
    public TextMeshProUGUI playernickname;

    public GameObject Loader;

    /// <summary>
    /// One history entry as read from the server; every field holds the raw string value of the
    /// JSON, including numeric-looking ones such as rank, score and entry_fee.
    /// </summary>
    [Serializable]
    public class SMHistory
    {
        public string id;
        public string marketdate;
        public string markettime;
        public string marketname;
        public string rank;
        public string market_type;
        public string entry_fee;
        public string rank_icon;
        public string market_icon;
        public string score;
        public string is_winner;
        public string winning_amount;
        public string status;
    }

    /// <summary>
    /// Appended in response order, one entry for each row built by getscrbHistory.
    /// </summary>
    public List<SMHistory> ScrbMarketHistory;

    /// <summary>
    /// One graph point: date becomes an x-axis label and score becomes a circle's world-space y
    /// position in GraphSetup.
    /// </summary>
    [Serializable]
    public class SMGraph
    {
        public string date;
        public int score;
    }

    /// <summary>
    /// Appended to by getgraph and not cleared; GraphSetup reads its first six entries.
    /// </summary>
    public List<SMGraph> ScrbGraph;

    /// <summary>
    /// Filled by appending every ScrbGraph score in GraphSetup; indices 0 to 5 place the six
    /// circles.
    /// </summary>
    public List<int> ScoreList = new List<int>();

    /// <summary>
    /// Values from the graph response's xy array; the first six become the score-axis labels.
    /// </summary>
    public List<int> xy = new List<int>();

    /// <summary>
    /// The picture download and the history request run as separate coroutines, so the nickname is
    /// set at once while both are still in flight.
    /// </summary>
    private void Start()
    {
        StartCoroutine(loadimage());
        playernickname.text = PlayerPrefs.GetString("nickname");
        StartCoroutine(getscrbHistory());
    }

    /// <summary>
    /// Requests the graph without an Authorization header and appends each graph item and each xy
    /// value. On a failed request it only logs and leaves both lists as they were, so the six-item
    /// check in getscrbHistory skips GraphSetup.
    /// </summary>
    IEnumerator getgraph()
    {
        var url = "https://staging.gameapi.example/restapi/api/v1/graph";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var obj = JSON.Parse(request.downloadHandler.text);

                for (int i = 0; i < obj["graph"].Count; i++)
                {
                    var val = obj["graph"][i];
                    string date = val["date"].Value;
                    int score = val["score"];
                    ScrbGraph.Add(new SMGraph { date = date, score = score });
                }
                for (int j = 0; j < obj["xy"].Count; j++)
                {
                    int axisValue = obj["xy"][j];
                    xy.Add(axisValue);
                }
            }
        }
    }

    /// <summary>
    /// Needs at least six items in ScrbGraph and xy, since it indexes 0 to 5 directly;
    /// getscrbHistory checks this before calling. Each target is found by exact object name, so a
    /// renamed label or circle is left unchanged.
    /// </summary>
    public void GraphSetup()
    {
        List<string> datelist = new List<string>();
        foreach (var sd in ScrbGraph)
        {
            datelist.Add(sd.date.ToString());
            // ScoreList is appended to, not reset, so on a repeat call indices 0 to 5 still hold
            // the first call's scores.
            ScoreList.Add(sd.score);
        }

        // FindObjectsOfType returns only active objects, so inactive labels or circles are not
        // updated.
        GameObject[] all = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));

        foreach (GameObject go in all)
        {
            if (go.name == "Text Date(1)")
            {
                go.GetComponent<Text>().text = datelist[0];
            }
            if (go.name == "Text Date(2)")
            {
                go.GetComponent<Text>().text = datelist[1];
            }
            if (go.name == "Text Date(3)")
            {
                go.GetComponent<Text>().text = datelist[2];
            }
            if (go.name == "Text Date(4)")
            {
                go.GetComponent<Text>().text = datelist[3];
            }
            if (go.name == "Text Date(5)")
            {
                go.GetComponent<Text>().text = datelist[4];
            }
            if (go.name == "Text Date(6)")
            {
                go.GetComponent<Text>().text = datelist[5];
            }
            if (go.name == "Text Score(1)")
            {
                go.GetComponent<Text>().text = xy[0].ToString();
            }
            if (go.name == "Text Score(2)")
            {
                go.GetComponent<Text>().text = xy[1].ToString();
            }
            if (go.name == "Text Score(3)")
            {
                go.GetComponent<Text>().text = xy[2].ToString();
            }
            if (go.name == "Text Score(4)")
            {
                go.GetComponent<Text>().text = xy[3].ToString();
            }
            if (go.name == "Text Score(5)")
            {
                go.GetComponent<Text>().text = xy[4].ToString();
            }
            if (go.name == "Text Score(6)")
            {
                go.GetComponent<Text>().text = xy[5].ToString();
            }


            if (go.name == "Circle (1)")
            {
                // The score is used directly as a world-space y coordinate with no scaling, and z
                // is forced to 0; for example, a score of 40 puts the circle at y = 40 while
                // keeping its x.
                float pos = ScoreList[0];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }
            if (go.name == "Circle (2)")
            {
                float pos = ScoreList[1];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }
            if (go.name == "Circle (3)")
            {
                float pos = ScoreList[2];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }
            if (go.name == "Circle (4)")
            {
                float pos = ScoreList[3];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }
            if (go.name == "Circle (5)")
            {
                float pos = ScoreList[4];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }
            if (go.name == "Circle (6)")
            {
                float pos = ScoreList[5];
                go.transform.position = new Vector3(go.transform.position.x, pos, 0);
            }

        }
    }

    /// <summary>
    /// Sends the stored bearer token as the raw Authorization header value, builds one row per
    /// result, then runs the graph step. The graph step runs whether or not this request succeeded.
    /// </summary>
    IEnumerator getscrbHistory()
    {
        Loader.SetActive(true);
       
        var token = PlayerPrefs.GetString("bearertoken");
        var url = "https://staging.gameapi.example/restapi/api/v1/scrb-my-playing-history";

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
                // Child 0 is the row template. It is activated only when there is at least one
                // result, so clones are created active, and it is destroyed after the loop even
                // when the result is empty, leaving only clones.
                var scrbprefab = this.transform.GetChild(0).gameObject;
                if (obj["result"].Count > 0)
                {
                    scrbprefab.SetActive(true);
                }
                for (int i = 0; i < obj["result"].Count; i++)
                {
                    var val = obj["result"][i];
                    // The string converts implicitly to a JSONNode and back to a string when it is
                    // stored in the SMHistory fields.
                    JSONNode id = val["id"].Value;
                    JSONNode markettitle = val["market_name"].Value;
                    JSONNode marketDate = val["market_date"].Value;
                    JSONNode marketTime = val["market_time"].Value;
                    JSONNode score = val["score"].Value;
                    string is_winner = val["is_winner"].Value;
                    string entryfee = val["entry_fee"].Value;
                    string iconpath = val["icon_path"].Value;
                    string rank = val["rank"].Value;
                    string market_type = val["type"].Value;
                    string winnings = val["winning_amount"].Value;
                    string rankicon = val["rank_icon"].Value;
                    string status = val["status"].Value;
                    ScrbMarketHistory.Add(new SMHistory
                    {
                        id = id,
                        marketdate = marketDate,
                        markettime = marketTime,
                        marketname = markettitle,
                        rank = rank,
                        market_type = market_type,
                        entry_fee = entryfee,
                        rank_icon = rankicon,
                        market_icon = iconpath,
                        winning_amount = winnings,
                        score = score,
                        is_winner = is_winner,
                        status = status
                    });

                    GameObject prfb = Instantiate(scrbprefab, this.transform);
                    // Row children are addressed by index: the market icon Image sits three levels
                    // down under child 0, then 1 is the title, 2 the date and time, 3 the score, 4
                    // the rank icon, and 5 and 6 the status markers.
                    GameObject go = prfb.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().gameObject;
                    StartCoroutine(loadicon(iconpath, go));

                    GameObject rankimg = prfb.transform.GetChild(4).GetComponent<Image>().gameObject;
                    // Only the exact string "Yes" counts as a win; for any other value the rank
                    // image is hidden and no download starts.
                    if (is_winner == "Yes")
                    {
                        StartCoroutine(loadicon(rankicon, rankimg));
                    }
                    else
                    {
                        rankimg.SetActive(false);
                    }

                    // Child 5 is shown for status "open" and child 6 for any other status,
                    // including an empty one.
                    if (status=="open")
                    {
                        prfb.transform.GetChild(5).gameObject.SetActive(true);
                    }
                    else
                    {
                        prfb.transform.GetChild(6).gameObject.SetActive(true);
                    }
                    prfb.transform.GetChild(1).GetComponent<TMP_Text>().text = markettitle;
                    prfb.transform.GetChild(2).GetComponent<TMP_Text>().text = marketDate + " " + marketTime;
                    prfb.transform.GetChild(3).GetComponent<TMP_Text>().text = "Score : " + score;
                }
                Destroy(scrbprefab);
            }
        }
        // Yielding the enumerator runs getgraph to completion before the six-item check below.
        yield return getgraph();
        if (ScrbGraph.Count >= 6 && xy.Count >= 6) GraphSetup();
        Loader.SetActive(false);
    }

    /// <summary>
    /// Downloads the image at the given URL and sets it on obj's Image as a sprite covering the
    /// whole texture, with a centred pivot and 100 pixels per unit.
    /// </summary>
    IEnumerator loadicon(string imageurl, GameObject obj)
    {
        WWW www = new WWW(imageurl);
        yield return www;
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100f);
        obj.GetComponent<Image>().sprite = sprite;
        www.Dispose();
    }

    /// <summary>
    /// Builds the sprite the same way as loadicon, from the URL stored under player_pic, and
    /// assigns it to playerpic.
    /// </summary>
    IEnumerator loadimage()
    {
        var picpath = PlayerPrefs.GetString("player_pic");
        WWW www = new WWW(picpath);
        yield return www;
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100f);
        playerpic.sprite = sprite;
    }

}
