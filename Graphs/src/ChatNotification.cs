/*
 * Flashes this object five times when a new chat message arrives, in online games only; in any
 * other mode it destroys itself on wake. NewMessage only raises a flag, and Update starts the
 * flashing coroutine on the first frame that sees it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatNotification : MonoBehaviour
{
	private bool _notificationPlayed;

	private bool _newMessage;

	private void Awake()
	{
		if (PlayerPrefs.GetString("GameMode") != "Online")
		{
			Destroy(base.gameObject);
		}
	}

	public void NewMessage()
	{
		this._newMessage = true;
	}

	private void Update()
	{
		if (this._notificationPlayed || !this._newMessage)
		{
			return;
		}
		base.StartCoroutine(this.Notification());
	}

	private IEnumerator Notification()
	{
		// This is set before the first yield so that Update does not start a second coroutine next
		// frame. Nothing clears it, so the flashing runs once per component.
		this._notificationPlayed = true;
		int i = 0;
		// Each pass fades in for 0.5 s and out for 0.5 s, so five passes take 5 seconds.
		while (i < 5)
		{
			TweenAlpha.Begin(base.gameObject, 0.5f, 1f);
			TweenTextAlpha.Begin(base.gameObject, 0.5f, 1f, 0f);
			yield return new WaitForSeconds(0.5f);
			TweenAlpha.Begin(base.gameObject, 0.5f, 0f);
			TweenTextAlpha.Begin(base.gameObject, 0.5f, 0f, 1f);
			yield return new WaitForSeconds(0.5f);
			i++;
		}
		yield return null;
	}
}
