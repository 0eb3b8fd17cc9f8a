using System;
using System.IO;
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
