/*
 * Loads open Scrabble markets from a REST endpoint and clones a card under this object for each
 * one. It also clones a banner under BannerContent for each entry flagged as a banner, and
 * downloads their images in separate coroutines. ScrbMarketlist and ScrbBannerslist are cleared
 * and refilled on each load, and click listeners index into them by position. A click checks
 * playability and the wallet balance from PlayerPrefs, stores the market id under
 * "active-scrabble-market-id" and opens the confirmation panels. Confirmtoplay then posts that id,
 * stores the returned play id and loads the game scene; the leaderboard and score requests read
 * those same keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using TMPro;
using UnityNative.Toasts.Example;


public class ScrbMarketList : MonoBehaviour
{
    /// <summary>
    /// One leaderboard row, with every field kept as the raw string the JSON gave, is_active
    /// included.
    /// </summary>
    [System.Serializable]
    public class SMLeaderBoard {
        public string id;
        public string playername;
        public string score;
        public string is_active;
    }
    /// <summary>
    /// One market card's data as parsed by getscrbmarket. imagelist holds the three icon URLs in
    /// icon_pic1 to icon_pic3 order, and ItemClicked reads an entry by the card's index.
    /// </summary>
    [System.Serializable]
    public class SMarkets {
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
    /// The fields BannerClicked needs for a market whose is_banner is "Yes"; such a market also
    /// gets its own SMarkets entry and card.
    /// </summary>
    [System.Serializable]
    public class ScrbBanners {
        public string id;
        public string entryfee;
        public string type;
        public string banner;
        public bool is_playable;
        public string playable_message;
    }


    /// <summary>
    /// Set in Awake, so it refers to the last instance that woke.
    /// </summary>
    public static ScrbMarketList scrmb;

    /// <summary>
    /// getaction switches these panels on and off. buttonTemplate is overwritten with child 0 of
    /// this object at each market load, so any Inspector value is replaced there.
    /// </summary>
    public GameObject ScrabbleMarketpanel,
                    LoginForm,
                    IntroNConfirmation,
                    Wallet,
                    ralraviapanel,
                    Loadingpage,
                    SceneControl,
                    Loader,
                    BannerContent,
                    buttonTemplate;
    public int startcount =0;
    public TextMeshProUGUI intromsg;
    public List<SMLeaderBoard> ScrbLeaderBoardList;
    public List<SMarkets> ScrbMarketlist;
    public List<ScrbBanners> ScrbBannerslist;
    void Awake()
    {
        scrmb = this;
    }
    /// <summary>
    /// The "gotoScrMlist" flag is reset right after use, so the list loads on start only once for
    /// each time the flag is set to "Mylist".
    /// </summary>
    void Start()
    {
        if(PlayerPrefs.GetString("gotoScrMlist")=="Mylist"){
            Scrmrktupdatelist();
            PlayerPrefs.SetString("gotoScrMlist","");
        }
    }

    /// <summary>
    /// Starts the market request as a coroutine on this object.
    /// </summary>
    public void Scrmrktupdatelist(){
        StartCoroutine(getscrbmarket());
    }
    /// <summary>
    /// With no tagged objects the loop bound is -1, so nothing is destroyed.
    /// </summary>
    public void scrclearmrklist(){
        GameObject[] scrmarketlist = GameObject.FindGameObjectsWithTag("scrmarketbtn");
        for (var i = 0; i < scrmarketlist.Length-1; i++) { //-1 is added to protect the default gameobject in list which is inactive prefab in scrolllist view to clone.
            Destroy(scrmarketlist[i]);
        }
         // Instantiate names copies with a "(Clone)" suffix, and the first such copy found gets
         // the template's plain name back.
         if (GameObject.Find("buttonTemplate(Clone)")) {
            GameObject.Find("buttonTemplate(Clone)").name ="buttonTemplate";
        }
    }
    /// <summary>
    /// Fetches the market list and rebuilds both lists and the cards. Cards from earlier loads are
    /// not removed here; scrclearmrklist does that.
    /// </summary>
    IEnumerator getscrbmarket(){
        string token = PlayerPrefs.GetString("bearertoken");
        string url = "https://staging.gameserver.example/restapi/api/v1/scrb-open-market-list";
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            // The stored token is sent as the whole header value, with no scheme added here.
            request.SetRequestHeader("Authorization",token);
            // Request and wait for the desired page.
            yield return request.SendWebRequest();
            // Connection and HTTP errors such as 401 are logged and leave the list as it was.
            if (request.result !=  UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var jsonString = request.downloadHandler.text;
                JSONNode N = JSON.Parse(jsonString);
                // The first child of this object serves as the card template. New cards are added
                // after it, and it is destroyed once the loop ends.
                buttonTemplate =  transform.GetChild(0).gameObject; 
                
                // Cleared before the loop so that each card's index i matches its entry's position
                // in ScrbMarketlist.
                ScrbMarketlist.Clear();
                ScrbBannerslist.Clear();
                for (var i = 0; i < N["market"].Count; i++)
                {
                    JSONNode scrbd = N["market"][i];
                    Debug.Log(scrbd);
                    // Two date strings come out of this. market_datetime goes into the list entry,
                    // while the card shows the separate market_date and market_time fields, e.g.
                    // "Date X Time Y" for date X and time Y.
                    string scrbid = scrbd["id"].Value,
                            scrbmarketdatetime = scrbd["market_datetime"].Value, 
                            scrbplaytime = scrbd["play_time"].Value,
                            scrbmarketname = scrbd["market_name"].Value,
                            scrbroom_size = scrbd["room_size"].Value,                        
                            scrbentryfee = scrbd["entry_fee"].Value,
                            scrbtype = scrbd["type"].Value,
                            scrbwinamount = scrbd["winning_amount"].Value,
                            scrbtarget = scrbd["target"].Value,
                            scrbbanner = scrbd["banner_image"].Value,
                            scrmarketdatetime = "Date "+scrbd["market_date"].Value+" Time "+scrbd["market_time"].Value;
                    
                    string scrmimgurl1 = scrbd["icon_pic1"].Value,
                           scrmimgurl2 = scrbd["icon_pic2"].Value,
                           scrmimgurl3 = scrbd["icon_pic3"].Value;
                    // The same array object is stored in the entry and passed to loadimage.
                    string[] imgurl = new string[3]{scrmimgurl1,scrmimgurl2,scrmimgurl3};
                    string scrbisbanner = scrbd["is_banner"].Value;
                    bool scrbis_playable = scrbd["is_playable"].AsBool;
                    string scrbplayable_message = scrbd["playable_message"].Value;
                    // The match is exact, so "yes" or "YES" adds no banner.
                    if (scrbisbanner == "Yes") {
                         ScrbBannerslist.Add(new ScrbBanners{
                            id = scrbid,
                            entryfee = scrbentryfee,
                            type = scrbtype,
                            banner = scrbbanner,
                            is_playable = scrbis_playable,
                            playable_message = scrbplayable_message
                        });
                    }
                    ScrbMarketlist.Add(new SMarkets{
                            id = scrbid, 
                            marketdatetime = scrbmarketdatetime, 
                            playtime = scrbplaytime, 
                            marketname = scrbmarketname, 
                            entryfee = scrbentryfee, 
                            room_size = scrbroom_size, 
                            type = scrbtype, 
                            winamount = scrbwinamount, 
                            target = scrbtarget, 
                            imagelist = imgurl,
                            is_playable = scrbis_playable,
                            playable_message = scrbplayable_message
                        });


                    // Parented to this object, so the clone lands after the existing children,
                    // older cards included.
                    GameObject newButton = Instantiate(buttonTemplate, transform);

                    // The listener captures the loop index i, which is also the card's position in
                    // ScrbMarketlist, emptied above at each load.
                    newButton.GetComponent<Button>().AddEventListener(i, ItemClicked);
                    // Card children are addressed by position, so the prefab must keep these
                    // slots: 1 date, 2 play time, 3 fee, 4 name, 5 win amount, 6 target, and 8 and
                    // 9 as images hidden for free markets.
                    newButton.transform.GetChild(1).GetComponent<TMP_Text>().text = scrmarketdatetime;
                    // A play time of "5" shows as "5:00 Min".
                    newButton.transform.GetChild(2).GetComponent<TMP_Text>().text = scrbplaytime+":00 Min";
                    newButton.transform.GetChild(4).GetComponent<TMP_Text>().text = scrbmarketname;
                    newButton.transform.GetChild(6).GetComponent<TMP_Text>().text = scrbtarget;

                    // Only the exact type "free" takes this branch. Any other type shows rupee
                    // prices, e.g. a fee of "10" as "Rs 10".
                    if (scrbtype == "free") {
                        newButton.transform.GetChild(3).GetComponent<TMP_Text>().text = "Free";
                        newButton.transform.GetChild(5).GetComponent<TMP_Text>().text = "";
                        newButton.transform.GetChild(8).GetComponent<Image>().gameObject.SetActive(false);
                        newButton.transform.GetChild(9).GetComponent<Image>().gameObject.SetActive(false);
                    }
                    else {
                        newButton.transform.GetChild(3).GetComponent<TMP_Text>().text = "Rs "+scrbentryfee;
                        newButton.transform.GetChild(5).GetComponent<TMP_Text>().text = "Rs "+scrbwinamount;
                    }

                    // using thumbnail image from normal call is not working need to make http call which is done in below code
                    StartCoroutine(loadimage(imgurl,newButton));
              
                }  
                // Destroy takes effect at frame end, after every clone above has been made; with
                // zero markets the template is still removed.
                Destroy(buttonTemplate);
                // Runs after the loop so that ScrbBannerslist is complete.
                checkonloadbanner();
            } 
           
        }
    }

    void Update()
    {
        
    }
    public void DisplayTime(float timeToDisplay)
    {
        timeToDisplay += 1;
        float minutes = Mathf.FloorToInt(timeToDisplay / 60); 
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);
    }


    /// <summary>
    /// Builds one banner per ScrbBannerslist entry from BannerContent's first child. With no
    /// banners, nothing is cloned and the template is left in place.
    /// </summary>
    public void checkonloadbanner(){
        int offerscount = ScrbBannerslist.Count;

        if(offerscount>0){

                GameObject bannerButtonTemplate = BannerContent.transform.GetChild(0).gameObject; 
                GameObject b;           
                for (int i = 0; i < offerscount; i++)
                {
                    string bannerurl = ScrbBannerslist[i].banner;
                    b= Instantiate(bannerButtonTemplate, BannerContent.transform);
                    StartCoroutine(loadbanner(bannerurl,b));
                    // The index i is the banner's position in ScrbBannerslist, which BannerClicked
                    // reads.
                    b.GetComponent<Button>().BannerListener(i, BannerClicked);
                }
            // Removed only after all clones were made from it.
            Destroy(bannerButtonTemplate);
        }
    
    }
    
     /// <summary>
     /// Downloads one image with the legacy WWW class and sets it as a sprite on the banner's own
     /// Image.
     /// </summary>
     IEnumerator loadbanner(string imgurl, GameObject banner){
        WWW www = new WWW(imgurl);
            yield return www;
            // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
            Sprite tempSprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
            banner.transform.GetComponent<Image>().sprite = tempSprite;
            www.Dispose();
    }
    
    /// <summary>
    /// Downloads the card's icon URLs one after another, each yield waiting for a single download.
    /// Each sprite is stored at the same index in the AnimationimgGIF frames on the card's first
    /// child.
    /// </summary>
    IEnumerator loadimage(string[] imgurl, GameObject g){
        GameObject icon = g.transform.GetChild(0).GetComponent<Image>().gameObject; 
        for (int i = 0; i < imgurl.Length;i++){
            WWW www = new WWW(imgurl[i]);
            yield return www;
            Sprite tempSprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
                
            // Frame i matches URL i, so icon_pic1 fills slot 0, icon_pic2 slot 1 and icon_pic3
            // slot 2.
            icon.GetComponent<AnimationimgGIF>().animatedimages[i] = tempSprite;
            www.Dispose();
        }
        
    }

    /// <summary>
    /// Ignores taps while Loader is active; otherwise reads the card's entry by the index captured
    /// at load time.
    /// </summary>
    void ItemClicked(int itemIndex)
    {
        if(!Loader.activeInHierarchy){
            Debug.Log("------------item " + itemIndex.ToString() + " clicked---------------");
            string entryfee = ScrbMarketlist[itemIndex].entryfee;                        
            string id = ScrbMarketlist[itemIndex].id;                       
            string type = ScrbMarketlist[itemIndex].type;
            bool is_playable = ScrbMarketlist[itemIndex].is_playable;                        
            string playable_message = ScrbMarketlist[itemIndex].playable_message;                        
            // A non-playable market only shows the server's playable_message as a toast.
            if(is_playable == true) {
                 getaction(id,entryfee,type);
            }
            else {
                 UnityNativeToastsHelper.ShowLongToast(playable_message);
            }
           
        }
    
    }
    /// <summary>
    /// Same flow as ItemClicked, but reading ScrbBannerslist and without the Loader check.
    /// </summary>
    void BannerClicked(int itemIndex)
    {
        string entryfee = ScrbBannerslist[itemIndex].entryfee;                        
        string id = ScrbBannerslist[itemIndex].id;                       
        string type = ScrbBannerslist[itemIndex].type;
        bool is_playable = ScrbBannerslist[itemIndex].is_playable;                        
        string playable_message = ScrbBannerslist[itemIndex].playable_message;                        
        if(is_playable == true) {
                getaction(id,entryfee,type);
        }
        else {
                UnityNativeToastsHelper.ShowLongToast(playable_message);
        }

    }
    /// <summary>
    /// Chooses among three outcomes. Free markets open the intro panels with a practice message,
    /// paid markets the balance covers open them with the fee, and all others open the wallet
    /// instead.
    /// </summary>
    public void getaction(string id, string fee, string type){
            string wbalance = PlayerPrefs.GetString("walletbalance");  
            string entryfee = fee;   
            string MarketID =  id;  
            string scrbtype = type;

            // Balance is stored as a decimal string such as "2349.02" and compared with the fee
            // unrounded; the fee is rounded for the message, so "49.50" shows as 50 by banker's
            // rounding. An empty string, such as a balance not stored yet, counts as 0; a
            // non-numeric one throws here before any branch runs, even for free markets.
            double wbal = System.Convert.ToDouble(wbalance == "" ? "0" : wbalance); //2349.02 type
            long ent = System.Convert.ToInt64(System.Convert.ToDouble(entryfee == "" ? "0" : entryfee));
            

            // Free markets skip the balance check, though the conversions above still run.
            if(scrbtype == "free") {
                ralraviapanel.SetActive(true);
                // Both branches end with MarketID stored under this key, which
                // postscrbconfirmtoplay and getscrbleaderboard read.
                if(PlayerPrefs.GetString("active-scrabble-market-id") == null){
                    PlayerPrefs.SetString("active-scrabble-market-id", MarketID);
                }
                else {
                    PlayerPrefs.SetString("active-scrabble-market-id", "");
                    PlayerPrefs.SetString("active-scrabble-market-id", MarketID);
                }
                intromsg.text = "Hey!! Practice for free every time and get one step close to win!";
                ScrabbleMarketpanel.SetActive(true);
                IntroNConfirmation.SetActive(true);

            }
            else if(wbal >= System.Convert.ToDouble(entryfee)){
                ralraviapanel.SetActive(true);
                IntroNConfirmation.SetActive(true);
                Debug.Log("Ready to Play");
                if(PlayerPrefs.GetString("active-scrabble-market-id") == null){
                    PlayerPrefs.SetString("active-scrabble-market-id", MarketID);
                }
                else {
                    PlayerPrefs.SetString("active-scrabble-market-id", "");
                    PlayerPrefs.SetString("active-scrabble-market-id", MarketID);
                }
                // The message shows the rounded fee ent, e.g. a fee of "10" as "Rs: 10".
                intromsg.text = "Hey!! Get ready to play. Rs: "+ent.ToString()+ " will be deducted from your wallet for this Scrabble market.";
                ScrabbleMarketpanel.SetActive(true);
                IntroNConfirmation.SetActive(true);

            }else{
                // An insufficient balance hides the confirmation and shows the wallet panel
                // alongside the market panels.
                string msg = "your wallet balance is not sufficient to play this game";
                Debug.Log(msg);
                Debug.Log("Low account balance");
                ScrabbleMarketpanel.SetActive(true);
                ralraviapanel.SetActive(true);
                Wallet.SetActive(true);
                IntroNConfirmation.SetActive(false);
                UnityNativeToastsHelper.ShowLongToast(msg);
            }
    }
    /// <summary>
    /// Posts the market id that getaction stored, so getaction is expected to have run first.
    /// </summary>
    public void Confirmtoplay(){
        StartCoroutine(postscrbconfirmtoplay());
    } 
    /// <summary>
    /// Posts the stored play id with a fixed score of 120.
    /// </summary>
    public void scrabbleupdatescore(){
        StartCoroutine(getscrbupdatescore());
    }
    public void scrabbleleaderboard(){
        StartCoroutine(getscrbleaderboard());
    }


    /// <summary>
    /// Only a connection error is logged here; HTTP error responses still reach the parse branch.
    /// </summary>
    IEnumerator postscrbconfirmtoplay(){
        string token = PlayerPrefs.GetString("bearertoken");
        string open_market_id = PlayerPrefs.GetString("active-scrabble-market-id");
        string url = "https://staging.gameserver.example/restapi/api/v1/scrb-confirm-to-play";
        WWWForm form = new WWWForm();
        form.AddField("open_market_id", open_market_id);
        
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization",token);
            yield return request.SendWebRequest();
            if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var jsonString = request.downloadHandler.text;
                JSONNode N = JSON.Parse(jsonString);
                // SimpleJSON's ToString writes JSON text, so only a JSON boolean true matches
                // "true". A JSON string "true" would serialize with quotes and not match.
                string mystatus = N["status"].ToString();
                if(mystatus == "true"){
                    string active_play_id = PlayerPrefs.GetString("active-scrabble-play-id");
                    string sceneName = "scrabbleblackwhite";
                    string play_id = N["play_id"].Value;
                    // Both branches show the loading page, store the returned play id and load the
                    // "scrabbleblackwhite" scene.
                    if(active_play_id == null){
                        Loadingpage.SetActive(true);
                        // set new play id else change current play id. 
                        PlayerPrefs.SetString("active-scrabble-play-id", play_id);
                        new ChangeSceneWithButton().LoadScene(sceneName);
                       
                        Debug.Log("player Scrabble Loading done in if");
                    }else{
                        Loadingpage.SetActive(true);
                        PlayerPrefs.SetString("active-scrabble-play-id", "");
                        PlayerPrefs.SetString("active-scrabble-play-id", play_id);
                        //cleaning the scrabble_play_id, and setting new
                        new ChangeSceneWithButton().LoadScene(sceneName);
                        Debug.Log("player Scrabble Loading done in elses");
                    }
                }else{
                    Debug.Log("only loading page Active ");
                    // A status other than true hides the loading page and stays on this screen.
                    Loadingpage.SetActive(false);
                }
            }
        }
    }
    
    IEnumerator getscrbupdatescore(){
        string token = PlayerPrefs.GetString("bearertoken");
        // Uses the play id that postscrbconfirmtoplay stored.
        string play_id = PlayerPrefs.GetString("active-scrabble-play-id");
        int score = 120;
        string url = "https://staging.gameserver.example/restapi/api/v1/scrb-update-market-play-score";
        WWWForm form = new WWWForm();
        form.AddField("play_id", play_id);
        form.AddField("score", score);
        
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization",token);
            yield return request.SendWebRequest();
            if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var jsonString = request.downloadHandler.text;
                JSONNode jn = JSON.Parse(jsonString);
            }
        }
    }
    
    /// <summary>
    /// Appends the market id stored by getaction to the URL as a path segment; if none was stored,
    /// the URL ends in a slash.
    /// </summary>
    IEnumerator getscrbleaderboard(){
        string token = PlayerPrefs.GetString("bearertoken");
        string open_market_id = PlayerPrefs.GetString("active-scrabble-market-id");
        string url = "https://staging.gameserver.example/restapi/api/v1/scrb-get-leaderboard/"+open_market_id;
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization",token);
            // Request and wait for the desired page.
            yield return request.SendWebRequest();
            // As in postscrbconfirmtoplay, only a connection error is logged, and HTTP error
            // bodies are parsed.
            if (request.result ==  UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var jsonString = request.downloadHandler.text;
                JSONNode N = JSON.Parse(jsonString);
                // Here status is read with AsBool rather than compared as text.
                bool resstatus = N["status"].AsBool;
                // Each successful call replaces the rows of the one before.
                if(resstatus == true){
                    ScrbLeaderBoardList.Clear();
                    // With status true but a missing or empty data array, the list is left empty.
                    for (var i = 0; i < N["data"].Count; i++)
                    {
                        JSONNode scrbd = N["data"][i];
                        string scrbid = scrbd["id"].Value,
                               scrbplayername = scrbd["playername"].Value, 
                               scrbscore = scrbd["score"].Value,
                               scrbis_active = scrbd["is_active"].Value;
                        
                        ScrbLeaderBoardList.Add(new SMLeaderBoard{
                            id = scrbid, 
                            playername = scrbplayername, 
                            score = scrbscore, 
                            is_active = scrbis_active
                        });
                    }
                    
                   
                }
            }
        }
 
    }
}
