/*
 * Plays the battle scene through MenuRun's scripted commands (clicks, waits, screen dumps), then
 * checks game state, unit placement and UI labels. The rule tests instead set up a day by hand and
 * run one of GameManager's phase-entry coroutines directly through reflection. The Collection
 * attribute puts these tests in xunit's "engine" collection, and tests in one collection never run
 * in parallel with each other. This matters because they share singletons such as
 * GameManager.Instance, GameMap.Instance and Timeline.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>The battle scene (test1) played from the main menu as a user would, and the day's rules the phases rest on.</summary>
[Collection("engine")]
public class BattleTests
{
	static string Play()
	{
		// Run's returned output is what the callers concatenate with a later "screen" dump and
		// search for label text.
		return Run("click Play FTF Button", "wait 2");
	}

	/// <summary>Runs a phase's work as GameManager enters it (up to the hand-over to the next phase).</summary>
	static void EnterPhase(string phase)
	{
		// The method is found by name as phase + "_EnterState" using MenuRun's Any binding flags,
		// and its result is cast to IEnumerator. A misspelt phase leaves GetMethod with null, so
		// Invoke throws.
		IEnumerator enter = (IEnumerator)typeof(GameManager).GetMethod(phase + "_EnterState", Any).Invoke(GameManager.Instance, null);
		// A single MoveNext runs the coroutine body only as far as its first yield, so the test
		// sees the state at that point and nothing after it runs.
		enter.MoveNext();
	}

	// ---------------------------------------------------------------- the jobs, as typed
	[Fact]
	public void PlayingFaceToFacePlacesTheFirstDaysUnitsAndOpensTheFirstPlayersBriefing()
	{
		FaceToFace("Race to the Meuse");
		// No commando roll: it would switch the briefing to its Commandos tab.
		EveryDay("commandoChance", 0f);
		string output = Play() + Run("screen");

		Assert.Equal("test1", Application.loadedLevelName);
		Assert.Equal("FaceToFace", PlayerPrefs.GetString("GameMode"));
		Assert.Equal(19, GameMap.Instance.AllUnits.Count);
		Assert.Same(T("Stadtkyll"), U("1 SS Panzer Division").Tile);
		// The order matters: 1 SS must be listed before 12 SS on the tile.
		Assert.Equal(new[] { "1 SS Panzer Division(Clone)", "12 SS Panzer Division(Clone)" }, T("Stadtkyll").Units(Team.Axis).Select(u => u.name));
		Assert.Equal(new Vector3(600, 170, -2), U("12 SS Panzer Division").transform.position);
		Assert.Equal(Team.Axis, Players.Instance.CurrentPlayer.Team);
		Assert.True(Players.Instance.AxisPlayer.HadBriefing);
		Assert.False(Players.Instance.AlliedPlayer.HadBriefing);
		Assert.True(MenuManager.Instance.UIShown);
		// Carriage returns are stripped so that the expected multi-line text, written with "\n",
		// also matches output with Windows line endings.
		Assert.Contains("Objectives Axis Meuse\n          Text \"Objectives Axis Meuse\"", output.Replace("\r", ""));
		Assert.Contains("Date Label \"16 DECEMBER 1944\"", output);
	}

	[Fact]
	public void TheAxisPlayerPicksAnAlliedUnitForTheCommandoAndCommits()
	{
		FaceToFace("Race to the Meuse");
		// A chance of 100, the opposite of the first test's 0, makes the commando roll happen, so
		// play stops in the AxisCommando state.
		EveryDay("commandoChance", 100f);
		Play();
		Assert.Equal(GameManager.GameState.AxisCommando, State);
		Assert.True(Find("Commandos").activeInHierarchy);

		// The first unit clicked is refused: the popup asks for an Allied unit, nothing is
		// selected and Commit stays disabled.
		Run("click \"Close Button\"", "click \"2 Panzer Division(Clone)\"");
		Assert.Equal("Choose an Allied unit for the commando.", Label("Popup Label"));
		Assert.Null(GameManager.Instance.SelectedCommandoUnit);
		Assert.False(Find("Commit Button").GetComponent<UIButton>().isEnabled);

		// Choosing an Allied unit and committing marks that unit as having finished its activation
		// for day 16 and moves play on to IdleNotActivated.
		string output = Run("click \"99 Infantry Division(Clone)\"", "click \"Commit Button\"", "wait 1", "screen");
		Assert.Equal(16, Timeline.Instance.CommandoDay);
		Assert.True(U("99 Infantry Division").HasFinishedActivation);
		Assert.Equal(GameManager.GameState.IdleNotActivated, State);
		Assert.Contains("Commando Text \"Axis commandos disrupted 99 Infantry Division in pre-dawn operations\"", output);
	}

	[Fact]
	public void OnDay20TheBriefingTabsShowTheFuelShortageAndReplacementsAndTheAxisPlacesItsReplacement()
	{
		FaceToFace("Bitter End");
		Play();

		// Single requires exactly one Axis unit without supplies on this day and throws if there
		// are none or several.
		Unit shortOfFuel = GameMap.Instance.Units(Team.Axis).Single(u => !u.HasSupplies());
		Assert.True(shortOfFuel.name.Contains("Panzer") || shortOfFuel.name.Contains("PG"));
		// Each shortage entry reads as the unit name without "(Clone)", then " - ", then the tile
		// name.
		Assert.Equal(new[] { shortOfFuel.name.Replace("(Clone)", "") + " - " + shortOfFuel.Tile.name }, GameManager.Instance.FuelShortages);
		Assert.Equal(GameManager.GameState.Replacements, State);
		Assert.Equal(new[] { "12 VG Division(Clone)" }, GameManager.Instance.UnitsForReplacement.Select(u => u.name));
		Assert.Equal("1", Label("Replacements Counter/Replacements Shown/Axis/Inf/Numbers/Center Label"));

		// Enumerating the Transform walks its direct children in order, so the expected array
		// follows the menu's child order, with inactive tabs and the Close Button left out.
		string[] tabs = Find("Daily Briefing/bkg/Menu Panel/Menu").transform.Cast<Transform>()
			.Where(t => t.gameObject.activeSelf && t.name != "Close Button").Select(t => t.name).ToArray();
		Assert.Equal(new[] { "Objectives Button", "Reinforcements Button", "Supply Button", "Fuel Checks Button", "Replacements Button",
			"Axis Artillery Button", "Victory Points Button", "History Button" }, tabs);
		Assert.Equal("1", Label("Replacements/Date 1/AxisInf"));
		Assert.Equal("2", Label("Replacements/Date 1/AlliedInf"));
		Assert.Equal("1", Label("Replacements/Date 3/AxisArmor"));
		Run("click \"Supply Button\"");
		Assert.Equal("1", Label("Out of Supply Axis"));
		Assert.Equal("0", Label("Isolated Allied"));
		Run("click \"Fuel Checks Button\"");
		Assert.StartsWith(GameManager.Instance.FuelShortages[0] + " - ", Label("Paper 1/Text"));
		Assert.False(Find("Paper 2").activeSelf);
		Run("click \"Victory Points Button\"");
		Assert.Equal("VICTORY POINTS", Label("Victory Points/Title"));
		Assert.False(Find("Supply").activeSelf);

		// Closing the briefing, picking the unit and committing places the Axis replacement; the
		// unit ends at strength 5 and the Commit button turns into Pass.
		Run("click \"Close Button\"", "click \"12 VG Division(Clone)\"", "click \"Commit Button\"");
		Assert.Equal(5, U("12 VG Division").TotalStrength);
		Assert.True(Players.Instance.AxisPlayer.AddedReplacements);
		Assert.Equal(GameManager.GameState.IdleNotActivated, State);
		Assert.Equal("Pass", Label("Commit Button/Label"));
	}

	[Fact]
	public void AMechUnitThatTakesTheInfReplacementUsesItUpAndItsUndoGivesItBack()
	{
		// On 24 December the Allies place theirs and pass first; the Axis has one Inf replacement and no Mech one.
		Idle("The Endgame");
		Run("click Commit Button", "click Confirm Commit Button", "wait 3", "click Continue Button", "wait 2", "click Close Button");
		Assert.Equal(GameManager.GameState.Replacements, State);

		// 15 PG takes the only Inf replacement (3 to 4). The counter is then 0, so the click on 26
		// VG adds nothing and it stays at 3.
		Run("click \"15 PG Division(Clone)\"", "click \"26 VG Division(Clone)\"");
		Assert.Equal(4, U("15 PG Division").TotalStrength);
		Assert.Equal(3, U("26 VG Division").TotalStrength);
		Assert.Equal("0", Label("Replacements Counter/Replacements Shown/Axis/Inf/Numbers/Center Label"));

		// The undo gives back the Inf replacement that was taken, which an Inf unit can then take.
		Run("click Undo Button", "click \"26 VG Division(Clone)\"");
		// After the undo, 15 PG is back at 3 and the returned replacement lifts 26 VG from 3 to 4.
		Assert.Equal(3, U("15 PG Division").TotalStrength);
		Assert.Equal(4, U("26 VG Division").TotalStrength);
	}

	// ---------------------------------------------------------------- the rules the phases rest on

	[Theory]
	[InlineData("Dinant", true, true)]
	[InlineData("Dinant", false, false)]
	[InlineData("Marche", true, false)]
	public void TheOkwReserveIsReleasedOnlyWhenAnAxisUnitAtTheMeuseTracesSupply(string tile, bool axisChain, bool released)
	{
		Idle("Race to the Meuse");
		Place("3 FJ Division", tile);
		if (axisChain)
			foreach (string name in new[] { "St Vith", "Vielsalm", "Trois Ponts", "Werbomont", "Marche", "Dinant" }) T(name).SetTeam(Team.Axis);
		Timeline.Instance.CurrentDay = 17;
		// The flag is cleared so the phase runs as on a day whose reinforcements have not yet been
		// added.
		GameManager.Instance.addedReinforcements = false;

		EnterPhase("AddReinforcements");

		// On release okwIndex moves to 1 and 9 Panzer Division appears. 560 VG Division is present
		// in every case.
		Assert.Equal(released ? 1 : 0, Scenario.Instance.okwIndex);
		Assert.Equal(released, U("9 Panzer Division") != null);
		Assert.NotNull(U("560 VG Division"));
	}

	[Theory]
	[InlineData(true, 2, 3, 3)]
	[InlineData(true, 1, 2, 4)]
	[InlineData(false, 2, 0, 4)]
	public void TheSupplyCheckCountsDaysWithoutSupplyAndAUnitStillIsolatedLosesStrength(bool cutOff, int daysBefore, int daysAfter, int strength)
	{
		Idle("Race to the Meuse");
		Unit unit = U("99 Infantry Division");
		Assert.Equal(4, unit.TotalStrength);
		if (cutOff)
			foreach (string name in new[] { "Malmedy", "Monschau", "St Vith" }) T(name).SetTeam(Team.Axis);
		// Cases: cut off with 2 days becomes 3 and strength drops from 4 to 3; cut off with 1
		// becomes 2 and keeps 4; supplied with 2 resets to 0 and keeps 4.
		unit.OutOfSupplyDays = daysBefore;
		GameManager.Instance.hadSupplyCheck = false;

		EnterPhase("SupplyCheck");

		Assert.Equal(daysAfter, unit.OutOfSupplyDays);
		Assert.Equal(strength, unit.TotalStrength);
		// From 2 days out of supply onward the unit has finished its activation and counts as one
		// isolated Allied unit.
		Assert.Equal(daysAfter >= 2, unit.HasFinishedActivation);
		Assert.Equal(daysAfter >= 2 ? 1 : 0, GameMap.Instance.IsolatedCount(Team.Allied));
	}

	[Theory]
	[InlineData(Team.Axis, new[] { "Dasburg", "Dasburg" }, new[] { "Losheim" }, new[] { "Dasburg" })]
	[InlineData(Team.Allied, new[] { "Prum" }, new string[0], new[] { "Prum" })]
	public void ReinforcementsGoDownTheirPathWhenTheTileIsFullAndWaitWhenNothingFits(Team team, string[] tiles, string[] placed, string[] delayed)
	{
		Idle("Race to the Meuse");
		UnitDisplacement displacement = UnityEngine.Object.FindObjectOfType<UnitDisplacement>();
		List<ScenarioDescription.Reinforcement> units = tiles.Select((tile, i) =>
			new ScenarioDescription.Reinforcement { name = "Unit " + i, tile = tile, team = team, day = 21 }).ToList();

		// Afterwards the passed list holds only the units that were placed, each with its final
		// tile, and DelayedUnits holds those that wait. With two Axis units for Dasburg, one goes
		// down its path to Losheim and the other waits at Dasburg; the Allied unit for Prum waits.
		displacement.Displacement(units);

		Assert.Equal(placed, units.Select(u => u.tile));
		Assert.Equal(delayed, displacement.DelayedUnits.Select(u => u.tile));
	}
}
