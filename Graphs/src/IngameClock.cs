/*
 * Shows the time left on the attached Timer as hh:mm:ss text, turns it red once 1800 or less
 * remains, and calls GameManager.Instance.TimeExpired when the timer ends. The clock sprite is
 * kept only in online tournament games.
 */
using UnityEngine;
using AdvancedInspector;

[RequireComponent(typeof(Timer))]
[RequireComponent (typeof (TMPro.TextMeshPro))]
[AdvancedInspector]
public class IngameClock : MonoBehaviour {
	[SerializeField, Inspect] private GameObject _clockSprite;
	
	private TMPro.TextMeshPro _timeText;
	private Timer _timer;

	private void Awake()
	{
		// Both PlayerPrefs keys are written by Multiplayer.PostDownloadGame; any other combination
		// destroys the sprite.
		if (PlayerPrefs.GetString("GameMode") != "Online" || PlayerPrefs.GetInt("TournamentMode") != 1)
		{
			Destroy(this._clockSprite);
		}

		_timeText = GetComponent<TMPro.TextMeshPro>();
		_timer = GetComponent<Timer>();
	}

	private void Start()
	{
		if (PlayerPrefs.GetInt("StopTimer") != 1)
		{
			_timer.StartTimer(PlayerPrefs.GetInt("TournamentTimer"), TimeEnded);
		}
	}

	private void Update()
	{
		var time = _timer.GetTimeLeft();
		_timeText.text = TimerToString(time);
		if (time <= 1800)
		{
			_timeText.color = Color.red;
		}
	}

	/// <summary>
	/// Truncates to whole units, for example 3725 gives 1 hour, then 125 gives 2 minutes, then 5
	/// seconds: "01:02:05".
	/// </summary>
	private string TimerToString(float time)
	{
		string s = string.Empty;
		int hours = 0;
		int minutes = 0;
		int seconds = 0;

		hours = (int)time / 3600;
		time %= 3600;
		
		minutes = (int)time / 60;
		time %= 60;
		
		seconds = (int)time;

		if (hours < 10)
			s += "0";

		s += hours + ":";
		
		if (minutes < 10)
			s += "0";

		s += minutes + ":";
		
		if (seconds < 10)
			s += "0";

		s += seconds;

		return s;
	}

	private void TimeEnded()
	{
		GameManager.Instance.TimeExpired();
	}
}
