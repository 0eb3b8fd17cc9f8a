using System;
using System.Linq;
using PbemStandIn;
using Start;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>Playing a turn in the battle scene as a user types it: activate, move, commit and combat, pass, end of day,
/// victory, resign; then the rules these rest on (reach and stacking, combat dice with a fixed seed, retreat, victory).</summary>
[Collection("engine")]
public class TurnTests
{
	static string Popup { get { return Label("Popup Label"); } }

	/// <summary>Both sides pass: the Axis commit, the Allied turn (its replacements first on Bitter End), the second pass.</summary>
	static string TwoPasses()
	{
		string output = Run("click Commit Button", "click Confirm Commit Button", "wait 3", "click Continue Button", "wait 2", "click Close Button");
		Replacements();
		return output + Run("click Commit Button", "click Confirm Commit Button", "wait 3", "click Continue Button", "wait 2");
	}

	// ---------------------------------------------------------------- the jobs, as typed

	[Fact]
	public void ClickingATileActivatesItAndClickingAUnitSelectsItWithPopupsForWhatMayNot()
	{
		Idle("Race to the Meuse");

		Run("click Elsenborn");
		Assert.Equal("This tile can not be activated.", Popup);
		Run("click Stadtkyll", "click \"1 SS Panzer Division(Clone)\"");
		Assert.Equal("This unit may not move.", Popup);
		Assert.Equal(GameManager.GameState.IdleActivated, State);
		// Nothing has moved yet: another tile may be activated instead.
		Run("click Losheim", "click \"3 FJ Division(Clone)\"");
		Assert.Same(T("Losheim"), GameMap.Instance.ActivatedTile);
		Assert.Equal(GameManager.GameState.Selected, State);
		Assert.Same(U("3 FJ Division"), GameMap.Instance.Selected);
		Assert.NotEqual(T("St Vith").DoNothing, T("St Vith").Action);
	}

	[Fact]
	public void AUnitMovesOnlyWhereItMayAndMovingIntoAnEnemyTileShowsTheCombatPreview()
	{
		Idle("Bitter End");

		// Prum already holds three Axis units.
		Run("click Losheim", "click \"3 FJ Division(Clone)\"", "click Prum");
		Assert.Equal("This space is not highlighted.", Popup);
		Run("click \"St Vith\"", "wait 3");
		Assert.Same(T("St Vith"), U("3 FJ Division").Tile);
		Assert.True(T("St Vith").IsContested());
		Assert.Equal("4", Label("Combat Preview 1/AxisDefends/small_preview/Axis Strength"));
		Assert.Equal("10", Label("Combat Preview 1/AxisDefends/small_preview/Allied Strength"));

		// The details: strengths by type and the likely hits, one bar per number of hits.
		Run("click buttonDetails0", "wait 1");
		Assert.True(Shown("Combat Preview 1/AxisDefends/big_preview"));
		Assert.Equal("7", Label("Allied Armor Strength"));
		// The attacker may take 0 to 10 hits from the ten defending strength points; the defender 0 to 3 from four shots,
		// the town absorbing one.
		Assert.Equal(11, Find("Likely Hits Axis").transform.Cast<Transform>().Count(t => t.name == "HitsTaken(Clone)"));
		Assert.Equal(4, Find("Likely Hits Allied").transform.Cast<Transform>().Count(t => t.name == "HitsTaken(Clone)"));
		// Fewer raw hits than the town absorbs count as no hit: the bars' chances add up to one.
		Assert.Equal(1, new CombatHelper(T("St Vith")).HitsTakenProb(Team.Allied).Sum(), 6);
		Run("click \"Close Details0\"");
		Assert.True(Shown("Combat Preview 1/AxisDefends/small_preview"));
	}

