/*
 * Downloads the user's transaction list with the stored bearer token and builds one row per
 * transaction by cloning this object's first child, which is destroyed afterwards. Each row shows
 * the date, the transaction method and the amount prefixed with Rs, and shows either its debit
 * label (child 3) or its credit label (child 4). Each transaction is also added to UTransclist.
 * The loader stays visible until the request ends, whatever the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SimpleJSON;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Transaction : MonoBehaviour
{
    public GameObject Loader;
    [System.Serializable]
    public class UTrans
    {
        public string id;
        public string type;
        public string amount;
        public string datetime;
        public string tvia;

        /// <summary>
        /// Not set by gettransactions; the debit and credit display uses the row's text children
        /// instead.
        /// </summary>
        public Image Imagedeb;
        public Image Imagcredit;
    }
    /// <summary>
    /// Appended to on each load, in the order of the transactions array.
    /// </summary>
    public List<UTrans> UTransclist;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(gettransactions());

    }

    IEnumerator gettransactions() {


        Loader.SetActive(true);
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string func = "user-transaction-list";
        string url = "https://staging.snakeleague.example/restapi/api/v1/" + func;

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            // Only a connection error is logged here; any other reply goes to the parser, and
            // without data.transactions the loop runs zero times and the template is destroyed.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(string.Format("Error: {0}", request.error));
            }
            else
            {
                var N = SimpleJSON.JSON.Parse(request.downloadHandler.text);

              GameObject template = transform.GetChild(0).gameObject;
                // The template is activated only when there is a transaction, so the clones made
                // from it start active too.
                if (N["data"]["transactions"].Count > 0) {
                    template.SetActive(true);
                }
                for (int i = 0; i < N["data"]["transactions"].Count; i++)
                {
                    var data_list = N["data"]["transactions"][i];
                    Debug.Log("transc=" + data_list);
                    // The string Value is implicitly converted to a SimpleJSON node and back to a
                    // string where it is assigned to UTrans fields and row texts.
                    JSONNode IdD = (JSONNode)data_list["id"].Value;
                    // The type field fills UTrans.type and decides debit or credit below.
                    string transactionType = data_list["type"].Value;
                    JSONNode amountJs = (JSONNode)data_list["amount"].Value;
                    JSONNode datetimeJs = (JSONNode)data_list["transactiondate"].Value;
                    string transactedvia = data_list["transaction_by"].Value;

                    UTransclist.Add(new UTrans
                    {
                        id = IdD,
                        type = transactionType,
                        amount = amountJs,
                        datetime = datetimeJs,
                        tvia = transactedvia
                    });

                    // Row children: 0 date, 1 transaction method, 2 amount, 3 debit label, 4
                    // credit label.
                    GameObject row = Instantiate(template, transform);
                    row.transform.GetChild(0).GetComponent<TMP_Text>().text = datetimeJs;
                    row.transform.GetChild(1).GetComponent<TMP_Text>().text = transactedvia;
                    row.transform.GetChild(2).GetComponent<TMP_Text>().text = "Rs "+amountJs;

                    string debit = "debit";
                   // Only the exact text debit counts as a debit; any other type, an empty one
                   // included, shows the credit label.
                   if (transactionType == debit) {
                        Debug.Log("From if debit ");
                        row.transform.GetChild(3).GetComponent<TMP_Text>().gameObject.SetActive(true);
                        row.transform.GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(false);
                    } else
                    {
                        Debug.Log("From else Cradit ");
                        row.transform.GetChild(3).GetComponent<TMP_Text>().gameObject.SetActive(false);
                        row.transform.GetChild(4).GetComponent<TMP_Text>().gameObject.SetActive(true);
                    }



                }
                Destroy(template);
            }
        }
        Loader.SetActive(false);


       
    }
    /// <summary>
    /// Capitalises the first character, e.g. debit becomes Debit; null or empty input gives an
    /// empty string.
    /// </summary>
    private static string UppercaseFirst(string s)
    {
        // Check for empty string.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Return char and concat substring.
        return char.ToUpper(s[0]) + s.Substring(1);
    }
    void ItemClicked(int itemIndex)
    {
        Debug.Log("------------item " + itemIndex + " clicked---------------");
    }
}
