/*
 * Lists the player's Scrabble winnings. Start requests the winning list with the saved bearer
 * token, shows the played and winning counts, then clones the first child row for each result and
 * fills its texts. A separate coroutine loads the player picture from its saved address, and the
 * saved nickname is shown. The loader covers the request and is hidden whether or not it succeeds.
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

public class ScrbAwardList : MonoBehaviour
{
    public TextMeshProUGUI  played_count, winning_count, playernickname;
    public Image playerpic;
    public GameObject Loader;

    [Serializable]
    public class SMAward
    {
        public string id;
        public string marketdate;
        public string markettime;
        public string marketname;
        public string score;
        public string rank;
        public string winning_amount;
      
    }
 
    public List<SMAward> ScrbMarketAward;

    void Start()
    {
        StartCoroutine(getscrbmarket());
        StartCoroutine(loadimage());
        playernickname.text = PlayerPrefs.GetString("nickname");

    }
    //------------------------getscrabblemarket-------------------
    IEnumerator getscrbmarket()
    {
        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");

        string uri = RootBazConstants.baseurl + "scrb-my-winning-list";
        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();
            // Any result other than Success, including HTTP errors, is logged and skips the list.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                JSONNode ScrbMarketdata = JSON.Parse(request.downloadHandler.text);
                played_count.text = ScrbMarketdata["my-played_count"].Value;
                winning_count.text = ScrbMarketdata["my-winning-count"].Value;
                Debug.Log("played=" + ScrbMarketdata["my-played_count"].Value+"=winning="+ ScrbMarketdata["my-winning-count"].Value);
                GameObject mainrow = transform.GetChild(0).gameObject ;
                // Clones copy the template's active state, so it is switched on first; with zero
                // results it stays as it was and is then destroyed.
                if(ScrbMarketdata["result"].Count > 0) {  mainrow.SetActive(true); }
                for (int i = 0; i < ScrbMarketdata["result"].Count; i++)
                {
                    JSONNode ScrbMarketNodeobj = ScrbMarketdata["result"][i];

                    JSONNode id = ScrbMarketNodeobj["id"].Value;
                    JSONNode marketname = ScrbMarketNodeobj["market_name"].Value;
                    JSONNode marketdate = ScrbMarketNodeobj["market_date"].Value;
                    JSONNode markettime = ScrbMarketNodeobj["market_time"].Value;
                    JSONNode score = ScrbMarketNodeobj["score"].Value;
                    JSONNode rank = ScrbMarketNodeobj["rank"].Value; 
                    // The amount is shown with a Rs prefix, so 250 becomes Rs 250, and the
                    // prefixed text is also what is stored in the list.
                    JSONNode winning_amount = "Rs " + ScrbMarketNodeobj["winning_amount"].Value;

                    ScrbMarketAward.Add(new SMAward
                    {
                        id = id,
                        marketdate = marketdate,
                        markettime = markettime,
                        marketname = marketname,
                        score = score,
                        rank=rank,
                        winning_amount = winning_amount,
                    });
                    // Row layout: children 1 to 4 show the market name, the date and time joined
                    // by a space, the score after "Score :", and the winning amount; id and rank
                    // are stored but not shown.
                    GameObject getvirtualrow = Instantiate(mainrow, this.transform);
                    getvirtualrow.transform.GetChild(1).GetComponent<TMP_Text>().text = marketname;
                    getvirtualrow.transform.GetChild(2).GetComponent<TMP_Text>().text = marketdate+ " "+ markettime;
                    getvirtualrow.transform.GetChild(3).GetComponent<TMP_Text>().text = "Score : "+score;
                    getvirtualrow.transform.GetChild(4).GetComponent<TMP_Text>().text = winning_amount;

                }
                Destroy(mainrow);
            }
        }
        Loader.SetActive(false);
    }
   
    IEnumerator loadimage()
    {
        string profilepath = PlayerPrefs.GetString("player_pic");

        WWW www = new WWW(profilepath);
        yield return www;
        // The sprite spans the full downloaded texture, pivoted at its center with 100 pixels per
        // unit.
        Sprite spr = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        playerpic.sprite = spr;
    }
}
