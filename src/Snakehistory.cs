/*
 * Shows a player's snake market history with a score graph. Start sets the stored nickname and
 * starts the profile picture download and the history load. The history coroutine clones this
 * object's first child once per played market and fills its texts, icons and status marker, then
 * waits for the graph request, which fills ScrbGraph and xy. GraphSetup copies the graph scores
 * into ScoreList and, by scanning scene objects by name, writes six date labels and six axis
 * labels and moves six circles to score heights.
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

public class SnakeHistory : MonoBehaviour
{
    public Image playerpic;
    public TextMeshProUGUI playernickname;
    public GameObject Loader;
    /// <summary>
    /// One entry per played market, appended on each load.
    /// </summary>
    public List<SMHistory> SnkMarketHistory;
    public List<SMGraph> ScrbGraph;
    /// <summary>
    /// Filled by GraphSetup from ScrbGraph in the same order, so index 0 is the first graph point.
    /// </summary>
    public List<int> ScoreList = new List<int>();
    /// <summary>
    /// Axis label values from the reply's xy array, shown on the six score labels.
    /// </summary>
    public List<int> xy = new List<int>();
    void Start()
    {

        // These two coroutines run side by side and finish in any order; the history request
        // then fetches the graph and calls GraphSetup when it is done.
        StartCoroutine(loadimage());

        playernickname.text = PlayerPrefs.GetString("nickname");
        StartCoroutine(getsnkHistory());


       
    }
    /// <summary>
    /// Fills ScrbGraph with date and score pairs and xy with axis labels. The history load waits for
    /// it, so GraphSetup reads these lists after this request has answered.
    /// </summary>
    IEnumerator getgraph()
    {
        string url = "https://staging.gamesite.example/restapi/api/v1/graph";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
             yield return request.SendWebRequest();

            // Only a connection error skips parsing; any other reply is read.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError($"Error: {request.error}");
            }
            else
            {
                var data = JSON.Parse(request.downloadHandler.text);
                // Each graph element becomes one SMGraph in reply order, which fixes which date
                // and score land on each numbered label and circle.
                for (int i = 0; i < data["graph"].Count; i++)
                {
                    var innerData = data["graph"][i];
                    string date = innerData["date"].Value;
                    // AsInt turns the score node into an int for the circle heights.
                    int score = innerData["score"].AsInt;

                    ScrbGraph.Add(new SMGraph()
                    {
                        date = date,
                        score = score,
                    });
                }
                for (int i = 0; i < data["xy"].Count; i++)
                {
                    int score1 = data["xy"][i].AsInt;
                    
                     xy.Add(score1); // adding to the score list
                }
               
            }
        }
    }
    /// <summary>
    /// Must run after getgraph has filled ScrbGraph and xy with six or more entries each, since it
    /// reads indices 0 to 5 of dateList, xy and ScoreList. Each call appends to ScoreList again, so
    /// the circles keep using its first six scores.
    /// </summary>
    public void GraphSetup()
    {
        List<string> dateList = new List<string>();
        foreach (var item in ScrbGraph)
        {
            dateList.Add(item.date.ToString());
            ScoreList.Add(item.score);
        }
        // FindObjectsOfType returns the active loaded objects, so inactive labels or circles are
        // skipped; names must match exactly, including the space in "Circle (1)" and its absence
        // in "Text Date(1)".
        foreach (var obj in FindObjectsOfType(typeof(GameObject)) as GameObject[])
        {
            if (obj.name == "Text Date(1)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                // Label n gets the date at index n - 1, so "Text Date(1)" shows the first graph
                // point.
                textDate.text = dateList[0];
            }
            if (obj.name == "Text Date(2)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = dateList[1];
            }
            if (obj.name == "Text Date(3)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = dateList[2];
            }
            if (obj.name == "Text Date(4)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = dateList[3];
            }
            if (obj.name == "Text Date(5)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = dateList[4];
            }
            if (obj.name == "Text Date(6)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = dateList[5];
            }

            if (obj.name == "Text Score(1)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                // Score labels show the xy values, not the plotted scores.
                textDate.text = xy[0].ToString();
            }
            if (obj.name == "Text Score(2)")
            {
                 Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                 textDate.text = xy[1].ToString();
            }
            if (obj.name == "Text Score(3)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = xy[2].ToString();
            }
            if (obj.name == "Text Score(4)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = xy[3].ToString();
            }
            if (obj.name == "Text Score(5)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = xy[4].ToString();
            }
            if (obj.name == "Text Score(6)")
            {
                Text textDate = obj.GetComponent<UnityEngine.UI.Text>();
                textDate.text = xy[5].ToString();
            }

            if (obj.name == "Circle (1)")
            {
                float circleScore = ScoreList[0];
                // The score is used directly as a world y position, keeping x and setting z to 0;
                // a score of 40 moves the circle to y = 40.
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
            if (obj.name == "Circle (2)")
            {
                float circleScore = ScoreList[1];
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
            if (obj.name == "Circle (3)")
            {
                float circleScore = ScoreList[2];
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
            if (obj.name == "Circle (4)")
            {
                float circleScore = ScoreList[3];
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
            if (obj.name == "Circle (5)")
            {
                float circleScore = ScoreList[4];
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
            if (obj.name == "Circle (6)")
            {
                float circleScore = ScoreList[5];
                obj.transform.position = new Vector3(obj.transform.position.x, circleScore, 0);
            }
        }
    }
    IEnumerator getsnkHistory()
    {
        Loader.SetActive(true);
        string token = PlayerPrefs.GetString("bearertoken");
        string uri = "https://staging.gamesite.example/restapi/api/v1/snake-my-playing-history";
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
                GameObject pref = transform.GetChild(0).gameObject;
                // The template row is activated only when there are results, so the clones made
                // from it start active.
                if (data["result"].Count > 0)
                {
                    pref.SetActive(true);
                }
                for (int i = 0; i < data["result"].Count; i++)
                {
                    var innerData = data["result"][i];
                    var id = (JSONNode)innerData["id"].Value;
                    var marketname = (JSONNode)innerData["market_name"].Value;
                    var marketdate = (JSONNode)innerData["market_date"].Value;
                    var markettime = (JSONNode)innerData["market_time"].Value;
                    var score = (JSONNode)innerData["score"].Value;
                    // These values stay strings; the comparisons below with "Yes" and "open" are
                    // exact and case-sensitive.
                    var is_winner = innerData["is_winner"].Value;
                    var entry_fee = innerData["entry_fee"].Value;
                    var market_icon = innerData["icon_path"].Value;
                    var rank = innerData["rank"].Value;
                    var market_type = innerData["type"].Value;
                    var winning_amount = innerData["winning_amount"].Value;
                    var rank_icon = innerData["rank_icon"].Value;
                    var status = innerData["status"].Value;
                    SnkMarketHistory.Add(new SMHistory()
                    {
                        id = id,
                        marketdate = marketdate,
                        markettime = markettime,
                        marketname = marketname,
                        rank = rank,
                        market_type = market_type,
                        entry_fee = entry_fee,
                        rank_icon = rank_icon,
                        market_icon = market_icon,
                        winning_amount = winning_amount,
                        score = score,
                        is_winner = is_winner,
                        status = status,


                    });
                    // In each row, child 0's nested first child shows the market icon, children 1
                    // to 3 the texts, child 4 the rank icon, and children 5 and 6 the open or
                    // other status marker.
                    GameObject g = Instantiate(pref, transform);

                    GameObject fruitimg = g.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().gameObject;
                    StartCoroutine(loadicon(market_icon, fruitimg));
                    GameObject Rankimg = g.transform.GetChild(4).GetComponent<UnityEngine.UI.Image>().gameObject;
                    // Only an is_winner of exactly "Yes" loads the rank icon; any other value,
                    // including empty, hides it.
                    if (is_winner == "Yes")
                    {
                        StartCoroutine(loadicon(rank_icon, Rankimg));
                    }
                    else
                    {
                        Rankimg.SetActive(false);
                    }
                    // Any status other than "open", including an empty one, turns on child 6
                    // instead.
                    if (status == "open")
                    {
                        g.transform.GetChild(5).gameObject.SetActive(true);
                    }
                    else
                    {
                        g.transform.GetChild(6).gameObject.SetActive(true);
                    }
                    g.transform.GetChild(1).GetComponent<TMP_Text>().text = marketname;
                    // Date and time are joined with one space, and the score line reads, for
                    // example, "Score : 120".
                    g.transform.GetChild(2).GetComponent<TMP_Text>().text = marketdate + " " + markettime;
                    g.transform.GetChild(3).GetComponent<TMP_Text>().text = "Score : " + score;


                }
                // The template is removed after the loop, even when the list was empty and it was
                // never activated.
                Destroy(pref);
            }
        }
        // This runs after the history request, even on a connection error, so the loader is always
        // cleared, once getgraph has finished. The graph is drawn only when it brought its six points.
        yield return getgraph();
        if (ScrbGraph.Count >= 6 && xy.Count >= 6)
        {
            GraphSetup();
        }
        Loader.SetActive(false);

    }
    /// <summary>
    /// Downloads the image at imageurl and sets it as the sprite of obj's Image; rows start these
    /// without waiting, so icons appear in any order.
    /// </summary>
    IEnumerator loadicon(string imageurl, GameObject obj)
    {
        WWW www = new WWW(imageurl);
        yield return www;
        // The rect spans the whole texture, e.g. a 128 by 64 texture gives Rect(0, 0, 128, 64),
        // pivoted at its centre at 100 pixels per unit.
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(www.texture, new
        UnityEngine.Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f), 100);
        obj.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        www.Dispose();
    }
    /// <summary>
    /// Loads the picture whose address is stored under player_pic into the header image, in the
    /// same way as loadicon.
    /// </summary>
    IEnumerator loadimage()
    {
        string playerpics = PlayerPrefs.GetString("player_pic");
        WWW www = new WWW(playerpics);
        yield return www;
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(www.texture, new
        UnityEngine.Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f), 100);
        playerpic.sprite = sprite;
        www.Dispose();
    }

    /// <summary>
    /// Serializable so the inspector lists each history entry; every field holds the reply value as
    /// a string.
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
    /// One graph point: its date label and an integer score used as a circle height.
    /// </summary>
    [Serializable]
    public class SMGraph
    {
        public string date;
        public int score;
    } 
}
