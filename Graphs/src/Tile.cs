using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;

[Serializable]
[AdvancedInspector]
public class Tile : MonoBehaviour
{

	/// <summary>
	/// Unity builds MonoBehaviours itself; fields are set up in Awake, not here.
	/// </summary>
	public Tile()
	{
	}

	// Types of actions for highligted tiles
	public enum HighlightType
	{
		Move,
		Path,
		Attack,
		None
	}

	// Combat properties of tiles
	public enum TileProperty
	{
		Woods,
		Forest,
		Town,
		City
	}

	/// <summary>
	/// A const is not serialized, so the inspector attributes have no effect; Awake sets Range to 2
	/// on its own.
	/// </summary>
	[SerializeField]
	[Inspect]
	private const int _range = 2;

	[SerializeField]
	[Inspect]
	public float WorldWidth = 20f;

	[SerializeField]
	[Inspect]
	public float WorldHeight = 20f;

	// Objective tile's DayVP
	[SerializeField]
	[Inspect]
	private int _dayVP = 0;

	// Objective tile's DayVP modifier
	[SerializeField]
	[Inspect]
	private int _strengthDayVP = 0;

	/// <summary>
	/// Multiplies the side offset of -1, 0 or 1, so it is the horizontal gap between the two sides
	/// of a contested stack.
	/// </summary>
	[SerializeField]
	[Inspect]
	private int _unitXDisplacementFactor = 1;

	[SerializeField]
	[Inspect]
	private GameObject _sphere;

	/// <summary>
	/// -1 means not activated this turn and 0 means activated; Activate and FinishActivation move
	/// between these two values only.
	/// </summary>
	private int _activatedStatus = -1;

	public int DayVP
	{
		get
		{
			return _dayVP;
		}
	}

	public int StrengthDayVP
	{
		get
		{
			return _strengthDayVP;
		}
	}

	public bool IsObjective
	{
		get
		{
			// A tile counts as an objective if either VP value is positive; zero or negative
			// values on both make it a plain tile.
			return _dayVP > 0 || _strengthDayVP > 0;
		}
	}

	// Position of the tile in units not related to the map image
	public Vector3 WorldPosition
	{
		get
		{
			return _sphere.transform.position;
		}
	}

	public bool IsActivated
	{
		get
		{
			return _activatedStatus == 0;
		}
	}

	// Type of tile
	[Inspect]
	[SerializeField]
	public TileType Type;

	[Inspect]
	[SerializeField]
	public int Range;

	[SerializeField]
	[Inspect]
	private List<TileNeighbour> _myNeighbours;

	public Action<Tile, Action> Action;

	// Combat properties of a tile (indexes of TileProperty)
	[SerializeField]
	[Inspect]
	private List<TileProperty> _combatProperties;

	// How many units have entered the river crossing on this tile this turn
	private int _unitsEnteredRiver = 0;

	private bool _axisHasSupplies = true;

	private bool _alliesHasSupplies = true;

	[SerializeField]
	[Inspect]
	private Team _team;

	[Inspect]
	[SerializeField]
	private List<Unit> _alliedUnits;

	[Inspect]
	[SerializeField]
	private List<Unit> _axisUnits;

	// Procedure called at the start of the game
	void Awake()
	{
		// Keeps DoAction from failing on a null delegate when no action was assigned before Awake.
		if (Action == null)
		{
			Action = DoNothing;
		}

		// Overrides any inspector value, so every tile starts with a range of 2.
		Range = _range;

		// Replaces any serialized unit lists, so every tile starts empty at runtime.
		_alliedUnits = new List<Unit>();
		_axisUnits = new List<Unit>();
	}

	// Do the action on this tile
	public void DoAction(Action callback)
	{
		// The action must call the callback itself, otherwise the caller waits forever.
		Action(this, callback);
	}

	// Default action on a tile
	public void DoNothing(Tile tile, Action callback)
	{
		Debug.Log("No action on tile");
		callback();
	}

	// Find out if this tile is a neighbour of the specified tile
	public bool HasNeighbour(Tile neighbour)
	{
		foreach (TileNeighbour tile in _myNeighbours)
			if (tile.Tile == neighbour)
				return true;

		return false;
	}

