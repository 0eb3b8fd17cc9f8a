/*
 * Drives the computer opponent: each coroutine asks the AIBrain for a decision and plays it as a
 * text command through GameManager.PlayAICommand, pausing between steps so the moves can be seen.
 * The brain is created only when the saved GameMode is "ComputerOpponent", from the saved AITeam
 * and AIAgent strings. For movement, IdleNotActivated must run first: it resets usedUnits, stores
 * bestMove and activatedTile, and activates the first unit's tile. IdleActivated then moves units
 * until the brain finds no move, and commits.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using AdvancedInspector;

[AdvancedInspector]
public class AIManager : MonoBehaviour {
    private static AIManager _instance = null;
    private Unit _selectedTestUnit;
    private bool isActive = false;
    private AIBrain _aiBrain = null;

    /// <summary>
    /// Units to move (first) and their target tile (second), as last returned by the brain.
    /// </summary>
    private Pair<Unit[], Tile> bestMove;
    private Tile activatedTile;
    /// <summary>
    /// Units already moved in this activation, passed back to the brain so they are not chosen
    /// again.
    /// </summary>
    private List<Unit> usedUnits;

    public void AIEvent(string eventName) {
        _aiBrain.AIEvent(eventName);
    }

    public static AIManager Instance {
        get
        {
            return _instance;
        }
    }

    public Team AITeam {
        get {
            if(_aiBrain != null) {
                return _aiBrain.AITeam;
            }
            // With no brain, as when not playing a computer game, Axis is reported as the AI team.
            return Team.Axis;
        }
    }

    public Team PlayerTeam {
        get {
            return AITeam == Team.Axis ? Team.Allied : Team.Axis;
        }
    }

    public Unit SelectedTestUnit {
        get {
            return _selectedTestUnit;
        }
        set {
            _selectedTestUnit = value;
        }
    }

    public bool IsActive {
        get {
            // True only in a computer game and only while the current player is on the AI's team.
            return isActive && AITeam == SingletonComponent<Players>.Instance.CurrentPlayer.Team;
        }
    }

    void Awake() {
        // A second instance logs and returns before reading the preferences, so it stays inactive
        // and has no brain.
        if(_instance != null) {
            Debug.LogError(name + " already initialized");
            return;
        }
        else {
            _instance = this;
        }

        isActive = PlayerPrefs.GetString("GameMode") == "ComputerOpponent";

        if(isActive) {
            _aiBrain = new AIBrain(PlayerPrefs.GetString("AITeam"), PlayerPrefs.GetString("AIAgent"));
        }
    }

    /// <summary>
    /// Clears the static reference on destroy, when this object holds it.
    /// </summary>
    void OnDestroy() {
        if(_instance == this) {
            _instance = null;
        }
    }

    public IEnumerator AxisCommando() {
        Unit unit = _aiBrain.DecideCommandoUnit();

        if(unit != null) {
            // The command is "commando_" plus the unit name, and nothing is played when the brain
            // picks no unit.
            string command = "commando_" + unit.name;
            yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
        }
    }

    public IEnumerator Replacements() {
        Unit[] units = _aiBrain.DecideReplacements();

        if(units != null && units.Length > 0) {
            foreach(Unit unit in units) {
                // A unit chosen twice may already have ended the phase (CommitReplacements); a further command would commit again.
                if(!GameManager.Instance.HasReplacements) break;
                // One "replacement_" command is played per chosen unit, in the order the brain
                // returned them.
                string command = "replacement_" + unit.name;
                yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
            }
        }
    }

    public IEnumerator Breakthrough(List<Unit> breakthroughUnits) {
        // Iterating a copy keeps the loop unaffected if the passed list changes while the yielded
        // commands run.
        List<Unit> units = new List<Unit>(breakthroughUnits);

        foreach(Unit unit in units) {
            Tile destination = _aiBrain.DecideBreakthrough(unit);

            // A move is played only when the brain names a tile other than the unit's current one.
            if(destination != null && destination != unit.Tile) {
                string command = "breakthrough_" + unit.name + "_" + destination.name;
                yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
            }
            else {
                // Otherwise the unit is shown as activated and selected for a moment, then
                // finished in place and deselected.
                unit.Activate(true);
                GameMap.Instance.SelectBreakthrough(unit);
                yield return new WaitForSeconds(0.75f);

                if(GameMap.Instance.Selected != null) {
                    GameMap.Instance.Selected.FinishActivation();
                }

                GameMap.Instance.SelectBreakthrough(null);
            }

            yield return new WaitForSeconds(0.75f);
        }

        // Ends the breakthrough phase after every unit has been handled.
        yield return StartCoroutine(GameManager.Instance.PlayAICommand("commit_false"));
    }

    private bool HasMove() {
        // A move needs at least one unit and a target tile, and the target must not be the tile
        // named "Sedan".
        return bestMove != null && bestMove.first != null && bestMove.first.Length > 0 && bestMove.second != null && GameMap.Instance.NameToTile("Sedan") != bestMove.second;
    }

    public IEnumerator IdleNotActivated() {
        _selectedTestUnit = null;
        activatedTile = null;

        usedUnits = new List<Unit>();

        // Passing null excludes no units from the first choice.
        bestMove = _aiBrain.DecideBestMove(null);

        yield return new WaitForSeconds(0.5f);
        string command = string.Empty;

        if(HasMove()) {
            // Activation is by tile: the first unit's tile becomes activatedTile, which
            // IdleActivated checks.
            command = "activate_" + bestMove.first[0].Tile.name;
            activatedTile = bestMove.first[0].Tile;
        }
        else {
            // With nothing to do, the AI commits with "commit_true".
            command = "commit_true";
        }

        yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
    }

    public IEnumerator IdleActivated() {
        // Does nothing unless IdleNotActivated has activated a tile.
        if(activatedTile) {
            string command = string.Empty;

            while(HasMove()) {
                foreach(Unit unit in bestMove.first) {
                    // Every unit of the move is marked used, including one already on the target,
                    // which needs no command.
                    usedUnits.Add(unit);

                    if(unit.Tile == bestMove.second) {
                        continue;
                    }

                    command = "move_" + unit.name + "_" + bestMove.second.name;
                    yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
                }

                yield return new WaitForSeconds(0.4f);

                // Picks the next unit to show as selected before the brain decides again without
                // the used units.
                Unit nextSelectedUnit = GetNextSelectedUnit();
                _selectedTestUnit = nextSelectedUnit;

                if(nextSelectedUnit != null) {
                    GameMap.Instance.Select(nextSelectedUnit);
                }

                bestMove = _aiBrain.DecideBestMove(usedUnits);
            }

            // Closes the activation once the brain returns no valid move.
            command = "commit_false";
            yield return StartCoroutine(GameManager.Instance.PlayAICommand(command));
        }
    }

    private Unit GetNextSelectedUnit() {
        // usedUnits is not empty here because HasMove ensured the move had a unit. Returns the
        // first AI unit on the first used unit's turn-start tile that is neither used nor
        // finished, or null.
        return usedUnits[0].TurnInitialTile.Units(AITeam).FirstOrDefault(obj => !usedUnits.Contains(obj) && !obj.HasFinishedActivation);
    }
}
