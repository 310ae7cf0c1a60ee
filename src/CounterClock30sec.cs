/*
 * Counts down the wait before a one-time passcode can be resent. Awake publishes the instance in
 * Clock30, and Start begins counting. While time remains, the resend object is hidden and a "(Wait
 * mm:ss sec)" label is shown. At zero, the object is shown, the label is cleared and the timer
 * stops.
 */
using UnityEngine;
using TMPro;
public class CounterClock30sec: LoginForm
{
    public static CounterClock30sec Clock30;
	public float timeRemaining;
	public bool timerIsRunning = false;
	public TextMeshProUGUI timeText;
	public float damage;
	public GameObject OTPresend;

	void Awake()
	{
		Clock30 = this;
	}

	// Use this for initialization
	void Start()
	{
		// Starts the timer automatically
		timerIsRunning = true;
	}

	// Update is called once per frame
	void Update()
	{

		if (timerIsRunning)
		{
			if (timeRemaining > 0)
			{
                OTPresend.SetActive(false);
				timeRemaining -= Time.deltaTime;
				DisplayTime(timeRemaining);
			}
			else
			{
                OTPresend.SetActive(true);
                timeText.text = "";
				Debug.Log("Time has run out!");
				// Clamping to zero means startClock alone goes straight to the finished branch, so
				// restartstartClock is needed to get another 30 seconds.
				timeRemaining = 0;
				timerIsRunning = false;
			}
		}
	}
	public void startClock()
	{
		timerIsRunning = true;
	}
    public void restartstartClock()
    {
        timeRemaining = 30;
        timerIsRunning = true;
    }
    public void DisplayTime(float timeToDisplay)
	{
		// For example, 29.4 seconds becomes 30.4 and shows as (Wait 00:30 sec).
		timeToDisplay += 1;
		float minutes = Mathf.FloorToInt(timeToDisplay / 60);
		float seconds = Mathf.FloorToInt(timeToDisplay % 60);
		timeText.text = "(Wait "+ string.Format("{0:00}:{1:00}", minutes, seconds)+" sec)" ;

	}
}
