using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedInspector;

/// <summary>
/// Drives the tutorial scene step by step. Each step shows its panel (the TutorialDescription's
/// prefab of the same index, a "Tutorial Panel" with its text and tail), sets the TutorialMenu's
/// switches and waits for its button, tile or unit; TutorialMenu, DailyBriefing and CombatPanel
/// call back when it comes. The player has the Axis; the computer's Allied turn is a pass.
/// </summary>
[AdvancedInspector]
public class TutorialManager : StateMachineBase
{
	public enum TutorialState
	{
		None,           // the opening turn indicator
		Briefing,       // waits for a briefing or menu button (ButtonWaited)
		ActivateTile,
		SelectUnit,
		MoveUnit,
		UnitAction,     // a unit is moving: clicks wait
		Commit,
		Combat,
		TurnIndicator,
		End
	}

	// What each step waits for: a button ("Supply", "Close", "Calendar", "Commit", "Continue",
	// "Close Combat", "Main Menu"), a tile or a unit (by name), or nothing (the combat plays).
	private class Step
	{
		public TutorialState state;
		public string waited;
		public PrefabAnchors.PrefabPlacement placement;

		public Step(TutorialState state, string waited, PrefabAnchors.PrefabPlacement placement)
		{
			this.state = state;
			this.waited = waited;
			this.placement = placement;
		}
	}

	private const PrefabAnchors.PrefabPlacement Top = PrefabAnchors.PrefabPlacement.Top;
	private const PrefabAnchors.PrefabPlacement Center = PrefabAnchors.PrefabPlacement.Center;
	private const PrefabAnchors.PrefabPlacement Bottom = PrefabAnchors.PrefabPlacement.Bottom;

	private static readonly Step[] Steps =
	{
		new Step(TutorialState.None, "Continue", Top),
		new Step(TutorialState.Briefing, "Supply", Bottom),
		new Step(TutorialState.Briefing, "Axis Artillery", Bottom),
		new Step(TutorialState.Briefing, "Close", Bottom),
		new Step(TutorialState.Briefing, "Calendar", Center),
		new Step(TutorialState.ActivateTile, "Losheim", Top),
		new Step(TutorialState.SelectUnit, "1 SS Panzer Division", Top),
		new Step(TutorialState.MoveUnit, "St Vith", Top),
		new Step(TutorialState.Commit, "Commit", Top),
		new Step(TutorialState.Combat, null, Top),
		new Step(TutorialState.Combat, "Close Combat", Top),
		new Step(TutorialState.TurnIndicator, "Continue", Top),
		new Step(TutorialState.TurnIndicator, "Continue", Top),
		new Step(TutorialState.Commit, "Commit", Top),
		new Step(TutorialState.TurnIndicator, "Continue", Top),
		new Step(TutorialState.End, "Main Menu", Center),
	};

	private static TutorialManager _instance;

	[Inspect, SerializeField]
	private TutorialMenu _tutorialMenu;

	[Inspect, SerializeField]
	private Camera _UICamera;

	[Inspect, SerializeField]
	private TurnIndicator _turnIndicator;

	[Inspect, SerializeField]
	private Transform _commitButton;

	[Inspect, SerializeField]
	private Transform _panelContainer;

	private int _step = -1;
	private GameObject _panel;
	private TutorialTail[] _tails = new TutorialTail[0];
	private List<Tile> _combatTiles;
	private bool _moved;
	private int _passes;

	public static TutorialManager Instance
	{
		get { return _instance; }
	}

	// The briefing or menu button the current step waits for, else null.
	public string ButtonWaited
	{
		get { return CurrentStep != null && CurrentStep.state == TutorialState.Briefing ? CurrentStep.waited : null; }
	}

	private Step CurrentStep
	{
		get { return _step >= 0 && _step < Steps.Length ? Steps[_step] : null; }
	}

