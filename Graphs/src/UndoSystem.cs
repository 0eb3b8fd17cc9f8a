using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the player's actions since the last commit so they can be taken back one at a time,
/// newest first. Each undone action also drops its entry from the online command log through
/// EventManager.Undo, as the re-activation and commando re-pick paths do.
/// </summary>
public class UndoSystem : SingletonComponent<UndoSystem>
{
	public enum RegisterType
	{
		None,
		ActivateTile,
		Move,
		Commando,
		Replacement,
		Exit,
		Breakthrough
	}

	private class Entry
	{
		public RegisterType type;
		public Unit unit;
		// The activated tile, or the tile a move or breakthrough started from.
		public Tile tile;
		public List<Tile> changedTiles;
		public float cost;
		public List<KeyValuePair<Tile, Tile>> interdictions;
		// The unit's move flags after this move, restored when a later move of the unit is undone.
		public bool reachedContestedTile;
		public bool reachedMeuse;
		// The moves an exit was made of: the move onto the exit tile, and the move before it when
		// the exit started away from the activated tile.
		public List<Entry> moves;
		// The replacement type a unit took: its own, or Inf when none of its own was left.
		public UnitType replacementType;
	}

	private List<Entry> _entries = new List<Entry>();

	// River interdictions are added while a move animates, before the move itself is registered.
	private List<KeyValuePair<Tile, Tile>> _pendingInterdictions = new List<KeyValuePair<Tile, Tile>>();

	public void Register(Tile tile)
	{
		// Activating another tile has already undone the previous activation (GameMap.ActivateTile),
		// so its entry goes.
		_entries.RemoveAll(obj => obj.type == RegisterType.ActivateTile);

		Entry entry = new Entry();
		entry.type = RegisterType.ActivateTile;
		entry.tile = tile;
		_entries.Add(entry);
	}

	public void Register(Unit unit, Tile from, List<Tile> tilesWhoseControlChanged, float cost)
	{
		_entries.Add(MoveEntry(RegisterType.Move, unit, from, tilesWhoseControlChanged, cost));
	}

	public void RegisterBreakthrough(Unit unit, Tile from, List<Tile> tilesWhoseControlChanged)
	{
		_entries.Add(MoveEntry(RegisterType.Breakthrough, unit, from, tilesWhoseControlChanged, 0));
	}

	public void RegisterInterdiction(Tile tile1, Tile tile2)
	{
		_pendingInterdictions.Add(new KeyValuePair<Tile, Tile>(tile1, tile2));
	}

	public void RegisterCommando(Unit unit)
	{
		// Picking another unit has already taken back the earlier pick (GameManager.AxisCommando_InputHandler).
		_entries.RemoveAll(obj => obj.type == RegisterType.Commando);

		Entry entry = new Entry();
		entry.type = RegisterType.Commando;
		entry.unit = unit;
		_entries.Add(entry);
	}

	public void RegisterReplacement(Unit unit, UnitType taken)
	{
		Entry entry = new Entry();
		entry.type = RegisterType.Replacement;
		entry.unit = unit;
		entry.replacementType = taken;
		_entries.Add(entry);
	}

	public void RegisterExit(Unit unit)
	{
		Entry entry = new Entry();
		entry.type = RegisterType.Exit;
		entry.unit = unit;
		entry.moves = new List<Entry>();

		// The exit moved the unit onto its exit tile, first through the tile whose exit was clicked
		// unless that is the activated tile (GameManager.Selected_InputHandler).
		Entry last = LastMove(unit);
		if (last != null)
		{
			_entries.Remove(last);
			entry.moves.Insert(0, last);

			Entry first = LastMove(unit);
			if (first != null && last.tile != GameMap.Instance.ActivatedTile && unit.Tile != null && unit.Tile.name == last.tile.name + " Exit Tile")
			{
				_entries.Remove(first);
				entry.moves.Insert(0, first);
			}
		}

		_entries.Add(entry);
	}

	public bool CanUndo()
	{
		return _entries.Count > 0;
	}

	public void Clear()
	{
		_entries.Clear();
		_pendingInterdictions.Clear();
	}

