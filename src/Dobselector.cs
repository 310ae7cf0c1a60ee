/*
 * Handles date-of-birth entry on the profile form: it opens a date picker, reads the chosen date
 * from the DatePickerControl, and reveals the next dropdown only when the user is at least 18. The
 * chosen date is kept as text in accessdob for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityNative.Toasts.Example;
using TMPro;
using UnityEngine.Networking;
using SimpleJSON;


public class Dobselector : MonoBehaviour
{
    private InputField m_InputField;
    public GameObject datepicker;
    public GameObject dobplaceholder;
    public GameObject text;
    public GameObject datenew;
    public GameObject dropdown;
    public DatePickerControl control;
    public Image profilepic;
    public Sprite mySprite;
    public TextMeshProUGUI usertext;
    public int usedob;
    public int sum;
    public Text autoselected;
    public string accessdob;
    
    public TextMeshProUGUI newuserdate;
    public GetUserProfile UserPro;


    void Start()
    {
        m_InputField = GetComponent<InputField>();
    }

    public void setdatedef()
    {
        GetComponent<TextMeshPro>().SetText("2001-10-23");
    }

    public void opendateselecter()
    {
        datenew.SetActive(false);
        text.SetActive(true);
        datepicker.SetActive(true);
        dropdown.SetActive(false);
       
    }

    
    public void Disablepanel()
    {
        // Parts are not zero-padded: month 3 and day 7 give year-3-7.
        accessdob = control.fecha.Year.ToString() + '-' + control.fecha.Month.ToString() + '-' + control.fecha.Day.ToString();
        datepicker.SetActive(false);
        

        usedob = control.fecha.Year;
        // The whole date counts: the user must have had the 18th birthday by today.
        if (control.fecha.AddYears(18) <= System.DateTime.Today)
        {
            dropdown.SetActive(true);
            Debug.Log("valid user");
        }
        else
        {
            // A date under 18 keeps the picker open and the dropdown hidden, so the user must
            // choose again.
            datepicker.SetActive(true);
            Debug.Log("Invalid user");
            dropdown.SetActive(false);
            UnityNativeToastsHelper.ShowShortText("Not 18+ user Enter proper Date");
           
        }
        Debug.Log("display date"+accessdob);
    }

    /// <summary>
    /// Returns null until Disablepanel has run once; both getters give the same value.
    /// </summary>
    public string getdobfrom()
    {
        return accessdob;
    }

    public string getdobfrom2()
    {
        return accessdob;
    }
    public void ChangeImage()
    {
        profilepic.sprite = mySprite;
    }




}