	[Fact]
	public void CommitResolvesTheCombatsInThePickedOrderAndAppliesTheLosses()
	{
		Idle("Bitter End");
		Run("click Losheim", "click \"3 FJ Division(Clone)\"", "click \"St Vith\"", "wait 3",
			"click \"12 VG Division(Clone)\"", "click Malmedy", "wait 3");
		// The dice of this seed: at Malmedy one hit each and the defender falls back; St Vith wipes out its attacker.
		MyRandom.NewSeed(8);

		Run("click Commit Button", "wait 1");
		Assert.Equal(GameManager.GameState.Combat, State);
		Assert.Equal("IF_CPM_RedButton_UP", Find("buttonDetails1").GetComponent<UISprite>().spriteName);
		// The second listed combat first.
		Run("click buttonDetails1", "wait 30");
		Assert.Equal("1", Label("Allied Hits"));
		Assert.Equal("1", Label("Axis Hits"));
		Assert.True(Shown("Allied Retreat"));
		Run("click Combat Close Button", "wait 3");
		Assert.Equal(4, U("12 VG Division").TotalStrength);
		Assert.Same(T("Trois Ponts"), U("30 Infantry Division").Tile);
		Assert.Equal(4, U("30 Infantry Division").TotalStrength);
		Assert.True(T("St Vith").IsContested());
		Assert.True(Shown("Combat Preview 1"));

		Run("click buttonDetails0", "wait 30", "click Combat Close Button", "wait 3");
		Assert.Null(U("3 FJ Division"));
		Assert.False(T("St Vith").IsContested());
		Assert.Equal(Team.Axis, T("Malmedy").Team);
		Assert.True(SceneKit.Get<bool>(MenuManager.Instance, "_turnIndicatorShown"));
	}

	[Fact]
	public void ADefenderWithNowhereToGoIsWipedOutAndTheArmourBreaksThroughThenCommits()
	{
		Idle("Bitter End");
		foreach (string name in new[] { "Lullange", "Longvilly", "Wiltz" }) T(name).SetTeam(Team.Axis);
		Run("click Dasburg", "click \"2 Panzer Division(Clone)\"", "click Clervaux", "wait 3");
		// Three hits on the three-strength defender (the town absorbs one of the four).
		MyRandom.NewSeed(5);
		Run("click Commit Button", "click Confirm Commit Button", "wait 30", "click Combat Close Button", "wait 2");

		Assert.Null(U("28 Infantry Division"));
		Assert.Equal(GameManager.GameState.BreakthroughSelected, State);
		Assert.Same(U("2 Panzer Division"), GameMap.Instance.Selected);
		Run("click Longvilly", "wait 3");
		Assert.Same(T("Longvilly"), U("2 Panzer Division").Tile);
		Run("click Commit Button", "click Confirm Commit Button", "wait 3");
		Assert.True(SceneKit.Get<bool>(MenuManager.Instance, "_turnIndicatorShown"));
	}

	[Fact]
	public void APassHandsTheTurnOnWithTimePassedAndTwoPassesEndTheDayIntoTheNextBriefing()
	{
		Idle("Bitter End");
		string output = Run("click Commit Button", "click Confirm Commit Button", "wait 1", "screen");
		Assert.Contains("Pass Popup \"Pass\"", output);
		// Past its delay the popup fades over a while.
		Assert.Contains("Pass Popup \"Pass\"", Run("wait 0.7", "screen"));
		Assert.True(Timeline.Instance.CurrentTime > 0);
		Assert.Contains("Subtitle \"" + Timeline.Instance.TimePassed + " minutes\"", output);
		// Continue fades the indicator out: none of it stays on the screen.
		Assert.DoesNotContain("Turn Indicator", Run("wait 2", "click Continue Button", "wait 2", "screen"));
		Assert.Equal(Team.Allied, Players.Instance.CurrentPlayer.Team);

		Run("click Close Button");
		Replacements();
		output = Run("click Commit Button", "click Confirm Commit Button", "wait 3", "click Continue Button", "wait 2", "screen");
		Assert.Equal(21, Timeline.Instance.CurrentDay);
		Assert.Equal(0, Timeline.Instance.CurrentTime);
		Assert.Equal(Team.Axis, Players.Instance.CurrentPlayer.Team);
		Assert.Contains("Date Label \"21 DECEMBER 1944\"", output);
		// The day's reinforcements: Bitburg holds three Axis units, so one goes down the Axis path to the first tile with room.
		Assert.Same(T("Marche"), U("84 Infantry Division").Tile);
		Assert.Same(T("Losheim"), U("167 VG Division").Tile);
		Run("click Reinforcements Button");
		Assert.True(Shown("Mini Map/Bitburg/Unit/167 VG Division(Clone)"));
	}

