/*
 * Builds the battle scene's interface in code. BuildUi makes "UI Root" with its camera and
 * MenuManager, then calls one builder per panel and passes each result to MenuManager under a
 * field name. Each builder creates named objects with Make, attaches components with Add, links
 * components with Set, and deactivates templates and hidden pages before it returns. Creation
 * order matters wherever one object looks for another: the confirm message precedes the commit
 * panel, "Tail Container" exists before BuildCombat looks it up, and the combat preview is created
 * after the slots whose click handlers reach it through a captured variable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Start.SceneKit;

namespace Start
{
	/// <summary>
	/// The battle's HUD and panels under "UI Root": commit and undo panels, the menu panel with the save panel, the turn
	/// indicator, the daily briefing with its tabs, the calendar, popups, the confirm panels, the replacements counter,
	/// the victory panels and the combat preview. Panels that slide in are parked at y -3000 (MenuManager's "down").
	/// Buttons are wired to what the scene's buttons call; the names here are the ones a user types.
	/// </summary>
	public static partial class BattleScene
	{
		/// <summary>The tab slots of the daily briefing (DailyBriefing renames them "&lt;Tab&gt; Button").</summary>
		public const int TabSlots = 9;
		/// <summary>
		/// Names of the first eight briefing pages, each side's objectives for four scenario ranges
		/// with Axis before Allied. BuildDailyBriefing makes these pages ahead of all the others,
		/// so a page's index in the contents list equals its index here.
		/// </summary>
		public static readonly string[] ObjectiveContents =
		{
			"Objectives Axis Meuse", "Objectives Allied Meuse", "Objectives Axis Endgame", "Objectives Allied Endgame",
			"Objectives Axis 16-19", "Objectives Allied 16-19", "Objectives Axis 20-28", "Objectives Allied 20-28"
		};
		static readonly Vector3 Down = new Vector3(0, -3000, 0);

		/// <summary>
		/// Holds what BuildUi hands back to the rest of the scene set-up. BuildUi fills Root,
		/// Camera and HtmlViewer, and BuildCombat fills CombatPreview and CombatPanel.
		/// </summary>
		sealed class Ui
		{
			public GameObject Root;
			public Camera Camera;
			public CombatPreview CombatPreview;
			public CombatPanel CombatPanel;
			public GameObject HtmlViewer;
		}

		static Ui BuildUi(GameObject mainCamera)
		{
			Ui ui = new Ui();
			GameObject root = ui.Root = Make("UI Root");
			GameObject uiCamera = Make("UI Camera", root);
			// An orthographic size of 384 shows 768 units from top to bottom, the range that the
			// hard-coded positions below (at most ±330 vertically) lie within.
			ui.Camera = Add<Camera>(uiCamera, "orthographicSize", 384f);
			Add<UICamera>(uiCamera);
			// _disabledDuringReplay is given an empty array, so no button is listed there.
			MenuManager menu = Add<MenuManager>(root, "_transitionTime", 0.5f, "_disabledDuringReplay", new UIButton[0]);

			// The help viewer is built first because the undo panel's Help button, the menu's
			// Rules button and the History briefing page all call into it.
			HtmlViewer html = BuildHtmlViewer(mainCamera);
			ui.HtmlViewer = html.gameObject;

			GameObject bigSprite = Make("Big Sprite", root);
			Add<UISprite>(bigSprite, "spriteName", "IF_Big_Sprite");
			// Big Sprite starts hidden and is passed both to ConfirmMessage and to MenuManager.
			bigSprite.SetActive(false);
			Make("Hover Panel", root);
			Make("Tail Container", root);
			GameObject chat = Make("Chat Button", root, new Vector3(450, 300, 0));
			Add<UISprite>(chat, "spriteName", "IF_Chat");

			// Made before the commit panel: CommitButtonManager.Awake finds it.
			BuildConfirmMessage(root, bigSprite, menu);

			// Commit panel, undo panel, menu button.
			GameObject commitPanel = Make("Commit Panel", root, new Vector3(400, -330, 0));
			UISprite commitBkg = Add<UISprite>(commitPanel);
			TMPro.TextMeshPro teamName = Text("Team Name", commitPanel, "");
			// Passing false skips the Translator, so "Commit" is shown exactly as written. The
			// click reaches MenuManager through its Instance when the button is pressed.
			MenuButton commitButton = Button<MenuButton>("Commit Button", commitPanel, new Vector3(0, -20, 0), "Commit", () => MenuManager.Instance.Commit(), false);
			// CommitButtonManager also receives the commit button's "Label" text, which Button
			// always creates under the button.
			Set(menu, "_commitButton", Add<CommitButtonManager>(commitPanel, "bkg", commitBkg, "teamName", teamName, "button", commitButton,
				"commitLabel", commitButton.transform.Find("Label").GetComponent<TMPro.TextMeshPro>()));

			GameObject undoPanel = Make("Undo Panel", root, new Vector3(-400, -330, 0));
			UndoPanel undo = Add<UndoPanel>(undoPanel);
			// The lambda captures undo, which is assigned on the line above, before any click can
			// happen.
			Set(undo, "_undoButton", Button<MenuButton>("Undo Button", undoPanel, new Vector3(0, -20, 0), "Undo", () => undo.Undo()));
			Set(undo, "_helpButton", Button<MenuButton>("Help Button", undoPanel, new Vector3(0, 20, 0), "Help", html.GameShowHelp));
			Set(undo, "_previousDay", Text("Previous Day", undoPanel, ""));
			Set(undo, "_currentDay", Text("Current Day", undoPanel, ""));
			Set(undo, "_nextDay", Text("Next Day", undoPanel, ""));
			Set(undo, "_leftVictoryPoints", Text("Left VP", undoPanel, "-1"));
			Set(undo, "_centerVictoryPoints", Text("Center VP", undoPanel, "0"));
			Set(undo, "_rightVictoryPoints", Text("Right VP", undoPanel, "1"));
			Set(undo, "_dateTimeSprite", Sprite("Date Time", undoPanel, ""));
			Set(undo, "_dateTimeGlow", Sprite("Date Time Glow", undoPanel, ""));
			Set(undo, "_victoryPointsPanel", Sprite("Victory Points Panel", undoPanel, "Panel_VP"));
			Set(undo, "_meusePanel", Sprite("Meuse Panel", undoPanel, "Panel_Meuse"));
			Set(undo, "_redVPGlow", Sprite("Red VP Glow", undoPanel, "Panel_VP_Red_Glow"));
			Set(undo, "_timePassedSprite", Sprite("Time Passed", undoPanel, "Panel_Time_Bar"));
			Set(menu, "_undoButton", undo);

			// The menu button sits in the top-left corner, mirroring the tournament clock at (400,
			// 330) in the top-right.
			Button<MenuButton>("Menu Button", root, new Vector3(-450, 330, 0), "Menu", () => MenuManager.Instance.MenuTransition());
			BuildMenuPanel(root, menu, html);

			// Each builder returns the object MenuManager stores under the given field.
			// BuildVictory returns the parent object that holds all six result panels.
			Set(menu, "_turnIndicator", BuildTurnIndicator(root));
			Set(menu, "_dailyBriefing", BuildDailyBriefing(root, html));
			Set(menu, "_calendar", BuildCalendar(root));
			Set(menu, "_victory", BuildVictory(root));
			Set(menu, "_popupManager", BuildPopupManager(root));

			GameObject pass = Make("Pass Popup", root, new Vector3(0, 200, 0));
			// The pass popup text starts fully transparent; _decaySpeed 5 and _delayTime 1.5 are
			// given to PassPopup.
			Add<TMPro.TextMeshPro>(pass, "color", new Color(1, 1, 1, 0));
			Set(menu, "_passPopup", Add<PassPopup>(pass, "_decaySpeed", 5, "_delayTime", 1.5f));

			Set(menu, "_replacementsInterface", BuildReplacementsInterface(root));
			Set(menu, "_bigSprite", bigSprite);
			Set(menu, "_chatButton", chat);
			Set(menu, "_UICamera", ui.Camera);

			// BuildCombat relies on "Tail Container", which was made under root earlier in this
			// method.
			BuildCombat(root, ui);
			BuildClock(root);
			return ui;
		}

		// ---------------------------------------------------------------- widgets

		static TMPro.TextMeshPro Text(string name, GameObject parent, string text)
		{
			// Text and Sprite make a named child holding one component, with its text or sprite
			// name set; the other builders use them for every plain label and image.
			return Add<TMPro.TextMeshPro>(Make(name, parent), "text", text);
		}

		static UISprite Sprite(string name, GameObject parent, string sprite)
		{
			return Add<UISprite>(Make(name, parent), "spriteName", sprite);
		}

		/// <summary>A button (sprite, collider, "Label" child) whose click runs the action.</summary>
		static T Button<T>(string name, GameObject parent, Vector3 position, string labelId, Action action, bool translate = true) where T : UIButton
		{
			// Every button made here gets the same 160 by 40 box collider as its click area, and a
			// "Label" child that carries the text.
			GameObject go = Make(name, parent, position);
			Add<UISprite>(go, "spriteName", "IF_Button");
			Add<BoxCollider>(go, "size", new Vector3(160, 40, 1));
			GameObject label = Make("Label", go);
			Add<TMPro.TextMeshPro>(label, "text", labelId);
			// labelId is both the shown text and, when translate is true, the Translator id.
			if (translate) Add<Translator>(label, "id", labelId);
			T button = Add<T>(go);
			// A null action leaves onClick empty. The combat close button gets its handler later,
			// and the review button gets none in this file.
			if (action != null) button.onClick.Add(new EventDelegate(() => action()));
			return button;
		}

		// ---------------------------------------------------------------- menu panel, save panel, help

		static void BuildMenuPanel(GameObject root, MenuManager menu, HtmlViewer html)
		{
			// Menu Left and Menu Right go to MenuManager as transforms at x -700 and x -400, and
			// the panel starts at the left one.
			GameObject left = Make("Menu Left", root, new Vector3(-700, 0, 0));
			GameObject right = Make("Menu Right", root, new Vector3(-400, 0, 0));
			GameObject panel = Make("Menu Panel", root, left.transform.localPosition);
			MenuPanel menuPanel = Add<MenuPanel>(panel);
			// Active and see-through until shown: SaveGameManager.Save finds it to refresh the slots.
			GameObject save = BuildSavePanel(root);
			SavePanel savePanel = save.GetComponent<SavePanel>();
			// The six menu buttons stack 60 units apart, from Save at y 200 down to Main Menu at y
			// -100.
			Set(menuPanel, "_saveButton", Button<MenuButton>("Save Game Button", panel, new Vector3(0, 200, 0), "Save", () => MenuManager.Instance.ShowSavePanel(), false));
			Button<MenuButton>("Briefing Button", panel, new Vector3(0, 140, 0), "Briefing", () => MenuManager.Instance.ShowDailyBriefing(), false);
			Button<MenuButton>("Calendar Button", panel, new Vector3(0, 80, 0), "Calendar", () => MenuManager.Instance.ShowCalendar(), false);
			Button<MenuButton>("Rules Button", panel, new Vector3(0, 20, 0), "Help", html.GameShowHelp);
			Button<MenuButton>("Resign Button", panel, new Vector3(0, -40, 0), "Resign", () => GameManager.Instance.Resign(), false);
			// MenuPanel.ButtonsEnabled leaves the button named "MainMenu" enabled.
			Button<MenuButton>("MainMenu", panel, new Vector3(0, -100, 0), "Main Menu", () => MenuManager.Instance.BackToMainMenu(), false);
			Set(menu, "_menuPanel", panel);
			Set(menu, "_menuLeft", left.transform);
			Set(menu, "_menuRight", right.transform);
			Set(menu, "_savePanel", savePanel);
			// Only the menu panel starts inactive; the save panel built above stays active.
			panel.SetActive(false);
		}

		/// <summary>The save panel and its slots "Slot 1".."Slot 4" (each with a "Label"), as in the main menu.</summary>
		static GameObject BuildSavePanel(GameObject parent)
		{
			// MainMenuScene builds the panel and its slots. The factory here makes each slot a
			// button with no action of its own, placed at y 150 - 70i and shown blank until
			// filled.
			SavePanel panel = MainMenuScene.BuildSavePanel(parent, new Vector3(300, 0, 0), MainMenuScene.SaveSlots, (name, i, savePanel) =>
			{
				UIButton slot = Button<UIButton>(name, savePanel, new Vector3(0, 150 - 70 * i, 0), "Empty Save Slot.", null);
				slot.normalSprite = "IF_NG_GameBox_Blank";
				return slot;
			});
			// The panel's own Save button calls SavePanel.SaveGame directly.
			Button<MenuButton>("Save Button", panel.gameObject, new Vector3(0, -150, 0), "Save", panel.SaveGame, false);
			return panel.gameObject;
		}

		/// <summary>The main menu's help and history pages, closed by "Hide Help Button".</summary>
		static HtmlViewer BuildHtmlViewer(GameObject mainCamera)
		{
			GameObject htmlCamera;
			// The shared builder also returns the viewer's camera object, and the close button is
			// placed under it.
			HtmlViewer html = MainMenuScene.BuildHtmlViewer(mainCamera, out htmlCamera);
			Button<MenuButton>("Hide Help Button", htmlCamera, new Vector3(400, 300, 0), "Close", html.GameHideHelp);
			return html;
		}

		// ---------------------------------------------------------------- turn indicator

		static TurnIndicator BuildTurnIndicator(GameObject root)
		{
			// Starts active: its Awake hides it. All that is seen lies in bkg, the part that fades.
			GameObject go = Make("Turn Indicator", root);
			GameObject bkg = Make("bkg", go);
			Add<UISprite>(bkg, "spriteName", "IF_TurnIndicator");
			// The days strip holds one sprite per day from 16 to 28, each named by its number.
			GameObject daysBkg = Make("bkg", Make("Days", bkg));
			for (int day = 16; day <= 28; day++) Sprite(day.ToString(), daysBkg, "IF_TI_day_" + day);
			GameObject scroll = Make("Scroll", bkg);
			Add<UISprite>(scroll, "spriteName", "IF_TI_scroll");
			Add<UILabel>(Make("Axis Label", scroll), "text", "");
			// The four side markers sit outside bkg from left to right (Allies Dusk -300, Allies
			// -150, Axis 150, Axis Dusk 300). The two time limits sit inside bkg at x ±300.
			TurnIndicator indicator = Add<TurnIndicator>(go, "_bkg", bkg.transform, "_title", Text("Title", bkg, ""),
				"_subtitle", Text("Subtitle", bkg, ""), "_scrollSprite", scroll.GetComponent<UISprite>(),
				"_axisDusk", Make("Axis Dusk", go, new Vector3(300, -100, 0)), "_axis", Make("Axis", go, new Vector3(150, -100, 0)),
				"_allies", Make("Allies", go, new Vector3(-150, -100, 0)), "_alliesDusk", Make("Allies Dusk", go, new Vector3(-300, -100, 0)),
				"_leftTimeLimit", Make("Left Time Limit", bkg, new Vector3(-300, 50, 0)).transform,
				"_rightTimeLimit", Make("Right Time Limit", bkg, new Vector3(300, 50, 0)).transform);
			Set(indicator, "_continueButton", Button<MenuButton>("Continue Button", bkg, new Vector3(0, -200, 0), "Continue", () => MenuManager.Instance.ContinueNextPlayer()));
			// The Review button has no action and shows its label untranslated.
			Set(indicator, "_reviewButton", Button<MenuButton>("Review Button", bkg, new Vector3(200, -200, 0), "Review", null, false));
			return indicator;
		}

		// ---------------------------------------------------------------- daily briefing

		static DailyBriefing BuildDailyBriefing(GameObject root, HtmlViewer html)
		{
			// The daily briefing starts parked off-screen at Down.
			GameObject go = Make("Daily Briefing", root, Down);
			GameObject bkg = Make("bkg", go);
			Add<UISprite>(bkg);
			GameObject menuList = Make("Menu", Make("Menu Panel", bkg, new Vector3(-350, 0, 0)));
			DailyBriefing briefing = Add<DailyBriefing>(go);
			Button<MenuButton>("Close Button", menuList, new Vector3(0, 300, 0), "Close", () => MenuManager.Instance.HideDailyBriefing());
			List<UIButton> tabs = new List<UIButton>();
			// Nine tab slots stack 60 apart from y 220, so the last sits at 220 - 480 = -260. Each
			// label gets only the "Objectives" translation id, with no text set.
			for (int i = 0; i < TabSlots; i++)
			{
				GameObject tab = Make("Tab " + (i + 1) + " Button", menuList, new Vector3(0, 220 - 60 * i, 0));
				Add<UISprite>(tab, "spriteName", "IF_OotD_left_panel_button_UP");
				Add<BoxCollider>(tab, "size", new Vector3(200, 50, 1));
				GameObject label = Make("Button Name", tab);
				Add<TMPro.TextMeshPro>(label);
				Add<Translator>(label, "id", "Objectives");
				UIButton button = Add<UIButton>(tab);
				// button is declared inside the loop, so each tab passes itself to ButtonTouched.
				button.onClick.Add(new EventDelegate(() => briefing.ButtonTouched(button)));
				tabs.Add(button);
			}

			// The content order is fixed: the eight objective pages take indices 0-7, then
			// Reinforcements 8, Supply 9, Fuel Checks 10, Commandos 11, Replacements 12, Axis
			// Artillery 13, Victory Points 14 and History 15. That makes sixteen pages for nine
			// tab slots.
			List<GameObject> contents = new List<GameObject>();
			GameObject pages = Make("Contents", bkg, new Vector3(100, 0, 0));
			foreach (string name in ObjectiveContents)
			{
				GameObject page = Make(name, pages);
				Text("Text", page, name);
				contents.Add(page);
			}
			contents.Add(BuildReinforcements(pages));
			contents.Add(BuildSupply(pages));
			contents.Add(BuildFuelChecks(pages));
			contents.Add(BuildCommandos(pages));
			contents.Add(BuildReplacements(pages));
			GameObject artillery = Make("Axis Artillery", pages);
			Text("Text", artillery, "Axis Artillery");
			contents.Add(artillery);
			contents.Add(BuildVictoryPoints(pages));
			GameObject history = Make("History", pages);
			Add<HistoryBriefing>(history, "_htmlViewer", html);
			contents.Add(history);
			// Every page starts hidden.
			foreach (GameObject page in contents) page.SetActive(false);

			Set(briefing, "_dateLabel", Text("Date Label", bkg, ""));
			Set(briefing, "_scenarioNameLabel", Text("Scenario Name", bkg, ""));
			Set(briefing, "_victoryLine", BuildVictoryLine(bkg));
			Set(briefing, "_contents", contents);
			Set(briefing, "_buttons", tabs);
			return briefing;
		}

		static VictoryLine BuildVictoryLine(GameObject parent)
		{
			GameObject go = Make("Victory Line", parent, new Vector3(0, -300, 0));
			// number makes a child at the given x and y -30 holding sign, tens and units sprites,
			// which start as minus, 0 and 0.
			Func<string, float, NumberImage> number = (name, x) =>
			{
				GameObject n = Make(name, go, new Vector3(x, -30, 0));
				return Add<NumberImage>(n, "_sign", Sprite("Sign", n, "IF_OotD_victoryBar_minus"), "_tens", Sprite("Tens", n, "IF_OotD_victoryBar_0"),
					"_units", Sprite("Units", n, "IF_OotD_victoryBar_0"));
			};
			// The Allied bar sits at x -250 and the Axis bar at x 250, each 500 wide.
			UISprite leftLine = Sprite("Left Line", go, "IF_OotD_victoryBar_allied");
			leftLine.transform.localPosition = new Vector3(-250, 0, 0);
			leftLine.width = 500;
			UISprite rightLine = Sprite("Right Line", go, "IF_OotD_victoryBar_axis");
			rightLine.transform.localPosition = new Vector3(250, 0, 0);
			rightLine.width = 500;
			return Add<VictoryLine>(go, "leftLine", leftLine, "rightLine", rightLine,
				"leftLimit", Sprite("Left Limit", go, "IF_OotD_victoryBar_limit"), "rightLimit", Sprite("Right Limit", go, "IF_OotD_victoryBar_limit"),
				"vpLimit", Sprite("VP Limit", go, "IF_OotD_victoryBar_vp"),
				"leftNumber", number("Left Number", -200), "rightNumber", number("Right Number", 200), "vpNumber", number("VP Number", 0));
		}

		/// <summary>The reinforcements map: a small tile per map tile (named as the map's) with a "Unit" slot, the side
		/// lists by where the tile lies, the delay marks and the arrow templates.</summary>
		static GameObject BuildReinforcements(GameObject pages)
		{
			GameObject go = Make("Reinforcements", pages);
			GameObject miniMap = Make("Mini Map", go);
			List<Transform> tiles = new List<Transform>(), top = new List<Transform>(), left = new List<Transform>(),
				bottom = new List<Transform>(), right = new List<Transform>();
			// Each map tile gets a mini tile at a third of its map coordinates, so a tile at (600,
			// -300) lands at (200, -100).
			foreach (BattleMap.TileInfo info in BattleMap.Tiles)
			{
				GameObject tile = Make(info.Name, miniMap, new Vector3(info.X / 3, info.Y / 3, 0));
				Add<UISprite>(tile, "spriteName", "IF_Reinforcements_tile");
				Add<TMPro.TextMeshPro>(Make("Name", tile), "text", info.Name);
				Make("Unit", tile);
				tiles.Add(tile.transform);
				// The first matching test wins. An X of 450 or more counts as right whatever the
				// Y; then Y 150 or more is top, Y -150 or less is bottom, and everything else is
				// left. So (600, -300) goes right and (0, -200) goes bottom.
				if (info.X >= 450) right.Add(tile.transform);
				else if (info.Y >= 150) top.Add(tile.transform);
				else if (info.Y <= -150) bottom.Add(tile.transform);
				else left.Add(tile.transform);
				// Mini tiles start hidden.
				tile.SetActive(false);
			}
			GameObject arrows = Make("Arrows", go);
			// There are eight hidden arrow templates, one per listed name. The inner sprite of
			// each Right arrow is offset 0.25 down, and the others 0.25 left.
			foreach (string side in new[] { "ShortTop", "MediumTop", "LongTop", "MediumBottom", "LongBottom", "ShortRight", "MediumRight", "LongRight" })
			{
				GameObject arrow = Make(side, arrows);
				Add<UISprite>(Make("Arrow", arrow, side.EndsWith("Right") ? new Vector3(0, -0.25f, 0) : new Vector3(-0.25f, 0, 0)), "spriteName", "IF_Reinforcements_arrow_" + side);
				arrow.SetActive(false);
			}
			GameObject wasDelayed = Make("Was Delayed", go);
			Add<UISprite>(wasDelayed, "spriteName", "IF_Reinforcements_wasDelayed");
			wasDelayed.SetActive(false);
			GameObject isDelayed = Make("Is Delayed", go);
			Add<UISprite>(isDelayed, "spriteName", "IF_Reinforcements_isDelayed");
			isDelayed.SetActive(false);
			Add<ReinforceBriefing>(go, "_tiles", tiles.ToArray(), "_spriteContainer", arrows.transform, "_wasDelayedSprite", wasDelayed,
				"_isDelayedSprite", isDelayed, "_top", top.ToArray(), "_left", left.ToArray(), "_bottom", bottom.ToArray(), "_right", right.ToArray());
			return go;
		}

		static GameObject BuildSupply(GameObject pages)
		{
			GameObject go = Make("Supply", pages);
			string[] names = { "Out of Supply Axis", "Out of Supply Allied", "Isolated Axis", "Isolated Allied", "Lost Strength Axis", "Lost Strength Allied" };
			// One label per name in the listed order, each starting at "0".
			Add<SupplyBriefing>(go, "_supplyLabels", names.Select((n, i) => Text(n, go, "0")).ToArray());
			return go;
		}

		static GameObject BuildFuelChecks(GameObject pages)
		{
			GameObject go = Make("Fuel Checks", pages);
			// Three hidden paper templates sit 100 apart, from y 100 to y -100.
			GameObject[] papers = new GameObject[3];
			for (int i = 0; i < papers.Length; i++)
			{
				papers[i] = Make("Paper " + (i + 1), go, new Vector3(0, 100 - 100 * i, 0));
				Add<UISprite>(papers[i], "spriteName", "IF_FuelCheck_paper");
				Text("Text", papers[i], "");
				papers[i].SetActive(false);
			}
			Add<FuelChecksBriefing>(go, "_papers", papers, "_messages", new[] { "Fuel Checks" });
			return go;
		}

		static GameObject BuildCommandos(GameObject pages)
		{
			GameObject go = Make("Commandos", pages);
			GameObject unselected = Make("Commando Unselected", go);
			// The unselected text comes only from the "Commandos" translation id.
			Add<Translator>(Add<TMPro.TextMeshPro>(unselected).gameObject, "id", "Commandos");
			GameObject selected = Make("Commando Selected", go);
			TMPro.TextMeshPro text = Text("Commando Text", selected, "");
			selected.SetActive(false);
			Add<CommandoBriefing>(go, "_commandoUnselected", unselected, "_commandoSelected", selected, "_commandoText", text);
			return go;
		}

		static GameObject BuildReplacements(GameObject pages)
		{
			GameObject go = Make("Replacements", pages);
			GameObject none = Make("No Replacements", go);
			Text("Text", none, "No replacements");
			GameObject place = Make("Place Replacements", go);
			Text("Text", place, "Place replacements");
			GameObject noPlace = Make("Nothing To Place", go);
			// Three date rows, each a text with four column counters as children, all starting at
			// "0".
			TMPro.TextMeshPro[] dates = new TMPro.TextMeshPro[3];
			for (int i = 0; i < dates.Length; i++)
			{
				dates[i] = Text("Date " + (i + 1), go, "");
				foreach (string column in new[] { "AlliedArmor", "AlliedInf", "AxisArmor", "AxisInf" }) Text(column, dates[i].gameObject, "0");
			}
			Add<ReplacementsBriefing>(go, "_noReplacements", none, "_button", place, "_noButton", noPlace,
				"_alliedPencil", Sprite("Allied Pencil", go, "IF_Pencil"), "_axisPencil", Sprite("Axis Pencil", go, "IF_Pencil"), "_dates", dates);
			return go;
		}

		static GameObject BuildVictoryPoints(GameObject pages)
		{
			GameObject go = Make("Victory Points", pages);
			Text("Title", go, "");
			// The VP key is the label's name less its last 12 characters (" Points Text").
			string[] keys = { "ExitMap", "CrossMeuse", "Eliminated Axis", "Eliminated Allies" };
			// For example, "Eliminated Axis Points Text" less its last 12 characters is
			// "Eliminated Axis", the same key that SaveGameManager passes to GetVPForKey.
			Add<VictoryPointsBriefing>(go, "_vpLabels", keys.Select(k => Text(k + " Points Text", go, "0")).ToArray());
			return go;
		}

		// ---------------------------------------------------------------- calendar, victory, popups, confirm

		static Calendar BuildCalendar(GameObject root)
		{
			GameObject go = Make("Calendar", root, Down);
			// Each calendar holds one sprite per day from first to last inclusive, named by its
			// number, with a hidden "day ended sprite" child. Meuse gets 3 days (16-18), Bulge 13
			// (16-28) and Endgame 5 (24-28).
			Func<string, int, int, CalendarDays> days = (name, first, last) =>
			{
				GameObject c = Make(name, go);
				List<GameObject> list = new List<GameObject>();
				for (int day = first; day <= last; day++)
				{
					GameObject d = Make(day.ToString(), c);
					Add<UISprite>(d, "spriteName", "IF_Calendar_day");
					GameObject mark = Make("day ended sprite", d);
					Add<UISprite>(mark, "spriteName", "IF_Calendar_day_ended");
					mark.SetActive(false);
					list.Add(d);
				}
				// Every calendar starts hidden.
				c.SetActive(false);
				return Add<CalendarDays>(c, "_days", list.ToArray());
			};
			Calendar calendar = Add<Calendar>(go, "_calendarMeuse", days("Calendar Meuse", 16, 18), "_calendarBulge", days("Calendar Bulge", 16, 28),
				"_calendarEndgame", days("Calendar Endgame", 24, 28));
			Button<MenuButton>("Calendar Close Button", go, new Vector3(300, 300, 0), "Close", () => MenuManager.Instance.HideUI());
			return calendar;
		}

		/// <summary>The victory panels MenuManager.ShowVictory looks for ("&lt;Team&gt;Win", "...Lose", "...Draw").</summary>
		static GameObject BuildVictory(GameObject root)
		{
			GameObject go = Make("Victory", root);
			// This makes six panels named team then result, such as "AxisWin" or "AlliedDraw".
			// Each has hidden "Meuse" and "Default" headings, a VP label and sprite, and a day
			// label. All of them start hidden, and so does their parent.
			foreach (string team in new[] { "Axis", "Allied" })
				foreach (string result in new[] { "Win", "Lose", "Draw" })
				{
					GameObject panel = Make(team + result, go);
					Add<UISprite>(panel, "spriteName", "IF_Victory_" + team + result);
					foreach (string head in new[] { "Meuse", "Default" }) Sprite(head, panel, "IF_Victory_" + head).gameObject.SetActive(false);
					Text("VPLabel", panel, "");
					Sprite("VPSprite", panel, "IF_Victory_VP");
					Text("DayLabel", panel, "");
					panel.SetActive(false);
				}
			Button<MenuButton>("Victory Main Menu Button", go, new Vector3(0, -250, 0), "Main Menu", () => MenuManager.Instance.BackToMainMenu(), false);
			go.SetActive(false);
			return go;
		}

		static PopupManager BuildPopupManager(GameObject root)
		{
			GameObject go = Make("Popup", root);
			UISprite widget = Add<UISprite>(go, "spriteName", "IF_Popup");
			widget.alpha = 0f;
			// Popup is a nested type that GetNestedType finds only with NonPublic, so the list is
			// built by reflection: MakeGenericType creates List<Popup>, and the list is then
			// filled through IList.
			Type popupType = typeof(PopupManager).GetNestedType("Popup", System.Reflection.BindingFlags.NonPublic);
			IList popups = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(popupType));
			foreach (KeyValuePair<PopupManager.Type, string> entry in new Dictionary<PopupManager.Type, string>
			{
				{ PopupManager.Type.WrongTile, "This tile can not be activated." },
				{ PopupManager.Type.UnitAlreadyActivated, "This unit has already been activated." },
				{ PopupManager.Type.UnitMayNotMove, "This unit may not move." },
				{ PopupManager.Type.SpaceNotHighlighted, "This space is not highlighted." },
				{ PopupManager.Type.EnemyRiver, "Enemy units across the river." },
				{ PopupManager.Type.AlreadyUsedRiver, "This river crossing has already been used." },
				{ PopupManager.Type.Commando, "Choose an Allied unit for the commando." },
				{ PopupManager.Type.Replacements, "Choose a unit that can take a replacement." },
				{ PopupManager.Type.Breakthrough, "Choose a breakthrough unit or a highlighted tile." },
			})
			{
				// The true argument lets Activator use a non-public parameterless constructor;
				// type and text are then set by name.
				object popup = Activator.CreateInstance(popupType, true);
				Set(popup, "type", entry.Key);
				Set(popup, "text", entry.Value);
				popups.Add(popup);
			}
			// The four popup anchors are made directly under root, not under the popup: the
			// corners at (-400, 300) and (400, -300), the date-time spot at (-400, -250) and the
			// game-mode spot at (0, 300).
			return Add<PopupManager>(go, "_popups", popups, "_decaySpeed", 0.05f, "_delay", 2f, "_widget", widget,
				"_label", Text("Popup Label", go, ""),
				"_upperCorner", Make("Popup Upper Corner", root, new Vector3(-400, 300, 0)).transform,
				"_lowerCorner", Make("Popup Lower Corner", root, new Vector3(400, -300, 0)).transform,
				"_dateTimePopup", Make("Date Time Popup", root, new Vector3(-400, -250, 0)).transform,
				"_gameModePopup", Make("Game Mode Popup", root, new Vector3(0, 300, 0)).transform);
		}

		static void BuildConfirmMessage(GameObject root, GameObject bigSprite, MenuManager menu)
		{
			// Both confirm panels start hidden and are passed to ConfirmMessage paired with their
			// ConfirmType.
			GameObject go = Make("Confirm Message", root);
			ConfirmMessage confirm = Add<ConfirmMessage>(go, "_bigSprite", bigSprite);
			GameObject commit = Make("Confirm Commit", go);
			Text("Text", commit, "Commit with moves left?");
			// Confirming commits through MenuManager just as the Commit button does, and Cancel
			// calls HideConfirm.
			Button<MenuButton>("Confirm Commit Button", commit, new Vector3(-100, -60, 0), "Commit", () => MenuManager.Instance.Commit());
			Button<MenuButton>("Cancel Commit Button", commit, new Vector3(100, -60, 0), "Cancel", confirm.HideConfirm);
			commit.SetActive(false);
			GameObject resign = Make("Confirm Resign", go);
			Text("Text", resign, "Resign?");
			Button<MenuButton>("Confirm Resign Button", resign, new Vector3(-100, -60, 0), "Resign", () => GameManager.Instance.Resign(), false);
			Button<MenuButton>("Cancel Resign Button", resign, new Vector3(100, -60, 0), "Cancel", confirm.HideConfirm);
			resign.SetActive(false);
			Set(confirm, "_confirmPanels", new List<ConfirmMessage.ConfirmPanel>
			{
				new ConfirmMessage.ConfirmPanel { type = ConfirmType.Commit, panel = commit },
				new ConfirmMessage.ConfirmPanel { type = ConfirmType.Resign, panel = resign },
			});
		}

		/// <summary>The replacements counter: "&lt;Team&gt;/&lt;UnitType&gt;/Numbers/{Left,Center,Right} Label" under the shown part.</summary>
		static ReplacementsInterface BuildReplacementsInterface(GameObject root)
		{
			GameObject go = Make("Replacements Counter", root, new Vector3(0, -330, 0));
			GameObject hidden = Make("Replacements Hidden", go);
			GameObject shown = Make("Replacements Shown", go);
			// This builds paths such as "Replacements Shown/Axis/Armour/Numbers/Left Label": 2
			// teams × 2 unit types × 3 labels gives 12 texts. The folder names come from the enum
			// values' ToString, so renaming an enum value renames the path.
			foreach (Team team in new[] { Team.Axis, Team.Allied })
			{
				GameObject t = Make(team.ToString(), shown);
				foreach (UnitType type in new[] { UnitType.Armour, UnitType.Inf })
				{
					GameObject numbers = Make("Numbers", Make(type.ToString(), t));
					foreach (string label in new[] { "Left Label", "Center Label", "Right Label" }) Text(label, numbers, "");
				}
			}
			shown.SetActive(false);
			return Add<ReplacementsInterface>(go, "_toHide", hidden, "_toShow", shown);
		}

		// ---------------------------------------------------------------- combat

		/// <summary>The combat preview (one slot per combat of a turn: a tile's units of the same side move into at most
		/// three enemy tiles; each slot a small panel with its details button "buttonDetails&lt;i&gt;", a big panel with
		/// "Close Details&lt;i&gt;", and a tail to the tile) and the combat panel that plays a battle out.</summary>
		static void BuildCombat(GameObject root, Ui ui)
		{
			// Slot i sits at x -300 + 300i (so -300, 0 and 300) and y 230, and its resolved
			// position uses the same x at y 500.
			const int slots = 3;
			GameObject preview = Make("Combat Preview", root);
			GameObject legend = Make("Combat Legend", preview);
			Add<UISprite>(legend, "spriteName", "IF_CP_legend").alpha = 0f;
			UIWidget[] previews = new UIWidget[slots];
			CombatTail[] tails = new CombatTail[slots];
			UIButton[] buttons = new UIButton[slots];
			Transform[] solvedPositions = new Transform[slots];
			// combatPreview stays null until after the loop. The click lambdas read the variable
			// only when clicked, so they see the finished CombatPreview.
			CombatPreview combatPreview = null;
			GameObject tailContainer = root.transform.Find("Tail Container").gameObject;
			for (int i = 0; i < slots; i++)
			{
				GameObject slot = Make("Combat Preview " + (i + 1), preview, new Vector3(-300 + 300 * i, 230, 0));
				previews[i] = Add<UISprite>(slot, "spriteName", "IF_CP_slot");
				solvedPositions[i] = Make("Combat Position " + (i + 1), preview, new Vector3(-300 + 300 * i, 500, 0)).transform;
				// The "AxisDefends" child holds both the small and the big panel of the slot.
				GameObject sides = Make("AxisDefends", slot);

				GameObject small = Make("small_preview", sides);
				Add<UISprite>(small, "spriteName", "IF_panel_MiniCP_Axis");
				foreach (string team in new[] { "Allied", "Axis" })
				{
					GameObject bonuses = Make(team + "Bonuses", small, new Vector3(team == "Allied" ? -60 : 60, -30, 0));
					// Each side gets seven modifier sprites, named as listed and showing each
					// modifier's "_DOWN" sprite.
					foreach (string mod in new[] { "airpower", "forest", "woods", "town", "city", "artillary", "surprise" }) Sprite(mod, bonuses, "bonus_" + mod + "_DOWN");
				}
				int index = i;
				GameObject details = Make("buttonDetails" + i, small, new Vector3(0, -60, 0));
				Add<UISprite>(details, "spriteName", "IF_CPM_Button_UP");
				Add<BoxCollider>(details, "size", new Vector3(60, 30, 1));
				buttons[i] = Add<UIButton>(details);
				// The button passes its own name, "buttonDetails0" to "buttonDetails2", which is
				// the only slot information the call carries.
				buttons[i].onClick.Add(new EventDelegate(() => combatPreview.ButtonPressed(details.name)));
				CombatTail tail = tails[i] = Add<CombatTail>(Make("Combat Tail " + (i + 1), tailContainer));
				// The tail gets a mesh filter and renderer on its own object under Tail Container,
				// outside the slot.
				Add<MeshFilter>(tail.gameObject);
				Add<MeshRenderer>(tail.gameObject);
				Add<CombatPreviewPanelSmall>(small, "_tail", tail, "_axisStrength", Text("Axis Strength", small, ""), "_alliedStrength", Text("Allied Strength", small, ""));

				GameObject big = Make("big_preview", sides);
				Add<UISprite>(big, "spriteName", "IF_panel_CP_Axis");
				foreach (string team in new[] { "Allied", "Axis" })
				{
					float x = team == "Allied" ? -100 : 100;
					GameObject bonuses = Make(team + "Bonuses", big, new Vector3(x, 0, 0));
					Sprite("legend", bonuses, "IF_CP_Defender_Symbols");
					// Each side's big panel holds a legend plus six "plus", two "defense" and two
					// "minus" sprites with empty sprite names. It also has a Likely Hits bar with
					// limits at x ±100, at y -80 for Allied and y -120 for Axis.
					for (int k = 0; k < 6; k++) Sprite("plus" + k, bonuses, "");
					for (int k = 0; k < 2; k++) Sprite("defense" + k, bonuses, "");
					for (int k = 0; k < 2; k++) Sprite("minus" + k, bonuses, "");
					GameObject hits = Make("Likely Hits " + team, big, new Vector3(0, team == "Allied" ? -80 : -120, 0));
					Make("Left Limit", hits, new Vector3(-100, 0, 0));
					Make("Right Limit", hits, new Vector3(100, 0, 0));
				}
				GameObject bonusesLegend = Make("Bonuses Legend " + (i + 1), big, new Vector3(0, 80, 0));
				Add<UISprite>(bonusesLegend, "spriteName", "IF_CP_icons_button_Axis_UP");
				Add<BoxCollider>(bonusesLegend, "size", new Vector3(40, 40, 1));
				Add<UIButton>(bonusesLegend).onClick.Add(new EventDelegate(() => combatPreview.ShowLegend()));
				GameObject close = Make("Close Details" + i, big, new Vector3(0, -160, 0));
				Add<UISprite>(close, "spriteName", "IF_CPM_Button_UP");
				Add<BoxCollider>(close, "size", new Vector3(60, 30, 1));
				// The close button passes "Close Details" plus the slot index, matching the
				// details button's numbering.
				Add<UIButton>(close).onClick.Add(new EventDelegate(() => combatPreview.HideDetails(close.name)));
				Add<CombatPreviewPanelBig>(big, "_tail", tail, "_bonusesLegend", bonusesLegend,
					"_axisInfStrength", Text("Axis Inf Strength", big, ""), "_axisArmorStrength", Text("Axis Armor Strength", big, ""),
					"_alliedInfStrength", Text("Allied Inf Strength", big, ""), "_alliedArmorStrength", Text("Allied Armor Strength", big, ""));
				big.SetActive(false);
				// The tail is linked to both panels and to a rectangle of corners on each.
				Set(tail, "_smallPreview", small);
				Set(tail, "_bigPreview", big);
				// The half sizes make the small rectangle 160 by 100 and the big one 300 by 360.
				Set(tail, "_smallRectangle", Corners(small, 80, 50));
				Set(tail, "_bigRectangle", Corners(big, 150, 180));
				tail.gameObject.SetActive(false);
				slot.SetActive(false);
			}
			ui.CombatPreview = combatPreview = Add<CombatPreview>(preview, "_legend", legend, "_combatPreviews", previews, "_combatTails", tails,
				"_combatButtons", buttons, "_combatPrev2Pos", Make("Combat Preview 2 Position", preview, new Vector3(300, -100, 0)).transform,
				"_combatPos", solvedPositions);

			// The combat panel is built last because it receives the finished combat preview.
			ui.CombatPanel = BuildCombatPanel(root, combatPreview);
		}

		/// <summary>The four corners of a panel (top left, top right, bottom right, bottom left) a tail starts from.</summary>
		static Transform[] Corners(GameObject panel, float halfWidth, float halfHeight)
		{
			// Corners are numbered clockwise from top left, so halfWidth 80 and halfHeight 50 give
			// Corner 0 (-80, 50), 1 (80, 50), 2 (80, -50) and 3 (-80, -50).
			return new[] { new Vector3(-halfWidth, halfHeight, 0), new Vector3(halfWidth, halfHeight, 0), new Vector3(halfWidth, -halfHeight, 0),
				new Vector3(-halfWidth, -halfHeight, 0) }.Select((p, k) => Make("Corner " + k, panel, p).transform).ToArray();
		}

		/// <summary>The combat panel: the two sides' unit slots (Allied left, Axis right), the defender's terrain icons
		/// "0".."2", the hits-taken counters, the retreat flags, the effect templates the animation copies, and the close
		/// button that applies the result.</summary>
		static CombatPanel BuildCombatPanel(GameObject root, CombatPreview combatPreview)
		{
			GameObject go = Make("Combat Panel", root);
			GameObject panel = Make("Combat Resolution", go);
			UISprite bkg = Add<UISprite>(panel, "spriteName", "IF_panel_combatResolutionAxis");
			// Each side gets three unit slots at its x and at y 100, 0 and -100, named "Allied
			// Unit 1" and so on. The second Select places each sprite and returns it unchanged.
			Func<string, float, UIWidget[]> units = (team, x) => Enumerable.Range(0, 3)
				.Select(k => (UIWidget)Sprite(team + " Unit " + (k + 1), panel, "IF_CR_unit_slot")).Select((w, k) => { w.transform.localPosition = new Vector3(x, 100 - 100 * k, 0); return w; }).ToArray();
			Func<string, float, UIWidget> terrain = (team, x) =>
			{
				UIWidget t = Sprite(team + " Terrain", panel, "IF_CR_terrain");
				t.transform.localPosition = new Vector3(x, -220, 0);
				// The terrain icons "0", "1" and "2" sit at x -60, 0 and 60, each with an empty
				// sprite name.
				for (int k = 0; k < 3; k++) Sprite(k.ToString(), t.gameObject, "").transform.localPosition = new Vector3(-60 + 60 * k, 0, 0);
				return t;
			};
			Func<string, float, TMPro.TextMeshPro> hitsTaken = (team, x) =>
			{
				GameObject counter = Make(team + " Hits Taken", panel, new Vector3(x, 220, 0));
				Add<UISprite>(counter, "spriteName", "IF_CR_hitsTaken");
				return Text(team + " Hits", counter, "0");
			};
			GameObject effects = Make("Combat Effects", go);
			// Each effect template animates at 12 frames per second and carries a CombatAnimation.
			// All templates live under "Combat Effects".
			Func<string, string, GameObject> effect = (name, sprite) =>
			{
				GameObject e = Make(name, effects);
				Add<UISprite>(e, "spriteName", sprite);
				Add<UISpriteAnimation>(e, "framesPerSecond", 12);
				Add<CombatAnimation>(e);
				return e;
			};
			// Each hole has a base sprite and a "top" child, both named by k, and only k 1 and 2
			// are made.
			Func<int, GameObject> hole = k =>
			{
				GameObject h = Make("Hole " + k, effects);
				Add<UISprite>(h, "spriteName", "IF_CR_hole_" + k);
				Sprite("top", h, "IF_CR_hole_" + k + "_top");
				return h;
			};
			GameObject axisRetreat = Sprite("Axis Retreat", panel, "IF_CR_retreat_axis").gameObject;
			GameObject alliedRetreat = Sprite("Allied Retreat", panel, "IF_CR_retreat_allied").gameObject;
			// The button is made without an action because CombatPanel does not exist yet.
			MenuButton close = Button<MenuButton>("Combat Close Button", panel, new Vector3(0, -300, 0), "Close", null);
			CombatPanel combatPanel = Add<CombatPanel>(go, "combatPanel", panel, "bkg", bkg,
				"alliesHitsTaken", hitsTaken("Allied", -200), "axisHitsTaken", hitsTaken("Axis", 200),
				"alliesUnits", units("Allied", -200), "axisUnits", units("Axis", 200),
				"alliesTerrain", terrain("Allied", -200), "axisTerrain", terrain("Axis", 200),
				"deathAni", effect("Death", "IF_CR_death"), "xplode01Ani", effect("Explosion 1", "IF_CR_xplode01"),
				"xplode02Ani", effect("Explosion 2", "IF_CR_xplode02"), "xplode03Ani", effect("Explosion 3", "IF_CR_xplode03"),
				"fireArmour1Ani", effect("Fire Armour 1", "IF_CR_fireArmour1"), "fireArmour2Ani", effect("Fire Armour 2", "IF_CR_fireArmour2"),
				"fireInf1Ani", effect("Fire Inf 1", "IF_CR_fireInf1"), "fireInf2Ani", effect("Fire Inf 2", "IF_CR_fireInf2"),
				"axisRetreat", axisRetreat, "alliedRetreat", alliedRetreat, "holesFx", new[] { hole(1), hole(2) },
				"_closeButton", close, "_closeText", close.transform.Find("Label").GetComponent<TMPro.TextMeshPro>(),
				"_combatPreview", combatPreview);
			// CloseCombatPlay can be attached only once the component exists.
			close.onClick.Add(new EventDelegate(combatPanel.CloseCombatPlay));
			// This runs after the templates are handed to CombatPanel, so every effect and hole
			// under Combat Effects starts inactive.
			foreach (Transform e in effects.transform) e.gameObject.SetActive(false);
			axisRetreat.SetActive(false);
			alliedRetreat.SetActive(false);
			panel.SetActive(false);
			return combatPanel;
		}


		/// <summary>The online tournament's clock: IngameClock counts the player's time down (Timer) and ends the game
		/// when it runs out; outside a tournament game it removes its sprite and itself.</summary>
		static void BuildClock(GameObject root)
		{
			// The clock sits in the top-right corner, opposite the menu button.
			GameObject clock = Make("Tournament Clock", root, new Vector3(400, 330, 0));
			Add<UISprite>(clock, "spriteName", "IF_Clock");
			GameObject time = Make("Clock Time", clock);
			Add<Timer>(time);
			Add<TMPro.TextMeshPro>(time);
			// IngameClock shares the time child with Timer and the text, and receives the parent
			// sprite object as _clockSprite.
			Add<IngameClock>(time, "_clockSprite", clock);
		}
	}
}
