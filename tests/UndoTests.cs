/*
 * Plays battles face to face through the typed-command helpers of MenuRun and checks what each
 * undo puts back: tiles, teams, range, victory points, river interdictions and game state. Every
 * test starts through Battle, acts, asserts the effect, undoes with the Undo button or the Cancel
 * key, then asserts the restored state. Several tests then repeat the same action, to show that
 * the undo left nothing blocking it. Place and a direct Breakthrough call set up positions that
 * the opening moves would not reach. The static using of MenuRun provides the short names Run,
 * Find, T, U, Place, State and Label.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>Undo in a face-to-face battle, typed as a user would: what each undone action puts back.</summary>
[Collection("engine")]
public class UndoTests
{
	/// <summary>A fresh start, the scenario played face to face with every commando roll set to chance and no fuel shortage,
	/// the briefing closed.</summary>
	static void Battle(string scenario, float commandoChance)
	{
		// The scenario and per-day values are set before the click below starts the game.
		FaceToFace(scenario);
		EveryDay("commandoChance", commandoChance);
		EveryDay("axisFuelShortage", 0);
		// The game needs two seconds after the start click before the Close button can close the
		// briefing.
		Run("click \"Play FTF Button\"", "wait 2", "click \"Close Button\"");
	}

	/// <summary>
	/// Reads UIButton.isEnabled on the named object, which is how these tests tell whether Undo or
	/// Commit is offered.
	/// </summary>
	static bool Enabled(string button) { return Find(button).GetComponent<UIButton>().isEnabled; }

	// ---------------------------------------------------------------- the job, as typed

	[Fact]
	public void UndoTakesBackTheMoveThenTheActivationAndSavingWaitsTillNothingIsPending()
	{
		Battle("Race to the Meuse", 0);
		Unit unit = U("12 VG Division");
		Vector3 start = unit.transform.position;
		Assert.False(Enabled("Undo Button"));

		// Clicking Losheim activates that tile, clicking the unit's clone selects it and clicking
		// Malmedy moves it there, which turns Malmedy Axis.
		Run("click \"Losheim\"", "click \"12 VG Division(Clone)\"", "click \"Malmedy\"", "wait 2");
		Assert.Same(T("Malmedy"), unit.Tile);
		Assert.Equal(Team.Axis, T("Malmedy").Team);
		Assert.True(Enabled("Undo Button"));

		// One Undo takes back only the move: the unit returns to the same position with range 2
		// and Malmedy is Allied again, but Losheim stays activated.
		Run("click \"Undo Button\"", "wait 1");
		Assert.Same(T("Losheim"), unit.Tile);
		Assert.Equal(start, unit.transform.position);
		Assert.Equal(2, unit.Range);
		Assert.Equal(Team.Allied, T("Malmedy").Team);
		Assert.Equal(GameManager.GameState.IdleActivated, State);
		Assert.Same(T("Losheim"), GameMap.Instance.ActivatedTile);

		// The activation is still pending: the save is refused and the slot stays empty.
		Run("click \"Menu Button\"", "wait 1", "click \"Save Game Button\"", "wait 1", "click \"Slot 1\"", "click \"Save Button\"", "wait 1");
		Assert.Equal("You cannot Save the game while you have moves in progress.", Label("Save Feedback/Label"));
		Assert.Equal("Empty Save Slot.", Label("Save Panel/Slot 1/Label"));

		// After the two Cancel keys no tile is activated, the unit is inactive and Undo is
		// disabled again.
		Run("key Cancel", "key Cancel");
		Assert.Equal(GameManager.GameState.IdleNotActivated, State);
		Assert.Null(GameMap.Instance.ActivatedTile);
		Assert.False(unit.IsActive);
		Assert.False(Enabled("Undo Button"));
	}

	// ---------------------------------------------------------------- what each undone action puts back

	[Theory]
	[InlineData("Spa", new[] { "Malmedy", "Spa" })]
	[InlineData("Elsenborn", new string[0])]
	public void UndoingAMoveGivesBackTheTilesItTookAndTheRiverCrossingItUsed(string destination, string[] taken)
	{
		Battle("Race to the Meuse", 0);
		Unit unit = U("12 VG Division");
		// Moving to Spa also takes Malmedy; moving to Elsenborn takes no tile but uses the river
		// crossing from Losheim.
		Run("click \"Losheim\"", "click \"12 VG Division(Clone)\"", "click \"" + destination + "\"", "wait 3");
		Assert.Same(T(destination), unit.Tile);
		foreach (string name in taken) Assert.Equal(Team.Axis, T(name).Team);

		Run("key Cancel", "wait 1");

		Assert.Same(T("Losheim"), unit.Tile);
		Assert.Equal(2, unit.Range);
		Assert.False(unit.ReachedContestedTile);
		// All three tiles are checked in both cases, so an undo that restored only the tiles of
		// one route would fail.
		foreach (string name in new[] { "Malmedy", "Spa", "Elsenborn" }) Assert.Equal(Team.Allied, T(name).Team);
		// The undo must also clear the AlreadyUsedRiver interdiction and reset the river entry
		// count, or the repeated move below would be refused.
		Assert.False(GameMap.Instance.HasInterdiction(MapInterdictions.InterdictionType.AlreadyUsedRiver, T("Losheim"), T("Elsenborn")));
		Assert.Equal(0, T("Elsenborn").UnitsEnteredRiver);
		// The crossing is open again: the same move can be made.
		Run("click \"12 VG Division(Clone)\"", "click \"" + destination + "\"", "wait 3");
		Assert.Same(T(destination), unit.Tile);
	}

	[Theory]
	[InlineData(new string[0], "Namur", "Philippeville")]
	[InlineData(new[] { "Namur" }, "Namur", "Namur")]
	public void UndoingAnExitBringsTheUnitBackWithItsPointsAndLeavesEarlierMoves(string[] movesFirst, string exit, string back)
	{
		Battle("Race to the Meuse", 0);
		// Placing the unit on Philippeville, next to the Namur exit, saves the moves needed to
		// reach it.
		Place("12 VG Division", "Philippeville");
		Run("wait 1");
		Unit unit = U("12 VG Division");
		Run("click \"Philippeville\"");
		// With Namur listed the unit first moves there, so the exit starts from Namur and the unit
		// comes back to Namur; otherwise it exits from Philippeville.
		foreach (string tile in movesFirst) Run("click \"12 VG Division(Clone)\"", "click \"" + tile + "\"", "wait 2");
		// The range is read after any earlier move, so the check after undo covers the exit alone.
		float range = unit.Range;
		Run("click \"12 VG Division(Clone)\"", "click \"" + exit + "/Axis Exit\"", "wait 3");
		Assert.Same(T(exit + " Exit Tile"), unit.Tile);
		// Exiting scores the unit's total strength as net victory points.
		Assert.Equal(unit.TotalStrength, VPManager.Instance.NetVP);

		Run("click \"Undo Button\"", "wait 1");

		Assert.Same(T(back), unit.Tile);
		Assert.Equal(range, unit.Range);
		Assert.Equal(0, VPManager.Instance.NetVP);
		Assert.Equal(Team.Allied, T(exit + " Exit Tile").Team);
		// Namur stays Axis only when the earlier move took it, so the undo reaches no further back
		// than the exit.
		Assert.Equal(back == "Namur" ? Team.Axis : Team.Allied, T("Namur").Team);
		Assert.Equal(GameManager.GameState.IdleActivated, State);
		// The earlier activation and moves can still be undone.
		Assert.True(UndoSystem.Instance.CanUndo());
	}

	[Theory]
	[InlineData("Race to the Meuse", 100, "99 Infantry Division")]
	[InlineData("Bitter End", 0, "12 VG Division")]
	public void UndoingACommandoOrReplacementPickKeepsThePhaseAndItsCommitClearsTheHistory(string scenario, float commandoChance, string name)
	{
		// The two cases start the game in different pick phases, a commando pick or a replacement
		// pick, and the phase is kept to check that undo does not leave it.
		Battle(scenario, commandoChance);
		GameManager.GameState phase = State;
		Unit unit = U(name);
		int strength = unit.TotalStrength;
		Run("click \"" + name + "(Clone)\"");
		Assert.True(Enabled("Commit Button"));

		Run("click \"Undo Button\"");

		Assert.Equal(phase, State);
		Assert.Equal(strength, unit.TotalStrength);
		Assert.Null(GameManager.Instance.SelectedCommandoUnit);
		// Only in the replacement phase must the unit go back on the list of units for
		// replacement.
		if (phase == GameManager.GameState.Replacements) Assert.Contains(unit, GameManager.Instance.UnitsForReplacement);
		Assert.False(Enabled("Commit Button"));
		Assert.False(Enabled("Undo Button"));

		// Picking again and committing moves on to another phase and empties the undo history.
		Run("click \"" + name + "(Clone)\"", "click \"Commit Button\"", "wait 1");
		Assert.NotEqual(phase, State);
		Assert.False(UndoSystem.Instance.CanUndo());
	}

	[Fact]
	public void UndoingABreakthroughMovePutsTheUnitBackOnTheListToMoveAgain()
	{
		Battle("Bitter End", 0);
		// The first pick is committed and its panel closed, so the game can move on to the
		// breakthrough.
		Run("click \"12 VG Division(Clone)\"", "click \"Commit Button\"", "click \"Close Button\"");
		Place("116 Panzer Division", "Vielsalm");
		Run("wait 1");
		Unit unit = U("116 Panzer Division");
		// What the combat panel calls after a won attack with no retreat.
		GameManager.Instance.Breakthrough(T("Vielsalm"), new List<Unit> { unit });
		// The unit is moved from Vielsalm to Lullange as its breakthrough move, which turns
		// Lullange Axis.
		Run("wait 1", "click \"Lullange\"", "wait 2");
		Assert.Same(T("Lullange"), unit.Tile);
		Assert.Equal(Team.Axis, T("Lullange").Team);

		Run("click \"Undo Button\"", "wait 1");

		Assert.Same(T("Vielsalm"), unit.Tile);
		Assert.Equal(Team.Allied, T("Lullange").Team);
		// Undo returns to the state where no breakthrough unit is chosen, so the same unit can be
		// picked and moved again.
		Assert.Equal(GameManager.GameState.BreakthroughNotSelected, State);
		Run("click \"116 Panzer Division(Clone)\"", "click \"Lullange\"", "wait 2");
		Assert.Same(T("Lullange"), unit.Tile);
	}

	[Fact]
	public void CommittingTheTurnLeavesNothingToUndo()
	{
		Battle("Race to the Meuse", 0);
		// The commit is confirmed and the Cancel key pressed afterwards; the move and capture stay
		// and nothing can be undone.
		Run("click \"Losheim\"", "click \"12 VG Division(Clone)\"", "click \"Malmedy\"", "wait 2",
			"click \"Commit Button\"", "click \"Confirm Commit Button\"", "wait 2", "key Cancel");

		Assert.False(UndoSystem.Instance.CanUndo());
		Assert.Same(T("Malmedy"), U("12 VG Division").Tile);
		Assert.Equal(Team.Axis, T("Malmedy").Team);
	}
}
