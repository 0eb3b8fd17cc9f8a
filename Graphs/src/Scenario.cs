/*
 * Loads the scenario asset named by the "scenario" player preference and gives the rest of the
 * game its days, victory-point thresholds and reinforcements through one static instance. Awake
 * must run before Start and before any query, because every accessor reads the loaded asset. Start
 * sets tile ownership for one named scenario and then begins the briefing. GetReinforcements turns
 * a day's reinforcement entries, plus optionally the next OKW reserve and any delayed units, into
 * instantiated Unit objects placed on named tiles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Scenario : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only while it still points to this object; a
    /// second instance logs an error but still loads the asset.
    /// </summary>
    private static Scenario _instance;
    int _startingDay;
    int _endingDay;

    ScenarioDescription scenarioInfo;
    /// <summary>
    /// Index of the next entry in the scenario's OKW list that GetOkw hands out; nothing in this
    /// class ever lowers it.
    /// </summary>
    public int okwIndex = 0;

    public static Scenario Instance {
        get { return _instance; }
    }
    public int StartingDay {
        get { return _startingDay; }
    }
    public int EndingDay {
        get { return _endingDay; }
    }

    void Awake() {
        if (_instance != null) {
            Debug.LogError(name + ": error: already initialized");
        }
        else {
            _instance = this;
        }
        // If the asset is not found, the starting and ending days keep their default of 0.
        scenarioInfo = Resources.Load("Scenarios/" + PlayerPrefs.GetString("scenario")) as ScenarioDescription;
        if (scenarioInfo != null) {
            _startingDay = scenarioInfo.startingDay;
            _endingDay = scenarioInfo.endingDay;
        }
    }
    void OnDestroy() {
        if (_instance == this)
            _instance = null;
    }

    void Start() {
        if (ScenarioName == "The Endgame") {
            // Every non-supply tile becomes Allied first, and then the listed names are set to
            // Axis, so the listed tiles end up Axis; names that match no tile are skipped.
            foreach (Tile tile in GameMap.Instance.Tiles) {
                if (!tile.IsSupplyTile)
                    tile.SetTeam(Team.Allied);
            }
            foreach (string tileName in scenarioInfo.AxisTiles) {
                Tile tile = GameMap.Instance.NameToTile(tileName);
                if (tile != null)
                    tile.SetTeam(Team.Axis);
            }
        }
        GameManager.Instance.BeginBriefing();
    }

    public string ScenarioName {
        get { return PlayerPrefs.GetString("scenario"); }
    }
    public Team GetStartingTeam(int day) {
        return scenarioInfo.GetStartingTeam(day);
    }
    public int VPToWin(Team team, int day = -1) {
        // A day of -1 means the timeline's current day is used.
        if (day == -1)
            day = Timeline.Instance.CurrentDay;
        return scenarioInfo.VPToWin(team, day);
    }
    public int GetSurpriseAttackDuration() {
        return scenarioInfo.surpriseAttackDuration;
    }
    public bool HasVictoryPoints() {
        return scenarioInfo.hasVictoryPoints;
    }

    public ScenarioDescription.Reinforcement GetOkw() {
        ScenarioDescription.OKWReserve[] okws = scenarioInfo.GetOkws();
        if (okwIndex >= okws.Length)
            return null;
        ScenarioDescription.OKWReserve okw = okws[this.okwIndex];
        // Each call uses up one reserve, so with two reserves the third call returns null.
        okwIndex++;
        
        return new ScenarioDescription.Reinforcement(okw, Timeline.Instance.CurrentDay);
    }

    public List<Unit> GetReinforcements(int day, bool releaseOkw = false) {
        List<ScenarioDescription.Reinforcement> currentReinforcements = scenarioInfo.GetReinforcements(day).ToList();

        if (releaseOkw) {
            ScenarioDescription.Reinforcement okw = GetOkw();
            if (okw != null)
                currentReinforcements.Add(okw);
        }

        // On the starting day no delayed units are added and no displacement runs.
        if (day != _startingDay) {
            UnitDisplacement unitDisplacement = GameObject.FindObjectOfType<UnitDisplacement>();
            currentReinforcements.AddRange(unitDisplacement.DelayedUnits);
            unitDisplacement.Displacement(currentReinforcements);
        }

        List<Unit> units = new List<Unit>();
        foreach (ScenarioDescription.Reinforcement reinforcement in currentReinforcements) {
            Unit unit = ((GameObject) Instantiate(Resources.Load("Units/" + reinforcement.name))).GetComponent<Unit>();
            if (unit == null) {
            	Debug.LogError("unit is null");
            }
            Tile tile = GameMap.Instance.NameToTile(reinforcement.tile);
            unit.Team = reinforcement.team;
            unit.Tile = tile;
            // A strength of 0 keeps the prefab's own total strength.
            if (reinforcement.strength != 0)
                unit.TotalStrength = reinforcement.strength;

            if (unit.Tile == null) {
                Debug.LogError(reinforcement.name + " goes to a null tile ");
            }
            
            units.Add(unit);
        }

        // The tile shuffle runs only for this scenario, and only when the timeline's current day
        // is 16, whatever day was passed in.
        if (ScenarioName == "Luck of the Draw" && Timeline.Instance.CurrentDay == 16) {
            ShuffleUnits(units);
        }

        return units;
    }

    private void ShuffleUnits(List<Unit> units) {
        // Collects each side's tiles, shuffles them, and deals them back in list order. Units keep
        // their team but may swap positions with others of the same team. Each side has exactly as
        // many tiles as units, so the indices stay in range.
        List<Tile> mapAxisTiles = new List<Tile>(units.Where(obj => obj.Team == Team.Axis).Select(obj => obj.Tile));
        List<Tile> mapAlliedTiles = new List<Tile>(units.Where(obj => obj.Team == Team.Allied).Select(obj => obj.Tile));

        Collections.MyShuffle(mapAxisTiles);
        Collections.MyShuffle(mapAlliedTiles);
        int axisIndex = 0;
        int alliedIndex = 0;
        for (int i = 0; i < units.Count; i++) {
            if (units[i].Team == Team.Axis) {
                units[i].Tile = mapAxisTiles[axisIndex];
                axisIndex++;
            }
            else {
                units[i].Tile = mapAlliedTiles[alliedIndex];
                alliedIndex++;
            }
        }
    }
}
