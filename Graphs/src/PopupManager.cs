/*
 * Shows one fading text popup, used for rule messages, the in-game date and time, the game mode
 * and the time left in a tournament. Each Show method sets the popup's position and text, then
 * calls SetPopup, which resets the alpha to zero and starts the showing phase. FixedUpdate then
 * fades the popup in by _decaySpeed per fixed step, holds it at full alpha for _delay seconds, and
 * fades it out. A new call during any phase restarts the fade from zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;

[AdvancedInspector]
public class PopupManager : MonoBehaviour
{
	public enum Type
	{
		WrongTile,
		UnitAlreadyActivated,
		UnitMayNotMove,
		SpaceNotHighlighted,
		TutorialFollow,
		EnemyRiver,
		AlreadyUsedRiver,
		Commando,
		Replacements,
		Breakthrough
	}

	[ExpandableAttribute]
	[System.Serializable]
	class Popup
	{
		[Inspect]
		[SerializeField]
		public Type type;

		[SerializeField]
		[Inspect]
		public string text;
	}

	#region Serialized
	/// <summary>
	/// Maps each Type to a text id. Each Type must appear at most once, because SingleOrDefault
	/// throws on duplicates.
	/// </summary>
	[SerializeField]
	[Inspect]
	List<Popup> _popups;
	
	[Inspect]
	[SerializeField]
	float _decaySpeed; // per frame

	/// <summary>
	/// Seconds the popup stays at full alpha before it starts fading out.
	/// </summary>
	[SerializeField]
	[Inspect]
	float _delay; // seconds

	[SerializeField]
	[Inspect]
	UIWidget _widget;

	[SerializeField]
	[Inspect]
	TMPro.TextMeshPro _label;
	#endregion //Serialized

	#region Non-Serialized
	/// <summary>
	/// True while fading in or holding; false while fading out or fully hidden.
	/// </summary>
	bool isShowing = false;
	float _currentDelay = 0f;
	#endregion //Non-Serialized

	#region Serialized
	/// <summary>
	/// Corners of the area the popup is kept inside: upper holds the minimum x and maximum y, lower
	/// holds the maximum x and minimum y.
	/// </summary>
	[Inspect]
	[SerializeField]
	Transform _upperCorner, _lowerCorner;

	[SerializeField]
	[Inspect]
	Transform _dateTimePopup, _gameModePopup;
	#endregion //Serialized

	void SetPopup(string text)
	{
		// Alpha restarts from zero even if a popup is already visible, so each message fades in
		// from scratch.
		_widget.alpha = 0f;

		Color labelColor = _label.color;
		_label.color = new Color(labelColor.r, labelColor.g, labelColor.b, 0f);

		// The text passes through localisation, so callers pass ids or sentences that act as
		// lookup keys.
		_label.text = LanguageManager.Instance.GetTextForId(text);
		isShowing = true;
		_currentDelay = 0f;
	}

	public void ShowPopup(Type type)
	{
		Popup popup = _popups.SingleOrDefault(obj => obj.type == type);
		// A type with no entry is ignored quietly, and the popup stays where it is.
		if(popup == null)
			return;

		float newXPos = transform.localPosition.x;
		float newYPos = transform.localPosition.y;

		// Clamps the current position into the corner box. With the upper corner at (-100, 50),
		// the lower at (100, -50) and the popup at (150, 80), it moves to (100, 50).
		newXPos = Mathf.Max(newXPos, _upperCorner.localPosition.x);
		newXPos = Mathf.Min(newXPos, _lowerCorner.localPosition.x);

		newYPos = Mathf.Min(newYPos, _upperCorner.localPosition.y);
		newYPos = Mathf.Max(newYPos, _lowerCorner.localPosition.y);

		transform.localPosition = new Vector3(newXPos, newYPos, transform.localPosition.z);


		SetPopup(popup.text);
	}

	public void ShowDateTime()
	{
		transform.position = _dateTimePopup.position;

		string text = string.Empty;

		if(PlayerPrefs.GetString("GameMode") == "Tutorial")
		{
			// 360 is added to the current time before MinutesToTime formats it; the same offset is
			// used for save-slot labels.
			text = TimeUtils.MinutesToTime(360 + TutorialTimeline.Instance.Time) + ", " + TutorialTimeline.Instance.Day + " " + LanguageManager.Instance.GetTextForId("Dec") + " 1944";
		}
		else
		{
			text = TimeUtils.MinutesToTime(360 + Timeline.Instance.CurrentTime) + ", " + Timeline.Instance.CurrentDay + " " + LanguageManager.Instance.GetTextForId("Dec") + " 1944";
		}
		SetPopup(text);
	}

	public void ShowGameMode()
	{
		transform.localPosition = _gameModePopup.localPosition;

		string text = string.Empty;

		if(PlayerPrefs.GetString("GameMode") == "Tutorial")
		{
			text = LanguageManager.Instance.GetTextForId("Tutorial");
		}
		else
		{
			// Any mode other than the two local ones is reported as Online.
			string type = ManageGameMode(PlayerPrefs.GetString("GameMode"));
			if(type == "Online")
			{
				text = "Playing an Online game.";
			}
			else
			{
				text = "Playing a " + type + " game.";
			}


			// The English sentence built above is itself used as the localisation key and goes on
			// the second line, under the scenario name.
			text = LanguageManager.Instance.GetTextForId(Scenario.Instance.ScenarioName) + "\n" + LanguageManager.Instance.GetTextForId(text);
		}

		SetPopup(text);
	}

	[Inspect]
	[SerializeField]
	public void ShowTournamentTimeLeft(string timeLeft)
	{
		transform.localPosition = _gameModePopup.localPosition;
		SetPopup(LanguageManager.Instance.GetTextForId("Time Left") + ": " + timeLeft);
	}

	private string ManageGameMode(string gameMode)
	{
		if(gameMode == "ComputerOpponent")
			return "Computer Opponent";

		if(gameMode == "FaceToFace")
			return "Face to Face";

		return "Online";
	}

	void FixedUpdate()
	{
		// The hold timer advances only while alpha is exactly 1. Mathf.Min below clamps the fade
		// to 1f, so alpha does reach that value.
		if(_widget.alpha == 1f)
		{
			_currentDelay += Time.fixedDeltaTime;
		}

		// showing
		if(isShowing)
		{
			_widget.alpha = Mathf.Min(1f, _widget.alpha + _decaySpeed);
			Color labelColor = _label.color;
			_label.color = new Color(labelColor.r, labelColor.g, labelColor.b, _widget.alpha);

			// Once the hold time is used up, the next step starts the fade-out.
			if(_currentDelay >= _delay)
			{
				isShowing = false;
			}
		}
		else // hidding
		{
			// In the fade-out branch alpha stops at zero, so a hidden popup stays at 0 on every
			// step.
			_widget.alpha = Mathf.Max(0f, _widget.alpha - _decaySpeed);
			Color labelColor = _label.color;
			_label.color = new Color(labelColor.r, labelColor.g, labelColor.b, _widget.alpha);
		}
	}
}