	[Fact]
	public void TheLastDaysEndShowsTheVictoryScreenWithItsResult()
	{
		Idle("Race to the Meuse");
		Timeline.Instance.CurrentDay = 18;
		string output = TwoPasses() + Run("screen");

		Assert.Equal(VictoryManager.VictoryType.Allied, GameManager.Instance.GameResult);
		Assert.Contains("AlliedWin [IF_Victory_AlliedWin]", output);
		Assert.Contains("DayLabel \"18 DECEMBER 1944\"", output);
	}

	[Fact]
	public void ResignAsksFirstThenGivesTheGameToTheOtherSide()
	{
		Idle("Bitter End");
		Run("click Menu Button", "wait 1", "click Resign Button", "wait 1");
		Assert.True(Shown("Confirm Resign"));
		Assert.Equal(VictoryManager.VictoryType.None, GameManager.Instance.GameResult);
		string output = Run("click Confirm Resign Button", "wait 2", "screen");
		Assert.Equal(VictoryManager.VictoryType.Allied, GameManager.Instance.GameResult);
		Assert.Contains("AlliedWin [IF_Victory_AlliedWin]", output);
		Assert.Contains("VPLabel \"VP: 0\"", output);
	}

	// ---------------------------------------------------------------- the rules these rest on

	[Theory]
	// A plain edge only as the first step (the road into an enemy tile and a full stack: the move's test).
	[InlineData("Bitter End", "3 FJ Division", "Elsenborn", true)]
	[InlineData("Bitter End", "3 FJ Division", "Trois Ponts", false)]
	// A British unit enters only the far bank of the Meuse.
	[InlineData("The Endgame", "29 Armoured Brigade (Br)", "Namur", true)]
	[InlineData("The Endgame", "29 Armoured Brigade (Br)", "Givet", false)]
	public void ReachDependsOnEdgesRangeStackingAndTheBritishRestriction(string scenario, string unit, string tile, bool reachable)
	{
		Idle(scenario);
		Assert.Equal(reachable, GameMap.Instance.GetReachableTiles(U(unit)).Contains(T(tile)));
	}

	[Fact]
	public void ASecondUnitMayNotCrossTheRiverEdgeAnotherUsedThisTurn()
	{
		Idle("Bitter End");
		Run("click Dasburg", "click \"2 Panzer Division(Clone)\"", "click Clervaux", "wait 3", "click \"5 FJ Division(Clone)\"");
		Assert.Same(U("5 FJ Division"), GameMap.Instance.Selected);
		Assert.True(GameMap.Instance.HasInterdiction(MapInterdictions.InterdictionType.AlreadyUsedRiver, T("Dasburg"), T("Clervaux")));
		Assert.Equal(T("Clervaux").DoNothing, T("Clervaux").Action);
	}

	/// <summary>Seed 1: two hits scored on St Vith, one absorbed by the town, one taken.</summary>
	[Fact]
	public void ACombatIsTheSameForTheSameSeedAndAbsorbedHitsSpareTheDefender()
	{
		Idle("Bitter End");
		Place("3 FJ Division", "St Vith");
		int[] first = null;
		for (int k = 0; k < 2; k++)
		{
			MyRandom.NewSeed(1);
			CombatHelper helper = new CombatHelper(T("St Vith"));
			helper.SolveCombat();
			int[] hits = helper.GetCombatUnits().Select(u => u.HitsReceived).ToArray();
			if (first == null) first = hits;
			else Assert.Equal(first, hits);
			int scored = helper.GetCombatUnits().Where(u => u.Team == Team.Axis).Sum(u => u.HitsScored);
			int taken = helper.GetCombatUnits().Where(u => u.Team == Team.Allied).Sum(u => u.HitsReceived);
			// St Vith is a town held by its defender: one hit absorbed; a retreat turns one more into the fallback.
			Assert.Equal(Math.Max(0, scored - T("St Vith").HitsAbsorbed - (helper.GetRetreatTile() != null ? 1 : 0)), taken);
		}
	}

