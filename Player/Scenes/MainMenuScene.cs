/*
 * Builds the "mainmenu" scene in code. It creates the managers, the UI root with its MainMenu, and
 * one object per panel, then hands those objects to the Build* methods. Each of those fills one
 * panel with widgets and wires clicks to the components added alongside. Components find each
 * other only through the Set and Add field assignments, so each component is created before any
 * closure or Set call that refers to it. Every panel but the main one starts at Down, and Activate
 * runs last, once all references are in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Awesomium.Unity;
using UnityEngine;
using static Start.SceneKit;

namespace Start
{
	/// <summary>
	/// The "mainmenu" scene: the main panel and the panels that slide in (centre 0, up +1500, down -1500),
	/// the play, save, settings, basics and online boards, the help/history viewer, and the managers the
	/// menu's code finds. Buttons are wired to what the scene's buttons call; no art.
	/// </summary>
	public static class MainMenuScene
	{
		/// <summary>
		/// Each name becomes both the object name and the label of a scenario sprite. This happens
		/// in all three scenario lists (computer, face to face, online), and index 0 starts chosen.
		/// </summary>
		public static readonly string[] Scenarios = { "Race to the Meuse", "The Endgame", "Luck of the Draw", "Bitter End" };
		/// <summary>
		/// The play board's save panel adds "autosave" to these four, giving five slot buttons.
		/// </summary>
		public static readonly string[] SaveSlots = { "Slot 1", "Slot 2", "Slot 3", "Slot 4" };
		/// <summary>
		/// The start position of every panel except the main one; MainMenu's transitions move the
		/// panels between positions.
		/// </summary>
		static readonly Vector3 Down = new Vector3(0, -1500, 0);

		public static void Build()
		{
			// The 384 here matches the orthographicSize given to the UI, help and history cameras.
			Camera mainCamera = MainCamera("Main Camera", new Vector3(0, 0, -10), 384);

			GameObject sound = Make("Sound Manager");
			// The field values come as name/value pairs: two incidental battle clips of 6 seconds
			// and two ambient clips of 30 seconds, each with its volume, plus a 60-second
			// background clip.
			Add<SoundManager>(sound, "_sounds", Sounds(), "_incidentalBattles", Clips("Incidental Battle", 2, 6f),
				"_incidentalVolume", 0.5f, "ambientSounds", Clips("Ambient", 2, 30f), "_ambientVolume", 0.28f,
				"gameSceneBackgroundSound", Clip("Battle Background", 60f));
			GameObject saves = Make("Save Game Manager");
			Add<SaveGameManager>(saves);
			GameObject network = Make("Network Game Manager");
			Add<NetworkGameManager>(network);
			// The online client's session (cookies, user); one kept from an earlier visit removes this copy.
			GameObject session = Make("PBEM Session");
			Add<PBEMSessionData>(session);

			GameObject root = Make("UI Root");
			GameObject uiCamera = Make("UI Camera", root);
			Add<Camera>(uiCamera, "orthographicSize", 384f);
			Add<UICamera>(uiCamera);
			// The transition time is 0.5 seconds. The panel references it needs are set below,
			// once those panels exist.
			MainMenu mainMenu = Add<MainMenu>(root, "_transitionTime", 0.5f);

			GameObject main = Make("MainMenu", root);
			GameObject play = Make("Play Board", root, Down);
			GameObject settings = Make("Settings", root, Down);
			GameObject basics = Make("Basics", root, Down);
			GameObject online = Make("Online", root, Down);
			GameObject onlineBoard = Make("Online Board", root, Down);
			GameObject newGame = Make("New Game Board", root, Down);
			GameObject wrongPassword = Make("Wrong Challenge Password", root, Down);
			Set(mainMenu, "_online", online);
			Set(mainMenu, "_onlineBoard", onlineBoard);
			Set(mainMenu, "_wrongChallengePassword", wrongPassword);
			// The main and online panels are given as the pair that moves up, with the online
			// board as the centre one.
			Set(mainMenu, "_onlineObjectsUp", new[] { main, online });
			Set(mainMenu, "_onlineObjectCenter", onlineBoard);

			GameObject htmlCamera;
			// Built before the main panel because the History and Help buttons bind to this
			// viewer's methods. htmlCamera comes back so the close buttons can be parented to it.
			HtmlViewer html = BuildHtmlViewer(mainCamera.gameObject, out htmlCamera);
			// The close buttons are named after the HtmlViewer method they call.
			CloseButton(htmlCamera, "MainMenuHideHistory");
			CloseButton(htmlCamera, "MainMenuHideHelp");

			// The main panel.
			Button("Play Button", main, 0, "Play", () => mainMenu.TransitionUp(main, play));
			Button("Tutorial Button", main, 1, "Tutorial", mainMenu.PlayTutorial);
			Button("Online Button", main, 2, "Online", () => mainMenu.TransitionUp(main, online));
			Button("Settings Button", main, 3, "Settings", () => mainMenu.TransitionUp(main, settings));
			Button("Basics Button", main, 4, "Basics", () => mainMenu.TransitionUp(main, basics));
			Button("History Button", main, 5, "History", html.MainMenuShowHistory);
			Button("Help Button", main, 6, "Help", html.MainMenuShowHelp);
			// The Quit button is also kept on MainMenu as _quitButton.
			Set(mainMenu, "_quitButton", Button("Quit Button", main, 7, "Quit", mainMenu.QuitGame));
			// The build version is placed by a fixed position, not by a row, at the panel's lower
			// right.
			GameObject version = Make("Build Version", main, new Vector3(400, -350, 0));
			Add<TMPro.TextMeshPro>(version);
			Add<BuildVersion>(version);

			BuildPlayBoard(play, main, mainMenu);
			BuildSettings(settings, main, mainMenu);
			BuildBasics(basics, main, mainMenu);
			BuildOnline(root, main, online, onlineBoard, newGame, wrongPassword, mainMenu);

			// Only the top-level objects are listed; the panels, buttons and cameras hang beneath
			// them.
			Activate(mainCamera.gameObject, sound, saves, network, session, root, html.gameObject);
		}

		// ---------------------------------------------------------------- play, resume

		static void BuildPlayBoard(GameObject play, GameObject main, MainMenu mainMenu)
		{
			// The computer-opponent column sits at x -300, face to face at +300, and the save
			// panel at the centre.
			GameObject co = Make("Computer Opponent", play, new Vector3(-300, 0, 0));
			PlayComputerOpponent computer = Add<PlayComputerOpponent>(co);
			Set(computer, "_scenarioSprites", ScenarioSprites(co, "CO ", computer.OnScenarioClicked));
			// Both opponent lists share the same spot, 200 below their column.
			GameObject axisOpponents = Make("Axis Opponents", co, new Vector3(0, -200, 0));
			GameObject alliedOpponents = Make("Allied Opponents", co, new Vector3(0, -200, 0));
			Add<UIPanel>(axisOpponents);
			Add<UIPanel>(alliedOpponents);
			// The Axis player's list holds the Allied generals and the other way round.
			Set(computer, "_axisOpponentsScrollView", axisOpponents);
			Set(computer, "_axisOpponentsSprites", new[] { Opponent("Monty", axisOpponents, computer) });
			Set(computer, "_alliedOpponentsScrollView", alliedOpponents);
			Set(computer, "_alliedOpponentsSprites", new[] { Opponent("Von Rundstedt", alliedOpponents, computer) });
			// The Side switch sits at row 6 (y -170) and is also kept as _teamToggle.
			Set(computer, "_teamToggle", Button("Side Switch", co, 6, "Side", computer.TeamToggle, "IF_Pref_switch_3"));
			Button("Play CO Button", co, 7, "Play", computer.Play);

			GameObject ftf = Make("Face to Face", play, new Vector3(300, 0, 0));
			PlayFaceToFace face = Add<PlayFaceToFace>(ftf);
			Set(face, "_scenarioSprites", ScenarioSprites(ftf, "FTF ", face.OnScenarioClicked));
			Button("Play FTF Button", ftf, 7, "Play", face.Play);

			// The resume panel also shows the game that each briefing saves in the slot "autosave".
			SavePanel saveComponent = BuildSavePanel(play, Vector3.zero, SaveSlots.Concat(new[] { "autosave" }).ToArray(), (name, i, parent) =>
			{
				// Slots pass no label id and no action, so the Button helper adds neither. The
				// bare "Label" child added here has no Translator, so its text is left to the
				// running code.
				UIButton slot = Button(name, parent, i, null, null, "IF_NG_GameBox_Blank");
				Add<TMPro.TextMeshPro>(Make("Label", slot.gameObject));
				return slot;
			});
			GameObject savePanel = saveComponent.gameObject;

			// Added after the computer, face-to-face and save components exist, because its fields
			// point at all three. The Resume buttons below need this panel, so they come after it.
			PlayPanel panel = Add<PlayPanel>(play, "_playComputer", computer, "_playFace", face, "_savePanel", saveComponent);
			Button("Resume CO Button", co, 8, "Resume", panel.ResumeCO);
			Button("Resume FTF Button", ftf, 8, "Resume", panel.ResumeFTF);
			// This Resume button is in row 5 of the save panel, just below the five slots (rows 0
			// to 4).
			Button("Resume Button", savePanel, 5, "Resume", panel.Resume);
			Button("Play Back Button", play, 9, "Back", () => mainMenu.TransitionDown(play, main));
		}

		/// <summary>
		/// A save panel with its SavePanel: the selected slot's animation, a slot button for each name (made by slotButton
		/// from the name, its row and the panel) and the feedback popup.
		/// </summary>
		public static SavePanel BuildSavePanel(GameObject parent, Vector3 position, string[] names, Func<string, int, GameObject, UIButton> slotButton)
		{
			// mAlpha is 0, so the panel starts fully transparent.
			GameObject savePanel = Make("Save Panel", parent, position);
			Add<UIPanel>(savePanel, "mAlpha", 0f);
			GameObject selected = Make("Selected Slot", savePanel);
			UIAtlas atlas = Add<UIAtlas>(Make("Slot Atlas", savePanel));
			// The atlas holds a single sprite entry, which is the one the selected-slot sprite
			// uses.
			atlas.spriteList.Add(new UISpriteData { name = "IF_NG_Selected" });
			Add<UISprite>(selected, "atlas", atlas);
			// The selection animation loops every 0.5 seconds and stays inactive until a slot is
			// chosen.
			Add<MyAnimation>(selected, "_duration", 0.5f, "_loop", true);
			selected.SetActive(false);
			UIButton[] slots = new UIButton[names.Length];
			for (int i = 0; i < slots.Length; i++)
			{
				// Each slot gets its index as its row, so five names give y values 250 down to
				// -30.
				UIButton slot = slots[i] = slotButton(names[i], i, savePanel);
				// What the slot's button calls in the scene (SlotChosen is wired, not called by code).
				slot.onClick.Add(new EventDelegate(() => Call(savePanel.GetComponent<SavePanel>(), "SlotChosen", slot)));
			}
			GameObject feedback = Make("Save Feedback", savePanel);
			// Alpha 0 starts the feedback sprite invisible; FadingTextPopup shows it for 2 seconds
			// with 0.25-second fades.
			Add<UISprite>(feedback, "color", new Color(1, 1, 1, 0));
			Add<FadingTextPopup>(feedback, "_fadeDuration", 0.25f, "_visibleDuration", 2f);
			Add<TMPro.TextMeshPro>(Make("Label", feedback));
			feedback.SetActive(false);
			// The method is public, so other scenes can build the same panel with their own slot
			// buttons.
			return Add<SavePanel>(savePanel, "_selectedAnimation", selected, "_transitionTime", 0.25f, "_slots", slots, "_feedback", feedback);
		}

		static UISprite[] ScenarioSprites(GameObject parent, string prefix, Action<UISprite> clicked)
		{
			// The sprite's object name is the scenario's name (Resources "Scenarios/<name>"); the enabled one is chosen.
			GameObject list = Make(prefix + "Scenarios", parent);
			// The four scenarios are laid out at y 250, 180, 110 and 40.
			UISprite[] sprites = new UISprite[Scenarios.Length];
			for (int i = 0; i < Scenarios.Length; i++)
			{
				GameObject go = Make(Scenarios[i], list, new Vector3(0, 250 - 70 * i, 0));
				// The first one starts chosen.
				UISprite sprite = Add<UISprite>(go, "spriteName", "scenario_selected", "enabled", i == 0);
				Add<BoxCollider>(go, "size", new Vector3(240, 56, 1));
				// sprite is a loop-body local, so each button reports its own sprite to clicked.
				Add<UIButton>(go).onClick.Add(new EventDelegate(() => clicked(sprite)));
				Label(go, Scenarios[i]);
				sprites[i] = sprite;
			}
			return sprites;
		}

		static UISprite Opponent(string name, GameObject list, PlayComputerOpponent computer)
		{
			GameObject go = Make(name, list);
			// The general's name serves as both the object name and the sprite name. The overlay
			// and pencil are child sprites on top of it.
			UISprite sprite = Add<UISprite>(go, "spriteName", name);
			Add<UISprite>(Make("Overlay Sprite", go), "spriteName", "IF_Opponent_Overlay");
			Add<UISprite>(Make("Pencil Sprite", go), "spriteName", "IF_Opponent_Pencil");
			Add<BoxCollider>(go, "size", new Vector3(120, 120, 1));
			// The 120 by 120 collider covers the portrait. A click hands this portrait's sprite to
			// OnOpponentClicked.
			Add<UIButton>(go).onClick.Add(new EventDelegate(() => computer.OnOpponentClicked(sprite)));
			return sprite;
		}

		// ---------------------------------------------------------------- settings

		static void BuildSettings(GameObject settings, GameObject main, MainMenu mainMenu)
		{
			SettingsScene scene = Add<SettingsScene>(settings);
			// The UserPrefs key is the button's name less its last 7 characters (" Toggle").
			string[] keys = { "Music", "Sound Effects", "Ambient Sounds", "Intro Video" };
			UIButton[] toggles = new UIButton[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				// For example, "Music Toggle" less 7 characters gives the key "Music". The toggles
				// take rows 0 to 3.
				UIButton toggle = Button(keys[i] + " Toggle", settings, i, keys[i], null, "IF_Pref_switch_1");
				// toggle is declared inside the loop, so each click passes its own button to
				// Toggle.
				toggle.onClick.Add(new EventDelegate(() => scene.Toggle(toggle)));
				toggles[i] = toggle;
			}
			Set(scene, "buttons", toggles);

			// The volume slider is in row 4 (y -30). Its change event reaches MasterVolume through
			// a delegate bound by the method name "ValueChanged".
			GameObject volume = Make("Master Volume", settings, Row(4));
			UISlider slider = Add<UISlider>(volume);
			MasterVolume master = Add<MasterVolume>(volume);
			slider.onChange.Add(new EventDelegate(master, "ValueChanged"));
			Label(volume, "Master Volume");

			GameObject language = Make("Language", settings, Row(5));
			// The list starts on the stored "Language" preference, or "English" if none is stored.
			UIPopupList languages = Add<UIPopupList>(language, "value", UserPrefs.GetString("Language", "English"));
			languages.items.AddRange(new[] { "English", "Spanish", "Japanese" });
			LanguageInterface chooser = Add<LanguageInterface>(language);
			// The list's choice goes to LanguageChosen (the scene's event trigger passes the chosen item).
			languages.onChange.Add(new EventDelegate(() => chooser.LanguageChosen(UIPopupList.current.value)));
			Label(language, "Language");

			// A second column at x 300 with its own rows 0 to 3: resolution list, windowed
			// checkmark, Windowed and Apply.
			GameObject more = Make("More Settings", settings, new Vector3(300, 0, 0));
			GameObject resolutions = Make("Resolution List", more, Row(0));
			Add<UIPopupList>(resolutions);
			GameObject windowed = Make("Windowed", more, Row(1));
			Add<UISprite>(windowed, "spriteName", "IF_Checkmark");
			MoreSettingsScene moreSettings = Add<MoreSettingsScene>(more, "_resolutionPopupList", resolutions,
				"_windowedModeSelected", windowed);
			Button("Windowed Button", more, 2, "Windowed", moreSettings.WindowedModeClicked);
			Button("Apply Button", more, 3, "Apply", moreSettings.Commit);

			// Back stays in row 7, the same row as on the other panels.
			Button("Settings Back Button", settings, 7, "Back", () => mainMenu.TransitionDown(settings, main));
		}

		// ---------------------------------------------------------------- basics

		static void BuildBasics(GameObject basics, GameObject main, MainMenu mainMenu)
		{
			string[] titles = { "Moving Units", "Combat", "Supply", "Victory Points" };
			UISprite[] pages = new UISprite[titles.Length];
			for (int i = 0; i < pages.Length; i++)
			{
				// The pages are named "Basics Page 1" to "Basics Page 4" with sprites
				// "basics_page_1" and so on. Only the first starts active.
				GameObject page = Make("Basics Page " + (i + 1), basics);
				pages[i] = Add<UISprite>(page, "spriteName", "basics_page_" + (i + 1));
				Label(page, titles[i]);
				page.SetActive(i == 0);
			}
			// The unit and its start share x -100. The destination and tile highlight share x
			// +100, with the bottom highlight 20 lower.
			GameObject unit = Make("Basics Unit", basics, new Vector3(-100, 0, 0));
			GameObject start = Make("Unit Start", basics, new Vector3(-100, 0, 0));
			GameObject destination = Make("Unit Destination", basics, new Vector3(100, 0, 0));
			GameObject tile = Make("Tile Highlight", basics, new Vector3(100, 0, 0));
			GameObject bottom = Make("Tile Bottom Highlight", basics, new Vector3(100, -20, 0));
			BasicsScene scene = Add<BasicsScene>(basics, "_pages", pages, "_unit", Add<UISprite>(unit), "_unitStart", start,
				"_unitDestination", destination, "_unitSpeed", 1f, "_bkgSelected", Add<UISprite>(tile),
				"_bkgBottomSelected", Add<UISprite>(bottom));
			// NextPage and PreviousPage have no bounds check: each page holds only the buttons that lead to another page.
			for (int i = 0; i < pages.Length; i++)
			{
				// With four pages, page 1 gets only Next, page 4 only Previous, and pages 2 and 3
				// get both.
				if (i < pages.Length - 1) Button("Next Page Button", pages[i].gameObject, 5, "Next", scene.NextPage);
				if (i > 0) Button("Previous Page Button", pages[i].gameObject, 6, "Previous", scene.PreviousPage);
			}
			// Back starts the transition first, then calls ResetPages.
			Button("Basics Back Button", basics, 7, "Back", () => { mainMenu.TransitionDown(basics, main); scene.ResetPages(); });
		}

		// ---------------------------------------------------------------- online

		static void BuildOnline(GameObject root, GameObject main, GameObject online, GameObject board, GameObject newGame,
			GameObject wrongPassword, MainMenu mainMenu)
		{
			// The toast is parented to the root rather than to a panel, at y -300.
			MultiplayerFeedback mpFeedback = Feedback(root);

			// The login fields take rows 0 and 1, Remember Password takes row 2, and registration
			// takes rows 3 to 5.
			Multiplayer multiplayer = Add<Multiplayer>(online, "_mpFeedback", mpFeedback,
				"_usernameLoginInput", InputField("Login Username", online, 0), "_passwordLoginInput", InputField("Login Password", online, 1),
				"_usernameInput", InputField("Username", online, 3), "_passwordInput", InputField("Password", online, 4),
				"_emailInput", InputField("Email", online, 5));
			GameObject remember = Make("Remember Password", online, Row(2));
			Set(multiplayer, "_rememberPassword", Add<UISprite>(remember, "spriteName", "IF_Checkmark"));
			// The checkmark sprite is fetched from the Remember Password object when clicked.
			Button("Remember Password Button", online, 2, "Remember Password", () => multiplayer.CheckmarkClicked(remember.GetComponent<UISprite>()));
			// The inputs are read by child name when clicked, so these names must match the ones
			// given to InputField above.
			Button("Login Button", online, 6, "Login", () => multiplayer.Login(Value(online, "Login Username"), Value(online, "Login Password")));
			Button("Register Button", online, 7, "Register", () => multiplayer.Register(Value(online, "Username"), Value(online, "Password"), Value(online, "Email")));
			// This close button is a MenuButton rather than a plain UIButton, and it is stored as
			// the only entry of _closeButtons.
			MenuButton close = Button<MenuButton>("Online Close Button", online, 8, "Close", () => mainMenu.TransitionDown(online, main));
			Set(multiplayer, "_closeButtons", new[] { close });

			// The tables take rows 0 to 2 of the board. Their headers sit at y 290, 90 and -110,
			// and their views 40 lower.
			Set(multiplayer, "loadGameTable", Table<CurrentGamesTable>("Current Games", board, 0,
				"Scenario", "My Turn", "My Side", "Opponent", "Time Left", "Last Update"));
			Set(multiplayer, "newGameTable", Table<IssueChallengeTable>("Issued Challenges", board, 1, "Scenario", "Your Side", "Issue Date"));
			Set(multiplayer, "enterGameTable", Table<AcceptChallengeTable>("Open Challenges", board, 2,
				"Scenario", "Opponent", "Your Side", "Issue Date"));
			// The tables fill the left of the board, their buttons stand in a column on the right.
			GameObject buttons = Make("Board Buttons", board, new Vector3(390, 0, 0));
			// The button column uses rows 3 to 9, from y 40 down to -380.
			Button("Refresh Games Button", buttons, 3, "Refresh", multiplayer.RefreshGames);
			Button("Load Game Button", buttons, 4, "Load Game", multiplayer.LoadGame);
			Button("Join Button", buttons, 5, "Join", multiplayer.JoinGame);
			Button("Cancel Challenge Button", buttons, 6, "Cancel", multiplayer.CancelChallenge);
			Button("Refresh Challenges Button", buttons, 7, "Refresh", multiplayer.RefreshChallenges);
			// New Game slides up from the board, and New Game Back slides down to the board rather
			// than to the main panel.
			Button("New Game Button", buttons, 8, "New Game", () => mainMenu.TransitionUp(board, newGame));
			Button("Online Board Back Button", buttons, 9, "Back", () => mainMenu.TransitionDown(board, main));

			NewGameMenu menu = Add<NewGameMenu>(newGame, "_passwordInput", InputField("Challenge Password", newGame, 5));
			// The "Online " prefix names the list "Online Scenarios", apart from the play board's
			// lists.
			Set(menu, "_scenarioSprites", ScenarioSprites(newGame, "Online ", menu.OnScenarioClicked));
			Set(menu, "_teamToggle", Button("Online Side Switch", newGame, 4, "Side", menu.OnTeamClicked, "IF_Pref_switch_3"));
			GameObject paired = Make("Paired", newGame, Row(6));
			// The Paired checkmark starts hidden.
			Set(menu, "_pairedCheckmark", Add<UISprite>(paired, "spriteName", "IF_Checkmark", "enabled", false));
			Button("Paired Button", newGame, 6, "Paired", menu.OnCheckmarkClicked);
			// Issuing a challenge is Multiplayer's job, and it reaches the menu through
			// _newGameMenu, set just below.
			Button("Issue Challenge Button", newGame, 7, "Issue Challenge", multiplayer.IssueChallenge);
			Button("New Game Back Button", newGame, 8, "Back", () => mainMenu.TransitionDown(newGame, board));
			Set(multiplayer, "_newGameMenu", menu);

			// The wrong-password panel has the input in row 0, the message in row 1, Join in row 2
			// and Close in row 3. Join calls the same JoinGame as the board's Join button.
			Set(multiplayer, "_challengePassword", InputField("Join Password", wrongPassword, 0));
			GameObject wrongLabel = Make("Wrong Password Label", wrongPassword, Row(1));
			Set(multiplayer, "_wrongPasswordLabel", Add<TMPro.TextMeshPro>(wrongLabel));
			Button("Join Password Button", wrongPassword, 2, "Join", multiplayer.JoinGame);
			Button("Close Password Button", wrongPassword, 3, "Close", multiplayer.ClosePassword);
		}

		/// <summary>A table in a scroll view, under a header whose columns (named like the rows' labels) sort it.</summary>
		static T Table<T>(string name, GameObject board, int row, params string[] columns) where T : MultiplayerTable
		{
			// For row 1, the header is at y 90 and the view at y 50, so each header sits 40 above
			// its rows.
			GameObject header = Make(name + " Header", board, new Vector3(-120, 290 - 200 * row, 0));
			GameObject view = Make(name + " View", board, new Vector3(-120, 250 - 200 * row, 0));
			Add<UIScrollView>(view);
			GameObject arrow = Make("Sort Arrow", header);
			// The table object is a child of the scroll view and takes the table's name. Its sort
			// arrow lives in the header.
			T table = Add<T>(Make(name, view), "_arrow", Add<UISprite>(arrow, "spriteName", "IF_Sort_Arrow"));
			for (int i = 0; i < columns.Length; i++)
			{
				// Columns are 100 apart from x -300. Six columns span -300 to 200, each with a
				// 90-wide collider.
				GameObject column = Make(columns[i], header, new Vector3(-300 + 100 * i, 0, 0));
				Add<BoxCollider>(column, "size", new Vector3(90, 30, 1));
				Label(column, columns[i]);
				// column is a loop-body local, so each header passes its own transform to SortBy.
				Add<UIButton>(column).onClick.Add(new EventDelegate(() => table.SortBy(column.transform)));
			}
			return table;
		}

		/// <summary>The online toast (MultiplayerFeedback), in the menu and in the battle.</summary>
		public static MultiplayerFeedback Feedback(GameObject root)
		{
			GameObject feedback = Make("Multiplayer Feedback", root, new Vector3(0, -300, 0));
			GameObject feedbackSprite = Make("Feedback Sprite", feedback);
			// Alpha 0 starts the toast's sprite invisible, with the text as its child.
			Add<UISprite>(feedbackSprite, "color", new Color(1, 1, 1, 0));
			TMPro.TextMeshPro feedbackText = Add<TMPro.TextMeshPro>(Make("Feedback Text", feedbackSprite));
			// The method is public so the battle scene can build the same toast.
			return Add<MultiplayerFeedback>(feedback, "_feedbackSprite", feedbackSprite, "_feedbackText", feedbackText);
		}

		static UIInput InputField(string name, GameObject parent, int row)
		{
			GameObject go = Make(name, parent, Row(row));
			// The 300 by 50 collider makes the field clickable; the row sets its height.
			Add<BoxCollider>(go, "size", new Vector3(300, 50, 1));
			return Add<UIInput>(go);
		}

		static string Value(GameObject parent, string name)
		{
			// The field is looked up among the parent's children by the name given to InputField.
			return parent.transform.Find(name).GetComponent<UIInput>().value;
		}

		// ---------------------------------------------------------------- help and history

		/// <summary>The help and history pages (web views on their own cameras) and the camera switcher (the battle's too).</summary>
		internal static HtmlViewer BuildHtmlViewer(GameObject mainCamera, out GameObject htmlCamera)
		{
			// The viewer is a top-level object holding a help camera and a history camera, each
			// with its own web view.
			GameObject viewer = Make("Html Viewer");
			htmlCamera = Make("Html Camera", viewer);
			Add<Camera>(htmlCamera, "orthographicSize", 384f);
			WebUIComponent web = Add<WebUIComponent>(Make("Web View", htmlCamera));
			GameObject historyCamera = Make("History Camera", viewer);
			Add<Camera>(historyCamera, "orthographicSize", 384f);
			WebUIComponent historyWeb = Add<WebUIComponent>(Make("History Web View", historyCamera));

			HtmlViewer html = Add<HtmlViewer>(viewer, "_webUI", web, "_secondWebUI", historyWeb, "_htmlCamera", htmlCamera);
			// The switcher gets the main camera and both web-view cameras.
			Add<CameraSwitcher>(viewer, "_mainCamera", mainCamera, "_helpCamera", htmlCamera, "_historyCamera", historyCamera);
			// Both web-view cameras start inactive.
			htmlCamera.SetActive(false);
			historyCamera.SetActive(false);
			return html;
		}

		static void CloseButton(GameObject htmlCamera, string method)
		{
			// The object takes the HtmlViewer method's name and sits at the upper right (400, 300)
			// of the help camera.
			GameObject button = Make(method, htmlCamera, new Vector3(400, 300, 0));
			GameObject up = Make(method + " Up", button);
			GameObject down = Make(method + " Down", button);
			Add<BoxCollider>(up, "size", new Vector3(80, 40, 1));
			Add<BoxCollider>(down, "size", new Vector3(80, 40, 1));
			Add<UISprite>(up, "spriteName", "IF_Close_Up");
			Add<UISprite>(down, "spriteName", "IF_Close_Down");
			Label(up, "Close");
			// Only the up state shows at first. Both states share the same 80 by 40 collider size.
			down.SetActive(false);
			Add<HtmlButton>(button, "_up", up, "_down", down, "_htmlCamera", htmlCamera);
			// The close button starts inactive; HtmlButton gets both states and the camera it
			// belongs to.
			button.SetActive(false);
		}

		// ---------------------------------------------------------------- widgets, sounds

		static Vector3 Row(int row)
		{
			// Row 0 gives y 250 and each row drops 70, so row 5 gives -100 and row 9 gives -380.
			return new Vector3(0, 250 - 70 * row, 0);
		}

		/// <summary>A button (sprite, collider, label) in a column row; click runs the action.</summary>
		static UIButton Button(string name, GameObject parent, int row, string labelId, Action action, string sprite = "IF_Button")
		{
			// The non-generic form adds a plain UIButton.
			return Button<UIButton>(name, parent, row, labelId, action, sprite);
		}

		static T Button<T>(string name, GameObject parent, int row, string labelId, Action action, string sprite = "IF_Button") where T : UIButton
		{
			GameObject go = Make(name, parent, Row(row));
			Add<UISprite>(go, "spriteName", sprite);
			Add<BoxCollider>(go, "size", new Vector3(240, 56, 1));
			// A null labelId adds no Label child, leaving the caller free to add its own.
			if (labelId != null) Label(go, labelId);
			T button = Add<T>(go);
			// A null action leaves onClick empty, so callers such as the slot and toggle loops can
			// add their own delegate.
			if (action != null) button.onClick.Add(new EventDelegate(() => action()));
			return button;
		}

		/// <summary>A "Label" child: a TextMeshPro translated by id.</summary>
		static TMPro.TextMeshPro Label(GameObject parent, string id)
		{
			GameObject go = Make("Label", parent);
			// The text starts as the id itself, and the Translator gets the same id.
			TMPro.TextMeshPro text = Add<TMPro.TextMeshPro>(go, "text", id);
			Add<Translator>(go, "id", id);
			return text;
		}

		static void Call(object target, string method, object arg)
		{
			// The method is found by name among instance methods, public or not, and called with
			// arg as its only argument.
			target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
				| System.Reflection.BindingFlags.Public).Invoke(target, new[] { arg });
		}

		static AudioClip Clip(string name, float length)
		{
			AudioClip clip = Placeholder<AudioClip>(name);
			// Sets the length in seconds on the clip made for this name.
			clip.length = length;
			return clip;
		}

		static AudioClip[] Clips(string name, int count, float length)
		{
			AudioClip[] clips = new AudioClip[count];
			// Clips are numbered from 1, for example "Ambient 1" and "Ambient 2".
			for (int i = 0; i < count; i++) clips[i] = Clip(name + " " + (i + 1), length);
			return clips;
		}

		/// <summary>SoundManager's list: one placeholder clip for every sound type (music a few minutes, effects a second).</summary>
		static IList Sounds()
		{
			// Sound is a non-public nested type of SoundManager, so the list is built by
			// reflection as a List of that type.
			Type soundType = typeof(SoundManager).GetNestedType("Sound", System.Reflection.BindingFlags.NonPublic);
			IList sounds = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(soundType));
			// Makes one entry for each SoundType value, in the enum's order.
			foreach (SoundManager.SoundType type in Enum.GetValues(typeof(SoundManager.SoundType)))
			{
				// Passing true lets Activator use a non-public parameterless constructor.
				object sound = Activator.CreateInstance(soundType, true);
				Set(sound, "soundType", type);
				// MenuMusic gets 180 seconds and every other type gets 1 second.
				Set(sound, "clip", Clip(type.ToString(), type == SoundManager.SoundType.MenuMusic ? 180f : 1f));
				sounds.Add(sound);
			}
			return sounds;
		}
	}
}
