using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>A game against the computer started from the main menu, and the AI's rules that game rests on.</summary>
[Collection("engine")]
public class ComputerOpponentTests
{
	static StringWriter output;

	/// <summary>The lines run, their output and log added to the test's.</summary>
	static void Play(params string[] lines)
	{
		output.Write(Run(lines));
	}

	static object Field(object target, string name)
	{
		return target.GetType().GetField(name, Any).GetValue(target);
	}

	/// <summary>
	/// What a user playing the other side types, a line at a time, reading what is shown: Continue on the turn indicator,
	/// the combat panel's Close, the combat to fight first, the briefing's Close, the replacements, then a pass.
	/// While the computer plays, the user waits.
	/// </summary>
	static void PlayTheOtherSide(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			GameObject panel = (GameObject)Field(MenuManager.Instance, "_activeUI");
			string combat = new[] { "buttonDetails0", "buttonDetails1", "buttonDetails2" }.FirstOrDefault(Shown);
			if ((bool)Field(MenuManager.Instance, "_turnIndicatorShown")) Play("click \"Continue Button\"", "wait 2");
			else if (Shown("Combat Close Button")) Play("click \"Combat Close Button\"", "wait 2");
			else if ((State == GameManager.GameState.Combat || State == GameManager.GameState.Breakthrough) && combat != null) Play("click \"" + combat + "\"", "wait 2");
			else if (AIManager.Instance.IsActive) Play("click \"Commit Button\"", "wait 5");
			else if (panel != null && panel.name == "Daily Briefing") Play("click \"Close Button\"");
			else if (Shown("Confirm Commit Button")) Play("click \"Confirm Commit Button\"", "wait 2");
			else if (State == GameManager.GameState.Replacements)
			{
				foreach (Unit unit in GameManager.Instance.UnitsForReplacement.ToList()) Play("click \"" + unit.name + "\"");
				Play("click \"Commit Button\"", "wait 2");
			}
			else if (State == GameManager.GameState.IdleNotActivated) Play("click \"Commit Button\"");
			else Play("wait 2");
		}
	}

	// ---------------------------------------------------------------- the job, as typed

	/// <summary>
	/// From the menu, the computer plays its side through command strings (the log's "PlayCommand:" lines) for whole days
	/// and into the next, while the user plays the other side and clicks Commit during the computer's turns too: those
	/// clicks do nothing, and every turn ends in one commit, shown by the turn indicator.
	/// </summary>
	[Theory]
	[InlineData("Race to the Meuse", true, "Von Rundstedt", 1, "> click \"Combat Close Button\"")]
	[InlineData("Bitter End", false, "Monty", 2, "PlayCommand: replacement_")]
	public void TheComputerPlaysItsSideFromTheMainMenuForWholeDays(string scenario, bool computerAxis, string opponent, int days, string played)
	{
		MenuRun.Start(NewData(), "wait 3", "click \"Play Button\"", "wait 1");
		output = new StringWriter();
		Engine.Log = output;
		// The side switch makes the human Allied; each side's list holds the other side's generals.
		if (computerAxis) Play("click \"Side Switch\"", "wait 1", "click \"Allied Opponents/Von Rundstedt\"");
		else Play("click \"Axis Opponents/Monty\"");
		Play("click \"CO Scenarios/" + scenario + "\"", "click \"Play CO Button\"", "wait 1");
		Assert.Equal(new[] { "ComputerOpponent", computerAxis ? "Axis" : "Allied", opponent, scenario },
			new[] { "GameMode", "AITeam", "AIAgent", "scenario" }.Select(k => PlayerPrefs.GetString(k)));
		Assert.Equal(computerAxis ? Team.Axis : Team.Allied, AIManager.Instance.AITeam);

		int lastDay = Timeline.Instance.CurrentDay + days, lastDayStart = 0;
		PlayTheOtherSide(() =>
		{
			// The step in which the last day begins counts: the computer may commit in it.
			if (Timeline.Instance.CurrentDay < lastDay) lastDayStart = output.ToString().Length;
			return Timeline.Instance.CurrentDay == lastDay && output.ToString().Substring(lastDayStart).Contains("PlayCommand: commit_")
				&& (bool)Field(MenuManager.Instance, "_turnIndicatorShown");
		});

		string log = output.ToString();
		Assert.Equal(lastDay, Timeline.Instance.CurrentDay);
		foreach (string line in new[] { "PlayCommand: activate_", "PlayCommand: move_", played })
			Assert.Contains(line, log);
		Assert.Contains("PlayCommand: commit_", log.Substring(lastDayStart));
		Assert.DoesNotContain("Exception", log);
		string[] lines = log.Split('\n');
		Assert.Equal(lines.Count(l => l.StartsWith("PlayCommand: commit_") || l.StartsWith("> click \"Confirm Commit Button\"")),
			lines.Count(l => l.StartsWith("DEBUG --- GameManager.CommitTurn")));
		// The turn indicator comes once a turn: the computer never takes the user's turn.
		Assert.All(log.Split("> click \"Continue Button\""), turn => Assert.True(turn.Split("GameManager.NextPlayer").Length <= 2, turn));
	}

	// ---------------------------------------------------------------- the AI's rules

	/// <summary>
	/// The agent's "default" entry at the start, then each day's entry replaces the weights and the tile lists; a day
	/// with no entry keeps what is in force; no opponent (or an unknown one) plays the default agent.
	/// </summary>
	[Theory]
	[InlineData("Monty", new string[0], 0.6f, 1.0f, "Dasburg Losheim Stadtkyll")]
	[InlineData("Monty", new[] { "17", "18", "19", "20" }, 0.6f, 1.25f, "Dasburg Losheim Stadtkyll")]
	[InlineData("Monty", new[] { "21" }, 0.8f, 1.0f, "Losheim Stadtkyll")]
	[InlineData("", new[] { "19" }, 1.0f, 0.75f, "")]
	public void TheAgentsEntryForTheDayReplacesTheWeightsAndADayWithoutOneKeepsThem(string agent, string[] days, float offensive,
		float defendSupply, string travelExclusions)
	{
		// A face-to-face battle on its first day: the map and managers an AIBrain reads.
		FaceToFace("Race to the Meuse");
		Run("click Play FTF Button", "wait 2");
		AIBrain brain = new AIBrain("Allied", agent);
		foreach (string day in days) brain.AIEvent(day);

		Assert.Equal(offensive, (float)Field(brain, "offensive"));
		Assert.Equal(defendSupply, (float)Field(brain, "defendSupply"));
		Assert.Equal(travelExclusions, string.Join(" ", ((HashSet<Tile>)Field(brain, "travelExclusions")).Select(t => t.name).OrderBy(n => n)));
	}

	/// <summary>
	/// A commando rolled on the computer's Axis turn (every roll succeeds here): up to day 19 it hits the first Allied unit of
	/// the opening list that is on the map, not yet hit and not sharing a tile with the Axis. The choice is played and
	/// committed, and the computer's turn goes on.
	/// </summary>
	[Fact]
	public void TheComputersCommandoHitsTheFirstListedAlliedUnitAndItsTurnGoesOn()
	{
		MenuRun.Start(NewData(), "wait 3", "click \"Play Button\"", "wait 1", "click \"Side Switch\"", "wait 1");
		EveryDay("commandoChance", 100f);
		output = new StringWriter();
		Engine.Log = output;
		Play("click \"Play CO Button\"", "wait 5");

		Assert.StartsWith("PlayCommand: commando_2 Infantry Division(Clone)", output.ToString().Split('\n').First(l => l.StartsWith("PlayCommand:")));
		Assert.Equal(16, Timeline.Instance.CommandoDay);
		Assert.True(GameMap.Instance.NameToUnit("2 Infantry Division").HasFinishedActivation);
		Assert.Contains("PlayCommand: activate_", output.ToString());
	}

	/// <summary>
	/// 1 SS Panzer and 116 Panzer set up together on Werbomont: once the computer's armour may move, 116 Panzer goes on
	/// to Manhay and that activation is committed, rather than 116 Panzer being sent to the tile it stands on, turn after turn.
	/// </summary>
	[Fact]
	public void TheComputersPanzerBesideTheSSOnWerbomontGoesOnToManhayAndTheActivationEnds()
	{
		MenuRun.Start(NewData(), "wait 3", "click \"Play Button\"", "wait 1", "click \"Side Switch\"", "wait 1");
		EveryDay("commandoChance", 0f);
		foreach (ScenarioDescription.Reinforcement unit in (Array)typeof(ScenarioDescription).GetField("reinforcements", Any).GetValue(Resources.Load("Scenarios/Race to the Meuse")))
			if (unit.name == "1 SS Panzer Division" || unit.name == "116 Panzer Division") unit.tile = "Werbomont";
		output = new StringWriter();
		Engine.Log = output;
		Play("click \"Play CO Button\"");
		Func<string> werbomont = () => output.ToString().Split("PlayCommand: activate_Werbomont").Skip(1).FirstOrDefault();
		PlayTheOtherSide(() => werbomont() != null && werbomont().Contains("PlayCommand: commit_"));

		Assert.Contains("PlayCommand: move_116 Panzer Division(Clone)_Manhay\n", werbomont().Split("PlayCommand: commit_false")[0]);
		Assert.Same(T("Manhay"), U("116 Panzer Division").Tile);
	}

	/// <summary>
	/// An attack of the computer's won with armour (what the combat panel calls when no defender is left): the computer
	/// picks a tile its armour reaches by breakthrough, moves there, commits, and the combats and the turn go on.
	/// </summary>
	[Fact]
	public void AfterAWonAttackTheComputersArmourBreaksThroughAndTheTurnGoesOn()
	{
		MenuRun.Start(NewData(), "wait 3", "click \"Play Button\"", "wait 1", "click \"Side Switch\"", "wait 1",
			"click \"CO Scenarios/Bitter End\"");
		// No fuel shortage: every panzer unit may move.
		EveryDay("axisFuelShortage", 0);
		output = new StringWriter();
		Engine.Log = output;
		Play("click \"Play CO Button\"");
		PlayTheOtherSide(() => State == GameManager.GameState.Combat);
		Unit panzer = GameMap.Instance.NameToUnit("2 Panzer Division");
		Tile from = panzer.Tile;
		GameManager.Instance.Breakthrough(from, new List<Unit> { panzer });
		PlayTheOtherSide(() => Players.Instance.CurrentPlayer.Team == Team.Allied && !(bool)Field(MenuManager.Instance, "_turnIndicatorShown"));

		string log = output.ToString();
		Assert.Contains("PlayCommand: breakthrough_2 Panzer Division(Clone)_" + panzer.Tile.name + "\n", log);
		Assert.NotSame(from, panzer.Tile);
		Assert.Equal(2, log.Split("PlayCommand: commit_false").Length - 1);
		Assert.False(GameManager.Instance.HasBreakthrough);
		Assert.DoesNotContain("Exception", log);
	}
}