	[Theory]
	// Hits equal to strength always retreat; a chance of 10 in 10; above the table; an objective counts two more
	// strength points from 7 (14 becomes 16, where 13 hits do not retreat).
	[InlineData(3, 3, false, true)]
	[InlineData(15, 14, false, true)]
	[InlineData(16, 10, false, true)]
	[InlineData(14, 13, true, false)]
	public void TheRetreatTableDecides(int strength, int hits, bool objective, bool retreat)
	{
		MyRandom.NewSeed(1);
		RetreatTable table = (RetreatTable)Resources.Load("Combat/Retreat Table");
		Assert.Equal(retreat, table.HasRetreat(strength, hits, objective));
	}

	[Theory]
	[InlineData("Race to the Meuse", 18, "Bastogne", VictoryManager.VictoryType.Draw)]
	[InlineData("Race to the Meuse", 17, "", VictoryManager.VictoryType.None)]
	[InlineData("Luck of the Draw", 17, "Namur", VictoryManager.VictoryType.Axis)]
	[InlineData("Bitter End", 28, "", VictoryManager.VictoryType.Allied)]
	[InlineData("The Endgame", 28, "", VictoryManager.VictoryType.Draw)]
	public void VictoryIsCheckedPerScenario(string scenario, int day, string axisTile, VictoryManager.VictoryType result)
	{
		Idle(scenario);
		Timeline.Instance.CurrentDay = day;
		if (axisTile == "Namur")
		{
			foreach (string name in new[] { "Namur", "Huy", "Liege", "Herve", "Verviers", "Spa", "Malmedy", "Losheim" }) T(name).SetTeam(Team.Axis);
			Place("3 FJ Division", "Namur");
		}
		else if (axisTile != "") T(axisTile).SetTeam(Team.Axis);
		Assert.Equal(result, VictoryManager.Instance.CheckVictory(false));
	}
}

/// <summary>The online tournament's clock: a game loaded with little time left ends when the clock runs out.</summary>
[Collection("engine")]
public class TournamentClockTests : IClassFixture<PbemStandInFixture>
{
	readonly PbemService service;

	public TournamentClockTests(PbemStandInFixture fixture)
	{
		service = fixture.Server.Service;
	}

	[Fact]
	public void WhenTheTournamentClockRunsOutTheOtherSideWins()
	{
		int id = service.CreateTournamentGame("Luck of the Draw", "vic", "wes", 5);
		MenuRun.Start(NewData(), "wait 3");
		string cookie = service.OpenSession("vic");
		Run("call PBEM Session PBEMSessionData.SetCookie " + PbemService.SessionCookie + " " + cookie,
			"call PBEM Session PBEMSessionData.AuthenticatingUser vic", "call PBEM Session PBEMSessionData.AuthenticationConfirmed",
			"call UI Root MainMenu.LoginSuccess", "click Refresh Games Button", "wait 1",
			"click GameRow" + id + "/Sprite", "click Load Game Button", "wait 2");
		Assert.Equal("test1", Application.loadedLevelName);
		Assert.Equal(VictoryManager.VictoryType.None, GameManager.Instance.GameResult);

		string output = Run("wait 6", "screen");
		Assert.True(GameManager.Instance.timedOut);
		Assert.Equal(VictoryManager.VictoryType.Allied, GameManager.Instance.GameResult);
		Assert.Equal("Time Expired", Label("Pass Popup"));
		// The victory panel from the player's side: the Axis player lost.
		Assert.Contains("AxisLose [IF_Victory_AxisLose]", output);
	}
}