	// Add a neighbour to this tile
	public void SetNeighbour(TileNeighbour neighbour)
	{
		if (_myNeighbours == null)
			_myNeighbours = new List<TileNeighbour>();

		// This check also ends the recursion below: the reciprocal call finds this tile already
		// listed and returns.
		if (HasNeighbour(neighbour.Tile))
			return;

		// Adds the reciprocal link with the same edge type, so both tiles always agree on the
		// edge.
		_myNeighbours.Add(neighbour);

		// Add the reciprocal neighbour to the tile
		neighbour.Tile.SetNeighbour(new TileNeighbour(this, neighbour.edgeType));
	}

	// Get all of the tile's neighbours
	public TileNeighbour[] GetNeighbours()
	{
		return _myNeighbours.ToArray();
	}

	// Get the edge type of a tile
	public EdgeType GetEdgeType(Tile tile)
	{
		// Returns EdgeType.None for a tile that is not a neighbour, the same as a neighbour stored
		// with no edge.
		TileNeighbour neighbour = _myNeighbours.FirstOrDefault(myNeighbour => myNeighbour.Tile == tile);

		return neighbour != null ? neighbour.edgeType : EdgeType.None;
	}

	public void ApplySupply(Team team, bool hasSupplies)
	{
		if (team == Team.Allied)
		{
			_alliesHasSupplies = hasSupplies;

			// A supplied tile resets each unit's count to zero; an unsupplied one adds one day per
			// call, so call this once per supply check.
			foreach (Unit unit in _alliedUnits)
			{
				if (hasSupplies)
				{
					unit.OutOfSupplyDays = 0;
				}
				else
				{
					unit.OutOfSupplyDays++;
				}
			}
		}
		else
		{
			_axisHasSupplies = hasSupplies;

			foreach (Unit unit in _axisUnits)
			{
				if (hasSupplies)
				{
					unit.OutOfSupplyDays = 0;
				}
				else
				{
					unit.OutOfSupplyDays++;
				}
			}
		}
	}

	public bool TracesSupplies(Team team)
	{
		return GameMap.Instance.TracesSupplies(this, team);
	}

	public bool TeamHasSupplies(Team team)
	{
		return team == Team.Allied ? _alliesHasSupplies : _axisHasSupplies;
	}

	public int TeamStrength(Team team)
	{
		int strength = 0;
		if (team == Team.Allied)
		{
			foreach (Unit unit in _alliedUnits)
			{
				strength += unit.TotalStrength;
			}
		}
		else
		{
			foreach (Unit unit in _axisUnits)
			{
				strength += unit.TotalStrength;
			}
		}

		return strength;
	}

	public int UsableStrength(Team team)
	{
		int strength = 0;
		if (team == Team.Allied)
		{
			foreach (Unit unit in _alliedUnits)
			{
				// Units that have finished activating are left out of the total.
				if (!unit.HasFinishedActivation)
				{
					strength += unit.TotalStrength;
				}
			}
		}
		else
		{
			foreach (Unit unit in _axisUnits)
			{
				if (!unit.HasFinishedActivation)
				{
					strength += unit.TotalStrength;
				}
			}
		}

		return strength;
	}

	public bool IsHighlighted
	{
		get
		{
			// The renderer is hidden while a tile is highlighted, so a disabled renderer means
			// highlighted.
			return !renderer.enabled;
		}
	}

	public bool CanBeActivated(Team team)
	{
		// Tile has no units
		if (Units(team) == null || Units(team).Count == 0)
		{
			return false;
		}
		
		// Tile has units
		return Units(team).FirstOrDefault(unit => !unit.HasFinishedActivation) != null;
	}

	public int HitsAbsorbed
	{
		get
		{
			int combatLoss = 0;

			// Terrain gives 1 for Woods and 2 for Forest; Town and City give 1 and 2 more only
			// when the defender controls the tile.
			if (_combatProperties.Contains(TileProperty.Woods))
			{
				combatLoss++;
			}

			if (_combatProperties.Contains(TileProperty.Forest))
			{
				combatLoss += 2;
			}

			if (_combatProperties.Contains(TileProperty.Town) && Team == Players.Instance.Defender)
			{
				combatLoss++;
			}

			if (_combatProperties.Contains(TileProperty.City) && Team == Players.Instance.Defender)
			{
				combatLoss += 2;
			}

			// The cap depends on defender strength: 2 or less absorbs at most 1 hit, exactly 3 at
			// most 2, and more has no cap. Example: Forest and City held by a defender of strength
			// 3 gives 4, capped to 2.
			if (TeamStrength(Players.Instance.Defender) <= 2)
			{
				return Math.Min(combatLoss, 1);
			}

			if (TeamStrength(Players.Instance.Defender) == 3)
			{
				return Math.Min(combatLoss, 2);
			}

			return combatLoss;
		}
	}

