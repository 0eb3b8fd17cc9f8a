using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Start.SceneKit;

namespace Start
{
	/// <summary>
	/// The "test1" scene: the battle. The small map of Player/Scenes/BattleMap.cs (tiles on layer 8, named as the
	/// tile table names them), the game's managers (GameManager, StateStack, Scenario, Timeline, Players, UndoSystem,
	/// VPManager, UnitPlacementInfo, UnitDisplacement, MapStatus, InputManager, AIManager, CameraScript, VictoryManager,
	/// CombatManager), a main camera over the map, and the HUD and panels the flow reaches (BattleSceneUI.cs).
	/// Objects are made inactive, their fields set, then activated in order: the map first (AIBrain reads its tiles in
	/// AIManager.Awake), and Timeline and GameManager before Scenario, whose Start begins the game.
	/// </summary>
	public static partial class BattleScene
	{
		public static void Build()
		{
			Camera mainCamera;
			GameObject map;
			List<GameObject> kept = new List<GameObject>();
			GameObject managers = BuildBase(out mainCamera, kept, out map);
			if (SaveGameManager.Instance == null)
			{
				GameObject saves = Make("Save Game Manager");
				Add<SaveGameManager>(saves);
				kept.Add(saves);
			}
			Add<UndoSystem>(Make("Undo System", managers));
			Add<VPManager>(Make("VP Manager", managers));
			Add<Timeline>(Make("Timeline", managers));
			Add<UnitPlacementInfo>(Make("Unit Placement Info", managers), "elementsUnits", new List<UnitPlacementInfo.TileWithUnits>());
			Add<UnitDisplacement>(Make("Unit Displacement", managers));
			Add<MapStatus>(Make("Map Status", managers));
			Add<AIManager>(Make("AI Manager", managers));
			Add<CameraScript>(Make("Camera Script", managers));
			Add<VictoryManager>(Make("Victory Manager", managers));
			GameObject gameManager = Make("Game Manager", managers);
			GameManager game = Add<GameManager>(gameManager);

			Ui ui = BuildUi(mainCamera.gameObject);
			Set(game, "_combatPreview", ui.CombatPreview);
			Add<InputManager>(Make("Input Manager", managers), "guiCamera", ui.Camera);
			Add<CombatManager>(Make("Combat Manager", managers), "combatPanel", ui.CombatPanel);
			// Last: Scenario.Start starts the game (GameManager.BeginBriefing).
			Add<Scenario>(Make("Scenario", managers));
			BuildOnline(ui.Root);

			foreach (GameObject go in kept) go.SetActive(true);
			Activate(mainCamera.gameObject, map, managers, ui.Root, ui.HtmlViewer);
		}

		/// <summary>What the battle and the tutorial start with: the main camera, the sound manager (kept from the main
		/// menu by DontDestroyOnLoad; made here when the scene is loaded straight away), the map, and the managers' root
		/// with StateStack and Players.</summary>
		static GameObject BuildBase(out Camera mainCamera, List<GameObject> kept, out GameObject map)
		{
			mainCamera = MainCamera("Main Camera", new Vector3(0, 0, -10), 600);
			if (SoundManager.Instance == null) kept.Add(BuildSoundManager());
			map = BuildMap();
			GameObject managers = Make("Managers");
			Add<StateStack>(Make("State Stack", managers));
			Add<Players>(Make("Players", managers));
			return managers;
		}

		// ---------------------------------------------------------------- the map

