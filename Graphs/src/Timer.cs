using UnityEngine;
using System;

public class Timer : MonoBehaviour
{
	// Time parameters
	private float _initialTime;
	private float _time;
	private bool _isOn;
	
	// Callback of the timer
	private Action _callback;

	// Returns the time left of the timer's
	public float GetTimeLeft()
	{
		return _time;
	}

	// Initializes a timer to countdown till a given time
	public void StartTimer(float time, Action callback)
	{
		_initialTime = _time = time;
		_callback = callback;
		_isOn = true;
	}

	// Pauses the timer
	public void Pause()
	{
		_isOn = false;
	}

	// Behaviour per frame
	void Update()
	{
		// If timer is not on then do not update
		if (!_isOn)
		{
			return;
		}

		// Get time left
		_time = Mathf.Max(0, _initialTime - (Time.realtimeSinceStartup - PlayerPrefs.GetFloat("RealTimeSinceStartup")));

		// If run out of time
		if (_time <= 0)
		{
			// Stop timer
			_isOn = false;

			// Call the callback 
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
