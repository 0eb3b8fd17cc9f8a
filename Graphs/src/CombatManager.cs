/*
 * Scene-wide entry point for combat. Awake stores the instance. The SolveCombat coroutine saves
 * the callback and tile list, waits a tenth of a second, then resolves the fight with a
 * CombatHelper. It hands the units, defender modifiers, retreat tile and result code, taken from
 * the current player's side, to the combat panel for playback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class CombatManager : MonoBehaviour
{
	[SerializeField, Inspect] private CombatPanel combatPanel;
	
	private List<Tile> _tiles;
	private Action<List<Tile>> _callback;

	private static CombatManager _instance = null;

	public static CombatManager Instance
	{
		get {
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Each call overwrites the stored callback and tiles.
	/// </summary>
	public IEnumerator SolveCombat(Tile tile, Action<List<Tile>> callback, List<Tile> tiles)
	{
		_callback = callback;
		_tiles = tiles;
		yield return new WaitForSeconds(0.1f);

		SolveCombat(tile);
	}
	
	private void SolveCombat(Tile tile)
	{
		var helper = new CombatHelper(tile);
		EventManager.Combat(tile);
		helper.SolveCombat();

		var combatUnits = helper.GetCombatUnits();
		var modifiers = helper.GetTileModifiers();
		var retreatTile = helper.GetRetreatTile();
		int combatResult = helper.GetCombatResult(Players.Instance.CurrentPlayer.Team);

		combatPanel.CombatTile = tile;
		combatPanel.CombatPlay(_callback, _tiles, combatUnits, modifiers, retreatTile, combatResult);
	}
}
