/*
 * Builds the chat log as a column of cloned labels under the scroll view, in online games only.
 * ShowMessages rebuilds the whole column from a history and pings the ChatNotification when a new
 * message comes with it. Send appends the local user's line and stores it in messageSent. While
 * messageSent is non-empty, Update keeps the send button disabled; nothing in this class clears it
 * after Awake.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

public partial class ChatPanel
{
	public string messageSent;

	private List<UILabel> _messages;

	/// <summary>
	/// Position of the next label. AddMessage moves it down by each label's height, and
	/// ShowMessages resets it to the top.
	/// </summary>
	private Vector3 position = new Vector3(-300f, 75f, 0f);

	public List<string> Messages
	{
		get
		{
			List<string> list = new List<string>();
			foreach (UILabel uilabel in this._messages)
			{
				list.Add(uilabel.text);
			}
			return list;
		}
	}

	private void Awake()
	{
		if (PlayerPrefs.GetString("GameMode") != "Online")
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		this._messages = new List<UILabel>();
		this.messageSent = string.Empty;
	}

	public void ShowMessages(string[] messages, string newMessage)
	{
		foreach (UILabel uilabel in this._messages)
		{
			UnityEngine.Object.Destroy(uilabel.gameObject);
		}
		this._messages.Clear();
		this.position = new Vector3(-300f, 75f, 0f);
		// A null history leaves the log empty and also drops newMessage.
		if (messages == null)
		{
			return;
		}
		foreach (string message in messages)
		{
			this.AddMessage(message);
		}
		if (newMessage != null && newMessage != string.Empty)
		{
			this.AddMessage(newMessage);
			ChatNotification chatNotification = UnityEngine.Object.FindObjectOfType<ChatNotification>();
			if (chatNotification != null)
			{
				chatNotification.NewMessage();
			}
		}
	}

	public void Send()
	{
		// The line has the form "user: text", with the name read from the LoggedUser PlayerPref.
		this.messageSent = PlayerPrefs.GetString("LoggedUser") + ": " + this._inputArea.value;
		this.AddMessage(this.messageSent);
		this._inputArea.value = string.Empty;
		this._inputArea.gameObject.SetActive(false);
	}

	private void AddMessage(string message)
	{
		GameObject labelObject = (GameObject)UnityEngine.Object.Instantiate(this._messageLabel);
		labelObject.transform.parent = this._scrollView;
		labelObject.transform.localScale = new Vector3(1f, 1f, 1f);
		labelObject.transform.localPosition = this.position;
		UILabel label = labelObject.GetComponent<UILabel>();
		label.text = message;
		this._messages.Add(label);
		labelObject.SetActive(true);
		// For example, starting at y 75, a label 20 units high puts the next label at y 55.
		this.position.y = this.position.y - (float)label.height;
	}

	private void Update()
	{
		// After a send the button stays off; otherwise it is on only while the input holds text.
		if (this.messageSent != string.Empty)
		{
			this._sendButton.isEnabled = false;
		}
		else
		{
			this._sendButton.isEnabled = (this._inputArea.value != string.Empty);
		}
	}
}
