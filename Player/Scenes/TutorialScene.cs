/*
 * Builds the tutorial scene on top of the battle scene's base (main camera, map and a managers
 * object), then adds tutorial managers and a "UI Root" with its own orthographic UI camera that
 * holds the HUD. TutorialMenu is created before any button, because each button takes one of its
 * methods as the click action. The menu's private references are filled with Set once each piece
 * exists. Panels from the shared battle builders keep their layout, but their click handlers are
 * replaced through RewireForTutorial. Activation comes last, after every reference has been
 * assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Start.SceneKit;

namespace Start
{
	/// <summary>
	/// The "tutorial" scene: the battle map (BattleScene's builder), the units and steps of the TutorialDescription
	/// (placed and run by TutorialManager, with TutorialTimeline), and the tutorial HUD under "UI Root": TutorialMenu
	/// with its commit button, side menu (TutorialMenuPanel), turn indicator, briefing, calendar, popups, pass popup,
	/// prefab anchors and the combat panel driven by TutorialCombatManager. The battle scene's panel builders are reused
	/// (the part of BattleScene below); their buttons are wired to TutorialMenu here instead of MenuManager.
	/// </summary>
	public static class TutorialScene
	{
		public static void Build()
		{
			BattleScene.BuildTutorial();
		}
	}

	public static partial class BattleScene
	{
		internal static void BuildTutorial()
		{
			Camera mainCamera;
			GameObject map;
			List<GameObject> kept = new List<GameObject>();
			// BuildBase returns the managers object and fills mainCamera, map and the kept list.
			// The kept objects are switched on only at the end, after all the tutorial wiring.
			GameObject managers = BuildBase(out mainCamera, kept, out map);
			Add<TutorialTimeline>(Make("Tutorial Timeline", managers));
			Add<CameraScript>(Make("Camera Script", managers));
			// Only the object is made here. Its TutorialManager component is added at the end,
			// once the menu, indicator, commit button and panel container it is given all exist.
			GameObject tutorialManager = Make("Tutorial Manager", managers);

			GameObject root = Make("UI Root");
			GameObject uiCamera = Make("UI Camera", root);
			// An orthographic size of 384 is half the visible height, 768 units in all, so HUD
			// positions such as y = 330 or y = -330 stay inside the view.
			Camera camera = Add<Camera>(uiCamera, "orthographicSize", 384f);
			Add<UICamera>(uiCamera);
			Add<InputManager>(Make("Input Manager", managers), "guiCamera", camera);
			TutorialMenu menu = Add<TutorialMenu>(root, "_transitionTime", 0.5f, "_UICamera", camera);
			GameObject html = BuildHtmlViewer(mainCamera.gameObject).gameObject;

			GameObject bigSprite = Make("Big Sprite", root);
			Add<UISprite>(bigSprite, "spriteName", "IF_Big_Sprite");
			bigSprite.SetActive(false);
			Make("Tail Container", root);
			GameObject panels = Make("Tutorial Panels", root, new Vector3(0, 250, 0));

			GameObject commitPanel = Make("Commit Panel", root, new Vector3(400, -330, 0));
			MenuButton commit = Button<MenuButton>("Commit Button", commitPanel, new Vector3(0, -20, 0), "Commit", menu.Commit);
			Set(menu, "_commitManager", Add<TutorialCommit>(commitPanel, "_button", commit));

			Button<MenuButton>("Menu Button", root, new Vector3(-450, 330, 0), "Menu", menu.MenuTransition);
			GameObject left = Make("Menu Left", root, new Vector3(-700, 0, 0));
			GameObject right = Make("Menu Right", root, new Vector3(-400, 0, 0));
			GameObject menuPanel = Make("Menu Panel", root, left.transform.localPosition);
			// The buttons sit 60 units apart, from y = 200 for Briefing down to y = -160 for Main
			// Menu. Settings, Supply, Review and Resign are given a null action.
			Add<TutorialMenuPanel>(menuPanel,
				"_briefingButton", Button<MenuButton>("Briefing Button", menuPanel, new Vector3(0, 200, 0), "Briefing", menu.ShowDailyBriefing),
				"_settingsButton", Button<MenuButton>("Settings Button", menuPanel, new Vector3(0, 140, 0), "Settings", null),
				"_calendarButton", Button<MenuButton>("Calendar Button", menuPanel, new Vector3(0, 80, 0), "Calendar", menu.ShowCalendar),
				"_supplyButton", Button<MenuButton>("Supply Map Button", menuPanel, new Vector3(0, 20, 0), "Supply", null),
				"_reviewButton", Button<MenuButton>("Review Button", menuPanel, new Vector3(0, -40, 0), "Review", null),
				"_resignButton", Button<MenuButton>("Resign Button", menuPanel, new Vector3(0, -100, 0), "Resign", null),
				"_mainMenuButton", Button<MenuButton>("Main Menu Button", menuPanel, new Vector3(0, -160, 0), "Main Menu", menu.BackToMainMenu));
			menuPanel.SetActive(false);

			TurnIndicator indicator = BuildTurnIndicator(root);
			RewireForTutorial(Get<MenuButton>(indicator, "_continueButton"), menu.Continue);

			DailyBriefing briefing = BuildDailyBriefing(root, html.GetComponent<HtmlViewer>());
			// This path must match the hierarchy that BuildDailyBriefing produces. If any name on
			// it changes, Find returns null and GetComponent throws here.
			UIButton close = briefing.transform.Find("bkg/Menu Panel/Menu/Close Button").GetComponent<UIButton>();
			// The tutorial's briefing hears its close button (TutorialSelect), then hides.
			RewireForTutorial(close, () => { briefing.ButtonTouched(close); menu.HideDailyBriefing(); });

			Calendar calendar = BuildCalendar(root);
			RewireForTutorial(calendar.transform.Find("Calendar Close Button").GetComponent<UIButton>(), menu.HideCalendar);

			PopupManager popups = BuildPopupManager(root);
			AddTutorialPopup(popups, PopupManager.Type.TutorialFollow, "Please follow the tutorial's instructions.");

			GameObject pass = Make("Pass Popup", root, new Vector3(0, 200, 0));
			Add<TMPro.TextMeshPro>(pass, "color", new Color(1, 1, 1, 0));

			Set(menu, "_bigSprite", bigSprite);
			Set(menu, "_turnIndicator", indicator);
			Set(menu, "_dailyBriefing", briefing);
			Set(menu, "_menuLeft", left.transform);
			Set(menu, "_menuRight", right.transform);
			Set(menu, "_menuPanel", menuPanel);
			Set(menu, "_calendar", calendar.gameObject);
			Set(menu, "_prefabAnchors", BuildTutorialAnchors(root));
			Set(menu, "_popupManager", popups);
			Set(menu, "_passPopup", Add<PassPopup>(pass, "_decaySpeed", 5, "_delayTime", 1.5f));

			Ui ui = new Ui();
			// BuildCombat fills the Ui holder, so CombatPanel can only be read after this call.
			BuildCombat(root, ui);
			Add<TutorialCombatManager>(Make("Tutorial Combat Manager", managers), "combatPanel", ui.CombatPanel);
			Add<TutorialManager>(tutorialManager, "_tutorialMenu", menu, "_UICamera", camera, "_turnIndicator", indicator, "_commitButton", commit.transform,
				"_panelContainer", panels.transform);

			foreach (GameObject go in kept) go.SetActive(true);
			Activate(mainCamera.gameObject, map, managers, root, html);
		}

		static void RewireForTutorial(UIButton button, Action action)
		{
			// Clearing first drops the handler the shared builder attached, so a click runs only
			// the tutorial action rather than both.
			button.onClick.Clear();
			button.onClick.Add(new EventDelegate(() => action()));
		}

		static void AddTutorialPopup(PopupManager popups, PopupManager.Type type, string text)
		{
			// Popup is a non-public nested type and is found by name. If it is renamed,
			// GetNestedType gives null and CreateInstance throws ArgumentNullException.
			Type popupType = typeof(PopupManager).GetNestedType("Popup", System.Reflection.BindingFlags.NonPublic);
			object popup = Activator.CreateInstance(popupType, true);
			Set(popup, "type", type);
			Set(popup, "text", text);
			// The entry is appended to PopupManager's private _popups list through IList, because
			// its element type cannot be named here.
			Get<IList>(popups, "_popups").Add(popup);
		}

		/// <summary>Where TutorialMenu.SetAnchors puts a step's panel: the top, centre or bottom of the UI root.</summary>
		static PrefabAnchors BuildTutorialAnchors(GameObject root)
		{
			Type fullType = typeof(PrefabAnchors).GetNestedType("FullAnchor", System.Reflection.BindingFlags.NonPublic);
			Type anchorType = typeof(PrefabAnchors).GetNestedType("Anchor", System.Reflection.BindingFlags.NonPublic);
			Type sideType = typeof(PrefabAnchors).GetNestedType("Type", System.Reflection.BindingFlags.NonPublic);
			Func<string, float, object> anchor = (side, value) =>
			{
				object a = Activator.CreateInstance(anchorType, true);
				Set(a, "type", Enum.Parse(sideType, side));
				Set(a, "value", value);
				return a;
			};
			Array anchors = Array.CreateInstance(fullType, 3);
			string[] vertical = { "Top", "Center", "Bottom" };
			for (int i = 0; i < 3; i++)
			{
				object full = Activator.CreateInstance(fullType, true);
				// The loop index is cast to PrefabPlacement, so enum values 0, 1 and 2 are paired
				// with Top, Center and Bottom in that order. Each layout spans 200 units either
				// side of the centre, 400 units wide.
				Set(full, "placement", (PrefabAnchors.PrefabPlacement)i);
				Set(full, "objectName", "UI Root");
				Set(full, "leftAnchor", anchor("Center", -200));
				Set(full, "rightAnchor", anchor("Center", 200));
				// Bottom is 100 * i - 150 and top is 100 * i - 50, so each band is 100 units tall.
				// For i = 0 the band runs from -150 to -50 from Top, for i = 1 from -50 to 50 from
				// Center, and for i = 2 from 50 to 150 from Bottom.
				Set(full, "bottomAnchor", anchor(vertical[i], 100 * i - 150));
				Set(full, "topAnchor", anchor(vertical[i], 100 * i - 50));
				anchors.SetValue(full, i);
			}
			return Add<PrefabAnchors>(Make("Prefab Anchors", root), "_anchors", anchors);
		}
	}
}
