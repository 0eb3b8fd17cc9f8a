/*
 * Drives the main menu with typed commands and checks what each one changes: stored settings,
 * audio, screen mode, labels, fonts and web views. Each test takes a new data directory from
 * MenuRun.NewData, and MenuRun.Start runs its opening commands on that data. Later Program.Execute
 * calls act on the same running menu, so each assert sees the effect of every command before it.
 * MenuRun.Settings reads back what was stored in that data, and starting again with the same data
 * checks what is restored. The "engine" collection keeps xUnit from running these tests in
 * parallel with others in that collection.
 */
using System;
using System.IO;
using Awesomium.Unity;
using Start;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MenuTests
{
	/// <summary>
	/// Returns false when no "MenuMusic" object exists, so a missing music object reads the same as
	/// stopped music.
	/// </summary>
	static bool MusicPlaying()
	{
		GameObject music = GameObject.Find("MenuMusic");
		return music != null && music.GetComponent<AudioSource>().isPlaying;
	}

	[Fact]
	public void SettingsToggleTheStoredSettingsAndTheMusic()
	{
		string data = MenuRun.NewData();
		// With new data every toggle is stored as 1, so one click on each stores 0; the music
		// toggle also stops MenuMusic and swaps its sprite.
		MenuRun.Start(data, "wait 3", "click Music Toggle", "click Sound Effects Toggle", "click Ambient Sounds Toggle");
		var settings = MenuRun.Settings(data);
		Assert.Equal(0, settings.GetProperty("Music").GetInt32());
		Assert.Equal(0, settings.GetProperty("Sound Effects").GetInt32());
		Assert.Equal(0, settings.GetProperty("Ambient Sounds").GetInt32());
		Assert.False(MusicPlaying());
		Assert.Equal("IF_Pref_switch_1", MenuRun.Find("Music Toggle").GetComponent<UISprite>().spriteName);

		// A second click on the same running menu puts Music back to 1, restarts the music and
		// restores the other sprite, while the other two settings stay at 0.
		Program.Execute("click Music Toggle", TextWriter.Null);
		Assert.Equal(1, MenuRun.Settings(data).GetProperty("Music").GetInt32());
		Assert.True(MusicPlaying());
		Assert.Equal("IF_Pref_switch_3", MenuRun.Find("Music Toggle").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void VolumeIsStoredAppliedAndRestoredAtTheNextStart()
	{
		string data = MenuRun.NewData();
		// Setting the slider value through a direct call both stores MasterVolume and applies it
		// to AudioListener.volume; the stored value is read as a double, so it is compared to
		// three decimals.
		MenuRun.Start(data, "wait 3", "call Master Volume UISlider.set_value 0.25");
		Assert.Equal(0.25, MenuRun.Settings(data).GetProperty("MasterVolume").GetDouble(), 3);
		Assert.Equal(0.25f, AudioListener.volume);

		// Starting again with the same data must put the stored 0.25 back on the slider as well as
		// on the listener.
		MenuRun.Start(data, "wait 3");
		Assert.Equal(0.25f, MenuRun.Find("Master Volume").GetComponent<UISlider>().value);
		Assert.Equal(0.25f, AudioListener.volume);
	}

	[Fact]
	public void ResolutionListAndCommitSetTheScreen()
	{
		MenuRun.Start(MenuRun.NewData(), "wait 3");
		UIPopupList list = MenuRun.Find("Resolution List").GetComponent<UIPopupList>();
		// The list offers six resolutions, one of them 1920 x 1080.
		Assert.Contains("1920 x 1080", list.items);
		Assert.Equal(6, list.items.Count);

		// Nothing chosen: the default resolution, full screen.
		Program.Execute("click Apply Button", TextWriter.Null);
		// With no list entry chosen, Apply uses width 1280 in full screen.
		Assert.Equal(1280, Screen.width);
		Assert.True(Screen.fullScreen);

		// Typing into the list chooses the entry and the Windowed button clears full screen;
		// neither takes effect until Apply, which then sets both together.
		Program.Execute("type Resolution List 1920 x 1080", TextWriter.Null);
		Program.Execute("click Windowed Button", TextWriter.Null);
		Program.Execute("click Apply Button", TextWriter.Null);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1080, Screen.height);
		Assert.False(Screen.fullScreen);
	}

	[Fact]
	public void LanguageRelabelsEveryTranslatorAndIsKeptForTheNextStart()
	{
		string data = MenuRun.NewData();
		// Calling LanguageChosen directly relabels every label at once and stores the language
		// name.
		MenuRun.Start(data, "wait 3", "call Language LanguageInterface.LanguageChosen Spanish");
		Assert.Equal("Jugar", MenuRun.Label("Play Button/Label"));
		Assert.Equal("Música", MenuRun.Label("Music Toggle/Label"));
		Assert.Equal("Spanish", MenuRun.Settings(data).GetProperty("Language").GetString());

		// Japanese changes more than the text: the label gets the Japanese TMPro font and 0.8
		// times its size of 36, which is 28.8.
		Program.Execute("call Language LanguageInterface.LanguageChosen Japanese", TextWriter.Null);
		TMPro.TextMeshPro play = MenuRun.Find("Play Button").transform.Find("Label").GetComponent<TMPro.TextMeshPro>();
		Assert.Equal("プレイ", play.text);
		Assert.Same(LanguageManager.Instance.TMProJapanese, play.font);
		Assert.NotNull(play.font);
		Assert.Equal(36f * 0.8f, play.fontSize, 3);

		// Starting again with the same data shows the Japanese text at once, so the stored
		// language is applied at start.
		string output = MenuRun.Start(data, "wait 3", "screen");
		Assert.Contains("\"プレイ\"", output);
		// The list starts on the stored language, so choosing English from it is a change.
		Program.Execute("type Language English", TextWriter.Null);
		play = MenuRun.Find("Play Button").transform.Find("Label").GetComponent<TMPro.TextMeshPro>();
		Assert.Equal("Play", play.text);
		// Going back to English clears the font to null and restores size 36, undoing both
		// Japanese changes.
		Assert.Null(play.font);
		Assert.Equal(36f, play.fontSize, 3);
	}

	[Fact]
	public void BasicsPagesGoForwardBackAndStartOver()
	{
		// Two Next clicks from page 1 reach page 3, and only one page is active at a time.
		MenuRun.Start(MenuRun.NewData(), "wait 3", "click Basics Button", "click Next Page Button", "click Next Page Button");
		Assert.True(MenuRun.Find("Basics Page 3").activeSelf);
		Assert.False(MenuRun.Find("Basics Page 1").activeSelf);

		Program.Execute("click Previous Page Button", TextWriter.Null);
		Assert.True(MenuRun.Find("Basics Page 2").activeSelf);
		Assert.False(MenuRun.Find("Basics Page 3").activeSelf);

		// Back returns to page 1 instead of stepping one page back, so the next visit starts over.
		Program.Execute("click Basics Back Button", TextWriter.Null);
		Assert.True(MenuRun.Find("Basics Page 1").activeSelf);
		Assert.False(MenuRun.Find("Basics Page 2").activeSelf);
	}

	[Fact]
	public void HelpAndHistoryPagesOfTheChosenLanguageOpenAndClose()
	{
		// Help opens rules_summary.html from the es.lproj folder of the chosen language, shows the
		// Html camera and the hide-help object, and moves MainMenu up to y 1500.
		MenuRun.Start(MenuRun.NewData(), "wait 3", "call Language LanguageInterface.LanguageChosen Spanish", "click Help Button", "wait 1");
		WebUIComponent web = MenuRun.Find("Web View").GetComponent<WebUIComponent>();
		Assert.EndsWith("/StreamingAssets/HTML/es.lproj/Help/rules_summary.html", web.Source.LocalPath);
		Assert.True(web.IsFocused);
		Assert.True(MenuRun.Find("Html Camera").activeSelf);
		Assert.True(MenuRun.Find("MainMenuHideHelp").activeSelf);
		Assert.Equal(1500f, MenuRun.Find("MainMenu").transform.localPosition.y);

		// History 17 opens 17dec1.html from the same language folder, and the history camera takes
		// the MainCamera tag.
		Program.Execute("call Html Viewer HtmlViewer.GameShowHistory 17", TextWriter.Null);
		WebUIComponent history = MenuRun.Find("History Web View").GetComponent<WebUIComponent>();
		Assert.EndsWith("/StreamingAssets/HTML/es.lproj/History/17dec1.html", history.Source.LocalPath);
		Assert.True(MenuRun.Find("History Camera").activeSelf);
		Assert.Equal("MainCamera", MenuRun.Find("History Camera").tag);

		// Closing both views and waiting hands the MainCamera tag back to Main Camera and returns
		// MainMenu to y 0.
		Program.Execute("call Html Viewer HtmlViewer.GameHideHistory", TextWriter.Null);
		Program.Execute("call Html Viewer HtmlViewer.MainMenuHideHelp", TextWriter.Null);
		Program.Execute("wait 1", TextWriter.Null);
		Assert.False(MenuRun.Find("History Camera").activeSelf);
		Assert.False(MenuRun.Find("Html Camera").activeSelf);
		Assert.Equal("MainCamera", MenuRun.Find("Main Camera").tag);
		Assert.Equal(0f, MenuRun.Find("MainMenu").transform.localPosition.y);
	}
}