		/// <summary>The map's tile objects by name (a tile's name is its identity).</summary>
		static GameObject BuildMap()
		{
			GameObject map = Make("Game Map");
			Add<MapInterdictions>(map);
			SupplyMap supply = Add<SupplyMap>(map);
			GameObject tilesRoot = Make("Tiles", map);
			Dictionary<string, Tile> tiles = new Dictionary<string, Tile>();
			List<GameObject> exitSprites = new List<GameObject>();
			foreach (BattleMap.TileInfo info in BattleMap.Tiles)
			{
				GameObject go = Make(info.Name, tilesRoot, new Vector3(info.X, info.Y, 0));
				go.layer = 8;
				MeshRenderer overlay = Add<MeshRenderer>(go);
				overlay.sharedMaterial = new Material(Shader.Find("Tile Overlay"));
				overlay.enabled = false;
				Add<BoxCollider>(go, "size", new Vector3(BattleMap.TileSize, BattleMap.TileSize, 1));
				GameObject sphere = Make("sphere", go);
				List<Tile.TileProperty> properties = info.Properties.Select(p => (Tile.TileProperty)Enum.Parse(typeof(Tile.TileProperty), p)).ToList();
				tiles[info.Name] = Add<Tile>(go, "_sphere", sphere, "_combatProperties", properties, "_dayVP", info.DayVP,
					"_strengthDayVP", info.StrengthDayVP, "_unitXDisplacementFactor", BattleMap.UnitXDisplacementFactor,
					"_team", (Team)Enum.Parse(typeof(Team), info.Team), "_myNeighbours", new List<TileNeighbour>());
				if (BattleMap.ExitSpriteTiles.Contains(info.Name))
				{
					// Shown by GameMap.Select for an Axis unit that can reach "<tile> Exit Tile"; GameManager raycasts layer 12.
					GameObject exit = Make("Axis Exit", go, new Vector3(-50, 0, -3));
					exit.layer = 12;
					Add<tk2dSprite>(exit);
					Add<BoxCollider>(exit, "size", new Vector3(40, 40, 1));
					exit.SetActive(false);
					exitSprites.Add(exit);
				}
			}
			foreach (BattleMap.Link link in BattleMap.Links)
				tiles[link.A].SetNeighbour(new TileNeighbour(tiles[link.B], (EdgeType)Enum.Parse(typeof(EdgeType), link.Edge)));

			GameObject vp = Make("VP Container", map);
			vp.SetActive(false);

			Func<string[], List<Tile>> list = names => names.Select(n => tiles[n]).ToList();
			Add<GameMap>(map, "_tilesGameObject", tilesRoot,
				"_tiles", BattleMap.Tiles.Select(t => tiles[t.Name]).ToArray(),
				"_adjacentToMeuse", list(BattleMap.AdjacentToMeuse),
				"_crossMeuse", list(BattleMap.CrossMeuse),
				"_axisStarting", list(BattleMap.AxisStarting),
				"_highlightedTiles", new List<Tile>(),
				"_reachableTiles", new Tile[0],
				"_allUnits", new List<Unit>(),
				"_exitSprites", exitSprites.ToArray(),
				"_vpContainer", vp,
				"_supplyMap", supply);
			return map;
		}

		// Objects made here sit at their parent's origin unless placed (a new child keeps its world position when parented).
		static GameObject Make(string name) { return SceneKit.Make(name); }
		static GameObject Make(string name, GameObject parent) { return SceneKit.Make(name, parent, Vector3.zero); }
		static GameObject Make(string name, GameObject parent, Vector3 localPosition) { return SceneKit.Make(name, parent, localPosition); }

		// ---------------------------------------------------------------- sound

		/// <summary>SoundManager with one placeholder clip for every sound type (it keeps itself across scenes).</summary>
		static GameObject BuildSoundManager()
		{
			GameObject go = Make("Sound Manager");
			Type soundType = typeof(SoundManager).GetNestedType("Sound", System.Reflection.BindingFlags.NonPublic);
			IList sounds = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(soundType));
			foreach (SoundManager.SoundType type in Enum.GetValues(typeof(SoundManager.SoundType)))
			{
				object sound = Activator.CreateInstance(soundType, true);
				Set(sound, "soundType", type);
				Set(sound, "clip", Clip(type.ToString(), 1f));
				sounds.Add(sound);
			}
			Add<SoundManager>(go, "_sounds", sounds, "_incidentalBattles", new[] { Clip("Incidental Battle", 6f) },
				"ambientSounds", new[] { Clip("Ambient", 30f) }, "gameSceneBackgroundSound", Clip("Battle Background", 60f));
			return go;
		}

		static AudioClip Clip(string name, float length)
		{
			AudioClip clip = Placeholder<AudioClip>(name);
			clip.length = length;
			return clip;
		}
	}
}