	/// <summary>
	/// Same terrain sum as HitsAbsorbed but with no defender or strength rules, so Town and City
	/// always count.
	/// </summary>
	public int Properties
	{
		get
		{
			int combatLoss = 0;
			
			if (_combatProperties.Contains(TileProperty.Woods))
			{
				combatLoss++;
			}
			
			if (_combatProperties.Contains(TileProperty.Forest))
			{
				combatLoss += 2;
			}

			if (_combatProperties.Contains(TileProperty.Town))
			{
				combatLoss++;
			}
			
			if (_combatProperties.Contains(TileProperty.City))
			{
				combatLoss += 2;
			}

			return combatLoss;
		}
	}

	public void ColorSupply()
	{
	}

	public int UnitsEnteredRiver
	{
		get
		{
			return _unitsEnteredRiver;
		}
		set
		{
			_unitsEnteredRiver = value;
		}
	}

	public bool IsSupplyTile
	{
		get
		{
			// Supply and exit tiles are known only by their GameObject names, so renaming them in
			// the scene changes game rules.
			return name == "Supply Axis Tile" || name == "Supply Allied Tile";
		}
	}

	public bool IsExitTile
	{
		get
		{
			return name.EndsWith("Exit Tile");
		}
	}

	public bool AdjacentToMeuse
	{
		get
		{
			return GameMap.Instance.AdjacentToMeuse.Contains(this);
		}
	}

	public bool CrossMeuse
	{
		get
		{
			return GameMap.Instance.CrossMeuse.Contains(this);
		}
	}

	public bool StartingAxisTile
	{
		get
		{
			return GameMap.Instance.AxisStarting.Contains(this);
		}
	}

	public bool ClearTerrain()
	{
		return !_combatProperties.Contains(Tile.TileProperty.Forest) && !_combatProperties.Contains(Tile.TileProperty.Woods);
	}

	public bool HasCombatProperty(TileProperty property)
	{
		return _combatProperties.Contains(property);
	}

	public TileProperty[] GetCombatProperties()
	{
		return _combatProperties.ToArray();
	}

	public void PlaceUnits(List<Unit> units)
	{
		// Add the units to their team's list
		foreach (Unit unit in units)
		{
			// Each unit goes to its own team's list, so a mixed list splits across both sides.
			List<Unit> teamUnits = Units(unit.Team);
			teamUnits.Add(unit);
			unit.Tile = this;
		}

		// Position the axis front and back
		for (int i = 0; i < _axisUnits.Count; i++)
		{
			float sideOffset = SideOffset(_axisUnits[i].Team);
			// Centres the column vertically: with 3 units and a step of 40 the offsets are +40, 0
			// and -40, and the last unit sits highest.
			float middleUnitOffset = (_axisUnits.Count - 1) * (unitHeight + unitSpacing) / 2;

			// z = -2 draws the units in front of the tile.
			_axisUnits[i].transform.position = CenterVector3 + new Vector3(_unitXDisplacementFactor * sideOffset, middleUnitOffset - (_axisUnits.Count - i - 1) * (unitHeight + unitSpacing), -2);
		}
		
		// Position the allies front and back
		for (int i = 0; i < _alliedUnits.Count; i++)
		{
			float sideOffset = SideOffset(_alliedUnits[i].Team);
			float middleUnitOffset = (_alliedUnits.Count - 1) * (unitHeight + unitSpacing) / 2;
			
			_alliedUnits[i].transform.position = CenterVector3 + new Vector3(_unitXDisplacementFactor * sideOffset, middleUnitOffset - (_alliedUnits.Count - i - 1) * (unitHeight + unitSpacing), -2);
		}
	}

	public bool HasOnlyUnits(Team team)
	{
		Team enemy = team == Team.Axis ? Team.Allied : Team.Axis;
		return Units(team).Count > 0 && Units(enemy).Count == 0;
	}

	public bool HasOnlyEnemyUnits(Team team)
	{
		Team enemy = team == Team.Axis ? Team.Allied : Team.Axis;
		return Units(enemy).Count > 0 && Units(team).Count == 0;
	}

	public bool HasUnits(Team team)
	{
		return Units(team) != null && Units(team).Count > 0;
	}

	public List<Unit> Units(Team team, UnitType type)
	{
		return Units(team).Where(unit => unit.UnitType == type).ToList();
	}

	public List<Unit> UnitsForBreakthrough(Team team)
	{
		return Units(team).Where(unit => unit.CanBreakthrough).ToList();
	}

