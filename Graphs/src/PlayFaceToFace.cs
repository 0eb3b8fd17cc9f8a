/*
 * Runs the setup panel for a two-player game on one device. It tracks a single selected scenario
 * through the enabled state of its sprites, and either starts a new game or resumes a saved slot
 * by writing PlayerPrefs and loading the game scene.
 */
using UnityEngine;
using System;
using AdvancedInspector;

[Serializable]
[AdvancedInspector]
public class PlayFaceToFace : MonoBehaviour 
{
	#region Private Serialized

	[SerializeField]
	[Inspect]
	UISprite[] _scenarioSprites;

	#endregion Private Serialized
	# region Mono

	void Start() 
	{
		ResetScenario();
	}

	# endregion

	#region Methods
	#region Scenario

	public void ResetScenario()
	{	
		// Makes the first scenario sprite the default. The array must not be empty.
		_scenarioSprites[0].enabled = true;

		for(int i = 1; i < _scenarioSprites.Length; i++)
		{
			_scenarioSprites[i].enabled = false;
		}
	}

	public void OnScenarioClicked(UISprite spriteClicked)
	{
		// Clearing every sprite first leaves the clicked sprite as the only enabled one.
		foreach(UISprite sprite in _scenarioSprites)
		{
			sprite.enabled = false;
		}

		spriteClicked.enabled = true;
	}

	/// <summary>
	/// Returns the first enabled sprite's name, or null if every sprite is disabled.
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

	#region Play


	public void Play()
	{
		PlayerPrefs.SetString("GameMode", "FaceToFace");
		// GameLoaded 0 marks a new game; Resume sets it to 1 and also records the slot.
		PlayerPrefs.SetInt("GameLoaded", 0);
		PlayerPrefs.SetString("scenario", GetSelectedScenario());
		SceneLoader.LoadScene("test1");
	}
	#endregion Play

	#region Save/Resume

	public void Resume(string slotName)
	{
		PlayerPrefs.SetString("GameMode", "FaceToFace");
		PlayerPrefs.SetString("SaveSlot", slotName);
		PlayerPrefs.SetInt("GameLoaded", 1);

		Debug.Log("Resuming " + slotName);

		// Only the scenario is restored here; face-to-face saves carry no AI settings.
		SaveGame saveGame = SaveGameManager.Instance.GetSaveGame("FaceToFace", slotName);
		PlayerPrefs.SetString("scenario", saveGame.scenarioName);
		SceneLoader.LoadScene("test1");
	}
	#endregion Save/Load
	#endregion Methods
}
