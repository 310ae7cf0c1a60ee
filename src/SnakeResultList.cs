/*
 * Fetches past snake market results with the bearer token kept in PlayerPrefs and builds one UI
 * row per market by cloning this object's first child as a template. Start fills the from and to
 * labels with a seven-day window ending today and runs the unfiltered load. filterApply clears the
 * rows, checks the dates and a toggle choice, then runs the filtered load. Both loads show the
 * loader and lock buttons while waiting, append each market to SnkMarketlist, add ranker sub-rows
 * or one blank awaiting sub-row, start icon downloads, and destroy the template.
 * snkclearresultlist puts a fresh template from Snkhistorytabnew in place so the next load has a
 * child 0 to clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityNative.Toasts.Example;

public class SnakeResultList : MonoBehaviour
{
    public GameObject played;
    /// <summary>
    /// Reassigned on every successful load to child 0 of this transform, the row template, and
    /// destroyed once that load has built its rows.
    /// </summary>
    public GameObject Snkhistorytab;
    /// <summary>
    /// Child 1 of the row template, cloned once per ranker (or once as a blank row) under each new
    /// market row.
    /// </summary>
    public GameObject Snkhistorytabchild;
    public GameObject buttonapplyfilter;
    public GameObject watingResult;

    public GameObject Loader;
    public GameObject btnup;
    public GameObject btndown;
    /// <summary>
    /// Prefab that snkclearresultlist instantiates under this transform as the replacement row
    /// template.
    /// </summary>
    public GameObject Snkhistorytabnew;
    public ToggleGroup not_played;

    /// <summary>
    /// Read by filterApply in the order t1, t2, t3; the first one switched on picks the play
    /// option.
    /// </summary>
    public Toggle t1;
    public Toggle t2;
    public Toggle t3;
    public string msg;
    /// <summary>
    /// Hold dates as yyyy-MM-dd text; Start writes them and filterApply parses them back with
    /// Convert.ToDateTime.
    /// </summary>
    public TextMeshProUGUI fromDt, ToDate;

    [Serializable]
    public class SClosedMarkets
    {
        public string id;
        public string marketdatetime;
        public string playtime;
        public string marketname;
        public string[] imagelist;
        public string entryfee;
        public string room_size;
        public string type;
        public string winamount;
        public string target;
        public bool is_playable;
        public string playable_message;

        public bool timerIsRunning = false;
        public float timeRemaining = 0;
        public string playercount;
        public string resulttime;
    }
    /// <summary>
    /// The loads only append to this list, so its entries accumulate across loads while the visible
    /// rows are rebuilt.
    /// </summary>
    public List<SClosedMarkets> SnkMarketlist;

    void Start()
    {
        // The window covers today and the six days before it, e.g. a today of day 10 gives a from
        // date of day 4, a span of 6 that stays within filterApply's limit of 7.
        DateTime today = DateTime.Now.Date;
        DateTime date = today.AddDays(-6);
        fromDt.text = date.ToString("yyyy-MM-dd");
        ToDate.text = today.ToString("yyyy-MM-dd");

        StartCoroutine(getsnkbresult());
    }


    /// <summary>
    /// Starts the unfiltered load without clearing rows, so the template used is whatever is child
    /// 0 when the request completes.
    /// </summary>
    public void SnkResultlist()
    {
        StartCoroutine(getsnkbresult());
    }

    public void snkclearresultlist()
    {
        // Searches the whole scene for active objects with this tag; Destroy only takes effect at
        // the end of the frame, so they are gone before any later request finishes.
        GameObject[] rows = GameObject.FindGameObjectsWithTag("Snk_Result_history_tab");
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        // The new template is parented under this transform; once the tagged rows are destroyed it
        // becomes child 0 if every other child carried the tag.
        GameObject template = Instantiate(Snkhistorytabnew, transform);
        template.name = "Snk_Result_history_tab";

    }

    IEnumerator getsnkbresult()
    {
        // The loader and both scroll buttons are restored after the using block, on success and on
        // error alike.
        Loader.SetActive(true);
        btndown.GetComponent<Button>().interactable = false;
        btnup.GetComponent<Button>().interactable = false;
        // The stored string is sent unchanged as the Authorization header value; no scheme prefix
        // is added here.
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string func = "snake-past-result";
        string url = "https://staging.snakeleague.example/restapi/api/v1/" + func;

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            // A connection error or an HTTP error status stops here, and in this branch the template
            // is not destroyed.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                // With SimpleJSON a missing key yields a node with Count 0 and Value "", so a
                // reply without markets builds no rows but still destroys the template.
                var N = SimpleJSON.JSON.Parse(request.downloadHandler.text);
                // Looked up only after the response arrives, so rows destroyed by an earlier
                // snkclearresultlist call are already removed from the hierarchy.
                Snkhistorytab = transform.GetChild(0).gameObject;
                Snkhistorytabchild = transform.GetChild(0).GetChild(1).gameObject;
                Debug.Log("data Count" + N["markets"].Count.ToString());
                for (int i = 0; i < N["markets"].Count; i++)
                {
                    var data_list = N["markets"][i];
                    string marketname = data_list["market_name"].Value;
                    string playercount = data_list["player_counter"].Value;
                    string resultdate = data_list["result_date_time"].Value;
                    string myentryfee = data_list["entry_fee"].Value;
                    string status = data_list["status"].Value;
                    string imgurl = data_list["icon_path"].Value;
                    String PlayerName = "";
                    String PlayerScore = "";
                    String PlayerReward = "";
                    String PlayerRank = "";

                    // Pushed before the row is built, so the list and the rows stay in the same
                    // order as the markets array.
                    SnkMarketlist.Add(new SClosedMarkets
                    {

                        marketname = marketname,
                        entryfee = myentryfee,
                        playercount = playercount,
                        resulttime = resultdate,

                    });




                    // The row's child 0 is its header: child 1 takes the market name, child 2 the
                    // result time, child 3 the entry fee and child 4 is the awaiting label toggled
                    // below.
                    GameObject f = Instantiate(Snkhistorytab, transform);


                    f.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text = marketname;
                    f.transform.GetChild(0).GetChild(2).GetComponent<TMP_Text>().text = resultdate.ToString();
                    f.transform.GetChild(0).GetChild(3).GetComponent<TMP_Text>().text = myentryfee;

                    // Only the exact status string open counts as awaiting
                    // results; anything else, a missing status included, is treated as closed.
                    if (status.Equals("open"))
                    {
                        print("Waiting for result" + resultdate);
                        // An open market shows the awaiting label and gets one ranker sub-row with
                        // empty texts and with its rank image (child 0) and reward icon (child 3's
                        // child 0) hidden.
                        f.transform.GetChild(0).GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(true);
                        GameObject f5 = Instantiate(Snkhistorytabchild, f.transform);
                        f5.transform.GetChild(1).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(2).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(3).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
                        f5.transform.GetChild(3).GetChild(0).GetComponent<Image>().gameObject.SetActive(false);

                    }
                    else
                    {
                        print("Market has being closed");

                        // A closed market hides the awaiting label and gets one sub-row per
                        // ranker; an empty or missing rankers array gives none.
                        f.transform.GetChild(0).GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(false);
                        for (int j = 0; j < data_list["rankers"].Count; j++)
                        {

                            GameObject f5 = Instantiate(Snkhistorytabchild, f.transform);
                            var data_list5 = data_list["rankers"][j];

                            PlayerName = data_list5["player_name"].Value;
                            PlayerScore = data_list5["score"].Value;
                            PlayerReward = data_list5["winning_amount"].Value;
                            PlayerRank = data_list5["rank_icon"].Value;

                            // The rank icon is fetched only when one is given; otherwise the
                            // sub-row keeps the image it was cloned with.
                            if (PlayerRank != "")
                            {
                                StartCoroutine(loadrankimage(PlayerRank, f5));
                            }

                            f5.transform.GetChild(1).GetComponent<TMP_Text>().text = PlayerName;
                            f5.transform.GetChild(2).GetComponent<TMP_Text>().text = PlayerScore;
                            f5.transform.GetChild(3).GetComponent<TMP_Text>().text = PlayerReward;
                        }
                    }


                    // Children copied with the template keep their names, while sub-rows made by
                    // Instantiate get (Clone) appended, so this match removes only a copied child
                    // named Winnerslist and leaves the new sub-rows; Destroy is deferred, so the
                    // loop over the transform is not disturbed.
                    foreach (Transform child in f.transform)
                    {
                        if (child.gameObject.name == "Winnerslist")
                        {
                            Destroy(child.gameObject);
                        }
                    }
                    // The icon download runs as its own coroutine and fills the row's image later,
                    // after this load has finished.
                    if (imgurl != "")
                    {
                        StartCoroutine(loadimage(imgurl, f));
                    }

                }
                // Removing the template after the loop keeps it from showing as an empty row.
                Destroy(Snkhistorytab);
            }

        }
        Loader.SetActive(false);
        btndown.GetComponent<Button>().interactable = true;
        btnup.GetComponent<Button>().interactable = true;

    }


    /// <summary>
    /// Filtered load; its parameters hide the fields of the same names. As in the unfiltered load,
    /// the Winnerslist removal and the market icon load happen for every market.
    /// </summary>
    IEnumerator getsnkresultwithpara(string fromDt, string ToDate, string option)
    {
        // Only the filter button is locked here; the up and down buttons are left as they are.
        Loader.SetActive(true);
        buttonapplyfilter.GetComponent<UnityEngine.UI.Button>().interactable = false;
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string func = "";

        string url = "";
        // filterApply always passes both date texts, so this branch is taken there; the date-free
        // query runs only when both are null.
        if (fromDt != null || ToDate != null)
        {
            // Values are joined without escaping; yyyy-MM-dd dates and the option words contain
            // nothing that needs it, and an empty option sends play with no value.
            func = "snake-past-result?from_date=" + fromDt + "&to_date=" + ToDate + "&play=" + option;
            url = "https://staging.snakeleague.example/restapi/api/v1/" + func;
        }
        else
        {
            func = "snake-past-result?play=" + option;
            url = "https://staging.snakeleague.example/restapi/api/v1/" + func;
        }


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
                var N = SimpleJSON.JSON.Parse(request.downloadHandler.text);
                // Same template lookup as the unfiltered load; filterApply has already replaced
                // the old rows with a fresh template from Snkhistorytabnew.
                Snkhistorytab = transform.GetChild(0).gameObject;
                Snkhistorytabchild = transform.GetChild(0).GetChild(1).gameObject;
                Debug.Log("data Count" + N["markets"].Count.ToString());

                for (int i = 0; i < N["markets"].Count; i++)
                {
                    var data_list = N["markets"][i];
                    string marketname = data_list["market_name"].Value;
                    string playercount = data_list["player_counter"].Value;
                    string resultdate = data_list["result_date_time"].Value;
                    string myentryfee = data_list["entry_fee"].Value;
                    string status = data_list["status"].Value;
                   string imgurl = data_list["icon_path"].Value;
                    String PlayerName = "";
                    String PlayerScore = "";
                    String PlayerReward = "";
                    String PlayerRank = "";

                    SnkMarketlist.Add(new SClosedMarkets
                    {
                        marketname = marketname,
                        entryfee = myentryfee,
                        playercount = playercount,
                        resulttime = resultdate,

                    });



                    GameObject f = Instantiate(Snkhistorytab, transform);

                    f.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text = marketname;
                    f.transform.GetChild(0).GetChild(2).GetComponent<TMP_Text>().text = resultdate.ToString();

                    f.transform.GetChild(0).GetChild(3).GetComponent<TMP_Text>().text = myentryfee;

                    // Same status rule as the unfiltered load: only the exact text open gets the
                    // awaiting label and a blank sub-row.
                    if (status.Equals("open"))
                    {
                        print("Waiting for result" + resultdate);
                        f.transform.GetChild(0).GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(true);
                        GameObject f5 = Instantiate(Snkhistorytabchild, f.transform);
                        f5.transform.GetChild(1).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(2).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(3).GetComponent<TMP_Text>().text = "";
                        f5.transform.GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
                        f5.transform.GetChild(3).GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
                    }
                    else
                    {
                        print("Market has being closed");
                        f.transform.GetChild(0).GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(false);
                        for (int j = 0; j < data_list["rankers"].Count; j++)
                        {

                            GameObject f5 = Instantiate(Snkhistorytabchild, f.transform);
                            var data_list5 = data_list["rankers"][j];
                            PlayerName = data_list5["player_name"].Value;
                            PlayerScore = data_list5["score"].Value;
                            PlayerReward = data_list5["winning_amount"].Value;
                            PlayerRank = data_list5["rank_icon"].Value;

                            if (PlayerRank != "")
                            {
                                StartCoroutine(loadrankimage(PlayerRank, f5));
                            }

                            f5.transform.GetChild(1).GetComponent<TMP_Text>().text = PlayerName;
                            f5.transform.GetChild(2).GetComponent<TMP_Text>().text = PlayerScore;
                            f5.transform.GetChild(3).GetComponent<TMP_Text>().text = PlayerReward;
                        }
                    }



                        foreach (Transform child in f.transform)
                        {
                            if (child.gameObject.name == "Winnerslist")
                            {
                                Destroy(child.gameObject);
                            }
                        }
                        if (imgurl != "")
                        {
                            StartCoroutine(loadimage(imgurl, f));
                        }



                }
                Destroy(Snkhistorytab);
            }
        }
        // Re-enabled after both success and error, so the user can retry the filter.
        buttonapplyfilter.GetComponent<UnityEngine.UI.Button>().interactable = true;
        Loader.SetActive(false);
    }

    /// <summary>
    /// Puts a downloaded rank icon on child 0 of a ranker sub-row; the sprite covers the whole
    /// texture, pivots at its centre and uses 100 pixels per unit.
    /// </summary>
    IEnumerator loadrankimage(string imgurl, GameObject g)
    {
        if (imgurl != "" || imgurl != null)
        {
            GameObject image = g.transform.GetChild(0).GetComponent<Image>().gameObject;
            WWW www = new WWW(imgurl);
            yield return www;
            image.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100.0f);
            // Disposing releases the request once its texture has been turned into the sprite.
            www.Dispose();
        }

    }

    /// <summary>
    /// Same download as loadrankimage, but the sprite goes to the first child of the row's header,
    /// the market icon slot.
    /// </summary>
    IEnumerator loadimage(string imgurl, GameObject g)
    {
        if (imgurl != "" || imgurl != null)
        {
            GameObject image = g.transform.GetChild(0).GetChild(0).GetComponent<Image>().gameObject;
            WWW www = new WWW(imgurl);
            yield return www;
            image.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100.0f);
            www.Dispose();
        }

    }
    public void filterApply()
    {
        // Rows are cleared before the checks, so a refused date range still leaves only the fresh
        // empty template.
        snkclearresultlist();
        string option = "";
        Debug.Log(fromDt);
        // If no toggle is on, option stays empty, the same as choosing t3.
        if (t1.isOn)
        {
            option = "played";
            print("played selected");

        }
        else if (t2.isOn)
        {
            option = "notplayed";
            print("not played selected");
        }
        else if (t3.isOn)
        {
            option = "";
        }
        // Both labels must be non-empty; otherwise a toast asks for dates and nothing is loaded.
        if (fromDt.text != "" && ToDate.text != "")
        {
            // Convert.ToDateTime parses with the current culture; the yyyy-MM-dd text written by
            // Start is read back unchanged.
            DateTime fDt = System.Convert.ToDateTime(fromDt.text);
            DateTime TDt = System.Convert.ToDateTime(ToDate.text);
            // TotalDays is truncated toward zero, e.g. day 1 to day 8 gives 7 and is accepted,
            // while day 1 to day 9 gives 8 and is refused.
            int dateDifference = (int)(TDt - fDt).TotalDays;
            // The order test comes first, so a negative difference never reaches the seven-day
            // test.
            if (fDt > TDt)
            {
                Debug.Log("From date is greater");
                msg = "From date is greater than To date";
                UnityNativeToastsHelper.ShowLongToast(msg);
                return;
            }
            else
            {
                if (dateDifference > 7)
                {
                    Debug.Log("Date greater than 7");
                    msg = "Date's Selected Are Grater Than Seven Days";
                    UnityNativeToastsHelper.ShowLongToast(msg);
                    return;
                }
            }


            StartCoroutine(getsnkresultwithpara(fromDt.text, ToDate.text, option));



        }
        else
        {
            Debug.Log("Please sselect date");
            UnityNativeToastsHelper.ShowLongToast("Please Select Date First");
        }
    }
}
