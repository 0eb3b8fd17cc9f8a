/*
 * Records game actions as underscore-joined text commands, but only when the "GameMode" preference
 * is "Online". Awake creates the list and turns the object off otherwise. OnEnable subscribes one
 * handler per EventManager event and OnDisable removes them, so actions are recorded only while
 * the component is active. Most handlers append one string built from unit and tile names, while
 * the undo handler removes the newest entry. Commands exposes the same list, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CommandGenerator : MonoBehaviour {

	/// <summary>
	/// Created in Awake, which Unity runs before OnEnable, so no subscribed handler ever sees it
	/// null.
	/// </summary>
	List<string> _commands;
	public List<string> Commands { get { return _commands; } }

	void Awake() {
		_commands = new List<string>();

		// Deactivating here means the handlers are not subscribed, so offline games record
		// nothing.
		if (PlayerPrefs.GetString("GameMode") != "Online")
			gameObject.SetActive(false);
	}

	void OnEnable() {
		EventManager.UnitMovedEvent += RegisterMove;
		EventManager.UnitBreakthroughEvent += RegisterBreakthrough;
		EventManager.UnitCommandoEvent += RegisterCommando;
		EventManager.UnitReplacementEvent += RegisterReplacement;
		EventManager.TileActivatedEvent += RegisterTileActivation;
		EventManager.UndoEvent += RegisterUndo;
		EventManager.CommitTurnEvent += RegisterCommitTurn;
		EventManager.CombatEvent += RegisterCombat;
		EventManager.TurnIndicatorEvent += RegisterTurnIndicator;
		EventManager.ResignEvent += RegisterResign;
	}

	/// <summary>
	/// The events are reached through the type, so their subscriptions would keep calling this
	/// component unless removed.
	/// </summary>
	void OnDisable() {
		EventManager.UnitMovedEvent -= RegisterMove;
		EventManager.UnitBreakthroughEvent -= RegisterBreakthrough;
		EventManager.UnitCommandoEvent -= RegisterCommando;
		EventManager.UnitReplacementEvent -= RegisterReplacement;
		EventManager.TileActivatedEvent -= RegisterTileActivation;
		EventManager.UndoEvent -= RegisterUndo;
		EventManager.CommitTurnEvent -= RegisterCommitTurn;
		EventManager.CombatEvent -= RegisterCombat;
		EventManager.TurnIndicatorEvent -= RegisterTurnIndicator;
		EventManager.ResignEvent -= RegisterResign;
	}

	void RegisterMove(Unit unit, Tile tile) {
		// Example: unit "A" moved to tile "B" gives "move_A_B".
		_commands.Add("move_" + unit.name + "_" + tile.name);
	}

	void RegisterBreakthrough(Unit unit, Tile tile) {
		Debug.Log("RegisterBreakthrough: " + unit.name + " to " + tile.name);

		_commands.Add("breakthrough_" + unit.name + "_" + tile.name);
	}

	void RegisterCommando(Unit unit) {
		_commands.Add("commando_" + unit.name);
	}

	void RegisterReplacement(Unit unit) {
		_commands.Add("replacement_" + unit.name);
	}

	void RegisterTileActivation(Tile tile) {
		_commands.Add("activate_" + tile.name);
	}

	/// <summary>
	/// Undo discards only the newest command; with an empty list it logs an error and leaves the
	/// list unchanged.
	/// </summary>
	void RegisterUndo() {
		if (_commands.Count == 0)
			Debug.LogError("No commands for undo. Desynchronized.");
		if (_commands.Count > 0)
			_commands.RemoveAt(_commands.Count - 1);
	}

	void RegisterCommitTurn(bool pass) {
		Debug.Log("RegisterCommitTurn: " + pass);

		// Concatenating a bool gives "commit_True" or "commit_False".
		_commands.Add("commit_" + pass);
	}

	void RegisterCombat(Tile tile) {
		Debug.Log("RegisterCombat: " + tile.name);

		_commands.Add("combat_" + tile.name);
	}

	void RegisterTurnIndicator() {
		Debug.Log("RegisterTurnIndicator: ");

		_commands.Add("turnindicator");
	}

	void RegisterResign() {
		_commands.Add("resign");
	}

	void RegisterTimeExpired() {
		_commands.Add("timeexpired");
	}
}