	void Awake()
	{
		_instance = this;
		currentState = TutorialState.None;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	void Start()
	{
		PlaceUnits();
		// The day starts with the side to move on the indicator, as GameManager's games do.
		_turnIndicator.RefreshTurnIndicator();
		GoTo(0);
		_tutorialMenu.ShowTurnIndicator(false);
	}

	private void PlaceUnits()
	{
		foreach (TutorialDescription.TUnit entry in TutorialTimeline.Instance.Description.Units)
		{
			GameObject prefab = Resources.Load("Units/" + entry.unit) as GameObject;
			Tile tile = GameMap.Instance.NameToTile(entry.tile);
			if (prefab == null || tile == null)
			{
				Debug.LogError("Tutorial: cannot place " + entry.unit + " on " + entry.tile);
				continue;
			}
			Unit unit = (Instantiate(prefab) as GameObject).GetComponent<Unit>();
			unit.Team = entry.team;
			GameMap.Instance.AddUnit(unit, tile);
		}
		GameMap.Instance.RefreshContextModifiers();
	}

	#region Steps

	// Called when the awaited button, tile, unit or combat has come.
	public void NextMove()
	{
		if (_step + 1 < Steps.Length)
			GoTo(_step + 1);
	}

	// Continue on the opening turn indicator: the briefing opens.
	public void StartUIPhase()
	{
		GoTo(1);
		_tutorialMenu.ShowDailyBriefing();
	}

	// Continue on the turn indicator before the Allied turn: the computer passes.
	public void AITurn()
	{
		EndTurn(true);
	}

	public void Commit(bool pass)
	{
		if (CurrentStep == null || CurrentStep.waited != "Commit")
			return;
		EndTurn(pass);
	}

	private void GoTo(int step)
	{
		_step = step;
		Step current = Steps[step];
		_tutorialMenu.CommitEnabled(current.waited == "Commit");
		_tutorialMenu.ContinueButtonEnabled(current.waited == "Continue");
		_tutorialMenu.CalendarEnabled(current.waited == "Calendar");
		_tutorialMenu.CloseBriefingEnabled(current.waited == "Close");
		// The combat panel opens with its close button off.
		if (current.waited == "Close Combat")
			_tutorialMenu.CloseCombatEnabled(true);
		SetState(current.state);
		ShowPanel(step, current.placement);
	}

	private void ShowPanel(int step, PrefabAnchors.PrefabPlacement placement)
	{
		if (_panel != null)
			Destroy(_panel);
		// Each tail has moved itself to the tail container.
		foreach (TutorialTail tail in _tails)
		{
			if (tail != null)
				Destroy(tail.gameObject);
		}
		_panel = null;
		_tails = new TutorialTail[0];

		string[] prefabs = TutorialTimeline.Instance.Description.Prefabs;
		GameObject prefab = step < prefabs.Length ? Resources.Load(prefabs[step]) as GameObject : null;
		if (prefab != null)
		{
			// The prefab is kept inactive so its tails can be found before they wake.
			_panel = Instantiate(prefab) as GameObject;
			_panel.name = "Tutorial Panel";
			_panel.transform.parent = _panelContainer;
			_tails = _panel.GetComponentsInChildren<TutorialTail>(true);
			_tutorialMenu.SetAnchors(_panel, placement);
			_panel.SetActive(true);
		}

		TMPro.TextMeshPro text = _panel != null ? _panel.GetComponentInChildren<TMPro.TextMeshPro>() : null;
		Debug.Log("Tutorial step " + (step + 1) + " (waits for " + (Steps[step].waited ?? "the combat") + "): "
			+ (text != null ? text.text : string.Empty));
	}

	// Ends the side's turn: a commit without a move is a pass. Combats are fought first; then the
	// turn indicator shows the time passed and the next side (the day ends after two passes).
	private void EndTurn(bool pass)
	{
		pass = pass || !_moved;
		_moved = false;
		_passes = pass ? _passes + 1 : 0;
		if (pass)
			_tutorialMenu.ShowPass();

		GameMap.Instance.ClearInterdictions();
		_combatTiles = GameMap.Instance.GetTilesWithCombat().ToList();
		if (_combatTiles.Count > 0)
		{
			NextMove();
			SolveNextCombat();
		}
		else
		{
			FinishedCombats();
		}
	}

	private void SolveNextCombat()
	{
		Tile tile = _combatTiles[0];
		_combatTiles.RemoveAt(0);
		StartCoroutine(TutorialCombatManager.Instance.SolveCombat(tile, CombatClosed, _combatTiles));
	}

	// The combat panel closed (its retreats done).
	private void CombatClosed(List<Tile> tiles)
	{
		GameMap.Instance.RefreshTiles();
		if (_combatTiles.Count > 0)
		{
			GoTo(_step - 1);
			SolveNextCombat();
		}
		else
		{
			FinishedCombats();
		}
	}

	private void FinishedCombats()
	{
		GameMap.Instance.EndTurn();
		bool dayOver = _passes == 2;
		_tutorialMenu.ShowTurnIndicator(dayOver);
		if (!dayOver)
			Players.Instance.NextPlayer();
		NextMove();
	}

	// The scripted combats end in a retreat; a breakthrough is not part of the tutorial, so the
	// winners stay where they are.
	public void Breakthrough(Tile tile)
	{
		Debug.Log("Tutorial: breakthrough at " + tile.name + " is not played");
	}

	#endregion

	#region Map input

	private void ActivateTile_InputHandler(Vector3 mousePosition)
	{
		Tile tile = ScanFor<Tile>(mousePosition, 1 << 8);
		if (tile != null && tile.name == CurrentStep.waited && GameMap.Instance.ActivateTile(tile, Players.Instance.CurrentPlayer.Team))
			NextMove();
		else
			_tutorialMenu.ShowPopup(PopupManager.Type.TutorialFollow);
	}

	private void SelectUnit_InputHandler(Vector3 mousePosition)
	{
		Unit unit = ScanFor<Unit>(mousePosition, 1 << 9);
		if (unit != null && unit == GameMap.Instance.NameToUnit(CurrentStep.waited) && GameMap.Instance.Select(unit))
			NextMove();
		else
			_tutorialMenu.ShowPopup(PopupManager.Type.TutorialFollow);
	}

	private void MoveUnit_InputHandler(Vector3 mousePosition)
	{
		Tile tile = ScanFor<Tile>(mousePosition, 1 << 8);
		if (tile != null && tile.name == CurrentStep.waited && tile.Action != tile.DoNothing)
		{
			_moved = true;
			SetState(TutorialState.UnitAction);
			tile.DoAction(NextMove);
		}
		else
		{
			_tutorialMenu.ShowPopup(PopupManager.Type.TutorialFollow);
		}
	}

	private T ScanFor<T>(Vector3 mousePosition, LayerMask mask) where T : MonoBehaviour
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(mousePosition);
		if (!Physics.Raycast(ray, out hit, 1000.0f, mask))
			return null;
		return hit.collider.gameObject.GetComponent<T>();
	}

	private void SetState(TutorialState state)
	{
		SingletonComponent<StateStack>.Instance.PushState(state, this);
	}

	#endregion

	#region Tails

	// World point of the tutorial tail for a point of the UI.
	public Vector3 UITailPoint(Vector3 point)
	{
		return Camera.main.ScreenToWorldPoint(_UICamera.WorldToScreenPoint(point));
	}

	public Vector3 CommitPoint()
	{
		return UITailPoint(_commitButton.position);
	}

	public Vector3 TilePoint(string tileName)
	{
		Tile tile = GameMap.Instance.NameToTile(tileName);
		return tile != null ? tile.WorldPosition : Vector3.zero;
	}

	#endregion
}
