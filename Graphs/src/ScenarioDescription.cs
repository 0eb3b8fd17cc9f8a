using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A scenario's data (Resources "Scenarios/&lt;scenario name&gt;"): its first and last day, who moves first
/// and the VP to win on each day, the units that enter on each day (the starting day's entries are the
/// initial set-up) and the OKW reserves the Axis releases one at a time.
/// </summary>
public class ScenarioDescription : ScriptableObject
{
	public int startingDay;
	public int endingDay;

	// Number of Axis commits on day 16 before the Allied side gets a turn.
	public int surpriseAttackDuration;

	public bool hasVictoryPoints;

	// Tiles set to Axis at the start of "The Endgame"; every other tile but the supply tiles is set to Allied.
	public string[] AxisTiles;

	[SerializeField]
	private Day[] days;

	[SerializeField]
	private Reinforcement[] reinforcements;

	[SerializeField]
	private OKWReserve[] okws;

	[Serializable]
	private class Day
	{
		public int day;
		public Team startingTeam;

		// Allied win at a net VP at or below alliedVP, Axis at or above axisVP.
		public int alliedVP;
		public int axisVP;
	}

	[Serializable]
	public class Reinforcement
	{
		public string name;
		public string tile;
		public Team team;
		public int strength;
		public int day;

		public Reinforcement()
		{
		}

		public Reinforcement(OKWReserve okw, int day)
		{
			name = okw.name;
			tile = okw.tile;
			team = Team.Axis;
			strength = okw.strength;
			this.day = day;
		}
	}

	[Serializable]
	public class OKWReserve
	{
		public string name;
		public string tile;
		public int strength;
	}

	/// <summary>
	/// A day with no entry starts with the Axis.
	/// </summary>
	public Team GetStartingTeam(int day)
	{
		Day entry = days.FirstOrDefault(d => d.day == day);
		return entry != null ? entry.startingTeam : Team.Axis;
	}

	/// <summary>
	/// A day with no entry gives 0.
	/// </summary>
	public int VPToWin(Team team, int day)
	{
		Day entry = days.FirstOrDefault(d => d.day == day);
		if (entry == null)
			return 0;

		return team == Team.Allied ? entry.alliedVP : entry.axisVP;
	}

	public OKWReserve[] GetOkws()
	{
		return okws;
	}

	/// <summary>
	/// Copies of the day's entries: UnitDisplacement rewrites a unit's tile and keeps delayed units,
	/// so the asset's own entries must not be handed out.
	/// </summary>
	public IEnumerable<Reinforcement> GetReinforcements(int day)
	{
		return reinforcements.Where(r => r.day == day).Select(r => new Reinforcement {
			name = r.name,
			tile = r.tile,
			team = r.team,
			strength = r.strength,
			day = r.day
		}).ToList();
	}
}
