using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Start;
using UnityEngine;
using Xunit;

/// <summary>Runs the start as a user would: a fresh process's state, a data folder, and input lines.</summary>
static class MenuRun
{
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Starts the program on that data folder and feeds it the lines; returns what it printed.</summary>
	public static string Start(string data, params string[] lines)
	{
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		Engine.Reset();
		// What a new process starts with: the game's own static caches are empty.
		SetStatic(typeof(UserPrefs), "filePath", Path.Combine(data, "settings.txt"));
		SetStatic(typeof(UserPrefs), "_prefs", null);
		SetStatic(typeof(LanguageManager), "_instance", null);
		AudioListener.volume = 1f;
		// The engine's dice (which unit of a side takes a hit, effects) the same at every run.
		UnityEngine.Random.seed = 1;
		Screen.SetResolution(1024, 768, false);
		StringWriter output = new StringWriter();
		Assert.Equal(0, Program.Run(new StringReader(string.Join("\n", lines)), output));
		return output.ToString();
	}

	/// <summary>The settings file as the program left it.</summary>
	public static JsonElement Settings(string data)
	{
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "settings.txt"))).RootElement;
	}

	public static GameObject Find(string name)
	{
		return SceneKit.Find(name);
	}

	/// <summary>Feeds the running program more lines; returns what it printed and logged meanwhile.</summary>
	public static string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		TextWriter log = Engine.Log;
		Engine.Log = output;
		foreach (string line in lines) Program.Execute(line, output);
		Engine.Log = log;
		return output.ToString();
	}

	/// <summary>A fresh start on its own data folder, in the main menu with the face-to-face scenario chosen.</summary>
	public static void FaceToFace(string scenario)
	{
		Start(NewData(), "wait 3", "click Play Button", "click Face to Face", "click \"FTF Scenarios/" + scenario + "\"");
	}

	/// <summary>Sets a field of every day of the timeline asset the battle will load (e.g. commandoChance 0: no commando roll).</summary>
	public static void EveryDay(string field, object value)
	{
		foreach (object day in (Array)typeof(TimelineDescription).GetField("days", Any).GetValue(Resources.Load("Timeline/Timeline1")))
			day.GetType().GetField(field).SetValue(day, value);
	}

	/// <summary>A face-to-face game from the menu, the first player idle. No commando and no fuel shortage is rolled;
	/// a side with replacements places them first.</summary>
	public static void Idle(string scenario)
	{
		FaceToFace(scenario);
		EveryDay("commandoChance", 0f);
		EveryDay("axisFuelShortage", 0);
		Run("click Play FTF Button", "wait 3", "click Close Button");
		Replacements();
		Assert.Equal(GameManager.GameState.IdleNotActivated, State);
	}

	/// <summary>The side's replacements phase, if it has one: a click on each unit that may take one, then Commit.</summary>
	public static void Replacements()
	{
		if (State == GameManager.GameState.Replacements)
			Run(GameManager.Instance.UnitsForReplacement.Select(u => "click \"" + u.name + "\"").Concat(new[] { "click Commit Button", "click Close Button" }).ToArray());
	}

	public const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	public static GameManager.GameState State { get { return (GameManager.GameState)(Enum)GameManager.Instance.currentState; } }
	public static Tile T(string name) { return GameMap.Instance.NameToTile(name); }
	public static Unit U(string name) { return GameMap.Instance.NameToUnit(name); }
	public static string Label(string name) { return SceneKit.Find(name).GetComponent<TMPro.TextMeshPro>().text; }
	/// <summary>A unit put on another tile through the map's own calls.</summary>
	public static void Place(string unit, string tile)
	{
		Unit u = U(unit);
		u.Tile.RemoveUnit(u);
		T(tile).AddUnit(u);
	}

	public static bool Shown(string name) { GameObject go = Find(name); return go != null && go.activeInHierarchy; }

	static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}
}

[Collection("engine")]
public class StartTests
{
	[Fact]
	public void FirstStartWritesDefaultsPlaysIntroThenMenuWithMusicAndQuits()
	{
		string data = MenuRun.NewData();
		string output = MenuRun.Start(data, "screen", "wait 3", "screen", "call UI Root MainMenu.QuitGame", "screen");

		JsonElement settings = MenuRun.Settings(data);
		Assert.Equal("English", settings.GetProperty("Language").GetString());
		Assert.Equal(1, settings.GetProperty("Intro Video").GetInt32());
		Assert.Equal(1, settings.GetProperty("Music").GetInt32());
		Assert.True(output.IndexOf("Video") < output.IndexOf("> wait 3"), "the intro shows first");
		string menu = output.Substring(output.IndexOf("> wait 3"));
		Assert.Contains("MenuMusic", menu);
		Assert.Contains("Play Button [IF_Button]", menu);
		Assert.Contains("Label \"Play\"", menu);
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.True(Engine.QuitRequested);
		// Nothing runs after the quit.
		Assert.DoesNotContain("> screen", output.Substring(output.IndexOf("> call")));
	}

	[Fact]
	public void IntroVideoOffSkipsTheIntroAtTheNextStart()
	{
		string data = MenuRun.NewData();
		MenuRun.Start(data, "wait 3", "click Intro Video Toggle");
		Assert.Equal(0, MenuRun.Settings(data).GetProperty("Intro Video").GetInt32());

		MenuRun.Start(data);
		Assert.Equal("mainmenu", Application.loadedLevelName);

		// A settings file cut short reads as empty settings, and the next setting writes it anew.
		File.WriteAllText(Path.Combine(data, "settings.txt"), "{\"Intro Video\": 1, \"Langu");
		MenuRun.Start(data, "click Intro Video Toggle");
		Assert.Equal(1, MenuRun.Settings(data).GetProperty("Intro Video").GetInt32());
	}

	[Fact]
	public void TransitionsSlideThePanelsAndIgnoreAClickDuringASlide()
	{
		string data = MenuRun.NewData();
		MenuRun.Start(data, "wait 3", "click Settings Button", "click Basics Button", "wait 1");
		Assert.Equal(1500f, MenuRun.Find("MainMenu").transform.localPosition.y);
		Assert.Equal(0f, MenuRun.Find("Settings").transform.localPosition.y);
		Assert.Equal(-1500f, MenuRun.Find("Basics").transform.localPosition.y);

		Program.Execute("click Settings Back Button", TextWriter.Null);
		Program.Execute("wait 1", TextWriter.Null);
		Assert.Equal(0f, MenuRun.Find("MainMenu").transform.localPosition.y);
		Assert.Equal(-1500f, MenuRun.Find("Settings").transform.localPosition.y);
	}
}
