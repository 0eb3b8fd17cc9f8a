using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>Saving in slots, the briefing's autosave and resuming from the main menu, typed as a user would.</summary>
[Collection("engine")]
public class SaveTests
{
	/// <summary>From the intro to Bitter End's first day (face to face or against Monty) with the Axis replacement placed: the Axis is idle,
	/// and the fuel shortage has left a panzer unit out of supply.</summary>
	static string[] Idle(string mode)
	{
		string[] play = mode == "FaceToFace"
			? new[] { "click \"FTF Scenarios/Bitter End\"", "click \"Play FTF Button\"" }
			: new[] { "click \"CO Scenarios/Bitter End\"", "click \"Axis Opponents/Monty\"", "click \"Play CO Button\"" };
		return new[] { "wait 3", "click \"Play Button\"" }.Concat(play).Concat(new[] { "wait 3",
			"click \"Close Button\"", "click \"12 VG Division(Clone)\"", "click \"Commit Button\"", "click \"Close Button\"" }).ToArray();
	}

	static readonly string[] OpenSave = { "click \"Menu Button\"", "wait 1", "click \"Save Game Button\"", "wait 1" };
	static readonly string[] Pass = { "click \"Commit Button\"", "click \"Confirm Commit Button\"", "wait 2", "click \"Continue Button\"", "wait 2" };

	static string[] SaveIn(string slot)
	{
		return new[] { "click \"" + slot + "\"", "click \"Save Button\"", "wait 1" };
	}

	static string Resume(string data, string mode, string slot)
	{
		return MenuRun.Start(data, "wait 3", "click \"Play Button\"", mode == "FaceToFace" ? "click \"Resume FTF Button\"" : "click \"Resume CO Button\"",
			"wait 1", "screen", "click \"" + slot + "\"", "click \"Resume Button\"", "wait 3");
	}

	static string Feedback { get { return Label("Save Feedback/Label"); } }

	/// <summary>The saves of a mode as a new start reads them from the data folder (none yet: empty).</summary>
	static List<SaveGame> Saves(string data, string mode)
	{
		string path = Path.Combine(data, "save", mode + ".gd");
		if (!File.Exists(path)) return new List<SaveGame>();
		using (FileStream file = File.OpenRead(path))
#pragma warning disable SYSLIB0011
			return (List<SaveGame>)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(file);
#pragma warning restore SYSLIB0011
	}

	static SaveGame Slot(string data, string mode, string slot) { return Saves(data, mode).SingleOrDefault(s => s.saveSlot == slot); }

	/// <summary>Everything a save carries, as the running battle holds it.</summary>
	static string Snapshot()
	{
		GameManager gm = GameManager.Instance;
		Players players = Players.Instance;
		VPManager vp = VPManager.Instance;
		return string.Join("\n", new[] {
			"day " + Timeline.Instance.CurrentDay + " time " + Timeline.Instance.CurrentTime + " side " + players.CurrentPlayer.Team
				+ " commits " + gm.NumberOfCommits + " passes " + gm.Passes + " okw " + Scenario.Instance.okwIndex
				+ " commando " + Timeline.Instance.CommandoDay + "/" + gm.selectedCommandoString,
			"flags " + gm.britishReleased + gm.addedReinforcements + gm.hadFuelShortage + gm.hadSupplyCheck + gm.hadCommando
				+ players.AxisPlayer.HadBriefing + players.AlliedPlayer.HadBriefing + players.AxisPlayer.AddedReplacements + players.AlliedPlayer.AddedReplacements,
			"fuel " + string.Join(",", gm.FuelShortages) + " turns " + string.Join(",", MenuManager.Instance.TurnIndicatorTurns.Select(p => p.first + "=" + p.second)),
			"vp " + vp.AlliedVP + "/" + vp.AxisVP + "/" + vp.ExitMapPoints + "/" + vp.CrossMeusePoints + "/" + vp.EliminatedAxisStrength + "/" + vp.EliminatedAlliedStrength
				+ " " + string.Join(",", vp.TileObjectives.Select(o => o.first.name + "=" + o.second).OrderBy(s => s)),
			"tiles " + string.Join(",", GameMap.Instance.Tiles.Select(t => t.name + "=" + t.Team).OrderBy(s => s)),
			"units " + string.Join(",\n", GameMap.Instance.AllUnits.Select(u => u.name + ":" + u.Team + "/" + u.TotalStrength + "/" + u.Tile.name + "/"
				+ u.HasFinishedActivation + "/" + u.OutOfSupplyDays).OrderBy(s => s)),
			"delayed " + string.Join(",", UnityEngine.Object.FindObjectOfType<UnitDisplacement>().DelayedUnits.Select(r => r.name + ":" + r.team + "/" + r.strength + "/" + r.tile)),
		});
	}

	// ---------------------------------------------------------------- the jobs, as typed

	[Fact]
	public void EachBriefingAutosavesTheSideAboutToPlay()
	{
		string data = NewData();
		MenuRun.Start(data, Idle("FaceToFace"));
		Assert.Equal(Team.Axis, Slot(data, "FaceToFace", "autosave").team);

		Run(Pass);
		Assert.Equal(GameManager.GameState.Replacements, State);
		SaveGame autosave = Slot(data, "FaceToFace", "autosave");
		Assert.Equal(Team.Allied, autosave.team);
		Assert.Equal(Timeline.Instance.CurrentTime, autosave.currentTime);
		Assert.Equal(1, autosave.numberOfPasses);
	}