	public List<Unit> UsableUnits(Team team)
	{
		return Units(team).Where(obj => !obj.HasFinishedActivation).ToList();
	}

	public List<Unit> Units(Team team)
	{
		// Check if collections are initialized
		if (_alliedUnits == null)
		{
			_alliedUnits = new List<Unit>();
		}

		if (_axisUnits == null)
		{
			_axisUnits = new List<Unit>();
		}

		return team == Team.Allied ? _alliedUnits : _axisUnits;
	}

	// Units from both sides
	public List<Unit> AllUnits() {
		List<Unit> units = new List<Unit>();
		units.AddRange(Units(Team.Allied));
		units.AddRange(Units(Team.Axis));

		return units;
	}

	// Team currently controlling this tile
	public Team Team
	{
		get
		{
			return _team;
		}
	}

	// Sets the team controlling this tile
	public void SetTeam(Team team)
	{
		_team = team;
	}

	// Resets the team controlling this tile based on unit owners
	public void ResetTeam()
	{
		// With both sides present or no units at all, control stays as it was.
		if (_alliedUnits.Count == 0 && _axisUnits.Count > 0)
		{
			_team = Team.Axis;
		}
		else if (_alliedUnits.Count > 0 && _axisUnits.Count == 0)
		{
			_team = Team.Allied;
		}
	}

	// Is the unit in one of the tile's lists
	public bool ContainsUnit(Unit unit)
	{
		if (Units(unit.Team) == null)
		{
			return false;
		}
		
		return Units(unit.Team).Contains(unit);
	}

	// Tile has room for more units
	public bool HasVacancy(Team team)
	{
		if (IsExitTile)
		{
			return true;
		}
		
		//  Stacking is limited to three units per team
		if (Units(team) == null || Units(team).Count < 3)
		{
			return true;
		}

		return false;
	}
	
	// Switch the team controller of this tile
	public void ChangeTeam()
	{
		_team = _team == Team.Allied ? Team.Axis : Team.Allied;
	}
	
	// Remove a unit from a team's collection on this tile
	public bool RemoveUnit(Unit unit)
	{
		List<Unit> units = Units(unit.Team);

		if (!units.Contains(unit))
		{
			return false;
		}

		units.Remove(unit);
		unit.Tile = null;
		// Moves the remaining units back into formation after the removal.
		ShiftUnits(unit);

		return true;
	}
	
	// Add a unit to a team's collection on this tile
	public bool AddUnit(Unit unit)
	{
		List<Unit> units = Units(unit.Team);

		if (units.Contains(unit))
		{
			return false;
		}

		units.Add(unit);
		unit.Tile = this;
		ShiftUnits(unit);
		
		// Update team if necessary
		if (unit.Team == Team.Allied && _axisUnits.Count == 0)
		{
			_team = Team.Allied;
		}
		else if (unit.Team == Team.Axis && _alliedUnits.Count == 0)
		{
			_team = Team.Axis;
		}

		return true;
	}
	
	// Activate team's units on this tile
	public bool Activate(bool isActive, Team team)
	{
		// A tile whose units have all finished activating cannot be activated, even to deactivate
		// it.
		if (!CanBeActivated(team))
		{
			return false;
		}

		// A tile can only be activated once
		if (isActive)
		{
			// A second activation with isActive true is refused until FinishActivation or
			// UndoActivation resets the status.
			if (_activatedStatus != -1)
			{
				return false;
			}
			else
			{
				_activatedStatus = 0;
			}
		}

		foreach (Unit unit in Units(team))
		{
			if (!unit.HasFinishedActivation)
			{
				unit.Activate(isActive);
			}
		}

		return true;
	}

	// Deactivate the tile after moving / combat
	public void FinishActivation()
	{
		if (_activatedStatus == 0)
		{
			_activatedStatus = -1;

			// Only the current player's units are finished; the other side's units on the tile are
			// left as they are.
			foreach (Unit unit in Units(SingletonComponent<Players>.Instance.CurrentPlayer.Team))
			{
				unit.FinishActivation();
			}
		}
	}

	// Undo activation
	public void UndoActivation()
	{
		if (_activatedStatus != 0)
		{
			return;
		}

		_activatedStatus = -1;
		foreach (Unit unit in Units(SingletonComponent<Players>.Instance.CurrentPlayer.Team))
		{
			unit.UndoActivation();
		}
	}

