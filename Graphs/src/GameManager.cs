/*
 * Runs the turn and day flow of a two-team board game (Axis and Allied) as a state machine. Every
 * transition goes through SetState onto the shared StateStack, and the per-state work lives in
 * methods named after GameState values, such as Combat_EnterState or Selected_InputHandler. A day
 * runs Briefing, AddReinforcements, SupplyCheck, AxisFuelShortage, AxisCommando and Replacements,
 * then the idle, selected and action states. After that come CommitTurn, Combat and NextPlayer,
 * until EndOfDay resets the per-day flags. Online games replay stored command strings through
 * PlayCommand, which treats _playingCommand as a busy flag that FinishedCommand and the branches
 * themselves clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class GameManager : StateMachineBase
{
	/// <summary>
	/// Members take implicit values 0 to 18, as the trailing comments note. Code below casts
	/// currentState back to GameState (CanSave, HasReplacements, HasCommando, HasMovesLeft), so
	/// reordering or inserting members changes which state a stored value maps to.
	/// </summary>
	public enum GameState
	{
		MainMenu                , //0
		Intermediate            , //1
		Briefing                , //2
		Selected                , //3
		UnitAction              , //4
		AddReinforcements       , //5
		SupplyCheck             , //6
		AxisFuelShortage        , //7
		AxisCommando            , //8
		Replacements            , //9
		IdleNotActivated        , //10
		IdleActivated           , //11
		Combat                  , //12
		EndOfDay                , //13
		None                    , //14
		Breakthrough            , //15
		BreakthroughNotSelected , //16
		BreakthroughSelected    , //17
		CommandInterpreter        //18
	}

	// AddReinforcements state
#region AddReinforcements state
	private IEnumerator AddReinforcements_EnterState()
	{
		// Runs once per day: EndOfDay_EnterState resets the flag. Intermediate_EnterState sets it
		// to true for a fresh game, because the starting reinforcements are placed there instead.
		if (!addedReinforcements)
		{
			bool releaseOkw = false;
			// releaseOkw turns true as soon as one Axis unit on a tile that crosses or is adjacent
			// to the Meuse can trace supply; the break stops the search at that first match.
			foreach (Unit unit in GameMap.Instance.Units(Team.Axis))
			{
				if (unit.Tile.CrossMeuse || unit.Tile.AdjacentToMeuse)
				{
					if (unit.Tile.TracesSupplies(Team.Axis))
					{
						releaseOkw = true;
						break;
					}
				}
			}

			// A null result means no arrivals this day; the flag below is still set so the check
			// is not repeated.
			List<Unit> reinforcements = Timeline.Instance.GetReinforcements(releaseOkw);
			if (reinforcements != null)
			{
				foreach (Unit unit in reinforcements)
				{
					// Places each arriving unit off to the side before AddUnit puts it on its own
					// Tile: Axis units at x = 750 and Allied units at x = -750.
					unit.transform.position = unit.Team == Team.Axis ? new Vector3(750, 0, 0) : new Vector3(-750, 0, 0);
					GameMap.Instance.AddUnit(unit, unit.Tile);
				}
			}

			addedReinforcements = true;
		}

		// Waits one frame before chaining on, so every entry into this state ends in SupplyCheck
		// whether or not units arrived.
		yield return null;
		SetState(GameState.SupplyCheck);
	}

	private IEnumerator AddReinforcements_ExitState()
	{
		yield return null;
	}
#endregion

	// AxisCommando state
#region AxisCommando state
	public bool addedReinforcements          = false;
	/// <summary>
	/// hadCommando marks that today's commando step was already entered. commandoHappened records
	/// that a commando actually took place this day.
	/// </summary>
	public bool hadCommando                  = false;
	public bool commandoHappened             = false;

	private Unit _selectedCommandoUnit       = null;

	public string selectedCommandoString     = string.Empty;
	private string _playingCommand           = string.Empty;


	/// <summary>
	/// Sets hadCommando first, so any later entry into this state the same day goes straight to
	/// Replacements. Only an Axis turn with a scheduled commando stays here. The AI runs its own
	/// routine, and a human gets the briefing and then picks with the input handler until
	/// CommitCommando. During a replay neither happens, and the state waits for a replayed
	/// "commando" command.
	/// </summary>
	private IEnumerator AxisCommando_EnterState()
	{
		if (!hadCommando)
		{
			hadCommando = true;

			if (CurrentTeam == Team.Axis && Timeline.Instance.HasCommando())
			{
				commandoHappened = true;
				if (AIManager.Instance.IsActive)
				{
					yield return StartCoroutine(AIManager.Instance.AxisCommando());
				}
				else if (!HasReplay)
				{
					MenuManager.Instance.ShowDailyBriefing("Commandos");
				}
			}
			else
			{
				SetState(GameState.Replacements);
			}
		}
		else
		{
			SetState(GameState.Replacements);
		}
		yield return null;
	}

	public Unit SelectedCommandoUnit
	{
		get { return _selectedCommandoUnit; }
		set { _selectedCommandoUnit = value; }
	}

	/// <summary>
	/// Casts a ray at layer 9, where ScanFor finds units. Only Allied units can be picked. A second
	/// pick first calls Commando() again on the previous unit, the same way UndoCommando reverts
	/// it, and fires EventManager.Undo. Then it marks the new unit and registers it with the undo
	/// system.
	/// </summary>
	private void AxisCommando_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (unit != null && unit.Team == Team.Allied)
		{
			if (_selectedCommandoUnit != null)
			{
				_selectedCommandoUnit.Commando();
				EventManager.Undo();
			}
						
			unit.Commando();
            _selectedCommandoUnit = unit;
            UndoSystem.Instance.RegisterCommando(_selectedCommandoUnit);
            EventManager.UnitCommando(_selectedCommandoUnit);
		}
		else
		{
			MenuManager.Instance.ShowPopup(PopupManager.Type.Commando);
		}
	}

	/// <summary>
	/// Stores today's day as CommandoDay; LoadGame compares it with CurrentDay to decide whether
	/// selectedCommandoString still applies. The string is the unit name with its last seven
	/// characters removed, so a 20-character name keeps its first 13.
	/// </summary>
	public void CommitCommando()
	{
		Timeline.Instance.CommandoDay = Timeline.Instance.CurrentDay;
		if (_selectedCommandoUnit != null)
		{
			_selectedCommandoUnit.Commando();
			_selectedCommandoUnit.Activate(true);
			_selectedCommandoUnit.FinishActivation();
			selectedCommandoString = _selectedCommandoUnit.name.Remove(_selectedCommandoUnit.name.Length - 7);
		}

		// Clearing the undo history here makes the commando final once committed.
		UndoSystem.Instance.Clear();

		if (!HasReplay && !AIManager.Instance.IsActive)
		{
			MenuManager.Instance.ShowDailyBriefing("Commandos");
		}
		SetState(GameState.Replacements);
	}

	/// <summary>
	/// Expects _selectedCommandoUnit to be set; calling Commando() again reverts that unit's mark
	/// before the reference is dropped.
	/// </summary>
	public void UndoCommando()
	{
		_selectedCommandoUnit.Commando();
		_selectedCommandoUnit = null;
	}
#endregion

	// AxisFuelShortage state
#region AxisFuelShortage state
	private List<string> _fuelShortages = null;
	public bool hadFuelShortage         = false;

	public List<string> FuelShortages
	{
		get { return _fuelShortages; }
	}

	/// <summary>
	/// Runs once per day behind hadFuelShortage. The Timeline supplies how many units are hit; zero
	/// skips the selection entirely.
	/// </summary>
	private IEnumerator AxisFuelShortage_EnterState()
	{
		if (!hadFuelShortage)
		{
			int numberOfUnits = Timeline.Instance.GetAxisFuelShortage();
			if (numberOfUnits != 0)
			{
				// Candidates are non-infantry Axis units that have supplies and whose name
				// contains "Panzer" or "PG".
				List<Unit> axisUnits = (from obj in GameMap.Instance.Units(Team.Axis) where (obj.UnitType != UnitType.Inf && obj.HasSupplies() && (obj.name.Contains("Panzer") || obj.name.Contains("PG"))) select obj).ToList();
				axisUnits.MyShuffle<Unit>();
				while (axisUnits != null && axisUnits.Count > 0 && numberOfUnits > 0)
				{
					// Prefers a unit that is not on a starting Axis tile and falls back to the
					// first remaining candidate. For example, with three candidates and two
					// shortages, where only one unit is off a starting tile, that unit is hit
					// first and the first of the other two is hit second. The loop also stops
					// early if candidates run out.
					Unit pickedUnit = (from obj in axisUnits where !obj.Tile.StartingAxisTile select obj).FirstOrDefault();

					if (pickedUnit == null)
					{
						pickedUnit = axisUnits.First();
					}

					pickedUnit.FuelShortage();

					axisUnits.Remove(pickedUnit);
					numberOfUnits--;

					_fuelShortages.Add(pickedUnit.name.Remove(pickedUnit.name.Length - 7) + " - " + pickedUnit.Tile.name);
				}
			}

			hadFuelShortage = true;
		}

		// Both branches end by moving to AxisCommando, the next step of the day sequence.
		yield return null;
		SetState(GameState.AxisCommando);
		yield return null;
	}
#endregion

	// AxisBreakthrough state
#region Breakthrough
	private IEnumerator Breakthrough_EnterState()
	{
		if (_breakthroughTile == null)
		{
			SetState(GameState.Combat);
		}
		else
		{
			UndoSystem.Instance.Clear();

			if (_breakthroughUnits != null && _breakthroughUnits.Count > 0)
			{
				foreach (Unit unit in _breakthroughUnits)
				{
					unit.HasFinishedActivation = false;
					unit.Activate(false);
					unit.DoBreakthrough();
				}

				if (GameMap.Instance.ActivatedTile != null)
				{
					GameMap.Instance.UndoActivatedTile(GameMap.Instance.ActivatedTile);
				}

				GameMap.Instance.ActivatedTile = _breakthroughUnits[0].Tile;

				if (AIManager.Instance.IsActive)
				{
					yield return StartCoroutine(AIManager.Instance.Breakthrough(_breakthroughUnits));
				}
				else
				{
					foreach (Unit unit in _breakthroughUnits)
					{
						if (unit != null)
						{
							unit.Activate(true);
						}
					}
					GameMap.Instance.SelectBreakthrough(_breakthroughUnits[0]);
					SetState(GameState.BreakthroughSelected);
				}
			}
			else
			{
				_breakthroughTile = null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Only clicks on units still in _breakthroughUnits count; SelectBreakthrough must accept the
	/// unit before the state changes.
	/// </summary>
	private void BreakthroughNotSelected_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (_breakthroughUnits.Contains(unit))
		{
			if (GameMap.Instance.SelectBreakthrough(unit))
			{
				SetState(GameState.BreakthroughSelected);
			}
		}
	}

	/// <summary>
	/// Clicking a listed unit when SelectBreakthrough returns false drops back to
	/// BreakthroughNotSelected; a true return only shows the help popup. A tile click is accepted
	/// only if it is not the activated tile, has an action, a unit is selected and the tile is not
	/// that unit's own tile.
	/// </summary>
	private void BreakthroughSelected_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (_breakthroughUnits.Contains(unit))
		{
			if (!GameMap.Instance.SelectBreakthrough(unit))
			{
				SetState(GameState.BreakthroughNotSelected);
			}
			else
			{
				MenuManager.Instance.ShowPopup(PopupManager.Type.Breakthrough);
			}
		}
		else
		{
			Tile tile = ScanFor<Tile>(mousePosition, 1 << 8);
			if (tile != null && tile != GameMap.Instance.ActivatedTile && tile.Action != tile.DoNothing && GameMap.Instance.Selected != null && GameMap.Instance.Selected.Tile != tile)
			{
				// State None ignores further clicks while ActionBreakthrough runs;
				// FinishedBreakthrough restores BreakthroughNotSelected when the move completes.
				SetState(GameState.None);

				GameMap.Instance.ActionBreakthrough(tile, FinishedBreakthrough);
			}
			else
			{
				MenuManager.Instance.ShowPopup(PopupManager.Type.Breakthrough);
			}

		}
	}

	/// <summary>
	/// Removes the unit that just moved from the breakthrough list and finishes its activation, so
	/// each listed unit can move only once.
	/// </summary>
	private void FinishedBreakthrough()
	{
		if (GameMap.Instance.Selected != null)
		{
			_breakthroughUnits.Remove(GameMap.Instance.Selected);
			GameMap.Instance.Selected.FinishActivation();
		}

		GameMap.Instance.SelectBreakthrough(null);
		SetState(GameState.BreakthroughNotSelected);
	}
#endregion

	// Briefing state
#region Briefing state
	private IEnumerator Briefing_EnterState()
	{
		// During the surprise attack, Axis armour is locked in place; otherwise the lock is lifted
		// again on every briefing.
		if (HasSurpriseAttack())
		{
			foreach (Unit axisUnit in GameMap.Instance.Units(Team.Axis).Where((Unit axisUnit) => axisUnit.UnitType == UnitType.Armour))
			{
				axisUnit.CanMove = false;
			}
		}
		else
		{
			foreach (Unit axisUnit in GameMap.Instance.Units(Team.Axis).Where((Unit axisUnit) => axisUnit.UnitType == UnitType.Armour))
			{
				axisUnit.CanMove = true;
			}
		}

        // June 16 again, allied infan can't move
        if (Timeline.Instance.CurrentDay == 16)
        {
            foreach (Unit alliedUnit in GameMap.Instance.Units(Team.Allied).Where((Unit alliedUnit) => alliedUnit.UnitType == UnitType.Inf))
            {
                alliedUnit.CanMove = false;
            }
        }
        else
        {
            foreach (Unit alliedUnit in GameMap.Instance.Units(Team.Allied).Where((Unit alliedUnit) => alliedUnit.UnitType == UnitType.Inf))
            {
                alliedUnit.CanMove = true;
            }
        }

		if (AIManager.Instance.IsActive)
		{
			AIManager.Instance.AIEvent(Timeline.Instance.CurrentDay.ToString());
		}

		// Offline games autosave at every briefing; online games save through the replay path
		// instead.
		if (GameMode != "Online")
		{
			SaveGameManager.Instance.Save(GameMode, "autosave");
		}

		// With multiplayerNewTurn set, the state stays at Briefing after the autosave and moves no
		// further from here.
		if (!multiplayerNewTurn)
		{
			MenuManager.Instance.HideTurnIndicator();
			yield return new WaitForSeconds(0.5f);

			// HadBriefing is per player. The first briefing runs the start-of-day chain from
			// AddReinforcements, and later briefings skip to IdleNotActivated.
			if (SingletonComponent<Players>.Instance.CurrentPlayer.HadBriefing)
			{
				yield return null;
				SetState(GameState.IdleNotActivated);
			}
			else
			{
				SingletonComponent<Players>.Instance.CurrentPlayer.HadBriefing = true;

				if (!AIManager.Instance.IsActive && !HasReplay)
				{
					MenuManager.Instance.ShowDailyBriefing("Objectives");
				}
				yield return null;
				SetState(GameState.AddReinforcements);
			} 
		}
	}
#endregion

	// Combat state
#region Combat state
	private List<Tile> combatTiles = null;

	[Inspect, SerializeField]
	private CombatPreview _combatPreview;

	/// <summary>
	/// Gathers all tiles with combat and clears the selection. A single combat is resolved at once.
	/// Otherwise the preview lists the tiles and the player picks the order.
	/// </summary>
	private IEnumerator Combat_EnterState()
	{
		combatTiles = GameMap.Instance.GetTilesWithCombat().ToList<Tile>();
		GameMap.Instance.Select(null);

		_combatPreview.SetStage(1);

		if (combatTiles.Count == 1)
		{
			_combatPreview.Show(null, null);
			SolveCombatForTile(combatTiles[0]);
		}
		else
		{
			ShowCombatInTiles(combatTiles);
		}

		yield return null;
	}

	/// <summary>
	/// Also serves as the callback CombatManager.SolveCombat invokes with the tiles still left.
	/// With three combats, the list shrinks from 3 to 2 to 1 to 0. An empty list, including a turn
	/// with no combat at all, goes straight to FinishedCombat.
	/// </summary>
	private void ShowCombatInTiles(List<Tile> tiles)
	{
		_combatPreview.Show(tiles.ToArray(), SolveCombatForTile);

		if (tiles.Count == 0) FinishedCombat();
	}

	private void SolveCombatForTile(Tile tile)
	{
		// Removal comes first, so the list CombatManager hands back no longer contains the tile
		// being resolved.
		combatTiles.Remove(tile);
		
		StartCoroutine(CombatManager.Instance.SolveCombat(tile, ShowCombatInTiles, combatTiles));
	}

	private void FinishedCombat()
	{
		GameMap.Instance.RefreshTiles();

		// While a breakthrough tile is pending, the turn does not pass here. The Breakthrough
		// state set by Breakthrough() drives the flow instead.
		if (HasBreakthrough)
		{
			return;
		}

		NextPlayer();
	}
#endregion

	// CommandInterpreter state
#region Replay
	public bool HasReplay
	{
		// True only while replayed commands remain; Replay clears the list when it finishes, so
		// HasReplay is false afterwards.
		get { return _replayCommands != null && _replayCommands.Count > 0; }
	}
	private List<string> _replayCommands = null;
	/// <summary>
	/// Set before the final replayed command runs. ContinueNextPlayer reads it to draw and store a
	/// fresh random seed once the replay is over.
	/// </summary>
	private bool _lastCommand = false;

	/// <summary>
	/// Turns off player input and the CommandGenerator while the stored commands run; Replay turns
	/// both back on at the end.
	/// </summary>
	private IEnumerator CommandInterpreter_EnterState()
	{
		InputManager.Instance.InputEnabled = false;
		FindObjectOfType<CommandGenerator>().enabled = false;
		StartCoroutine(Replay());

		yield return null;		
	}

	/// <summary>
	/// Runs the commands strictly in order. Each PlayCommand finishes, waiting frames until
	/// _playingCommand is empty, before the next one starts.
	/// </summary>
	private IEnumerator Replay()
	{
		yield return new WaitForSeconds(1.0f);
		for (int i = 0; i < _replayCommands.Count; i++)
		{
			_playingCommand = string.Empty;
			if (i == _replayCommands.Count - 1)
			{
				_lastCommand = true;
			}
			yield return StartCoroutine(PlayCommand(_replayCommands[i]));
		}
		
		_replayCommands.Clear ();
		FindObjectOfType<CommandGenerator>().enabled = true;
		InputManager.Instance.InputEnabled = true;
		
		yield return null;
	}

    public IEnumerator PlayAICommand(string command)
    {
        yield return StartCoroutine(PlayCommand(command));
    }

	/// <summary>
	/// Splits the command at '_' into a verb and its arguments, so "move_A_B" gives ["move", "A",
	/// "B"], where A is a unit name and B a tile name. The verb is stored in _playingCommand.
	/// Branches that finish immediately clear it themselves. Map actions clear it through their
	/// FinishedCommand callback. The loop at the end holds the coroutine until it is cleared.
	/// </summary>
	private IEnumerator PlayCommand(string command)
	{
        Debug.Log("PlayCommand: " + command);
		string[] parameters = command.Split('_');
		_playingCommand = parameters[0];

		yield return new WaitForSeconds (0.75f);
		if (parameters[0] == "commando")
		{
			_selectedCommandoUnit = GameMap.Instance.NameToUnit(parameters[1]);
			CameraScript.Instance.FocusOn(_selectedCommandoUnit.Tile.WorldPosition);

			yield return new WaitForSeconds(0.4f);

			_selectedCommandoUnit.Commando();

			yield return new WaitForSeconds (0.75f);
			CommitCommando();

			_playingCommand = string.Empty;
		}
		else if (parameters[0] == "replacement")
		{
			Unit unit = GameMap.Instance.NameToUnit(parameters[1]);
			CameraScript.Instance.FocusOn(unit.Tile.WorldPosition);
			yield return new WaitForSeconds(0.4f);

			unit.AddReplacement();
			// Uses the same rule as the input handler: the unit's own type is consumed if present,
			// otherwise an infantry point. This is how HaveReplacements lets Mech units draw on
			// Inf.
			_replacements.Remove(_replacements.Contains(unit.UnitType) ? unit.UnitType : UnitType.Inf);
			RefreshReplacements();
			
			// Commits automatically once no eligible units remain, as the pick by hand would have
			// left nothing to choose.
			if (_unitsForReplacement == null || _unitsForReplacement.Count == 0)
			{
				yield return new WaitForSeconds (0.75f);
				CommitReplacements ();
			}

			_playingCommand = string.Empty;
		}
		else if (parameters[0] == "activate")
		{
			CameraScript.Instance.FocusOn(GameMap.Instance.NameToTile(parameters[1]).WorldPosition);
			yield return new WaitForSeconds(0.4f);

			GameMap.Instance.ActivateTile(GameMap.Instance.NameToTile(parameters[1]), CurrentTeam);
			
			_playingCommand = string.Empty;
		}
		else if (parameters[0] == "move")
		{
			// A move onto an exit tile is re-dispatched as an "exit" command. The nested call
			// resets _playingCommand to "exit", so FinishedCommand takes its exit branch.
			if (parameters[2].Contains("Exit Tile"))
			{
				yield return StartCoroutine(PlayCommand("exit_" + parameters[1] + "_" + parameters[2]));
			}
			else
			{
				GameMap.Instance.Select(GameMap.Instance.NameToUnit(parameters[1]));
				yield return new WaitForSeconds(0.75f);

				Tile moveTile = GameMap.Instance.NameToTile(parameters[2]);
                CameraScript.Instance.FocusOn(moveTile.WorldPosition);
				GameMap.Instance.ActionMove(GameMap.Instance.NameToTile(parameters[2]), FinishedCommand);
			}
		}
		else if (parameters[0] == "exit")
		{
			GameMap.Instance.Select(GameMap.Instance.NameToUnit(parameters[1]));
			yield return new WaitForSeconds(0.75f);

			GameMap.Instance.ActionMove(GameMap.Instance.NameToTile(parameters[2]), FinishedCommand);
		}
        else if (parameters[0] == "breakthrough")
        {
            Unit unit = GameMap.Instance.NameToUnit(parameters[1]);
            unit.Activate(true);
            GameMap.Instance.SelectBreakthrough(unit);

            yield return new WaitForSeconds(0.75f);
            Tile moveTile = GameMap.Instance.NameToTile(parameters[2]);
            GameMap.Instance.ActionBreakthrough(moveTile, FinishedCommand);
        }
		else if(parameters[0] == "commit")
		{
			// Convert.ToBoolean parses the "True" or "False" text written for the pass flag.
			CommitTurn(Convert.ToBoolean(parameters[1]));
			_playingCommand = string.Empty;
		}
		else if (parameters[0] == "combat")
		{
			// The combat verb stays set here; FinishedCommand clears it later, and
			// ContinueNextPlayer and EndOfDay_EnterState call it while a replay is running.
			CommandCombat(GameMap.Instance.NameToTile(parameters[1]));
		}
		else if (parameters[0] == "resign")
		{
			StartCoroutine(ReplayResign ());
		}

		while (_playingCommand != string.Empty)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Completion callback for replayed map actions. It first runs the cleanup matching the verb in
	/// progress, then releases the waiting PlayCommand loop.
	/// </summary>
	public void FinishedCommand()
	{
		if (_playingCommand == "move")
		{
			// After a replayed move, enemy-river interdictions are cleared and the combat preview
			// is rebuilt from the current combat tiles.
			GameMap.Instance.ClearInterdictions(MapInterdictions.InterdictionType.EnemyRiver);
			_combatPreview.Show(GameMap.Instance.GetTilesWithCombat(), SolveCombatForTile);
		}
		else if (_playingCommand == "exit")
		{
			if (GameMap.Instance.Selected != null)
			{
				VPManager.Instance.UnitExitsMap(GameMap.Instance.Selected, false);
			}
			GameMap.Instance.RemoveExitSprites();
		}
        else if (_playingCommand == "breakthrough")
        {
            // Does the same work as FinishedBreakthrough but leaves the state unchanged, since the
            // replay drives the flow.
            if (GameMap.Instance.Selected != null)
            {
                _breakthroughUnits.Remove(GameMap.Instance.Selected);
                GameMap.Instance.Selected.FinishActivation();
            }

            GameMap.Instance.SelectBreakthrough(null);
        }		

		_playingCommand = string.Empty;
	}
	
	private void CommandCombat(Tile tile)
	{
		_combatPreview.ReplayCombatClicked(tile);
	}
	
	private void CommandContinue()
	{
		StartCoroutine(MenuManager.Instance.ReplayHideTurnIndicator());
	}
#endregion

	// Game result

#region Game result
	private VictoryManager.VictoryType gameResult = VictoryManager.VictoryType.None;
	public bool timedOut = false;

	public bool GameOver
	{
		get
		{
			return gameResult != VictoryManager.VictoryType.None;
		}
	}

	public VictoryManager.VictoryType GameResult
	{
		get
		{
            return gameResult;
		}
	}

	public void TimeExpired()
	{
		MenuManager.Instance.HideUI();

		StartCoroutine(TournamentTimerEnded());
	}

	private IEnumerator ReplayResign()
	{
		MenuManager.Instance.ShowResigned();

		yield return new WaitForSeconds(1.0f);

		// A resignation during a replay awards the game to the team that is not currently moving.
		Team winner = ((CurrentTeam == Team.Axis) ? Team.Allied : Team.Axis);
		gameResult = ((winner == Team.Allied) ? VictoryManager.VictoryType.Allied : VictoryManager.VictoryType.Axis);
		MenuManager.Instance.ShowVictory(winner, Scenario.Instance.ScenarioName, false);
	}

	/// <summary>
	/// Input is disabled before the result is set; timedOut records that the game ended on the
	/// tournament clock.
	/// </summary>
	private IEnumerator TournamentTimerEnded()
	{
		InputManager.Instance.InputEnabled = false;

		MenuManager.Instance.ShowTournamentTimerEnded();

		Team winner = ((CurrentTeam == Team.Axis) ? Team.Allied : Team.Axis);
		gameResult = ((winner == Team.Allied) ? VictoryManager.VictoryType.Allied : VictoryManager.VictoryType.Axis);
		timedOut = true;

		yield return new WaitForSeconds(1.0f);

		MenuManager.Instance.ShowVictory(winner, Scenario.Instance.ScenarioName, false);
	}

	public void Resign()
	{
        // When a ConfirmMessage exists, it must report a confirmed resign or nothing happens;
        // without one the resign proceeds at once.
        ConfirmMessage cm = FindObjectOfType<ConfirmMessage>();
        if (cm != null && !cm.Confirmed(ConfirmType.Resign))
        {
            return;
        }

		Team winner = ((CurrentTeam == Team.Axis) ? Team.Allied : Team.Axis);
		gameResult = ((winner == Team.Allied) ? VictoryManager.VictoryType.Allied : VictoryManager.VictoryType.Axis);
		MenuManager.Instance.ShowVictory(winner, Scenario.Instance.ScenarioName, false);
		EventManager.Resign();
	}
#endregion

	// EndOfDay state
#region EndOfDay state
	private IEnumerator EndOfDay_EnterState()
	{
		// Fuel shortages are listed per day, so the list is emptied before the victory check.
		_fuelShortages.Clear();
        gameResult = VictoryManager.Instance.CheckVictory(false);
		if (gameResult == VictoryManager.VictoryType.Allied)
		{
			MenuManager.Instance.ShowVictory(Team.Allied, Scenario.Instance.ScenarioName, false);
		}
		else if (gameResult == VictoryManager.VictoryType.Axis)
		{
			MenuManager.Instance.ShowVictory(Team.Axis, Scenario.Instance.ScenarioName, false);
		}
		else if (gameResult == VictoryManager.VictoryType.Draw)
		{
			// A draw passes Team.Axis together with the draw flag set to true.
			MenuManager.Instance.ShowVictory(Team.Axis, Scenario.Instance.ScenarioName, true);
		}
		else
		{
			// Resets every once-per-day guard so the next day's briefing chain runs its events
			// again.
			addedReinforcements = hadFuelShortage = hadSupplyCheck = hadCommando = false;

			SingletonComponent<Players>.Instance.DayEnded();
			Timeline.Instance.CurrentDay++;
			Timeline.Instance.CurrentTime = 0;

			foreach (Unit unit in GameMap.Instance.AllUnits)
			{
				unit.HasFinishedActivation = false;
				unit.Deactivate();
			}

			Player thisPlayer = SingletonComponent<Players>.Instance.CurrentPlayer;
			// The next day's first team comes from the Timeline, not from the alternation. Online,
			// a change of player hands the turn over or, during a replay, saves instead.
			SingletonComponent<Players>.Instance.SetCurrentTeam(Timeline.Instance.GetStartingTeam());
			MenuManager.Instance.RefreshTurnIndicator();
			if (GameMode == "Online" && thisPlayer != SingletonComponent<Players>.Instance.CurrentPlayer)
			{
				if (!HasReplay)
				{
					NetworkGameManager.Instance.HandleOnNewTurn();
				}
				else
				{
					SaveGameManager.Instance.Save("Online", string.Empty);
				}
			}

			if(HasReplay)
			{
				// Releases a replayed command still waiting in PlayCommand, since the day ended
				// inside it.
				FinishedCommand();
			}

			yield return null;
			SetState(GameState.Briefing);
		}
	}
#endregion

	// IdleActivated state
#region IdleActivated state
	private bool _movedUnitThisTurn = false;

	private IEnumerator IdleActivated_EnterState()
	{
		_combatPreview.Show(GameMap.Instance.GetTilesWithCombat(), SolveCombatForTile);

		if (AIManager.Instance.IsActive)
		{
			yield return StartCoroutine(AIManager.Instance.IdleActivated());
		}

		yield return null;
	}

	/// <summary>
	/// Clicking a current-team unit either shows why it cannot act or selects it and enters
	/// Selected. Any other click falls through to re-activating a different tile, which is blocked
	/// after a unit has moved. A successful activation is registered for undo and refreshes the
	/// combat preview.
	/// </summary>
	private void IdleActivated_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (unit != null && unit.Team == CurrentTeam)
		{
			if (unit.Tile == GameMap.Instance.ActivatedTile && unit.HasFinishedActivation == true)
			{
				MenuManager.Instance.ShowPopup(PopupManager.Type.UnitAlreadyActivated);
            }
			else if (unit.Tile == GameMap.Instance.ActivatedTile && unit.CanMove == false)
			{
				MenuManager.Instance.ShowPopup(PopupManager.Type.UnitMayNotMove);
            }
			else
			{
				if (Select(unit))
				{
					SetState(GameState.Selected);
					return;
				}
			}
		}

		if (_movedUnitThisTurn)
		{
			return;
		}

		Tile tile = ScanFor<Tile>(mousePosition, 1 << 8);
		if (tile != null)
		{
			if (GameMap.Instance.ActivateTile(tile, CurrentTeam))
			{
				UndoSystem.Instance.Register(tile);
				_combatPreview.Show(GameMap.Instance.GetTilesWithCombat(), SolveCombatForTile);
			}
		}
	}

	/// <summary>
	/// Undoes the given tile activation and returns to the state where no tile is active.
	/// </summary>
	public void UndoActivation(Tile tile)
	{
		GameMap.Instance.UndoActivatedTile(tile);
		SetState(GameState.IdleNotActivated);
	}

	public void IdleActivated()
	{
		_movedUnitThisTurn = false;
		SetState(GameState.IdleActivated);
	}
#endregion
	
	// IdleNotActivated state
#region IdleNotActivated state
	private IEnumerator IdleNotActivated_EnterState()
	{
		InputManager.Instance.InputEnabled = true;

		yield return null;

		_movedUnitThisTurn = false;
		_combatPreview.Show(null, null);
		if (AIManager.Instance.IsActive)
		{
			yield return StartCoroutine(AIManager.Instance.IdleNotActivated());
			yield return new WaitForSeconds(0.5f);
			SetState(GameState.IdleActivated);
		}
	}

	/// <summary>
	/// The click must land on a tile the current team may activate. If it also hits an eligible
	/// unit of that team standing on the tile, the unit is selected at once and the state skips to
	/// Selected. Otherwise it goes to IdleActivated. A failed activation only shows the WrongTile
	/// popup.
	/// </summary>
	private void IdleNotActivated_InputHandler(Vector3 mousePosition)
	{
		Tile tile = ScanFor<Tile>(mousePosition, 1 << 8);
		if (tile != null && GameMap.Instance.ActivateTile(tile, CurrentTeam))
		{
			UndoSystem.Instance.Register(tile);
			_combatPreview.Show(GameMap.Instance.GetTilesWithCombat(), SolveCombatForTile);
			Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
			if (unit != null && unit.Tile == tile && unit.Team == CurrentTeam)
			{
				if (unit.HasFinishedActivation == true)
				{
					MenuManager.Instance.ShowPopup(PopupManager.Type.UnitAlreadyActivated);
				}
				else if (unit.CanMove == false)
				{
					MenuManager.Instance.ShowPopup(PopupManager.Type.UnitMayNotMove);
				}
				else
				{
					if (Select(unit))
					{
						SetState(GameState.Selected);
						return;
					}
				}
			}
			SetState(GameState.IdleActivated);
		}
		else
		{
			MenuManager.Instance.ShowPopup(PopupManager.Type.WrongTile);
		}
	}
#endregion
	
	// Intermediate state
#region Intermediate state
	private SaveGame _currentSave = null;
	private Unit[] units = null;

	public SaveGame CurrentSave
	{
		get { return _currentSave; }
	}
		
	/// <summary>
	/// Loads a save only when PlayerPrefs "GameLoaded" is 1, using the online or the local save
	/// depending on GameMode.
	/// </summary>
	private IEnumerator Intermediate_EnterState()
	{
		InputManager.Instance.InputEnabled = false;

		UnitPlacementInfo unitsInfo = FindObjectOfType<UnitPlacementInfo>();

		if (PlayerPrefs.GetInt("GameLoaded") == 1)
		{
			if (GameMode == "Online")
			{
				_currentSave = SaveGameManager.Instance.GetOnlineSaveGame();
			}
			else
			{
				_currentSave = SaveGameManager.Instance.GetSaveGame();
			}
		}

		if (_currentSave != null)
		{
			LoadGame(_currentSave);

			if (GameMode == "Online")
			{
				LoadOnline(_currentSave);
			}
		}

		// An online game without pending commands draws a new seed, stores it in PlayerPrefs and
		// saves. With pending commands, the seed LoadOnline restored from the save is kept.
		// Offline games always draw a fresh seed.
		if (GameMode == "Online" && !HasReplay)
		{
			MyRandom.NewSeed();
			Debug.Log ("Setting MyRandom.Seed: " + MyRandom.Seed);
			PlayerPrefs.SetInt("randomSeed", MyRandom.Seed);

			SaveGameManager.Instance.Save("Online", string.Empty);
		}
		else if(GameMode != "Online")
		{
			MyRandom.NewSeed();
		}

		// A missing save or one at day 0 takes the starting units from the Timeline with
		// releaseOkw false. It also marks today's reinforcements as added, so AddReinforcements
		// does not add them a second time.
		if (_currentSave == null || _currentSave.currentDay == 0)
		{
			//If no save, this is the very first game
			units = Timeline.Instance.GetReinforcements(false).ToArray();
			MenuManager.Instance.RefreshTurnIndicator();
			addedReinforcements = true;
		}

		if (units != null)
		{
			foreach (Unit unit in units)
			{
				unitsInfo.AddUnit(unit);
			}
			units = null;
		}
		
		GameMap.Instance.PlaceInitialUnits();

		// Briefing is pushed first; an online game with commands to replay pushes
		// CommandInterpreter right after it.
		SetState(GameState.Briefing);

		if(GameMode == "Online" && HasReplay)
		{
			SetState (GameState.CommandInterpreter);
		}
		yield return null;
	}
	
	/// <summary>
	/// Restores the per-day flags, each player's briefing and replacement flags, the current team,
	/// the turn indicator history, the clock, commits, passes, tile ownership and delayed units.
	/// Victory points are restored only for scenarios that use them. The commando name is restored
	/// only if the commando happened on the saved day. The saved units are kept in units for
	/// Intermediate_EnterState to place.
	/// </summary>
	private void LoadGame(SaveGame save)
	{
		// If save.currentDay == 0, its the very first game
		// The save info is for filling the game with units
		if (save.currentDay != 0)
		{
			britishReleased = save.britishReleased;

			addedReinforcements = save.addedReinforcements;

			hadFuelShortage = save.hadFuelShortage;

			SingletonComponent<Players>.Instance.AxisPlayer.HadBriefing = save.axisHadBriefing;
			SingletonComponent<Players>.Instance.AlliedPlayer.HadBriefing = save.alliesHadBriefing;
			SingletonComponent<Players>.Instance.AxisPlayer.AddedReplacements = save.axisAddedReplacements;
			SingletonComponent<Players>.Instance.AlliedPlayer.AddedReplacements = save.alliesAddedReplacements;

			hadSupplyCheck = save.hadSupplyCheck;
			
			hadCommando = save.hadCommando;

			SingletonComponent<Players>.Instance.SetCurrentTeam(save.team);
			MenuManager.Instance.RefreshTurnIndicator();

			MenuManager.Instance.TurnIndicatorTurns = new List<Pair<Team, float>>(save.turnIndicatorTurns);

			if (Scenario.Instance.HasVictoryPoints())
			{
				VPManager.Instance.AlliedVP = save.alliedVP;
				VPManager.Instance.AxisVP = save.axisVP;
				VPManager.Instance.ExitMapPoints = save.exitMapPoints;
				VPManager.Instance.CrossMeusePoints = save.crossMeusePoints;
				VPManager.Instance.EliminatedAxisStrength = save.eliminatedAxisStrength;
				VPManager.Instance.EliminatedAlliedStrength = save.eliminatedAlliedStrength;
                VPManager.Instance.TileObjectives = new List<Pair<Tile, int>>(SaveGameManager.Instance.TilesObjectives(save));
			}

            Scenario.Instance.okwIndex = save.okwIndex;

			Timeline.Instance.CurrentDay = save.currentDay;
			Timeline.Instance.CurrentTime = save.currentTime;

			Timeline.Instance.CommandoDay = save.commandoDay;

			if (Timeline.Instance.CommandoDay == Timeline.Instance.CurrentDay)
			{
				Instance.selectedCommandoString = save.commandoUnit;
			}

			if (save.fuelShortages != null)
			{
				Instance._fuelShortages = new List<string>(save.fuelShortages);
			}
				
			_numberOfCommits = save.numberOfCommits;
			_passes = save.numberOfPasses;

			units = SaveGameManager.Instance.Units(save);

			Pair<Tile, Team>[] tilesTeams = SaveGameManager.Instance.TilesTeams(save);
			if (tilesTeams != null && tilesTeams.Length > 0)
			{
				foreach (Pair<Tile, Team> pair in tilesTeams)
				{
					pair.first.SetTeam(pair.second);
				}
			}

            FindObjectOfType<UnitDisplacement>().LoadDelayedUnits(SaveGameManager.Instance.DelayedUnits(save));
		}
	}

	/// <summary>
	/// Copies the stored command list, which makes HasReplay true, and restores the seed saved with
	/// the game before those commands run. The chat is filled only if a ChatPanel exists.
	/// </summary>
	private void LoadOnline(SaveGame save)
	{
		_replayCommands = new List<string>(save.commands);

		MyRandom.NewSeed(save.randomSeed);
		Debug.Log ("Loading MyRandom.Seed: " + MyRandom.Seed);

		ChatPanel chat = FindObjectOfType<ChatPanel>();
		if (chat != null)
		{
			chat.ShowMessages(save.messages.ToArray(), save.newMessage);
		}
	}
#endregion

	// Replacements state
#region Replacements state
	private List<UnitType> _replacements = null;
	private List<Unit> _unitsForReplacement = null;

	public List<UnitType> Replacements
	{
		get { return _replacements; }
	}
	public List<Unit> UnitsForReplacement
	{
		get { return _unitsForReplacement; }
	}

	/// <summary>
	/// Runs once per player per day behind AddedReplacements. If the Timeline grants nothing, or no
	/// unit is eligible, it moves on to IdleNotActivated. Otherwise the AI handles it, or a human
	/// gets the briefing and picks units until CommitReplacements.
	/// </summary>
	private IEnumerator Replacements_EnterState()
	{


		if (!SingletonComponent<Players>.Instance.CurrentPlayer.AddedReplacements)
		{
			UndoSystem.Instance.Clear();

			MenuManager.Instance.ShowReplacements(true);
			_replacements = Timeline.Instance.GetReplacements(CurrentTeam, 0);
			
			if (_replacements == null || _replacements.Count == 0)
			{
				MenuManager.Instance.ShowReplacements(false);
				SetState(GameState.IdleNotActivated);
			}
			else
			{
				_unitsForReplacement = new List<Unit>();
				RefreshReplacements();
				
				if (_unitsForReplacement.Count == 0)
				{
					SetState(GameState.IdleNotActivated);
				}
				else if (AIManager.Instance.IsActive)
				{
					yield return StartCoroutine(AIManager.Instance.Replacements());
					MenuManager.Instance.ShowReplacements(false);
				}
				else if (!HasReplay)
				{
					MenuManager.Instance.ShowDailyBriefing("Replacements");
				}
			}
		}
		else
		{
			MenuManager.Instance.ShowReplacements(false);
			SetState(GameState.IdleNotActivated);
		}

		yield return null;
	}

	/// <summary>
	/// Leaving the state drops both lists; HaveReplacements and RefreshReplacements need them, so
	/// they are only valid while this state is active.
	/// </summary>
	private IEnumerator Replacements_ExitState()
	{
		_replacements = null;
		_unitsForReplacement = null;
		MenuManager.Instance.ShowReplacements(false);
		yield return null;
	}

	/// <summary>
	/// A Mech unit may also use an infantry point. With [Inf, Armour] available, Inf, Mech and
	/// Armour units all qualify.
	/// </summary>
	private bool HaveReplacements(UnitType type)
	{
		return _replacements.Contains(type) || (type == UnitType.Mech && _replacements.Contains(UnitType.Inf));
	}

	/// <summary>
	/// Rebuilds the eligible list from scratch. A unit qualifies if it belongs to the current team,
	/// its type is covered, it is below its original strength and it has supplies. With
	/// doReplacement, DoReplacement is called on every unit of the old list and again on every unit
	/// of the new list.
	/// </summary>
	private void RefreshReplacements(bool doReplacement = true)
	{
		if (doReplacement)
		{
			foreach (Unit unit in _unitsForReplacement)
			{
				unit.DoReplacement();
			}
		}

		_unitsForReplacement.Clear();

		foreach (Unit unit in GameMap.Instance.Units(CurrentTeam))
		{
			if (unit.Team == CurrentTeam &&
				HaveReplacements(unit.UnitType) &&
				unit.TotalStrength < unit.OriginalStrength && 
				unit.HasSupplies())
			{
				_unitsForReplacement.Add(unit);
				if (doReplacement)
				{
					unit.DoReplacement();
				}
			}
		}

		MenuManager.Instance.RefreshReplacements(_unitsForReplacement, _replacements);
	}

	private void Replacements_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (unit != null && _unitsForReplacement != null && _unitsForReplacement.Contains(unit))
		{
			unit.AddReplacement();
			EventManager.UnitReplacement(unit);
			// The taken type is remembered for the undo record, so AddUnitReplacement can return
			// exactly that point to the pool.
			UnitType taken = _replacements.Contains(unit.UnitType) ? unit.UnitType : UnitType.Inf;
			_replacements.Remove(taken);
			RefreshReplacements();
            UndoSystem.Instance.RegisterReplacement(unit, taken);
		}
		else
		{
			MenuManager.Instance.ShowPopup(PopupManager.Type.Replacements);
		}
	}

	/// <summary>
	/// Marks the current player's replacements as done for the day, so later entries into
	/// Replacements skip straight on.
	/// </summary>
	public void CommitReplacements()
	{
		if (!HasReplay && !AIManager.Instance.IsActive)
		{
			MenuManager.Instance.ShowDailyBriefing("Replacements");
		}

		UndoSystem.Instance.Clear();

		MenuManager.Instance.ShowReplacements(false);
		SingletonComponent<Players>.Instance.CurrentPlayer.AddedReplacements = true;
		SetState(GameState.IdleNotActivated);
	}

    /// <summary>
    /// Puts the given type back into the pool and rebuilds the eligible list; expects _replacements
    /// to exist, that is, the Replacements state to be active.
    /// </summary>
    public void AddUnitReplacement(Unit unit, UnitType taken)
    {
        if (unit != null)
        {
            _replacements.Add(taken);
            RefreshReplacements(true);
        }
    }
#endregion



	// Selected state
#region Selected state
	private Tile _exitTile = null;

	/// <summary>
	/// Only Axis players check layer 12 first for active sprites on a tile. Clicking one on a tile
	/// other than the activated one moves the unit there and then, in FinishedExit, on to the tile
	/// named "&lt;tile name&gt; Exit Tile". Clicking one on the activated tile, if that tile has an
	/// action, skips the first move.
	/// </summary>
	private void Selected_InputHandler(Vector3 mousePosition)
	{
		if (SingletonComponent<Players>.Instance.CurrentPlayer.Team == Team.Axis)
		{
			tk2dSprite sprite = ScanFor<tk2dSprite>(mousePosition, 1 << 12);
			if (sprite != null && sprite.gameObject.activeSelf)
			{
				Tile tile = sprite.transform.parent.GetComponent<Tile>();
				if (tile != GameMap.Instance.ActivatedTile)
				{
					_movedUnitThisTurn = true;
					SetState(GameState.UnitAction);
					_exitTile = GameMap.Instance.NameToTile(tile.name + " Exit Tile");
					GameMap.Instance.ActionMove(tile, FinishedExit);
                    return;
				}
				else if(tile.Action != tile.DoNothing)
				{
					_movedUnitThisTurn = true;
					SetState(GameState.UnitAction);
					_exitTile = GameMap.Instance.NameToTile(tile.name + " Exit Tile");
					FinishedExit();
                    return;
				}
			}
		}
		
		// Clicking another usable current-team unit on the activated tile switches the selection;
		// if Select refuses, the state falls back to IdleActivated.
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (unit != null && unit.Tile == GameMap.Instance.ActivatedTile && unit.Team == CurrentTeam)
		{
			if (unit.Tile == GameMap.Instance.ActivatedTile && unit.CanMove == false)
			{
				MenuManager.Instance.ShowPopup(PopupManager.Type.UnitMayNotMove);
            }
			else if (!Select(unit))
			{
				SetState(GameState.IdleActivated);
			}
			return;
		}
		
		Tile targetTile = ScanFor<Tile>(mousePosition, 1 << 8);
		if (targetTile != null)
		{
			// Clicking the selected unit's own tile does nothing; this state expects
			// GameMap.Instance.Selected to be set.
			if (targetTile == GameMap.Instance.Selected.Tile)
			{
				return;
			}
			else if (targetTile != GameMap.Instance.ActivatedTile && targetTile.Action != targetTile.DoNothing)
			{
				_movedUnitThisTurn = true;
				SetState(GameState.UnitAction);
				targetTile.DoAction(FinishedAction);
                return;
			}
		}
		
		MenuManager.Instance.ShowPopup(PopupManager.Type.SpaceNotHighlighted);
	}

	/// <summary>
	/// Second leg of an exit: exit sprites are removed before the unit moves from the map tile onto
	/// its exit tile.
	/// </summary>
	private void FinishedExit()
	{
		GameMap.Instance.RemoveExitSprites();
		GameMap.Instance.ActionMove(_exitTile, FinishedExitSecond);
	}

	/// <summary>
	/// Victory points for leaving the map and the undo record are both applied only if a unit is
	/// still selected. The state then returns to IdleActivated with nothing selected.
	/// </summary>
	private void FinishedExitSecond()
	{
		_exitTile = null;

		if (GameMap.Instance.Selected != null)
		{
			VPManager.Instance.UnitExitsMap(GameMap.Instance.Selected, false);
            UndoSystem.Instance.RegisterExit(GameMap.Instance.Selected);
		}
		GameMap.Instance.Select(null);
        GameMap.Instance.RemoveExitSprites();
		SetState(GameState.IdleActivated);
	}

	/// <summary>
	/// Clears exit sprites whenever Selected is left, so they never stay on screen in other states.
	/// </summary>
	private IEnumerator Selected_ExitState()
	{
		GameMap.Instance.RemoveExitSprites();
		yield return null;
	}

#endregion


	// SupplyCheck state
#region SupplyCheck state
	public bool hadSupplyCheck  = false;

	/// <summary>
	/// Takes a snapshot of isolated units before the supply checks. Units isolated both before and
	/// after lose one strength point: a unit cut off at 3 strength drops to 2, while one that was
	/// reconnected loses nothing. Every unit still isolated afterwards is marked as finished, so it
	/// cannot act this turn.
	/// </summary>
	private IEnumerator SupplyCheck_EnterState()
	{
		if (!hadSupplyCheck)
		{
			List<Unit> isolatedUnits = new List<Unit>(GameMap.Instance.AllUnits);
			isolatedUnits.RemoveAll(obj => !obj.IsIsolated());

			if (Timeline.Instance.HasSupplyCheck(Team.Allied))
			{
				GameMap.Instance.CheckSupplies(Team.Allied);
			}
			if (Timeline.Instance.HasSupplyCheck(Team.Axis))
			{
				GameMap.Instance.CheckSupplies(Team.Axis);
			}

			List<Unit> allUnits = new List<Unit>(GameMap.Instance.AllUnits);
			foreach (Unit unit in allUnits)
			{
				if (isolatedUnits.Contains(unit) && unit.IsIsolated())
				{
					unit.TotalStrength--;
				}
			}

			foreach (Unit unit in GameMap.Instance.AllUnits)
			{
				if (unit.IsIsolated())
				{
					unit.HasFinishedActivation = true;
				}
			}

			hadSupplyCheck = true;
		}
		
		yield return null;
		SetState(GameState.AxisFuelShortage);
	}
#endregion

	/// <summary>
	/// Callback after a unit action: the combat preview is rebuilt and control returns to Selected
	/// for further actions.
	/// </summary>
	private void FinishedAction()
	{
		_combatPreview.Show(GameMap.Instance.GetTilesWithCombat(), SolveCombatForTile);
		SetState(GameState.Selected);
	}

	/// <summary>
	/// Counts consecutive passes. CommitTurn resets it on a real move, and NextPlayer ends the day
	/// when it reaches 2.
	/// </summary>
	private int _passes = 0;
	public int Passes
	{
		get
		{
			return _passes;
		}
		set
		{
			_passes = value;
		}
	}

	/// <summary>
	/// Set by CommitTurn once any Axis unit has reachedMeuse; LoadGame restores it.
	/// </summary>
	public bool britishReleased = false;
	public bool multiplayerNewTurn = false;

	private Team CurrentTeam
	{
		get { return SingletonComponent<Players>.Instance.CurrentPlayer.Team; }
	}
	/// <summary>
	/// Read from PlayerPrefs on every access; code here compares it only with "Online".
	/// </summary>
	public string GameMode
	{
		get
		{
			return PlayerPrefs.GetString("GameMode");
		}
	}

	/// <summary>
	/// The manager starts in None, where no input handler acts, until BeginBriefing moves to
	/// Intermediate.
	/// </summary>
	private void Start()
	{
		SetState(GameState.None);
	}

	private IEnumerator VerboseWait(string state)
	{
		Debug.Log(state + ": Waiting 1 sec.");
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Saving is allowed only while a player is idle or has a unit selected, never while actions,
	/// combat or start-of-day steps are in progress.
	/// </summary>
	public bool CanSave()
	{
		return (GameState)currentState == GameState.IdleNotActivated || 
			   (GameState)currentState == GameState.IdleActivated || 
			   (GameState)currentState == GameState.Selected;
	}

	/// <summary>
	/// Casts from the main camera through the screen point up to 1000 units against the given layer
	/// mask. Callers pass layer 8 for tiles, 9 for units and 12 for exit sprites. It returns the T
	/// component on the hit collider's object, or null if nothing was hit.
	/// </summary>
	private T ScanFor<T>(Vector3 mousePosition, LayerMask mask) where T : MonoBehaviour
	{
		RaycastHit hit;
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(mousePosition);
		if (!Physics.Raycast(ray, out hit, 1000.0f, mask))
		{
			return null;
		}

		GameObject colliderObject = hit.collider.gameObject;
		return colliderObject.GetComponent<T>();
	}

	private void SetState(GameState state)
	{
		SingletonComponent<StateStack>.Instance.PushState(state, this);
	}
	
	private bool Select(Unit unit)
	{
		return GameMap.Instance.Select(unit);
	}

	public void SetDay(int x)
	{
		Timeline.Instance.CurrentDay = x;
		GameMap.Instance.UnactivateUnits(Team.Allied);
		GameMap.Instance.UnactivateUnits(Team.Axis);
	}

	public void BeginBriefing()
	{
		SetState(GameState.Intermediate);
	}

	/// <summary>
	/// During breakthrough, replacements or commando, the undo stays inside the current state.
	/// Otherwise, undoing a tile activation returns to IdleNotActivated, and undoing anything else
	/// deselects the unit and returns to IdleActivated.
	/// </summary>
	public void DoUndo()
	{
		if (HasBreakthrough || HasReplacements || HasCommando)
		{
			UndoSystem.Instance.Undo();
		}
		else
		{
			if (UndoSystem.Instance.Undo() == UndoSystem.RegisterType.ActivateTile)
			{
				SetState(GameState.IdleNotActivated);
			}
			else
			{
				GameMap.Instance.Select(null);
				SetState(GameManager.GameState.IdleActivated);
			}

		}
	}

	/// <summary>
	/// Counts completed turns. NextPlayer increments it, HasSurpriseAttack compares it with the
	/// scenario's surprise-attack duration and LoadGame restores it.
	/// </summary>
	private int _numberOfCommits = 0;
	public int NumberOfCommits
	{
		get
		{
			return _numberOfCommits;
		}
	}
			
	/// <summary>
	/// Ends the current player's actions. It clears interdictions, undo history and every
	/// breakthrough mark, then tracks passes and always moves to Combat, which resolves before the
	/// turn passes. The breakthrough fields are cleared so a new breakthrough can only come from
	/// this turn's combat.
	/// </summary>
	public void CommitTurn(bool pass)
	{
		Debug.Log("DEBUG --- GameManager.CommitTurn(" + pass + ")");
		EventManager.CommitTurn(pass);

		GameMap.Instance.ClearInterdictions();

		UndoSystem.Instance.Clear();

		foreach (Unit unit in GameMap.Instance.AllUnits)
		{
			unit.RemoveBreakthrough();

			if (unit.Team == Team.Axis && unit.reachedMeuse)
			{
				britishReleased = true;
			}
		}

		_breakthroughTile = null;
        _breakthroughUnits = null;

		if (pass == false)
		{
			Passes = 0;
		}
		else
		{
			Passes++;
			MenuManager.Instance.ShowPass();
		}

		SetState(GameState.Combat);
	}

	/// <summary>
	/// With a duration of 2, the surprise attack lasts on day 16 while the commit count is 0 or 1
	/// and ends when it reaches 2.
	/// </summary>
	public bool HasSurpriseAttack()
	{
        return ((Timeline.Instance.CurrentDay == 16) && (_numberOfCommits < Scenario.Instance.GetSurpriseAttackDuration()));
	}
	
	/// <summary>
	/// When the commit count reaches the surprise-attack duration, every unit is reset. The
	/// indicator shows the current team as next while the surprise attack lasts, because the same
	/// side keeps moving. The commit count is shown only when TimePassed is 10. Two passes in a row
	/// end the day and reset the pass count.
	/// </summary>
	private void NextPlayer()
	{
		Debug.Log("DEBUG --- GameManager.NextPlayer");

		GameMap.Instance.EndTurn();
		Timeline.Instance.EndTurn();

		_numberOfCommits++;

		if (_numberOfCommits == Scenario.Instance.GetSurpriseAttackDuration())
		{
			foreach (Unit unit in GameMap.Instance.AllUnits)
			{
				unit.HasFinishedActivation = false;
				unit.Deactivate();
			}
		}

		MenuManager.Instance.ShowTurnIndicator(
			Timeline.Instance.CurrentDay,
            Timeline.Instance.TimePassed,
			HasSurpriseAttack() ? SingletonComponent<Players>.Instance.CurrentPlayer.Team : SingletonComponent<Players>.Instance.GetNextPlayer().Team,
            Timeline.Instance.TimePassed == 10 ? _numberOfCommits : 0,
			Passes == 2,
			Timeline.Instance.DayEnded());

		if (Passes == 2)
		{
			Timeline.Instance.EndDay();
			Passes = 0;
		}
	}

	/// <summary>
	/// After the final replayed command, a new seed is drawn and stored. A finished day goes to
	/// EndOfDay, where the online handover happens. Otherwise the turn passes to the other player,
	/// except during the surprise attack, and the next Briefing starts. Online turns that change
	/// player are handed over or, during a replay, saved. A replay also gets FinishedCommand to
	/// release the waiting command.
	/// </summary>
	public void ContinueNextPlayer()
	{
		
		Debug.Log("DEBUG --- GameManager.ContinueNextPlayer");

		if (_lastCommand)
		{
			MyRandom.NewSeed();
			PlayerPrefs.SetInt("randomSeed", MyRandom.Seed);
			Debug.Log("Setting random seed: " + MyRandom.Seed);
			_lastCommand = false;
		}

		Player thisPlayer = SingletonComponent<Players>.Instance.CurrentPlayer;
		if (Timeline.Instance.DayEnded())
		{
			SetState(GameState.EndOfDay);
		}
		else
		{
			if (!HasSurpriseAttack())
			{
				SingletonComponent<Players>.Instance.NextPlayer();
			}

			SetState(GameState.Briefing);
		}

		if (!Timeline.Instance.DayEnded() && GameMode == "Online" && thisPlayer != SingletonComponent<Players>.Instance.CurrentPlayer)
		{
			if (!HasReplay)
			{
				NetworkGameManager.Instance.HandleOnNewTurn();
			}
			else
			{
				SaveGameManager.Instance.Save("Online", string.Empty);
			}
		}

		if(!Timeline.Instance.DayEnded() && HasReplay)
		{
            Instance.FinishedCommand();
		}
	}
#region Breakthrough state
	public bool HasBreakthrough
	{
		get
		{
			return _breakthroughTile != null;
		}
	}

	public bool HasReplacements
	{
		get
		{
			return (GameState)currentState == GameState.Replacements;
		}
	}

	public bool HasCommando
	{
		get
		{
			return (GameState)currentState == GameState.AxisCommando;
		}
	}

	private Tile _breakthroughTile      = null;
	private List<Unit> _breakthroughUnits = null;

	/// <summary>
	/// Only units whose CanBreakthrough is true are kept; entering the Breakthrough state then
	/// handles an empty result.
	/// </summary>
	public void Breakthrough(Tile tile, List<Unit> units)
	{
		_breakthroughTile = tile;
        _breakthroughUnits = units.Where(obj => obj.CanBreakthrough).ToList();

		SetState(GameState.Breakthrough);
	}

    /// <summary>
    /// Expects an existing breakthrough list, that is, a call after Breakthrough(); null units are
    /// ignored.
    /// </summary>
    public void AddBreakthrough(Unit unit)
    {
        if (unit != null)
        {
            _breakthroughUnits.Add(unit);
        }
    }
#endregion

	// Singleton
	private static GameManager _instance = null;
	/// <summary>
	/// Returns the scene's GameManager, or creates one on a new GameObject that survives scene
	/// loads.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (GameManager)FindObjectOfType(typeof(GameManager));

				if (_instance == null)
				{
					GameObject singleton = new GameObject();
					_instance = singleton.AddComponent<GameManager>();
					singleton.name = "(singleton)" + typeof(GameManager).ToString();
					DontDestroyOnLoad(singleton);
					Debug.Log("[Singleton] Created " + singleton);
				}
			}
			return _instance;
		}
	}
	/// <summary>
	/// The first instance keeps itself and creates the fuel shortage list that the fuel step and
	/// EndOfDay rely on; any later GameManager object is destroyed.
	/// </summary>
	public void Awake()
	{
		if (_instance == null)
		{
			_instance = gameObject.GetComponent<GameManager>();
			_fuelShortages = new List<string>();
		}
		else
		{
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Returns false during replacements and commando. With no activated tile, a move is still
    /// possible. Otherwise it looks for an unfinished, movable current-team unit on the activated
    /// tile, provided that tile is not waiting for combat.
    /// </summary>
    public bool HasMovesLeft()
    {
        if ((GameState)currentState == GameState.Replacements || (GameState)currentState == GameState.AxisCommando)
        {
            return false;
        }

        Tile tile = GameMap.Instance.ActivatedTile;
        if (tile == null)
        {
            return true;
        }

        List<Tile> combatTiles = GameMap.Instance.GetTilesWithCombat().ToList<Tile>();
        foreach (Unit unit in tile.Units(CurrentTeam))
        {
            if (unit.Tile == tile && unit.HasFinishedActivation == false &&
                unit.CanMove == true && !combatTiles.Contains(tile))
            {
                return true;
            }
        }

        return false;
    }
}