	[Theory]
	[InlineData("FaceToFace")]
	[InlineData("ComputerOpponent")]
	public void AGameSavedInOneStartResumesFromTheMainMenuInTheNextAsItWas(string mode)
	{
		string data = NewData();
		string output = MenuRun.Start(data, Idle(mode).Concat(OpenSave).Concat(SaveIn("Slot 3")).ToArray());
		Assert.Contains("SaveGame(" + mode + ", Slot 3)", output);
		Assert.StartsWith("Bitter End\n06:00, 20 Dec 1944\n", Label("Save Panel/Slot 3/Label"));
		string saved = Snapshot();

		output = Resume(data, mode, "Slot 3");

		Assert.Contains("Resuming Slot 3", output);
		// The resume panel lies in view: its slots are on the screen before one is clicked.
		Assert.Contains("Slot 3 [IF_NG_GameBox_Axis]", output);
		Assert.Equal("test1", Application.loadedLevelName);
		Assert.Equal(mode, PlayerPrefs.GetString("GameMode"));
		Assert.Empty(Engine.Exceptions);
		Assert.Equal(saved, Snapshot());
		Assert.Equal(GameManager.GameState.IdleNotActivated, State);

		// Play goes on: the Axis passes and the Allies (the computer's side against Monty) take their turn.
		Run(Pass);
		Assert.Equal(Team.Allied, Players.Instance.CurrentPlayer.Team);
		Assert.Equal(1, GameManager.Instance.Passes);
		Assert.Equal(mode == "ComputerOpponent", AIManager.Instance.IsActive);
	}

	// ---------------------------------------------------------------- the rules the jobs rest on

	[Fact]
	public void AFilledSlotIsOverwrittenOnlyByASecondPressWithoutChoosingASlotInBetween()
	{
		string data = NewData();
		MenuRun.Start(data, Idle("FaceToFace").Concat(OpenSave).Concat(new[] { "click \"Save Button\"", "wait 1" }).ToArray());
		Assert.Equal("Please choose a valid slot.", Feedback);
		Run(SaveIn("Slot 1"));
		Timeline.Instance.CurrentTime = 30;

		Run(SaveIn("Slot 1"));
		Assert.Equal("Press \"Save\" again if you wish to override the selected save slot.", Feedback);
		Run(SaveIn("Slot 1"));
		Assert.Equal(0, Slot(data, "FaceToFace", "Slot 1").currentTime);

		Run("click \"Save Button\"", "wait 1");
		Assert.Equal(30, Slot(data, "FaceToFace", "Slot 1").currentTime);
		Assert.Single(Saves(data, "FaceToFace"), s => s.saveSlot == "Slot 1");
	}

	/// <summary>The Axis replacement is not placed yet (the refusal while an undo is pending: UndoTests' job test).</summary>
	[Fact]
	public void SavingIsRefusedWhileAPhaseIsUnderWay()
	{
		string data = NewData();
		string[] lines = Idle("FaceToFace");
		MenuRun.Start(data, lines.Take(lines.Length - 3).ToArray());
		Assert.Equal(GameManager.GameState.Replacements, State);

		Run(OpenSave.Concat(SaveIn("Slot 4")).ToArray());

		Assert.Equal("You cannot Save the game while you have moves in progress.", Feedback);
		Assert.Null(Slot(data, "FaceToFace", "Slot 4"));
	}

	/// <summary>A later turn (the Allies to move later in the day with a pass counted, on a later day), an activation,
	/// control and victory points, the OKW release, a delayed unit and a commando: all come back as saved.</summary>
	[Fact]
	public void AResumedGameKeepsWhatTheSaveHolds()
	{
		string data = NewData();
		MenuRun.Start(data, Idle("FaceToFace"));
		Run(Pass.Concat(new[] { "click \"Close Button\"", "click \"99 Infantry Division(Clone)\"", "click \"106 Infantry Division(Clone)\"",
			"click \"Commit Button\"", "click \"Close Button\"" }).ToArray());
		Timeline.Instance.CurrentDay = 21;
		U("12 SS Panzer Division").Activate(true);
		U("12 SS Panzer Division").FinishActivation();
		T("Bastogne").SetTeam(Team.Axis);
		VPManager vp = VPManager.Instance;
		vp.AxisVP = 7; vp.AlliedVP = 2; vp.ExitMapPoints = 3; vp.CrossMeusePoints = 4; vp.EliminatedAxisStrength = 2; vp.EliminatedAlliedStrength = 5;
		vp.TileObjectives.Add(new Pair<Tile, int>(T("Bastogne"), 3));
		Scenario.Instance.okwIndex = 1;
		UnityEngine.Object.FindObjectOfType<UnitDisplacement>().LoadDelayedUnits(new[] {
			new ScenarioDescription.Reinforcement { name = "167 VG Division", team = Team.Axis, strength = 4, tile = "Bitburg", day = 20 } });
		// A commando is kept on its own day.
		Timeline.Instance.CommandoDay = 21;
		GameManager.Instance.selectedCommandoString = "99 Infantry Division";
		Run(OpenSave.Concat(SaveIn("Slot 2")).ToArray());
		string saved = Snapshot();

		Resume(data, "FaceToFace", "Slot 2");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(saved, Snapshot());
	}
}