	// Find out if any unit from both teams is active
	public bool HasCombat()
	{
		// Combat needs both sides present and at least one active unit on either side.
		if (_axisUnits.Count == 0 || _alliedUnits.Count == 0)
		{
			return false;
		}
		
		if (_axisUnits.Any(unit => unit.IsActive))
		{
			return true;
		}
		
		if (_alliedUnits.Any(unit => unit.IsActive))
		{
			return true;
		}

		return false;
	}

	// Find out if both teams have units on this tile
	public bool IsContested()
	{
		return _axisUnits.Count > 0 && _alliedUnits.Count > 0;
	}

	public Vector3 GetDisplacementVectorForNextUnit(Team team)
	{
		float offset = 0f;

		if (team == Team.Allied && _axisUnits.Count > 0)
		{
			offset = -1;
		}
		else if (team == Team.Axis && _alliedUnits.Count > 0)
		{
			offset = 1;
		}

		// Half a stack step for each unit already on that side.
		float distance = (team == Team.Axis ? _axisUnits.Count : _alliedUnits.Count) * (unitHeight + unitSpacing) / 2;

		return new Vector3(_unitXDisplacementFactor * offset, distance, -2);
	}

	// Shift all units to make space for the new one
	private void ShiftUnits(Unit unit)
	{
		// Axis units
		List<Unit> units = _axisUnits;
		float offset = SideOffset(Team.Axis);
		float middleUnitOffset = (units.Count - 1) * (unitHeight + unitSpacing) / 2;
		
		for (int i = 0; i < units.Count; i++)
		{
			// Moves units over one second with iTween, unlike PlaceUnits which places them at
			// once.
			iTween.MoveTo(units[i].gameObject, CenterVector3 + new Vector3(_unitXDisplacementFactor * offset, middleUnitOffset - (units.Count - i - 1) * (unitHeight + unitSpacing), -2), 1);
		}

		// Allied units
		units = _alliedUnits;
		offset = SideOffset(Team.Allied);
		middleUnitOffset = (units.Count - 1) * (unitHeight + unitSpacing) / 2;
		
		for (int i = 0; i < units.Count; i++)
		{
			iTween.MoveTo(units[i].gameObject, CenterVector3 + new Vector3(_unitXDisplacementFactor * offset, middleUnitOffset - (units.Count - i - 1) * (unitHeight + unitSpacing), -2), 1);
		}
	}
	
	// Get the center of the tile in world coordinates
	public Vector3 CenterVector3
	{
		get
		{
			// The first non-zero position is cached; a tile at the origin is looked up again each
			// time.
			if (colliderCenter != Vector3.zero)
			{
				return colliderCenter;
			}

			colliderCenter = WorldPosition;
			return colliderCenter;
		}
	}

	// Get the offset to set when order the stack at the tile by team
	private float SideOffset(Team team)
	{
		// Units sit in the middle when only one side is present, and only split left and right
		// when both are.
		if (_axisUnits.Count == 0 || _alliedUnits.Count == 0)
		{
			return 0;
		}
		
		return team == Team.Axis ? 1 : -1;
	}

	// Draw the displacement of the next unit for each team
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(CenterVector3, CenterVector3 + GetDisplacementVectorForNextUnit(Team.Axis));
		Gizmos.color = Color.green;
		Gizmos.DrawLine(CenterVector3, CenterVector3 + GetDisplacementVectorForNextUnit(Team.Allied));
	}

	// Mark activated tiles with combat
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		if (IsActivated && HasCombat())
		{
			Gizmos.DrawSphere(CenterVector3, 20f);
		}
	}
	
	/// <summary>
	/// Defaults to 0, so stacked units are spaced by their height alone.
	/// </summary>
	private float unitSpacing;
	private float unitHeight = 40f;
	private Vector3 colliderCenter = Vector3.zero;
}

[Serializable]
[Expandable]
public class TileNeighbour
{

	// Neighbouring tile
	[Inspect]
	[SerializeField]
	private Tile _tile; 

	// Type of edge between neighbours
	[Inspect]
	[SerializeField]
	public EdgeType edgeType;

	// Empty constructor
	public TileNeighbour()
	{
		_tile = null;
		edgeType = EdgeType.None;
	}

	public TileNeighbour(Tile t, EdgeType e)
	{
		_tile = t;
		edgeType = e;
	}

	public string GetName()
	{
		return _tile.name;
	}

	public Tile Tile
	{ 
		get
		{
			return _tile;
		}
		
		set
		{
			_tile = value;
		}
	}
}

public class Timeline : MonoBehaviour
{
	private int _currentDay;
	private int _commandoDay = 0;

