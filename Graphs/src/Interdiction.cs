/*
 * Shows a river-crossing interdiction marker on the map and opens an explanatory popup when it is
 * touched. Enable stores the type, picks the icon and activates the object, and Disable hides it.
 * Touched uses the type from the latest Enable to pick the popup, sending it to the tutorial or
 * main menu depending on the saved game mode.
 */
using System;
using UnityEngine;

[AdvancedInspector.AdvancedInspector]
public class Interdiction : MonoBehaviour {

	/// <summary>
	/// Looked up on the first Enable and reused by later calls.
	/// </summary>
	tk2dSprite _sprite;

	private MapInterdictions.InterdictionType _type;
	public MapInterdictions.InterdictionType InterdictionType 
	{
		get
		{
			return _type;
		}
	}

	string enemyRiverUp = "MIcons_bridge_redUP";
	string enemyRiverDown = "MIcons_bridge_red_DOWN";

	string alreadyUsedRiverUpAllied = "MIcons_riverAllied_redUP";
	string alreadyUsedRiverDownAllied = "MIcons_riverAllied_redDOWN";

	string alreadyUsedRiverUpAxis = "MIcons_riverAxis_redUP";
	string alreadyUsedRiverDownAxis = "MIcons_riverAxis_redDOWN";

	public void Enable(MapInterdictions.InterdictionType type, Team currentTeam)
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<tk2dSprite>();
		}
		_type = type;
		// EnemyRiver always shows the enemy sprite whatever the team; any other type shows the
		// used-crossing sprite, with every non-Axis team getting the Allied one.
		_sprite.SetSprite(type == MapInterdictions.InterdictionType.EnemyRiver ? enemyRiverUp : (currentTeam == Team.Axis ? alreadyUsedRiverUpAxis : alreadyUsedRiverUpAllied)); 
		gameObject.SetActive (true);
	}

	public void Disable()
	{
		gameObject.SetActive (false);
	}

	public void Touched()
	{
		// Any value other than "Tutorial", including an empty string for a missing key, sends the
		// popup to MenuManager.
		if (PlayerPrefs.GetString ("GameMode") != "Tutorial")
		{
			MenuManager.Instance.ShowPopup(_type == MapInterdictions.InterdictionType.EnemyRiver ? PopupManager.Type.EnemyRiver : PopupManager.Type.AlreadyUsedRiver);
		}
		else
		{
			// The TutorialMenu is searched for in the scene on every touch.
			FindObjectOfType<TutorialMenu>().ShowPopup(_type == MapInterdictions.InterdictionType.EnemyRiver ? PopupManager.Type.EnemyRiver : PopupManager.Type.AlreadyUsedRiver);
		}
	}
}
