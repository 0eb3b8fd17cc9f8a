/*
 * Runs the setup panel for a game against the computer, tracking the chosen scenario, the human's
 * side and the chosen AI opponent, and saving them to PlayerPrefs before loading the game scene.
 * Selection lives entirely in sprite state: exactly one enabled scenario sprite marks the
 * scenario, and in each opponent list an enabled "Pencil Sprite" child marks the chosen opponent.
 * _teamState decides which opponent list is visible and read. Start must run before the getters,
 * so each list has a selection and one scenario is enabled.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using AdvancedInspector;

[Serializable]
[AdvancedInspector]
public class PlayComputerOpponent : MonoBehaviour
{
	#region Private Serialized

	[SerializeField]
	[Inspect]
	UISprite[] _scenarioSprites;
	
	[Inspect]
	[SerializeField]
	UIButton _teamToggle;

	[Inspect]
	[SerializeField]
	UIPanel _axisOpponentsScrollView;

	[Inspect]
	[SerializeField]
	UISprite[] _axisOpponentsSprites;

	[Inspect]
	[SerializeField]
	UIPanel _alliedOpponentsScrollView;

	
	[Inspect]
	[SerializeField]
	UISprite[] _alliedOpponentsSprites;

	#endregion Private Serialized

	#region Private Non-Serialized

	/// <summary>
	/// True means the human plays Axis and the AI plays Allied. It also decides which opponent
	/// scroll view is shown and which list GetSelectedOpponent reads.
	/// </summary>
	bool _teamState = true;

	#endregion Private Non-Serialized

	# region Mono

	void Start()
	{
		// Both lists are cleared first, so only the two sprites found by name below end up
		// selected. GetSpriteForName searches both lists, so each name can come from either list.
		DeselectAllOpponents(_alliedOpponentsSprites);
		DeselectAllOpponents(_axisOpponentsSprites);
		SelectOpponent(GetSpriteForName("Monty"));
		SelectOpponent(GetSpriteForName("Von Rundstedt"));

		ResetScenario();
		ResetTeams();
	}

	# endregion

	#region Methods
	#region Scenario

	/// <summary>
	/// Enables the first scenario sprite and disables the rest, which makes it the default
	/// selection. The array must hold at least one sprite.
	/// </summary>
	public void ResetScenario()
	{	
		_scenarioSprites[0].enabled = true;
		for(int i = 1; i < _scenarioSprites.Length; i++)
		{
			_scenarioSprites[i].enabled = false;
		}
	}

	public void OnScenarioClicked(UISprite spriteClicked)
	{
		// Disabling every sprite first leaves the clicked one as the only enabled sprite, which is
		// what GetSelectedScenario looks for.
		foreach(UISprite sprite in _scenarioSprites)
		{
			sprite.enabled = false;
		}

		spriteClicked.enabled = true;
	}

	/// <summary>
	/// Returns the name of the first enabled scenario sprite, or null if none is enabled.
	/// </summary>
	public string GetSelectedScenario()
	{
		foreach(UISprite sprite in _scenarioSprites)
		{
			if(sprite.enabled)
				return sprite.name;
		}

		return null;
	}

	#endregion Scenario

	#region Teams

	/// <summary>
	/// Called when this panel is shown.
	/// </summary>
	public void ResetTeams()
	{
		// start with a human vs ai game, the human on the Axis side
		_teamState = true;
		// Switch sprite 3 is the state shown when _teamState is true; DoAnimation uses sprite 1
		// for false.
		_teamToggle.normalSprite = "IF_Pref_switch_3";
		_alliedOpponentsScrollView.gameObject.SetActive(false);
		_axisOpponentsScrollView.gameObject.SetActive(true);
	}


	#region Team Toggle

	public void TeamToggle()
	{
		_teamState = !_teamState;

		// The flag changes at once, so GetSelectedTeam and GetAITeam report the new side before
		// the animation has switched the visible scroll view.
		StartCoroutine(DoAnimation(_teamToggle, _teamState));
	}

	public string GetSelectedTeam()
	{
		return _teamState ? "Axis" : "Allied";
	}

	public string GetAITeam()
	{
		return _teamState ? "Allied" : "Axis";
	}

	/// <summary>
	/// Shows the middle switch sprite for 0.1 s, then the final sprite, and after another 0.1 s
	/// swaps the scroll views. The views therefore change about 0.2 s after the click.
	/// </summary>
	IEnumerator DoAnimation(UIButton button, bool state)
	{
		button.normalSprite = "IF_Pref_switch_2";
		yield return new WaitForSeconds(0.1f);

		if(state)
			button.normalSprite = "IF_Pref_switch_3";
		else
			button.normalSprite = "IF_Pref_switch_1";

		yield return new WaitForSeconds(0.1f);

		if(state)
		{
			_alliedOpponentsScrollView.gameObject.SetActive(false);
			_axisOpponentsScrollView.gameObject.SetActive(true);
		}
		else
		{
			_axisOpponentsScrollView.gameObject.SetActive(false);
			_alliedOpponentsScrollView.gameObject.SetActive(true);
		}

		yield return null;
	}
	#endregion Team Toggle
	#endregion Teams

	#region Opponents

	/// <summary>
	/// Only the list whose scroll view is active is cleared, so the other list keeps its own
	/// selection. During the 0.2 s toggle animation, the list checked is still the one that was
	/// visible before the click.
	/// </summary>
	public void OnOpponentClicked(UISprite spriteClicked)
	{
		// Before we select an opponent we need to deselect the ones that were previously selected
		if(_alliedOpponentsScrollView.gameObject.activeSelf)
		{
			DeselectAllOpponents(_alliedOpponentsSprites);
		}
		else
		{
			DeselectAllOpponents(_axisOpponentsSprites);
		}

		// After that, we can select the opponents we clicked on
		SelectOpponent(spriteClicked);
	}

	void DeselectAllOpponents(UISprite[] opponentsSprites)
	{
		foreach(UISprite opponent in opponentsSprites)
		{
			opponent.transform.FindChild("Overlay Sprite").GetComponent<UISprite>().enabled = true;
			opponent.transform.FindChild("Pencil Sprite").GetComponent<UISprite>().enabled = false;
		}
	}

	void SelectOpponent(UISprite opponentSprite)
	{
		opponentSprite.transform.FindChild("Overlay Sprite").GetComponent<UISprite>().enabled = false;
		opponentSprite.transform.FindChild("Pencil Sprite").GetComponent<UISprite>().enabled = true;
	}

	/// <summary>
	/// Returns the name of the first sprite in the list for the current side whose pencil child is
	/// enabled. If there is none, it returns an empty string rather than null.
	/// </summary>
	public string GetSelectedOpponent()
	{
		// which team?
		if(_teamState)
		{	
			// get with selection
			UISprite spriteSelected = _axisOpponentsSprites.FirstOrDefault(sprite => sprite.transform.FindChild("Pencil Sprite").GetComponent<UISprite>().enabled == true);
			if(spriteSelected != null)
				return spriteSelected.name;
		}
		else
		{
			// get with selection
			UISprite spriteSelected = _alliedOpponentsSprites.FirstOrDefault(sprite => sprite.transform.FindChild("Pencil Sprite").GetComponent<UISprite>().enabled == true);
			if(spriteSelected != null)
				return spriteSelected.name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Searches the Axis list first, so a name found in both lists resolves to the Axis sprite. If
	/// the name is in neither list, it returns null.
	/// </summary>
	UISprite GetSpriteForName(string spriteName)
	{
		foreach(UISprite opponent in _axisOpponentsSprites)
		{
			if(opponent.name == spriteName)
			{
				return opponent;
			}
		}

		foreach(UISprite opponent in _alliedOpponentsSprites)
		{
			if(opponent.name == spriteName)
			{
				return opponent;
			}
		}

		return null;
	}
	#endregion Opponents

	# region Play

	/// <summary>
	/// Play a 'Human vs. Computer Opponent' game.
	/// </summary>
	public void Play()
	{
		// GameLoaded 0 marks a new game; Resume writes 1. All keys are stored before the scene
		// load is requested.
		PlayerPrefs.SetString("GameMode", "ComputerOpponent");
		PlayerPrefs.SetInt("GameLoaded", 0);
		PlayerPrefs.SetString("AITeam", GetAITeam());
		
		PlayerPrefs.SetString("AIAgent", GetSelectedOpponent());
		PlayerPrefs.SetString("scenario", GetSelectedScenario());

		SceneLoader.LoadScene("test1");
	}

	/// <summary>
	/// Resume a saved game.
	/// </summary>
	/// <param name="slotName">Slot name.</param>
	public void Resume(string slotName)
	{
		PlayerPrefs.SetString("GameMode", "ComputerOpponent");
		PlayerPrefs.SetString("SaveSlot", slotName);
		PlayerPrefs.SetInt("GameLoaded", 1);

		// The AI side, agent and scenario come from the saved game rather than from the panel's
		// current selection.
		SaveGame saveGame = SaveGameManager.Instance.GetSaveGame("ComputerOpponent", slotName);
		Debug.Log("Resuming " + slotName);
		
		PlayerPrefs.SetString("AITeam", saveGame.aiTeam);
		PlayerPrefs.SetString("AIAgent", saveGame.aiAgent);
		PlayerPrefs.SetString("scenario", saveGame.scenarioName);
		
		SceneLoader.LoadScene("test1");
	}

	# endregion Play
	#endregion Methods
}
