using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Victory points. They are counted for the Axis: the Axis briefing calls them its victory points
/// and the Allied one the enemy's (VictoryPointsBriefing), and a higher NetVP moves towards the Axis
/// threshold (VictoryManager, VictoryLine).
/// AxisVP holds the objectives the Axis has scored, the strength it took off the map or over the
/// Meuse and the Allied strength it eliminated; AlliedVP holds the Axis strength eliminated.
/// </summary>
public class VPManager : SingletonComponent<VPManager>
{
	private int _alliedVP = 0;
	private int _axisVP = 0;
	private int _exitMapPoints = 0;
	private int _crossMeusePoints = 0;
	private int _eliminatedAxisStrength = 0;
	private int _eliminatedAlliedStrength = 0;

	// The VP each objective tile has scored so far.
	private List<Pair<Tile, int>> _tileObjectives = new List<Pair<Tile, int>>();

	public int NetVP
	{
		get { return _axisVP - _alliedVP; }
	}

	public int AlliedVP
	{
		get { return _alliedVP; }
		set { _alliedVP = value; }
	}

	public int AxisVP
	{
		get { return _axisVP; }
		set { _axisVP = value; }
	}

	public int ExitMapPoints
	{
		get { return _exitMapPoints; }
		set { _exitMapPoints = value; }
	}

	public int CrossMeusePoints
	{
		get { return _crossMeusePoints; }
		set { _crossMeusePoints = value; }
	}

	public int EliminatedAxisStrength
	{
		get { return _eliminatedAxisStrength; }
		set { _eliminatedAxisStrength = value; }
	}

	public int EliminatedAlliedStrength
	{
		get { return _eliminatedAlliedStrength; }
		set { _eliminatedAlliedStrength = value; }
	}

	public List<Pair<Tile, int>> TileObjectives
	{
		get { return _tileObjectives; }
		set { _tileObjectives = value; }
	}

	private void OnEnable()
	{
		EventManager.UnitDestroyedEvent += UnitDestroyed;
	}

	private void OnDisable()
	{
		EventManager.UnitDestroyedEvent -= UnitDestroyed;
	}

	/// <summary>
	/// The keys are the briefing label names (VictoryPointsBriefing) and the save fields
	/// (SaveGameManager); any other key is worth 0.
	/// </summary>
	public int GetVPForKey(string key)
	{
		switch (key)
		{
		case "ExitMap":
			return _exitMapPoints;
		case "CrossMeuse":
			return _crossMeusePoints;
		case "Eliminated Axis":
			return _eliminatedAxisStrength;
		case "Eliminated Allies":
			return _eliminatedAlliedStrength;
		}
		return 0;
	}

	/// <summary>
	/// An Axis unit leaving the map scores its strength; undo takes the points back.
	/// </summary>
	public void UnitExitsMap(Unit unit, bool undo)
	{
		_exitMapPoints += undo ? -unit.TotalStrength : unit.TotalStrength;
		Recount();
	}

	/// <summary>
	/// End-of-day count (VictoryManager.CheckVictory). Every objective the Axis holds scores its day
	/// VP, plus its strength day VP (the "DayVP modifier", Tile) when Axis units stand on it. The Meuse
	/// points are the strength of the Axis units on the far bank that trace supply at the end of the
	/// day.
	/// </summary>
	public void VPCheck()
	{
		foreach (Tile tile in GameMap.Instance.Tiles)
		{
			if (!tile.IsObjective || tile.Team != Team.Axis)
			{
				continue;
			}

			int vp = tile.HasUnits(Team.Axis) ? tile.DayVP + tile.StrengthDayVP : tile.DayVP;

			Pair<Tile, int> objective = _tileObjectives.FirstOrDefault(obj => obj.first == tile);
			if (objective == null)
			{
				objective = new Pair<Tile, int>(tile, 0);
				_tileObjectives.Add(objective);
			}
			objective.second += vp;
		}

		_crossMeusePoints = GameMap.Instance.CrossMeuse.Where(tile => tile.HasUnits(Team.Axis) && tile.TracesSupplies(Team.Axis)).Sum(tile => tile.TeamStrength(Team.Axis));

		Recount();
	}

	private void UnitDestroyed(Unit unit)
	{
		if (unit.Team == Team.Axis)
		{
			_eliminatedAxisStrength += unit.OriginalStrength;
		}
		else
		{
			_eliminatedAlliedStrength += unit.OriginalStrength;
		}
		Recount();
	}

	private void Recount()
	{
		_axisVP = _tileObjectives.Sum(obj => obj.second) + _exitMapPoints + _crossMeusePoints + _eliminatedAlliedStrength;
		_alliedVP = _eliminatedAxisStrength;
	}
}