	/// <summary>
	/// Takes back the newest recorded action and returns its type; None when there is nothing to
	/// undo.
	/// </summary>
	public RegisterType Undo()
	{
		if (_entries.Count == 0)
		{
			return RegisterType.None;
		}

		Entry entry = _entries[_entries.Count - 1];
		_entries.RemoveAt(_entries.Count - 1);

		switch (entry.type)
		{
		case RegisterType.ActivateTile:
			GameMap.Instance.UndoActivatedTile(entry.tile);
			EventManager.Undo();
			break;

		case RegisterType.Move:
			UndoMove(entry);
			EventManager.Undo();
			break;

		case RegisterType.Breakthrough:
			UndoMove(entry);
			// The unit can break through again: its activation is reopened as
			// GameManager.Breakthrough_EnterState opens it, and it goes back on the list.
			entry.unit.HasFinishedActivation = false;
			entry.unit.Activate(false);
			entry.unit.Activate(true);
			GameManager.Instance.AddBreakthrough(entry.unit);
			EventManager.Undo();
			break;

		case RegisterType.Commando:
			GameManager.Instance.UndoCommando();
			EventManager.Undo();
			break;

		case RegisterType.Replacement:
			// The replacement added one strength point; the unit was below its original strength, so
			// it stays above zero.
			entry.unit.TotalStrength = entry.unit.TotalStrength - 1;
			GameManager.Instance.AddUnitReplacement(entry.unit, entry.replacementType);
			EventManager.Undo();
			break;

		case RegisterType.Exit:
			VPManager.Instance.UnitExitsMap(entry.unit, true);
			// The exit itself is not in the command log; each of its moves is.
			for (int i = entry.moves.Count - 1; i >= 0; i--)
			{
				UndoMove(entry.moves[i]);
				EventManager.Undo();
			}
			break;
		}

		return entry.type;
	}

	private Entry MoveEntry(RegisterType type, Unit unit, Tile from, List<Tile> tilesWhoseControlChanged, float cost)
	{
		Entry entry = new Entry();
		entry.type = type;
		entry.unit = unit;
		entry.tile = from;
		entry.changedTiles = new List<Tile>(tilesWhoseControlChanged);
		entry.cost = cost;
		entry.interdictions = new List<KeyValuePair<Tile, Tile>>(_pendingInterdictions);
		entry.reachedContestedTile = unit.ReachedContestedTile;
		entry.reachedMeuse = unit.reachedMeuse;
		_pendingInterdictions.Clear();
		return entry;
	}

	private Entry LastMove(Unit unit)
	{
		for (int i = _entries.Count - 1; i >= 0; i--)
		{
			if ((_entries[i].type == RegisterType.Move || _entries[i].type == RegisterType.Breakthrough) && _entries[i].unit == unit)
			{
				return _entries[i];
			}
		}
		return null;
	}

	private void UndoMove(Entry entry)
	{
		Unit unit = entry.unit;
		Team enemy = unit.Team == Team.Axis ? Team.Allied : Team.Axis;

		if (unit.Tile != null)
		{
			unit.Tile.RemoveUnit(unit);
		}
		entry.tile.AddUnit(unit);

		// The move took these tiles from the enemy.
		foreach (Tile tile in entry.changedTiles)
		{
			tile.SetTeam(enemy);
		}

		// Each river crossing counted an entry on the tile crossed into (GameMap.MoveToAnimator).
		foreach (KeyValuePair<Tile, Tile> interdiction in entry.interdictions)
		{
			GameMap.Instance.RemoveInterdiction(MapInterdictions.InterdictionType.AlreadyUsedRiver, interdiction.Key, interdiction.Value);
			if (interdiction.Value.UnitsEnteredRiver > 0)
			{
				interdiction.Value.UnitsEnteredRiver--;
			}
		}

		unit.Moved(-entry.cost);

		// The flags are back to what the unit's previous move left, or unset before its first.
		Entry previous = LastMove(unit);
		unit.ReachedContestedTile = previous != null && previous.reachedContestedTile;
		unit.reachedMeuse = previous != null && previous.reachedMeuse;

		GameMap.Instance.RefreshContextModifiers();
	}
}
