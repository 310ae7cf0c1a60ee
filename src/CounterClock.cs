/*
 * Runs a gameplay countdown whose length comes from a web request. On start it sends the bearer
 * token and market id saved in PlayerPrefs to the market-detail endpoint, converts the returned
 * play time from minutes to seconds, and sets the remaining time, the slider maximum and the
 * shared static health from it. Once startClock runs, Update counts down each frame, subtracts any
 * time spent paused, and shows the time as mm:ss text and on the slider. At zero it stops and
 * calls GameController.data.GameOver.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Networking;

public class CounterClock : MonoBehaviour
{
    public static CounterClock Clock;
	public float timeRemaining;
	public DateTime pausestarttime;
	public DateTime pauseendttime;
	public bool checkpause;
	public bool timerIsRunning = false;
	public Text timeText;
	public float damage;
	public Slider healthslider;
	public float Maxhealth;
    public static float currenthealth;
   

    // Use this for initialization
    void Start()
	{
        StartCoroutine(getscrbmardetail());
	}

    IEnumerator getscrbmardetail()
    {
      
        // The token is sent as the whole Authorization header value, so any scheme prefix must
        // already be part of the stored string.
        string bearertoken = PlayerPrefs.GetString("bearertoken");
        string marketid= PlayerPrefs.GetString("active-scrabble-market-id");
        string url = "https://staging.api.example/restapi/api/v1/scrb-active-market-detail/" + marketid;
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", bearertoken);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(String.Format("Error: {0}", request.error));
            }
            else
            {
                JSONNode info = JSON.Parse(request.downloadHandler.text);
                // The parsed status node is serialized and compared with the text true, so other
                // status values skip the setup and leave timeRemaining as it was.
                if (info["status"].ToString() == "true")
                {
                    int playtime = int.Parse(info["data"]["play_time"].Value);
                  
                   
                    // For example, a play_time of 5 gives 300 seconds. If startClock runs while
                    // timeRemaining is still zero or less, the next Update ends the game.
                    timeRemaining = playtime*60;
                    Maxhealth = timeRemaining;
                    healthslider.maxValue = timeRemaining;
                    currenthealth = timeRemaining;
                }
            }

        }
    }


    /// <summary>
    /// Only the start of a pause is recorded here. Update deducts the elapsed time on the first
    /// running frame after the app resumes.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            checkpause = pause;
           
            pausestarttime = DateTime.Now;
        }
    }

	// Update is called once per frame
	void Update()
	{
        if (timerIsRunning)
		{
			if (timeRemaining > 0)
			{
				pauseendttime = DateTime.Now;
				if (checkpause)                  // Check application pause 
				{
					// Skips the deduction if the system clock went backwards during the pause.
					if (pauseendttime > pausestarttime)
					{
						TimeSpan duration = pauseendttime - pausestarttime;
						float time = (float)duration.TotalMilliseconds;
						// For example, a 12,500 ms pause removes 12.5 seconds.
						timeRemaining = timeRemaining - (time / 1000);
					}
					checkpause = false;
				}
                timeRemaining -= Time.deltaTime;
				DisplayTime(timeRemaining);
				healthslider.value = timeRemaining;
			}
			else
			{
				Debug.Log("Time has run out!");
				timerIsRunning = false;
				GameController.data.GameOver();
                
			}
		}
	}
	public void startClock()
	{
		timerIsRunning = true;
    }
	public void DisplayTime(float timeToDisplay)
	{
		// Adding one second makes the display round up, so 59.3 seconds shows as 01:00 rather than
		// 00:59.
		timeToDisplay += 1;
		float minutes = Mathf.FloorToInt(timeToDisplay / 60);
		float seconds = Mathf.FloorToInt(timeToDisplay % 60);
		// Minutes above 60 show as 00, and a negative remainder for seconds also shows as 00.
		if (minutes < 00 || minutes > 60)
		{
			minutes = 00;
		}
		if (seconds < 00 || seconds > 60)
		{
			seconds = 00;
		}
		timeText.text = string.Format("{0:00}:{1:00}", minutes, seconds) ;
		
       
	}
}
