using System;
using UnityEngine;
using Xunit;
using static MenuRun;

/// <summary>The tutorial played from the main menu as a new user would, and the step logic's refusals.</summary>
[Collection("engine")]
public class TutorialTests
{
	// The main menu, then the tutorial up to its first map step (activate Losheim).
	static readonly string[] ToTheMap =
	{
		"wait 3", "click \"Tutorial Button\"", "wait 2", "click \"Continue Button\"", "wait 1", "click \"Supply Button\"",
		"click \"Axis Artillery Button\"", "click \"Close Button\"", "wait 1", "click \"Menu Button\"", "wait 1",
		"click \"Calendar Button\"", "wait 1", "click \"Calendar Close Button\"", "wait 1",
	};

	// From there to the end: the move, the commit, the combat, the computer's pass, the player's pass, the main menu.
	static readonly string[] ToTheEnd =
	{
		"click Losheim", "click \"1 SS Panzer Division(Clone)\"", "click \"St Vith\"", "wait 2", "click \"Commit Button\"",
		"wait 15", "click \"Combat Close Button\"", "wait 2", "click \"Continue Button\"", "wait 2", "click \"Continue Button\"",
		"wait 1", "click \"Commit Button\"", "wait 2", "click \"Continue Button\"", "wait 1", "click \"Main Menu Button\"", "wait 2",
	};

	static TutorialManager.TutorialState State
	{
		get { return (TutorialManager.TutorialState)(Enum)TutorialManager.Instance.currentState; }
	}

	[Fact]
	public void TheTutorialRunsFromTheMainMenuBackToIt()
	{
		string log = MenuRun.Start(NewData(), ToTheMap);
		Assert.Contains("Tutorial step 6 (waits for Losheim)", log);
		Assert.Equal("tutorial", Application.loadedLevelName);

		// The move and the scripted combat: the defender takes its hits and retreats.
		log = Run(ToTheEnd[..8]);
		Unit allied = U("99 Infantry Division");
		Unit axis = U("1 SS Panzer Division");
		Assert.Equal("Vielsalm", allied.Tile.name);
		Assert.Equal(2, allied.TotalStrength);
		Assert.Equal("St Vith", axis.Tile.name);
		Assert.Equal(5, axis.TotalStrength);

		// The computer's pass and the player's end the day.
		log += Run(ToTheEnd[8..14]);
		Assert.Equal("Pass", Label("Pass Popup"));
		Assert.Equal("Two Consecutive Passes", Label("Turn Indicator/bkg/Title"));

		log += Run(ToTheEnd[14..]);
		for (int step = 7; step <= 16; step++) Assert.Contains("Tutorial step " + step + " ", log);
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	/// <summary>In Japanese the panel's text is sized once, however often it is translated again.</summary>
	[Fact]
	public void InJapaneseThePanelsTextShrinksOnce()
	{
		MenuRun.Start(NewData(), ToTheMap[0], "call Language LanguageInterface.LanguageChosen Japanese", ToTheMap[1], ToTheMap[2]);
		Translator translator = Find("Tutorial Panel/Label").GetComponent<Translator>();
		float size = translator.GetComponent<TMPro.TextMeshPro>().fontSize;
		translator.SetId(translator.GetId());
		Assert.Equal(size, translator.GetComponent<TMPro.TextMeshPro>().fontSize);
	}

	[Fact]
	public void OnlyTheAwaitedButtonTileOrUnitMovesTheTutorialOn()
	{
		MenuRun.Start(NewData(), ToTheMap[0], ToTheMap[1], ToTheMap[2], ToTheMap[3], ToTheMap[4]);
		// A briefing tab the step does not wait for, and a commit out of turn, change nothing.
		string log = Run("click \"Objectives Button\"", "call \"UI Root\" TutorialMenu.Commit");
		Assert.DoesNotContain("Tutorial step", log);
		Assert.Equal("Supply", TutorialManager.Instance.ButtonWaited);

		Run(ToTheMap[5..]);
		Assert.Equal(TutorialManager.TutorialState.ActivateTile, State);
		Assert.Null(TutorialManager.Instance.ButtonWaited);
		// The wrong tile, then the right tile's enemy instead of the unit: the follow popup, no step.
		log = Run("click Prum", "click Losheim", "click \"99 Infantry Division(Clone)\"");
		Assert.Equal(1, log.Split("Tutorial step").Length - 1);
		Assert.Equal(TutorialManager.TutorialState.SelectUnit, State);
		Assert.Equal("Please follow the tutorial's instructions.", Label("Popup Label"));
	}
}