	private TimelineDescription _timelineInfo;

	// Returns the instance
	private static Timeline _instance = null;
	public static Timeline Instance
	{
		get
		{
			return _instance;
		}
	}

	// Current day
	public int CurrentDay
	{
		get
		{
			return _currentDay;
		}
		
		set
		{
			_currentDay = value;
		}
	}

	// Current best commando day for axis
	public int CommandoDay
	{
		get
		{
			return _commandoDay;
		}
		set
		{
			_commandoDay = value;
		}
	}

	public int CurrentTime
	{
		get;
		set;
	}

	public string CurrentTimeString
	{
		get
		{
			// Time counts minutes from 360, so 0 shows as 06:00 and the 720-minute day ends at
			// 18:00.
			return TimeUtils.MinutesToTime(360 + CurrentTime);
		}
	}

	public Timeline()
	{
		CurrentTime = 0;
	}

	// Sets up the instance
	private void Awake()
	{
		// Set up the singleton
		if (_instance != null)
			Debug.LogError(name + ": error: already initialized"); 
        else
			_instance = this;

		_timelineInfo = Resources.Load("Timeline/Timeline1") as TimelineDescription;
	}	

	private void Start()
	{
		CurrentDay = Scenario.Instance.StartingDay;
		CommandoDay = 0;
		CurrentTime = 0;

		if (Scenario.Instance.GetSurpriseAttackDuration() > 0)
		{
			// On a surprise attack day the clock starts 30 minutes early.
			CurrentTime = -30;
		}
	}
	
	// Ends the current day
	public void EndDay()
	{
		// 720 is the full length of a day; DayEnded checks for it.
		CurrentTime = 720;
	}

	public bool DayHasSurpriseAttack()
	{
		return CurrentDay == 16;
	}
	
	public Team GetStartingTeam()
	{
		return Scenario.Instance.GetStartingTeam(CurrentDay);
	}
	
	// Gets all the units that will enter the map at the start of a day
	public List<Unit> GetReinforcements(bool releaseOkw = false)
	{
		return Scenario.Instance.GetReinforcements(CurrentDay, releaseOkw);
	}

	public bool HasCommando()
	{
		// Once a commando day has been recorded, no more commandos are rolled.
		if (_commandoDay != 0)
		{
			return false;
		}

		return _timelineInfo.Commando(CurrentDay);
	}

	public bool HasSupplyCheck(Team team)
	{
		return _timelineInfo.HasSupplyCheck(CurrentDay, team);
	}

	public bool HasClearWeather() 
	{
		return _timelineInfo.HasClearWeather(CurrentDay);
	}

	public List<UnitType> GetReplacements(Team team, int day = 0)
	{
		if (day == 0)
		{
			day = _currentDay;
		}

		// Replacements only start from day 20; earlier days return null, not an empty list.
		if (day < 20)
		{
			return null;
		}
		
		List<UnitType> types = new List<UnitType>();

		if (team == Team.Allied)
		{
			// Allied units get Armour and Inf on odd days and two Inf on even days; Axis gets one
			// Armour on days 22, 25 and 28 and one Inf otherwise.
			if (day % 2 == 1)
			{
				types.Add(UnitType.Armour);
				types.Add(UnitType.Inf);
			}
			else
			{
				types.Add(UnitType.Inf);
				types.Add(UnitType.Inf);
			}
		}
		else if (day == 22 || day == 25 || day == 28) 
		{
			types.Add(UnitType.Armour);
		}
		else
		{
			types.Add(UnitType.Inf);
		}

		return types;
	}

	public int GetAxisFuelShortage()
	{
		return _timelineInfo.GetAxisFuelShortage(CurrentDay);
	}

	public int TimePassed
	{
		get
		{
			return _timePassed;
		}
	}
	
	private int _timePassed;

    public void EndTurn()
	{
		if (GameManager.Instance.HasSurpriseAttack())
		{
			_timePassed = 10;
		}
		else
		{
			_timePassed = _timelineInfo.GetTimePassage(CurrentDay);
		}

		// The step is clamped so time stops at exactly 720; at 700 a step of 60 adds only 20.
		_timePassed = Math.Min(_timePassed, 720 - CurrentTime);
		CurrentTime += _timePassed;
	}

	public bool DayEnded()
	{
		return CurrentTime >= 720;
	}

	public bool AxisHasStrategicMovement
	{
		get
		{
			return CurrentDay != 16 && !HasClearWeather();
		}
	}
}
