using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using EasyJSON;
using SimpleJSON;

[AdvancedInspector.AdvancedInspector]
public class SaveGameManager : MonoBehaviour {
    private static SaveGameManager _instance;
    public bool iosPlayedVideo = false;
    private List<SaveGame> _coSavedGames;
    private List<SaveGame> _ftfSavedGames;
    private SaveGame _onlineSaveGame;
    public static SaveGameManager Instance {
        get { return _instance; }
    }
    void Awake() {
        if (_instance == null) {
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

            _instance = this;

            Load();

            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }
    void Start () {
	}
    void OnDestroy() {
        if (_instance == this)
            _instance = null;
    }
    
    public List<SaveGame> GetSavedGames(string mode) {
        return new List<SaveGame>(mode == "ComputerOpponent" ? _coSavedGames : _ftfSavedGames);
    }
    public SaveGame GetSaveGame(string mode, string slot) {
        return GetSavedGames(mode).Where(obj => obj.saveSlot == slot).FirstOrDefault();
    }
    string COFilePath {
        get { return Application.persistentDataPath + "/save/ComputerOpponent.gd"; }
    }
    string FTFFilePath {
        get { return Application.persistentDataPath  + "/save/FaceToFace.gd"; }
    }
    string SavedGamesPath {
        get { return Application.persistentDataPath + "/save"; }
    }

    public SaveGame GetSaveGame() {
        return GetSaveGame(PlayerPrefs.GetString("GameMode"), PlayerPrefs.GetString("SaveSlot"));
    }

    void Load() {
        _coSavedGames = new List<SaveGame>();
        if (File.Exists(COFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(COFilePath, FileMode.Open);
            // Closed even when the file can't be read, so a later save can still write it.
            try {
                _coSavedGames = (List<SaveGame>)bf.Deserialize(file);
            } finally {
                file.Close();
            }
        }

        _ftfSavedGames = new List<SaveGame>();
        if (File.Exists(FTFFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(FTFFilePath, FileMode.Open);
            // Closed even when the file can't be read, so a later save can still write it.
            try {
                _ftfSavedGames = (List<SaveGame>)bf.Deserialize(file);
            } finally {
                file.Close();
            }
        }
    }

    public void Save(string gameMode, string saveSlot = "") {
        Debug.Log("SaveGame(" + gameMode + ", " + saveSlot + ")");

        if (saveSlot == "autosave") {
            UserPrefs.SetInt("autosave_" + gameMode, 1);
        }
        
        if (!Directory.Exists(SavedGamesPath)) {
            Directory.CreateDirectory(SavedGamesPath);
        }
        
        SaveGame savedGame = new SaveGame();
        savedGame.saveSlot = saveSlot;
        savedGame.okwIndex = Scenario.Instance.okwIndex;
        savedGame.currentDay = Timeline.Instance.CurrentDay;
        savedGame.currentTime = Timeline.Instance.CurrentTime;
        savedGame.team = Players.Instance.CurrentPlayer.Team;
        savedGame.scenarioName = Scenario.Instance.ScenarioName;
        savedGame.numberOfCommits = GameManager.Instance.NumberOfCommits;
        savedGame.numberOfPasses = GameManager.Instance.Passes;
        savedGame.britishReleased = GameManager.Instance.britishReleased;
        savedGame.addedReinforcements = GameManager.Instance.addedReinforcements;
        savedGame.hadFuelShortage = GameManager.Instance.hadFuelShortage;
        savedGame.axisHadBriefing = Players.Instance.AxisPlayer.HadBriefing;
        savedGame.alliesHadBriefing = Players.Instance.AlliedPlayer.HadBriefing;
        savedGame.axisAddedReplacements = Players.Instance.AxisPlayer.AddedReplacements;
        savedGame.alliesAddedReplacements = Players.Instance.AlliedPlayer.AddedReplacements;
        savedGame.hadSupplyCheck = GameManager.Instance.hadSupplyCheck;
        savedGame.hadCommando = GameManager.Instance.hadCommando;
        savedGame.commandoDay = Timeline.Instance.CommandoDay;

        savedGame.commandoUnit = GameManager.Instance.selectedCommandoString;
        savedGame.fuelShortages = new List<string>(GameManager.Instance.FuelShortages);

        if (gameMode == "ComputerOpponent") {
            savedGame.aiTeam = PlayerPrefs.GetString("AITeam");
            savedGame.aiAgent = PlayerPrefs.GetString("AIAgent");
        }

        foreach (Tile tile in GameMap.Instance.Tiles) {
            savedGame.TileHasTeam(tile, tile.Team);
        }

        foreach (Unit unit in GameMap.Instance.AllUnits) {
            savedGame.AddUnit(unit);
        }

        UnitDisplacement unitDisplacement = GameObject.FindObjectOfType<UnitDisplacement>();
        foreach (ScenarioDescription.Reinforcement reinforcement in unitDisplacement.DelayedUnits) {
            savedGame.AddDelayedUnit(reinforcement);
        }
            // Last move date
      savedGame.lastMove = DateTime.Now.ToString();
      
        if (Scenario.Instance.HasVictoryPoints()) {
            savedGame.alliedVP = VPManager.Instance.AlliedVP;
            savedGame.axisVP = VPManager.Instance.AxisVP;
            savedGame.exitMapPoints = VPManager.Instance.GetVPForKey("ExitMap");
            savedGame.crossMeusePoints = VPManager.Instance.GetVPForKey("CrossMeuse");
            savedGame.eliminatedAxisStrength = VPManager.Instance.GetVPForKey("Eliminated Axis");
            savedGame.eliminatedAlliedStrength = VPManager.Instance.GetVPForKey("Eliminated Allies");
            foreach (var tileObjectiveVP in VPManager.Instance.TileObjectives) {
                savedGame.AddTileObjective(tileObjectiveVP.first, tileObjectiveVP.second);
            }
        }

        savedGame.turnIndicatorTurns = new List<Pair<Team, float>>(MenuManager.Instance.TurnIndicatorTurns);
        
        if (gameMode == "Online") {
            string data = Serializer.Serialize<SaveGame>(savedGame, false);
		    PlayerPrefs.SetString("OnlineJSON", data);
        } else {

            List<SaveGame> savedGames = (gameMode == "ComputerOpponent") ? _coSavedGames : _ftfSavedGames;
            savedGames.RemoveAll(obj => obj.saveSlot == savedGame.saveSlot);
            savedGames.Add(savedGame);

            string filePath = (gameMode == "ComputerOpponent") ? COFilePath : FTFFilePath;
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(filePath);
            bf.Serialize(file, savedGames);
            file.Close();

            // Refresh Load Slots
            GameObject.FindObjectOfType<SavePanel>().LoadSaveSlots(gameMode);
        }
    }

    public void LoadJson(string data, string user, int gameID) { 
        
        JSONNode node = SimpleJSON.JSON.Parse(data);

        SaveGame savedGame =  Serializer.Deserialize<SaveGame>(node["OnlineJSON"].Value);
        savedGame.newMessage = node["messageSent"].Value;
        savedGame.commands.Clear();
        // do the commands
        int numberOfCommands = node["numberOfCommands"].AsInt;
        for(int i =0;i<numberOfCommands;i++) {           
            savedGame.commands.Add(node["commands"]["command" + i.ToString()].Value);            
        }
        savedGame.randomSeed = node["randomSeed"].AsInt;

        _onlineSaveGame = savedGame;
    }
    public string GetJson() {
        JSONClass node = new JSONClass();

        node["OnlineJSON"] = PlayerPrefs.GetString("OnlineJSON");
        ChatPanel chatPanel = GameObject.FindObjectOfType<ChatPanel>();
        node["messageSent"] = chatPanel.messageSent;
        List<string> commands = new List<string>(GameObject.FindObjectOfType<CommandGenerator>().Commands);
        node["numberOfCommands"].AsInt = commands.Count;
        for (int i = 0; i < commands.Count; i++) {
            node["commands"]["command" + i.ToString()] = commands[i];        
        }
        node["randomSeed"].AsInt = PlayerPrefs.GetInt("randomSeed");

        return node.ToString();
    }


    public ScenarioDescription.Reinforcement[] DelayedUnits(SaveGame saveGame) {
        if (saveGame == null || saveGame.delayedUnits == null || saveGame.delayedUnits.Count == 0)
            return null;

        List<ScenarioDescription.Reinforcement> reinforcements = new List<ScenarioDescription.Reinforcement>();
		foreach (SaveGame.SavedUnit savedUnit in saveGame.delayedUnits) {
			ScenarioDescription.Reinforcement reinforcement = new ScenarioDescription.Reinforcement();
			reinforcement.name = savedUnit.unitName;
			reinforcement.team = savedUnit.team;
			reinforcement.strength = savedUnit.totalStrength;
			reinforcement.tile = savedUnit.tile;
			reinforcement.day = Timeline.Instance.CurrentDay;
        reinforcements.Add(reinforcement);
		}

        return reinforcements.ToArray();
    }
    public Unit[] Units(SaveGame saveGame) {
        if (saveGame == null)
            return null;

        List<Unit> units = new List<Unit>();

        foreach (SaveGame.SavedUnit savedUnit in saveGame.savedUnits) {
            Unit unit = ((GameObject) Instantiate(Resources.Load("Units/" + savedUnit.unitName))).GetComponent<Unit>();
            unit.TotalStrength = savedUnit.totalStrength;
            unit.Team = savedUnit.team;
            
            unit.Tile = GameMap.Instance.NameToTile(savedUnit.tile);

            if (savedUnit.outOfSupplyDays > 0) {
                unit.OutOfSupplyDays = savedUnit.outOfSupplyDays;
            } else if (savedUnit.hasFinishedActivation) {
                unit.Activate(true);
                unit.FinishActivation();
            }
            
            units.Add(unit);
        }

        return units.ToArray();
    }
    public Pair<Tile, Team>[] TilesTeams(SaveGame saveGame) {
        if (saveGame == null)
            return null;

        List<Pair<Tile, Team>> tileTeams = new List<Pair<Tile, Team>>();

        foreach (Pair<string, Team> tileTeam in saveGame.tileTeams) {
            Tile tile = GameMap.Instance.NameToTile(tileTeam.first);
            if (tile == null) {
#if UNITY_EDITOR
                Debug.Log("Save game mismatch? Cannot find map tile " + tileTeam.first);
#endif
                continue;
            }
            tileTeams.Add(new Pair<Tile, Team>(tile, tileTeam.second));
        }

        return tileTeams.ToArray();
    }
    public Pair<Tile, int>[] TilesObjectives(SaveGame saveGame) {
        if (saveGame == null)
            return null;
        
        List<Pair<Tile, int>> tileObjectives = new List<Pair<Tile, int>>();

        if (saveGame.tileObjectives != null && saveGame.tileObjectives.Count > 0) {
            foreach (Pair<string, int> tileObjective in saveGame.tileObjectives) {
                Tile tile = GameMap.Instance.NameToTile(tileObjective.first);
                if (tile == null) {
#if UNITY_EDITOR
                    Debug.Log("Save game mismatch? Cannot find map tile " + tileObjective.first);
#endif
                    continue;
                }
                tileObjectives.Add(new Pair<Tile, int>(tile, tileObjective.second));
            }
        }

        return tileObjectives.ToArray();
    }
    public SaveGame GetOnlineSaveGame() {
        return _onlineSaveGame;
    }
}
