/*
 * Shows the list of open snake markets and starts play for the one the user picks. It fetches the
 * markets from the server with the stored bearer token, clones a template child once per market
 * into a clickable row, and adds banner buttons for markets flagged as banners. A row or banner
 * click checks whether the market is playable and whether the stored wallet balance covers the
 * fee, then opens either the intro and confirmation panels or the wallet. Confirmtoplay posts the
 * chosen market id and, on success, stores the returned play id and loads the snake game scene.
 * The steps share state through PlayerPrefs keys: "bearertoken", "walletbalance", "gotoSnkMlist",
 * "active-snake-market-id" and "active-snake-play-id".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityNative.Toasts.Example;
/// <summary>
/// Sits on the row container: getsnkmarket clones this object's first child as the row template and
/// parents every row to this transform.
/// </summary>
public class SnakeMarketList : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance and lets other scripts
    /// reach this one without a scene lookup.
    /// </summary>
    public static SnakeMarketList snkmb;
    public GameObject ScrabbleMarketpanel;
    public GameObject SnkMarketpanel;
    public GameObject LoginForm;
    public GameObject IntroNConfirmation;
    public GameObject Wallet;
    public GameObject ralraviapanel;
    /// <summary>
    /// Shown just before the game scene is loaded, and hidden again when the server refuses the
    /// confirmation.
    /// </summary>
    public GameObject Loadingpage;
    public GameObject SceneControl;
    /// <summary>
    /// While this object is active in the hierarchy, ItemClicked ignores row clicks; banner clicks
    /// are not checked against it.
    /// </summary>
    public GameObject Loader;
    /// <summary>
    /// Parent of the banner buttons; its first child serves as the banner template and is destroyed
    /// once the banners are cloned.
    /// </summary>
    public GameObject BannerContent;
    /// <summary>
    /// Replaced on every load by this object's first child, then destroyed after all rows have been
    /// cloned from it.
    /// </summary>
    public GameObject buttonTemplate; 
    public int startcount;
    public TextMeshProUGUI intromsg;
    /// <summary>
    /// One leaderboard entry, with every field kept as the raw string read from the JSON.
    /// </summary>
    [System.Serializable]
    public class SMLeaderBoard
    {
        public string id;
        public string playername;
        public string score;
        public string is_active;

    }
    /// <summary>
    /// One market row; imagelist always holds three icon URLs in the order icon_pic1, icon_pic2,
    /// icon_pic3, and empty values are kept as they are.
    /// </summary>
    [System.Serializable]
    public class SMarkets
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
        public bool timerIsRunning;
        public float timeRemaining;
    }
    /// <summary>
    /// Markets whose is_banner is "Yes"; the position in SnkBannerslist is the index passed to
    /// BannerClicked by the banner button at that position.
    /// </summary>
    [System.Serializable]
    public class SnkBanners
    {
        public string id;
        public string entryfee;
        public string type;
        public string banner;
        public bool is_playable;
        public string playable_message;
    }

    /// <summary>
    /// Filled by getsnkleaderboard only when the server reports status "true".
    /// </summary>
    public List<SMLeaderBoard> SnkLeaderBoardList;
    /// <summary>
    /// Row index i in the list UI maps to entry i here, which ItemClicked depends on.
    /// </summary>
    public List<SMarkets> SnkMarketlist;
    public List<SnkBanners> SnkBannerslist;

    private void Awake()
    {
        // Runs before Start, so snkmb is already set by the time any Start method in the scene
        // runs.
        snkmb = this;
    }
    private void Start()
    {
        // The list is fetched on scene start only when the flag holds "Mylist"; the flag is
        // cleared afterwards so that a later start does not fetch again unless the flag is set
        // anew.
        if (PlayerPrefs.GetString("gotoSnkMlist") == "Mylist")
        {
            Snkmrktupdatelist();
            PlayerPrefs.SetString("gotoSnkMlist", "");
        }

    }
    
    /// <summary>
    /// Public entry point that starts the asynchronous market fetch; the rows appear only after the
    /// request finishes.
    /// </summary>
    public void Snkmrktupdatelist()
    {
        StartCoroutine(getsnkmarket());
    }
    /// <summary>
    /// Destroys the tagged row buttons, except the one in the last slot of the array that
    /// FindGameObjectsWithTag returns, then renames one remaining clone back to "buttonTemplate".
    /// </summary>
    public void snkclearmrklist()
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("snkmarketbtn");
        for (int i = 0; i < buttons.Length - 1; i++)
        {
            Destroy(buttons[i]);
        }
        if (GameObject.Find("buttonTemplate(Clone)") != null)
        {
            GameObject.Find("buttonTemplate(Clone)").name = "buttonTemplate";
        }
    }


    /// <summary>
    /// Fetches the markets, rebuilds SnkMarketlist and SnkBannerslist from the "market" array,
    /// clones one row per market and then builds the banners.
    /// </summary>
    IEnumerator getsnkmarket()
    {
        string bearer_token = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.api.example/restapi/api/v1/snake-open-market-list";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            // The stored token string is sent unchanged as the Authorization header value.
            request.SetRequestHeader("Authorization", bearer_token);

            yield return request.SendWebRequest();


            // A connection error or an HTTP error code is logged here and builds nothing.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + request.error);
            }
            else
            {
                JSONNode snkmarketresponse = JSON.Parse(request.downloadHandler.text);
                // The first child at this moment is cloned for every market and destroyed at the
                // end of this method.
                buttonTemplate = transform.GetChild(0).gameObject;
                SnkMarketlist.Clear();
                SnkBannerslist.Clear();
                // The loop runs once per element of "market"; when the array is missing or empty,
                // no rows are built, but the template is still destroyed and banners are still
                // checked.
                for (int i = 0; i < snkmarketresponse["market"].Count; i++)
                {
                    JSONNode snkmarketitem = snkmarketresponse["market"][i];
                    Debug.Log(snkmarketitem);
                    JSONNode snkid = snkmarketitem["id"].Value;
                    JSONNode snkdatetime = snkmarketitem["market_datetime"].Value;
                    JSONNode snkplaytime = snkmarketitem["play_time"].Value;
                    JSONNode snkname = snkmarketitem["market_name"].Value;
                    JSONNode snkroom_size = snkmarketitem["room_size"].Value;
                    string snkeventtype = snkmarketitem["type"].Value;
                    string snk_banner_available = snkmarketitem["is_banner"].Value;
                    JSONNode snkentryfee = snkmarketitem["entry_fee"].Value;
                    JSONNode snkwinamount = snkmarketitem["winning_amount"].Value;
                    JSONNode snktarget = snkmarketitem["target"].Value;
                    string snkbanner = snkmarketitem["banner_image"].Value;
                    // Joins the two fields into one label, so a market_date of X and a market_time
                    // of Y display as "Date X Time Y".
                    JSONNode snkevent_datetime = "Date " + snkmarketitem["market_date"].Value + " Time " + snkmarketitem["market_time"].Value;
                    string icon1 = snkmarketitem["icon_pic1"].Value;
                    string icon2 = snkmarketitem["icon_pic2"].Value;
                    string icon3 = snkmarketitem["icon_pic3"].Value;
                    string[] iconlist = new string[3] { icon1, icon2, icon3 };
                    // Only the exact string "Yes" makes a banner; any other value, including an
                    // empty one, leaves the market out of the banners.
                    if (snk_banner_available == "Yes")
                    {
                        SnkBannerslist.Add(new SnkBanners()
                        {
                            id = snkid,
                            entryfee = snkentryfee,
                            type = snkeventtype,
                            banner = snkbanner,
                            is_playable = snkmarketitem["is_playable"].AsBool,
                            playable_message = snkmarketitem["playable_message"].Value
                        });

                    }
                    // Every market is appended here, whether or not it is a banner, so a banner
                    // market can be reached both from its row and from its banner.
                    SnkMarketlist.Add(new SMarkets()
                    {
                        id = snkid,
                        marketdatetime = snkdatetime,
                        playtime = snkplaytime,
                        marketname = snkname,
                        entryfee = snkentryfee,
                        room_size = snkroom_size,
                        type = snkeventtype,
                        winamount = snkwinamount,
                        target = snktarget,
                        imagelist = iconlist,
                        is_playable = snkmarketitem["is_playable"].AsBool,
                        playable_message = snkmarketitem["playable_message"].Value


                    });
                    GameObject snkmarketinstance = GameObject.Instantiate(buttonTemplate, transform);
                    // The listener is given the loop index i, so ItemClicked reads
                    // SnkMarketlist[i]. This holds because SnkMarketlist is emptied before each
                    // load and rows and list entries are appended in the same order.
                    snkmarketinstance.GetComponent<Button>().AddEventListenersnake(i, ItemClicked);
                    // The row template's children are used by position: 1 date and time, 2 play
                    // time, 3 fee, 4 name, 5 winnings, 6 target, 8 and 9 images hidden for free
                    // markets, 0 the animated icon.
                    snkmarketinstance.transform.GetChild(1).GetComponent<TMP_Text>().text = snkevent_datetime;
                    // A play_time of "5" displays as "5:00 Min".
                    snkmarketinstance.transform.GetChild(2).GetComponent<TMP_Text>().text = snkplaytime + ":00 Min";
                    snkmarketinstance.transform.GetChild(4).GetComponent<TMP_Text>().text = snkname;
                    snkmarketinstance.transform.GetChild(6).GetComponent<TMP_Text>().text = snktarget;
                    // Only the exact type "free" gets the free layout; any other type shows the
                    // fee and the winnings with an "Rs " prefix, so an entry_fee of "10" becomes
                    // "Rs 10".
                    if (snkeventtype == "free")
                    {
                        snkmarketinstance.transform.GetChild(3).GetComponent<TMP_Text>().text = "Free";
                        snkmarketinstance.transform.GetChild(5).GetComponent<TMP_Text>().text = "";
                        snkmarketinstance.transform.GetChild(8).GetComponent<Image>().gameObject.SetActive(false);
                        snkmarketinstance.transform.GetChild(9).GetComponent<Image>().gameObject.SetActive(false);
                    }
                    else
                    {
                        snkmarketinstance.transform.GetChild(3).GetComponent<TMP_Text>().text = "Rs " + snkentryfee;
                        snkmarketinstance.transform.GetChild(5).GetComponent<TMP_Text>().text = "Rs " + snkwinamount;

                    }
                    // Icons load in their own coroutine, so a row is visible with its text before
                    // its icon sprites arrive.
                    StartCoroutine(loadimage(iconlist, snkmarketinstance));
                }

                // Destroy takes effect at the end of the frame, after every clone above has
                // already been made from the template.
                Destroy(buttonTemplate);
                checkonloadbanner();
            }
        }
    }
    public void DisplayTime(float timeToDisplay)
    {
        timeToDisplay += 1;

        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);
    }
    /// <summary>
    /// Uses the same template pattern as the rows: each banner in SnkBannerslist gets a clone of
    /// BannerContent's first child, and the template is destroyed only when at least one banner was
    /// made.
    /// </summary>
    public void checkonloadbanner()
    {
        int counter = SnkBannerslist.Count;
        if (counter > 0)
        {
            GameObject bannertemplate = BannerContent.transform.GetChild(0).gameObject;
            GameObject bannerinstance;
            for (int i = 0; i < counter; i++)
            {
                string bimageurl = SnkBannerslist[i].banner;
                bannerinstance = GameObject.Instantiate(bannertemplate, BannerContent.transform);
                StartCoroutine(loadbanner(bimageurl, bannerinstance));
                // The loop index i ties the button to SnkBannerslist[i], which BannerClicked
                // reads.
                bannerinstance.GetComponent<Button>().BannerListenersnake(i, BannerClicked);
            }
            Destroy(bannertemplate);
        }
    }
    /// <summary>
    /// Downloads one image and shows the whole texture as a sprite on the banner's Image, with a
    /// centred pivot and 100 pixels per unit.
    /// </summary>
    IEnumerator loadbanner(string imgurl, GameObject banner)
    {
        WWW www = new WWW(imgurl);
        yield return www;
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
        banner.transform.GetComponent<Image>().sprite = sprite;
        www.Dispose();
    }
    /// <summary>
    /// Downloads the three icons one after another, each waiting for the previous one, and stores
    /// sprite i in slot i of the AnimationimgGIF array on the row's first child, so that array
    /// needs at least three slots.
    /// </summary>
    IEnumerator loadimage(string[] imgurl, GameObject g)
    {
        GameObject icon = g.transform.GetChild(0).GetComponent<Image>().gameObject;
        for (int i = 0; i < imgurl.Length; i++)
        {
            WWW www = new WWW(imgurl[i]);
            yield return www;
            Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
            icon.GetComponent<AnimationimgGIF>().animatedimages[i] = sprite;
            www.Dispose();
        }
    }
    /// <summary>
    /// Reads market itemIndex from SnkMarketlist and either hands it to getaction or shows the
    /// server's playable_message as a toast.
    /// </summary>
    void ItemClicked(int itemIndex)
    {
        if (Loader.activeInHierarchy == false)
        {
            Debug.Log("------------item " + itemIndex.ToString() + " clicked---------------");
            string fee = SnkMarketlist[itemIndex].entryfee;
            string id = SnkMarketlist[itemIndex].id;
            string type = SnkMarketlist[itemIndex].type;
            bool is_playable = SnkMarketlist[itemIndex].is_playable;
            string playable_message = SnkMarketlist[itemIndex].playable_message;
            if (is_playable)
            {
                getaction(id, fee, type);
            }
            else
            {
                UnityNativeToastsHelper.ShowLongToast(playable_message);
            }
        }
    }

    /// <summary>
    /// Same decision as ItemClicked, but for SnkBannerslist and without the Loader check.
    /// </summary>
    void BannerClicked(int itemIndex)
    {

        string fee = SnkBannerslist[itemIndex].entryfee;
        string id = SnkBannerslist[itemIndex].id;
        string type = SnkBannerslist[itemIndex].type;
        bool is_playable = SnkBannerslist[itemIndex].is_playable;
        string playable_message = SnkBannerslist[itemIndex].playable_message;
        if (is_playable)
        {
            getaction(id, fee, type);
        }
        else
        {
            UnityNativeToastsHelper.ShowLongToast(playable_message);
        }
    }

    /// <summary>
    /// Chooses one of three outcomes: free markets always open the intro, paid markets open it when
    /// the whole-number balance is at least the fee, and otherwise the wallet is shown.
    /// </summary>
    public void getaction(string id, string fee, string type)
    {
        string lastamount = PlayerPrefs.GetString("walletbalance");
        string entryfee = fee;
        string market_id = id;
        string mtype = type;
        // Both the balance and the fee are parsed as doubles and then converted to whole numbers,
        // the balance rounded down so that it never counts as more than it is; an empty string,
        // such as a balance not stored yet, counts as 0. A non-numeric string throws here, before
        // any panel changes.
        long balance = Convert.ToInt64(Math.Floor(Convert.ToDouble(lastamount == "" ? "0" : lastamount)));
        // Convert.ToInt64 rounds the parsed fee to the nearest whole number, with halves going to
        // the even neighbour, so "99.5" becomes 100 and "98.5" becomes 98.
        long itemfee = Convert.ToInt64(Convert.ToDouble(entryfee == "" ? "0" : entryfee)); //item fee in mrkt;
        // Example: a balance of "99.9" floors to 99 and a fee of "100" gives 100; since 99 < 100
        // this is a paid market, and the wallet branch runs.
        if (mtype == "free")
        {
            ralraviapanel.SetActive(true);
            // Both branches end with market_id stored under "active-snake-market-id", which
            // postsnkconfirmtoplay and getsnkleaderboard later read.
            if (PlayerPrefs.GetString("active-snake-market-id") == null)
            {
                PlayerPrefs.SetString("active-snake-market-id", market_id);
            }
            else
            {
                PlayerPrefs.SetString("active-snake-market-id", "");
                PlayerPrefs.SetString("active-snake-market-id", market_id);
            }
            intromsg.text = "Hey!! Practice for free every time and get one step close to win!";
            SnkMarketpanel.SetActive(true);
            IntroNConfirmation.SetActive(true);
        }
        else if (balance >= itemfee)
        {
            ralraviapanel.SetActive(true);
            IntroNConfirmation.SetActive(true);
            Debug.Log("Ready to Play");
            if (PlayerPrefs.GetString("active-snake-market-id") == null)
            {
                PlayerPrefs.SetString("active-snake-market-id", market_id);
            }
            else
            {
                PlayerPrefs.SetString("active-snake-market-id", "");
                PlayerPrefs.SetString("active-snake-market-id", market_id);
            }
            // The message shows the whole-number fee, so a fee of "99.5" is shown as Rs: 100.
            intromsg.text = "Hey!! Get ready to play. Rs: " + itemfee + " will be deducted from your wallet for this snake market.";
            SnkMarketpanel.SetActive(true);
            IntroNConfirmation.SetActive(true);

        }
        else
        {
            var message = "your wallet balance is not sufficient to play this game";
            Debug.Log(message);
            Debug.Log("Low account balance");
            // With too little balance the confirmation is hidden and the wallet panel opens,
            // together with a toast carrying the same message.
            ScrabbleMarketpanel.SetActive(true);
            ralraviapanel.SetActive(true);
            Wallet.SetActive(true);
            IntroNConfirmation.SetActive(false);
            UnityNativeToastsHelper.ShowLongToast(message);
        }
    }

    /// <summary>
    /// Starts the confirmation request for the market id that getaction stored earlier.
    /// </summary>
    public void Confirmtoplay()
    {
        StartCoroutine(postsnkconfirmtoplay());
    }
    /// <summary>
    /// Starts the score upload for the play id stored by postsnkconfirmtoplay.
    /// </summary>
    public void snkupdatescore()
    {
        StartCoroutine(getsnkupdatescore());
    }
    /// <summary>
    /// Starts the leaderboard fetch for the market id stored by getaction.
    /// </summary>
    public void scrabbleleaderboard()
    {
        StartCoroutine(getsnkleaderboard());
    }

    /// <summary>
    /// Posts the selected market id; on status "true" it stores the returned play id and loads the
    /// "snakegame" scene behind the loading page.
    /// </summary>
    IEnumerator postsnkconfirmtoplay()
    {
        string bearer_token = PlayerPrefs.GetString("bearertoken");
        string open_market_id = PlayerPrefs.GetString("active-snake-market-id");

        string url = "https://staging.api.example/restapi/api/v1/snake-confirm-to-play";
        var form = new WWWForm();
        form.AddField("open_market_id", open_market_id);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", bearer_token);
            yield return request.SendWebRequest();

            // Only a connection error stops here; any other result, an HTTP error status included,
            // goes on to parse the body.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Error: " + request.error);
            }
            else
            {
                JSONNode responseobj = JSON.Parse(request.downloadHandler.text);
                // The status node is turned into text with ToString and compared with "true"; any
                // other text hides the loading page and leaves the stored play id unchanged.
                string status = responseobj["status"].ToString();
                JSONNode play_id = responseobj["play_id"].Value;
                if (status == "true")
                {

                    string active_play_id = PlayerPrefs.GetString("active-snake-play-id");

                    string nextscene = "snakegame";
                    // Both branches show the loading page, store play_id under
                    // "active-snake-play-id" and load the same scene.
                    if (active_play_id == null)
                    {
                        Loadingpage.SetActive(true);
                        PlayerPrefs.SetString("active-snake-play-id", play_id);
                        new ChangeSceneWithButton().LoadScene(nextscene);
                        Debug.Log("player snake Loading done in if");

                    }
                    else
                    {
                        Loadingpage.SetActive(true);
                        PlayerPrefs.SetString("active-snake-play-id", "");
                        PlayerPrefs.SetString("active-snake-play-id", play_id);
                        new ChangeSceneWithButton().LoadScene(nextscene);
                        Debug.Log("player snake Loading done in elses");


                    }
                }
                else
                {
                    Debug.Log("only loading page Active ");
                    Loadingpage.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Posts the stored play id with a score field built from userscore; the parsed response does
    /// not change any state.
    /// </summary>
    IEnumerator getsnkupdatescore()
    {
        string bearer_token = PlayerPrefs.GetString("bearertoken");
        string play_id = PlayerPrefs.GetString("active-snake-play-id");
        int userscore = 120;

        string url = "https://staging.api.example/restapi/api/v1/snake-update-market-play-score";
        var form = new WWWForm();
        form.AddField("play_id", play_id);
        form.AddField("score", userscore);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", bearer_token);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Error: " + request.error);
            }
            else
            {
                JSONNode responseobj = JSON.Parse(request.downloadHandler.text);
            }
        }
    }
    /// <summary>
    /// Appends the stored market id to the request path and, on status "true", rebuilds
    /// SnkLeaderBoardList from the "data" array.
    /// </summary>
    IEnumerator getsnkleaderboard()
    {
        string bearer_token = PlayerPrefs.GetString("bearertoken");
        string market_id = PlayerPrefs.GetString("active-snake-market-id");

        string url = "https://staging.api.example/restapi/api/v1/snake-get-leaderboard/" + market_id;
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearer_token);

            yield return request.SendWebRequest();


            // As in the other POST calls, only a connection error is logged; other results are
            // parsed.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Error: " + request.error);
            }
            else
            {
                JSONNode responseobj = JSON.Parse(request.downloadHandler.text);
                // Unlike postsnkconfirmtoplay, this compares the node's Value, the unquoted
                // string, with "true".
                string status = responseobj["status"].Value;
                if (status == "true")
                {
                    SnkLeaderBoardList.Clear();
                    // Each element of "data" supplies id, playername, score and is_active, each
                    // copied as its string value.
                    for (int i = 0; i < responseobj["data"].Count; i++)
                    {
                        JSONNode item = responseobj["data"][i];
                        JSONNode Bscopeplayerid = item["id"].Value;
                        JSONNode Bscopeplayername = item["playername"].Value;
                        JSONNode Bscoreofplayer = item["score"].Value;
                        JSONNode Bscoreofisactiveplayer = item["is_active"].Value;

                        // The list is emptied above, so a repeated call replaces the entries.
                        SnkLeaderBoardList.Add(new SMLeaderBoard()
                        {
                            id = Bscopeplayerid,
                            playername = Bscopeplayername,
                            score = Bscoreofplayer,
                            is_active = Bscoreofisactiveplayer
                        });
                    }

                }
            }
        }
    }


}
