/*
 * Holds a serializable snapshot of a game: turn flags, counters, unit states, tile owners,
 * objective values, the command list and messages. SavedUnit records one unit, built either from a
 * live Unit or from a scenario reinforcement entry. The constructor creates every list. Each Add
 * or TileHasTeam method also rebuilds its list if it is null before writing. TileHasTeam and
 * AddTileObjective keep one entry per tile name and overwrite its value on a repeat call, while
 * units and fuel shortages are appended without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SaveGame {

	[Serializable]
	public class SavedUnit {
		public string unitName;
		public Team team;
		public int totalStrength;
		public string tile;
		public bool hasFinishedActivation;
		public int outOfSupplyDays;

		/// <summary>
		/// Leaves every field at its default, so an instance can be made without a source unit.
		/// </summary>
		public SavedUnit() {
		}

		public SavedUnit(Unit unit) {
			// Drops the last seven characters of the object name; a name shorter than seven
			// characters makes Remove throw ArgumentOutOfRangeException.
			unitName = unit.name.Remove(unit.name.Length - 7);
			team = unit.Team;
			totalStrength = unit.TotalStrength;
			tile = unit.Tile.name;
			outOfSupplyDays = unit.OutOfSupplyDays;
			hasFinishedActivation = unit.HasFinishedActivation;
		}

		/// <summary>
		/// Reinforcements have no live state yet, so activation and out-of-supply days start
		/// cleared.
		/// </summary>
		public SavedUnit(ScenarioDescription.Reinforcement unit) {
			unitName = unit.name;
			team = unit.team;
			totalStrength = unit.strength;
			tile = unit.tile;
			hasFinishedActivation = false;
			outOfSupplyDays = 0;
		}
	}

	public String saveSlot;
	public bool britishReleased;
	public bool addedReinforcements; 
	public bool hadFuelShortage;
	public bool axisHadBriefing;
	public bool alliesHadBriefing;
	public bool axisAddedReplacements;
	public bool alliesAddedReplacements;
	public bool hadSupplyCheck;
	public bool hadCommando;

	public int okwIndex; 
	public int currentDay;
	public int currentTime;
	public int commandoDay;
	public String commandoUnit;
	public int numberOfCommits;
	public int numberOfPasses;
	public string aiTeam;
	public string aiAgent;
	
	public string scenarioName;
	public Team team;
	public String lastMove;

	public List<SavedUnit> savedUnits;

	public int alliedVP;
	public int axisVP;
	public int exitMapPoints;
	public int crossMeusePoints;
	public int eliminatedAxisStrength;
	public int eliminatedAlliedStrength;
	public List<Pair<string,int>> tileObjectives;
	public List<SavedUnit> delayedUnits;
	public List<Pair<Team, float>> turnIndicatorTurns;
	public List<Pair<string, Team>> tileTeams;

	public List<string> fuelShortages;
	public bool axisHadReplacements;
	public bool alliesHadReplacements;
	
	public int randomSeed;

	public List<string> commands;

	public string newMessage;
	public List<string> messages;

	/// <summary>
	/// A fresh save starts with empty collections rather than null ones.
	/// </summary>
	public SaveGame() {
		savedUnits = new List<SavedUnit>();
		tileObjectives = new List<Pair<string, int>>();
		delayedUnits = new List<SavedUnit>();
		turnIndicatorTurns = new List<Pair<Team, float>>();
		tileTeams = new List<Pair<string, Team>>();

		fuelShortages = new List<string>();

		commands = new List<string>();

		messages = new List<string>();
	}

	/// <summary>
	/// The null check covers a list that was set to null after construction.
	/// </summary>
	public void AddUnit(Unit unit) {
		if (savedUnits == null)
			savedUnits = new List<SavedUnit>();

		savedUnits.Add(new SavedUnit(unit));
	}

	public void AddUnit(SavedUnit unit) {
		if (savedUnits == null)
			savedUnits = new List<SavedUnit>();

		savedUnits.Add(unit);
	}

	public void AddDelayedUnit(ScenarioDescription.Reinforcement unit) {
		if (delayedUnits == null)
			delayedUnits = new List<SavedUnit>();

		delayedUnits.Add(new SavedUnit(unit));
	}

	public void TileHasTeam(Tile tile, Team team) {
		TileHasTeam(tile.name, team);
	}

	public void TileHasTeam(string tileName, Team team) {
		if (tileTeams == null) {
			tileTeams = new List<Pair<string, Team>>();
		}

		// A null result means this tile has no entry yet. Example: calling with ("X", first team)
		// and then ("X", second team) leaves one pair, ("X", second team).
		Pair<string, Team> tile = tileTeams.FirstOrDefault(obj => obj.first == tileName);
		if (tile == null) {
			tileTeams.Add(new Pair<string, Team>(tileName, team));
		} else {
			tile.second = team;
		}
	}

	public void AddTileObjective(Tile tile, int value) {
		AddTileObjective(tile.name, value);
	}

	public void AddTileObjective(string tileName, int value) {
		if (tileObjectives == null) {
			tileObjectives = new List<Pair<string,int>>();
		}

		// Same upsert as TileHasTeam: an existing objective's value is replaced, not added to.
		Pair<string, int> objective = tileObjectives.FirstOrDefault(obj => obj.first == tileName);
		if (objective == null) {
			tileObjectives.Add(new Pair<string, int>(tileName, value));
		} else {
			objective.second = value;
		}
	}

	public void AddFuelShortage(string fuelShortage) {
		if (fuelShortages == null)
			fuelShortages = new List<string>();

		// Duplicate entries are kept, because no lookup is done here.
		fuelShortages.Add(fuelShortage);
	}
}
