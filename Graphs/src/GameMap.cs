/*
 * Runs the game map as a scene-wide single instance: it holds the tiles, a path graph whose nodes
 * line up with the tiles by array index, and the list of all units. It answers movement, reach,
 * supply and distance queries by running graph searches with cost-function classes, some of them
 * picked by name. Awake registers the instance and builds the graph if none is set, Start caches
 * an all-pairs distance table from that graph, and PlaceInitialUnits fills the unit list.
 * Selecting a unit computes its reachable tiles for each of its actions, binds each tile's Action
 * to an Action* method found by reflection, and highlights them. Those methods start coroutines
 * that move the unit tile by tile, update ownership, interdictions and undo history, and then
 * invoke a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdvancedInspector;
using Graphs;
using System;
using Utils = Graphs.Utils;
using GUIAnimation;

[AdvancedInspector( true )]
public class GameMap : MonoBehaviour
{
  #region Static
  private static GameMap _instance = null;
  /// <summary>
  /// The tween time for each step is Smoothness / 2, so every tile hop takes 0.5 seconds.
  /// </summary>
  private const float Smoothness = 1f;
  /// <summary>
  /// Tile pairs recorded while UnitsCanReach runs its loop; it is null at all other times, and
  /// HasAIInterdiction treats null as "no interdiction".
  /// </summary>
  List<KeyValuePair<Tile, Tile>> _aiInterdictions;
  Unit _lastSelected;
  /// <summary>
  /// Per-tile callbacks that RefreshContextModifiers runs over the whole map; the list is created
  /// lazily on first refresh.
  /// </summary>
  List<Action<Tile>> _contextModifiers;
  /// <summary>
  /// Square table of cached distances indexed by TileToIndex; CalculateDistances fills it, and
  /// pairs with no recorded distance hold infinity.
  /// </summary>
  float[][] _tileDistances;

  public static GameMap Instance
  {
    get
    {
      return _instance;
    }
  }
  #endregion

  void Awake()
  {
    // A second instance only logs here and does not replace the first, but it still runs the graph
    // check below.
    if ( _instance != null ) Debug.LogError( name + ": error: already initialized" );
    else
    {
      _instance = this;
      _mapInterdictions = GetComponent<MapInterdictions>();
      // The map is pinned at the origin, so tile CenterVector3 values can be used directly as
      // world positions for the unit tweens.
      transform.position = Vector3.zero;
    }

    // The graph is built from the serialized tiles only when nothing (such as SetTiles) has
    // already assigned one.
    if ( _graph == null )
    {
      Debug.Log( "Recreating graph." );
      _graph = MapUtils.CreateGraph( _tiles );
    }
  }

  void Start()
  {
    EventManager.UnitDestroyedEvent += UnitDestroyed;

    // Must run after Awake has built the graph, because the distance table is computed by
    // searching it.
    CalculateDistances();

    // In tutorial mode the method returns here, so the victory-point container is never turned on.
    if( PlayerPrefs.GetString("GameMode") == "Tutorial")
      return;

    if ( Scenario.Instance.HasVictoryPoints() ) _vpContainer.SetActive( true );
  }

  public void PlaceInitialUnits()
  {
    UnitPlacementInfo inf = FindObjectOfType<UnitPlacementInfo>();
    if ( inf == null ) return;
    List<Unit> createdUnits = new List<Unit>();
    // Each tile gets its starting units from the placement info; tiles with no entry return null,
    // which is skipped when collecting created units.
    foreach ( Tile tile in _tiles )
    {
      tile.PlaceUnits( inf.GetUnitsInTile( tile ) );
      if ( inf.GetUnitsInTile( tile ) != null ) createdUnits.AddRange( inf.GetUnitsInTile( tile ) );
    }

    _mapStatus = FindObjectOfType<MapStatus>();
    if ( _mapStatus != null ) _mapStatus.RegisterUnits( createdUnits );

    // Replaces any earlier unit list wholesale, so only units placed here are known until AddUnit
    // adds more.
    _allUnits = createdUnits;
    RefreshContextModifiers();
  }

  #region Public methods
  public float DistanceFromMeuse( Tile tile )
  {
    // Gathers every tile flagged as next to or across the Meuse and takes the smallest graph
    // distance to any of them; with no such tiles the result stays 1000.
    IEnumerable<Tile> results = Tiles.Where( obj => obj.AdjacentToMeuse || obj.CrossMeuse );
    float minDistance = 1000;
    foreach ( Tile meuseTile in results )
    {
      minDistance = Mathf.Min( minDistance, Distance( tile, meuseTile ) );
    }
    return minDistance;
  }

  public List<Unit> UnitsThatMayReach( Tile tile, Team team )
  {
    List<Unit> results = new List<Unit>();
    foreach ( Unit unit in Instance.AllUnits.Where( unit => unit.Team == team ) )
    {
      // Uses the default "Move" action, so each unit is tested with its full range and
      // MoveCostFunction.
      if ( UnitCanReach( unit, tile ) ) results.Add( unit );
    }
    return results;
  }

  public List<Unit> UnitsInRange( Tile tile, Team team )
  {
    List<Unit> results = new List<Unit>();
    // Searches outward from the tile with OneCostFunction up to a cost of 2, then collects the
    // given team's units on every node found.
    PathNode[] neighbourhood = Algorithms.GetReachableNodes( _graph, new OneCostFunction(), MapToNode( tile ), 2 ).Nodes;
    foreach ( PathNode pathNode in neighbourhood )
    {
      Tile neighbour = NodeToTile( pathNode.node );
      results.AddRange( neighbour.Units( team ) );
    }
    return results;
  }

  public List<Unit> UnitsThreatening( Tile tile, Team threat )
  {
    // Same result as UnitsInRange; the threatening team is passed in as the team whose units are
    // gathered.
    return UnitsInRange( tile, threat );
  }

  public bool UnitCanReach( Unit unit, Tile tile, string action = "Move" )
  {
    // A unit always counts as reaching its own tile, without a search.
    if ( unit.Tile == tile ) return true;
    // When no unit is selected, this unit is handed to AIManager as its test unit before the cost
    // function runs the search.
    if ( _selectedUnit == null ) AIManager.Instance.SelectedTestUnit = unit;
    Node destination = MapToNode( tile );
    float unitRange = unit.Range;
    // A breakthrough only ever reaches one unit of cost, whatever the unit's normal range.
    if ( action == "Breakthrough" )
      unitRange = 1;

    // The cost function class is resolved from the action name, e.g. "Move" gives
    // Graphs.MoveCostFunction, so every action passed in needs a class with that exact name.
    var type = Graphs.Utils.GetType( "Graphs." + action + "CostFunction" );
    CostFunction costCalcFunction = Activator.CreateInstance( type ) as CostFunction;


    PathNode[] neighbourhood = Algorithms.GetReachableNodes( _graph, costCalcFunction, MapToNode( unit.Tile ), unitRange ).Nodes;
    // Only nodes where the unit's team still has room count, so a tile within range but full is
    // reported unreachable.
    foreach ( PathNode pathNode in neighbourhood.Where(node => HasFreeSpace( node.node, unit.Team ) ) )
    {
      if ( pathNode.node == destination ) return true;
    }
    return false;
  }

  public bool HasAIInterdiction( Tile source, Tile destination )
  {
    if ( _aiInterdictions == null ) return false;
    // Interdictions are stored one way but checked in both directions, so (A,B) also blocks (B,A).
    return _aiInterdictions.Contains( new KeyValuePair<Tile, Tile>( source, destination ) ) ||
      _aiInterdictions.Contains( new KeyValuePair<Tile, Tile>( destination, source ) );
  }

  public bool UnitsCanReach( Unit[] units, Tile tile )
  {
    if ( units == null || units.Length == 0 ) return false;
    // The stacking limit only applies when the group is moving onto a new tile; e.g. two units
    // entering a tile already holding two friendly units gives 4 > 3 and fails.
    if ( units[0].Tile != tile )
    {
      if ( units.Length + tile.Units( units[0].Team ).Count > 3 )
			{
				return false;
			}
    }
    foreach ( Unit u in units )
    {
      // Any unit that has finished activation, or cannot move and is not already on the target
      // tile, makes the whole group fail.
      if ( ( !u.CanMove && tile != u.Tile ) || u.HasFinishedActivation ) return false;
    }
    List<Unit> sortedUnits = new List<Unit>( units );
    // The comparator returns -1 whenever the first unit is infantry, which pushes infantry toward
    // the front so they are tested first.
    sortedUnits.Sort( delegate( Unit a1, Unit a2 ) { return a1.UnitType == UnitType.Inf ? -1 : 1; } );
    _aiInterdictions = new List<KeyValuePair<Tile, Tile>>();

    bool canReach = true;
    // The loop stops at the first unit that cannot reach; until then each reaching unit's path
    // adds its interdictions, which later units' reach checks run with.
    for ( int i = 0; canReach && i < sortedUnits.Count; i++ )
    {
      Unit unit = sortedUnits[i];
      canReach &= UnitCanReach( unit, tile );
      if ( canReach )
      {
        PathNode[] path = Algorithms.FindPath( _graph, new MoveCostFunction(), MapToNode( unit.Tile ), MapToNode( tile ) ).Nodes;
        for ( int j = 0; j + 1 < path.Length; j++ )
        {
          Tile t1 = NodeToTile( path[j].node );
          Tile t2 = NodeToTile( path[j + 1].node );
          // A step into a contested tile or one held only by enemy units, across a Normal or River
          // edge, is recorded as an interdicted pair.
          if ( t2.IsContested() || t2.HasOnlyEnemyUnits( unit.Team ) )
          {
            if ( t1.GetEdgeType( t2 ) == EdgeType.Normal || t1.GetEdgeType( t2 ) == EdgeType.River )
            {
              _aiInterdictions.Add( new KeyValuePair<Tile, Tile>( t1, t2 ) );
            }
          }
        }
			}
    }
    // The list is discarded before returning, so the interdictions only affect checks made inside
    // this call.
    _aiInterdictions = null;
    return canReach;
  }

  public bool CheckSupplies( Tile tile, Team team )
  {
	// Each team traces supply from a named supply tile; NameToTile gives null if no tile has that
	// exact name.
	var supTileName = team == global::Team.Allied ? "Supply Allied Tile" : "Supply Axis Tile";
	Tile tileSupply = NameToTile(supTileName);
	CostFunction supplyCostFunction = new SupplyCostFunction();
    Path supplyPath = Algorithms.FindPath( _graph, supplyCostFunction, MapToNode( tileSupply ), MapToNode( tile ) );
    if ( supplyPath != null && supplyPath.Nodes != null && supplyPath.Nodes.Length > 0)
    {
      return true;
    }
    // When no direct path exists, the tile still counts as supplied if any neighbour owned by the
    // same team has a path from the supply tile.
    foreach ( TileNeighbour n in tile.GetNeighbours() )
    {
      Tile neighborTile = n.Tile;
      if ( neighborTile.Team == team )
      {
        supplyPath = Algorithms.FindPath( _graph, supplyCostFunction, MapToNode( tileSupply ), MapToNode( neighborTile ) );
        if ( supplyPath != null && supplyPath.Nodes != null && supplyPath.Nodes.Length > 0  )
        {
          return true;
        }
      }
    }
    return false;
  }

  public int StrengthInSupply( Team team, bool recalculate = false )
  {
    int strength = 0;
    foreach ( Tile tile in _tiles )
    {
      // Tiles where the team has no strength are skipped; otherwise recalculate chooses between a
      // fresh path check and the supply flag already stored on the tile.
      if ( tile.TeamStrength( team ) == 0 ) continue;
      if ( recalculate && CheckSupplies( tile, team ) )
      {
        strength += tile.TeamStrength( team );
      }
      else if ( !recalculate && tile.TeamHasSupplies( team ) )
      {
        strength += tile.TeamStrength( team );
      }
    }
    return strength;
  }

  public Tile[] GetPath( Tile source, Tile destination )
  {
    Path path = Algorithms.FindPath( _graph, new MoveCostFunction(), MapToNode( source ), MapToNode( destination ) );
    // Returns null rather than an empty array when no path is found; otherwise the array runs from
    // source to destination, both included.
    if ( path == null || path.Nodes == null || path.Nodes.Length == 0 ) return null;

    List<Tile> results = new List<Tile>();
    foreach ( PathNode pathNode in path.Nodes )
    {
      results.Add( NodeToTile( pathNode.node ) );
	}

    return results.ToArray();
  }

	/// <summary>
	/// Moves a unit along a found path one tile at a time. The first path node is the starting
	/// tile, which is why the loop starts at index 1, and each hop waits for its tween to finish
	/// before the next begins.
	/// </summary>
	IEnumerator MoveToAnimator( Unit unit, Path path, Action callback )
  {
    Vector3 nextDestination = Vector3.zero;
    // The current selection is stored so it can be selected again after the move and its reachable
    // tiles recomputed from the new position.
    _lastSelected = _selectedUnit;
    List<Tile> tilesChanged = new List<Tile>();
    for ( int i = 1; i < path.Nodes.Length; i++ )
    {
      // The tile left is captured before RemoveUnit, because the edge check after the tween needs
      // both ends of the hop.
      Tile thisTile = unit.Tile;
      Tile nextTile = NodeToTile( path.Nodes[i].node );
      EdgeType edgeType = GetEdgeType( path.Nodes[i - 1].node, path.Nodes[i].node );

      unit.Tile.RemoveUnit( unit );
      // The target is the tile centre plus an offset for the unit's team, taken before AddUnit so
      // it reflects the tile's stack before this unit joins.
      nextDestination = nextTile.CenterVector3 + nextTile.GetDisplacementVectorForNextUnit( unit.Team );

      Hashtable hash = new Hashtable();
      hash.Add( "position", nextDestination );
      hash.Add( "time", Smoothness / 2.0f );
      hash.Add( "easetype", iTween.EaseType.linear );
      iTween.MoveTo( unit.gameObject, hash );

      // A tile owned by another team with no units of that team is recorded as changing hands, so
      // the undo record can restore it.
      if ( nextTile.Team != unit.Team && nextTile.Units( nextTile.Team ).Count == 0 )
      {
        tilesChanged.Add( nextTile );
      }
      nextTile.AddUnit( unit );
      if ( nextTile.IsContested() ) unit.ReachedContestedTile = true;
      if ( nextTile.AdjacentToMeuse || nextTile.CrossMeuse ) unit.reachedMeuse = true;

      // Polls every 0.05 seconds until iTween has no tweens left on the unit's GameObject.
      while( iTween.Count( unit.gameObject ) > 0 )
      {
        yield return new WaitForSeconds( 0.05f );
      }

      // Entering a contested or enemy-only tile across a Normal or River edge counts one more
      // river entry on that tile and records an AlreadyUsedRiver interdiction for the pair.
      if ( nextTile.IsContested() || nextTile.HasOnlyEnemyUnits( unit.Team ) )
      {
        if ( thisTile.GetEdgeType( nextTile ) == EdgeType.Normal || thisTile.GetEdgeType( nextTile ) == EdgeType.River )
        {
          nextTile.UnitsEnteredRiver++;
          AddInterdiction( MapInterdictions.InterdictionType.AlreadyUsedRiver, thisTile, nextTile );
        }
      }
    }

    // The unit is charged the path cost of the last node, which is the total cost to the
    // destination.
    unit.Moved( path.Nodes[path.Nodes.Length - 1].pathCost );

    // Deselect, refresh, then reselect, so highlights and tile actions are rebuilt around the
    // unit's new tile.
    Deselect();
    RefreshContextModifiers();
    Select( _lastSelected );
    yield return new WaitForSeconds( 0.2f );
    // Tutorial moves are not recorded, so they cannot be undone; otherwise the undo entry keeps
    // the start tile, captured tiles and cost.
    if(PlayerPrefs.GetString("GameMode") != "Tutorial")
      UndoSystem.Instance.Register( unit, NodeToTile( path.Nodes.First().node ), tilesChanged, path.Nodes[path.Nodes.Length - 1].pathCost );
    callback();
  }
  /// <summary>
  /// Moves a unit one hop to the given tile with a single tween, marking a captured tile and the
  /// Meuse flag, then records a breakthrough undo entry outside tutorial mode before the callback.
  /// </summary>
  IEnumerator BreakthroughAnimator( Unit unit, Tile tile, Action callback )
  {
    Vector3 nextDestination = Vector3.zero;
    Tile startTile = unit.Tile;
    
    unit.Tile.RemoveUnit( unit );
    nextDestination = tile.CenterVector3 + tile.GetDisplacementVectorForNextUnit( unit.Team );

    Hashtable hash = new Hashtable();
    hash.Add( "position", nextDestination );
    hash.Add( "time", Smoothness / 2.0f );
    hash.Add( "easetype", iTween.EaseType.linear );
    iTween.MoveTo( unit.gameObject, hash );

    List<Tile> changedTiles = new List<Tile>();
    if ( tile.Team != unit.Team && tile.Units( tile.Team ).Count == 0 )
    {
      changedTiles.Add( tile );
    }
    tile.AddUnit( unit );
    if ( tile.AdjacentToMeuse || tile.CrossMeuse ) unit.reachedMeuse = true;

    while ( iTween.Count( unit.gameObject ) > 0 )
    {
      yield return new WaitForSeconds( 0.05f );
    }

    RefreshContextModifiers();
    yield return new WaitForSeconds( 0.2f );
    if( PlayerPrefs.GetString("GameMode") != "Tutorial")
      UndoSystem.Instance.RegisterBreakthrough( unit, startTile, changedTiles );
    callback();
  }

  /// <summary>
  /// Moves a unit one hop to the given tile with no ownership tracking, no Meuse flag and no undo
  /// entry, then refreshes the map and calls back.
  /// </summary>
  IEnumerator RetreatAnimator( Unit unit, Tile tile, Action callback )
  {
    Vector3 nextDestination = Vector3.zero;

    unit.Tile.RemoveUnit( unit );
    nextDestination = tile.CenterVector3 + tile.GetDisplacementVectorForNextUnit( unit.Team );

    Hashtable hash = new Hashtable();
    hash.Add( "position", nextDestination );
    hash.Add( "time", Smoothness / 2.0f );
    hash.Add( "easetype", iTween.EaseType.linear );
    iTween.MoveTo( unit.gameObject, hash );
    tile.AddUnit( unit );

    while ( iTween.Count( unit.gameObject ) > 0 )
    {
      yield return new WaitForSeconds( 0.05f );
    }
    RefreshContextModifiers();
    yield return new WaitForSeconds( 0.2f );
    callback();
  }
  /// <summary>
  /// Pairs every tile found by the graph's from-all search with its path cost from the given tile,
  /// using OneCostFunction.
  /// </summary>
  private List<KeyValuePair<Tile, float>> DistanceFromAll( Tile tile)
  {
    var type = Graphs.Utils.GetType( "Graphs.OneCostFunction" );
	CostFunction costCalcFunction = Activator.CreateInstance( type ) as CostFunction;
    Path path = Algorithms.GetDistanceFromAll( _graph, costCalcFunction, MapToNode( tile ) );
    var result = new List<KeyValuePair<Tile, float>>();
    foreach ( PathNode node in path.Nodes )
    {
      result.Add( new KeyValuePair<Tile, float>( NodeToTile( node.node ), node.pathCost ) );
    }
    return result;
  }

  [ContextMenu( "Refresh context" )]
  public void RefreshContextModifiers()
  {
    if ( _contextModifiers == null ) _contextModifiers = new List<Action<Tile>>();
    foreach ( Tile tile in _tiles )
    {
      foreach ( Action<Tile> action in _contextModifiers )
      {
        // Every modifier runs once per tile, in the order the modifiers were added.
        action( tile );
      }
    }
  }

  private void ModifierEvenTile( Tile tile )
  {
  }

  public float DistanceToFriendlyEdge( Tile tile )
  {
    int id1 = TileToIndex( tile );
    // The target is the tile named after the tile's team plus " Retreat Tile"; if no such tile
    // exists, TileToIndex returns Tiles.Length and the range check yields infinity.
    int id2 = TileToIndex( NameToTile( tile.Team + " Retreat Tile" ));
    if ( id2 >= Tiles.Length || id1 >= Tiles.Length || id2 < 0 || id1 < 0 ) return float.PositiveInfinity;
    // Both directions of the table are read and the smaller one taken.
    return Mathf.Min( _tileDistances[id1][id2], _tileDistances[id2][id1] );
  }

  public float DistanceFromEnemy( Tile tile )
  {
    int id1 = TileToIndex( tile );
    float distance = float.PositiveInfinity;
    for(int i = 0 ; i < Tiles.Length; i ++)
    {
      // A tile's own entry in the table is infinity, so its own index is skipped.
      if (id1 == i )
      {
        continue;
      }
      Tile tile2 = Tiles[i];
      // Only tiles of another team that hold units of the opposing team count, and the result is
      // the nearest one by cached distance, or infinity if there are none.
      if ( tile2.Team != tile.Team &&
        tile2.HasUnits( tile.Team == global::Team.Allied ? global::Team.Axis : global::Team.Allied )
        ) 
        distance = Mathf.Min( distance,_tileDistances[id1][i] );
    }
    return distance;
  }

  private void CalculateDistances()
  {
    // Builds an N by N table for N tiles, fills it from a from-all search per tile, then
    // normalises it.
    _tileDistances = new float[Tiles.Length][];
    for ( int i = 0; i < Tiles.Length; i++ ) _tileDistances[i] = new float[Tiles.Length];
    for ( int i = 0; i < Tiles.Length; i++ )
    {
      var distances = DistanceFromAll( Tiles[i] );
      foreach ( var distance in distances )
      {
        // Each search result is written to both [i][j] and [j][i], so a later search can overwrite
        // a value an earlier one set.
        _tileDistances[i][TileToIndex( distance.Key )] = distance.Value;
        _tileDistances[TileToIndex( distance.Key )][i] = distance.Value;
      }
    }
    for ( int i = 0; i < Tiles.Length; i++ )
    {
      for ( int j = 0; j < Tiles.Length; j++ )
      {
        // Zero is used to mean "no distance", so zeros, including the diagonal and pairs the
        // searches never reached, become infinity.
        if ( _tileDistances[i][j] == 0 ) _tileDistances[i][j] = float.PositiveInfinity;
      }
    }
    for ( int i = 0; i < Tiles.Length; i++ )
    {
      for ( int j = 0; j < Tiles.Length; j++ )
      {
        // Makes the table symmetric by keeping the smaller of each pair; e.g. [i][j] = 3 and
        // [j][i] = 4 both become 3.
        _tileDistances[i][j] = _tileDistances[j][i] = Mathf.Min( _tileDistances[i][j], _tileDistances[j][i] );
      }
    }
  }

  private int TileToIndex( Tile tile )
  {
    // Linear search by reference; a tile not in Tiles gives Tiles.Length, which callers must
    // range-check.
    int index = 0;
    while ( index < Tiles.Length && Tiles[index] != tile ) index++;
    return index;
  }

  public float GetDistance( Tile a, Tile b )
  {
    // Both tiles must be in Tiles, or the index equals Tiles.Length and the array read throws;
    // equal tiles give infinity.
    return _tileDistances[TileToIndex( a )][TileToIndex( b )];
  }

  // TileMaps redux
  #region TileMap
  #region TileMap - Attributes
  [Tab( GeneralTabs.Administration )]
  [SerializeField]
  [Inspect]
  GameObject _tilesGameObject;

  Graph _graph;
  public TileType mapType;

  [Inspect]
  [Tab( GeneralTabs.Administration )]
  [SerializeField]
  Tile[] _tiles;

  [Inspect]
  [SerializeField]
  [Tab( GeneralTabs.Administration )]
  Tile _selectedTile;

  [Tab( GeneralTabs.Administration )]
  [SerializeField]
  [Inspect]
  Tile _activatedTile;

  [SerializeField]
  [Inspect]
  [Tab( GeneralTabs.Administration )]
  List<Tile> _highlightedTiles;

  #endregion

  #region TileMap - Getters

  public Graph Graph
  {
    get { return _graph; }
  }

  [SerializeField]
  [Inspect]
  [Tab( GeneralTabs.Administration )]
  Tile[] _reachableTiles;

  [Inspect]
  [SerializeField]
  List<Tile> _adjacentToMeuse;

  [SerializeField]
  [Inspect]
  private List<Tile> _crossMeuse;
  [SerializeField]
  [Inspect]
  private List<Tile> _axisStarting;

  [SerializeField]
  [Inspect]
  [Tab( GeneralTabs.Administration )]
  private List<Unit> _allUnits;

  public List<Tile> AdjacentToMeuse
  {
    get { return _adjacentToMeuse; }
  }

  public List<Tile> CrossMeuse
  {
    get { return _crossMeuse; }
  }

  public List<Tile> AxisStarting
  {
    get { return _axisStarting; }
  }

  [Inspect]
  [SerializeField]
  [Tab( GeneralTabs.Administration )]
  Unit _selectedUnit;

  public Tile[] ReachableTiles
  {
    get { return _reachableTiles; }
  }

  #endregion
  #region TileMap - Methods

	MapStatus _mapStatus;

  MapInterdictions _mapInterdictions;

  [SerializeField]
  [Inspect]
  GameObject _vpContainer;

  [Inspect]
  [SerializeField]
  SupplyMap _supplyMap;

  [Inspect]
  [SerializeField]
  GameObject[] _exitSprites;

  public Tile[] Tiles
  {
    get
    {
      return _tiles;
    }
  }

  public Tile NameToTile(string tileName)
  {
    return _tiles.FirstOrDefault( tile => tile.name == tileName );
  }

  public Unit NameToUnit( string unitName )
  {
	  // Unit objects are looked up by their instantiated names, which Unity suffixes with
	  // "(Clone)"; e.g. "X" is searched as "X(Clone)".
	  if ( !unitName.EndsWith( "(Clone)" ) ) unitName += "(Clone)";
    return _allUnits.FirstOrDefault( unit => unit.name == unitName );
  }

  public List<Unit> Units( Team team )
  {
    List<Unit> results = new List<Unit>();
    foreach ( Unit unit in _allUnits )
    {
      if ( unit.Team == team ) results.Add( unit );
    }
    return results;
  }

  public List<Unit> AllUnits
  {
    get{ return _allUnits; }
  }

  public void DoSupply()
  {
    _supplyMap.DoSupply();
  }

  public void ShowSupply( bool show )
  {
    _supplyMap.DoSupply( show );
  }

  /// <summary>
  /// Checks only a direct path from the team's supply tile, without the neighbour fallback used by
  /// CheckSupplies(tile, team).
  /// </summary>
  public bool TracesSupplies( Tile tile, Team team )
  {
  var supTileName = team == global::Team.Allied ? "Supply Allied Tile" : "Supply Axis Tile";
    Tile tileSupply = NameToTile(supTileName);
    CostFunction supplyCostFunction = new SupplyCostFunction();
    Path supplyPath = Algorithms.FindPath( _graph, supplyCostFunction, MapToNode( tileSupply ), MapToNode( tile ) );
    return supplyPath != null && supplyPath.Nodes != null && supplyPath.Nodes.Length > 0;
  }

  public void CheckSupplies( Team team )
  {
		var supTileName = team == global::Team.Allied ? "Supply Allied Tile" : "Supply Axis Tile";
    Tile tileSupply = NameToTile(supTileName);
    CostFunction supplyCostFunction = new SupplyCostFunction();
    // First pass: every tile's supply flag for the team is set from a direct path from the supply
    // tile.
    foreach ( Tile tile in _tiles )
    {
      Path path = Algorithms.FindPath( _graph, supplyCostFunction, MapToNode( tileSupply ), MapToNode( tile ) );
      tile.ApplySupply( team, path != null && path.Nodes != null && path.Nodes.Length > 0 );
    }

    // Second pass: an unsupplied tile is supplied if any same-team neighbour is; flags set in this
    // pass are read by later iterations, so supply can spread to tiles that come later in _tiles.
    foreach ( Tile tile in _tiles )
    {
      if ( !tile.TeamHasSupplies( team ) )
      {
        foreach ( TileNeighbour neighbour in tile.GetNeighbours() )
        {
          if ( neighbour.Tile.Team == team && neighbour.Tile.TeamHasSupplies( team ) )
          {
            tile.ApplySupply( team, true );
          }
        }
      }
    }
  }

  public int OutOfSuppliesCount(Team team)
  {
    int outOfSuppliesCount = 0;
    foreach ( Unit unit in Units( team ) )
    {
      // Isolated units are left out here and counted by IsolatedCount instead, so the two counts
      // never overlap.
      if ( !unit.HasSupplies() && !unit.IsIsolated())
      {
        outOfSuppliesCount++;
      }
    }
      return outOfSuppliesCount;
  }

  public int IsolatedCount(Team team)
  {
    int count = 0;
    foreach ( Unit unit in Units( team ) )
    {
      if (unit.IsIsolated())
      {
        count++;
      }
    }
    return count;
  }

  public int IsolatedStrengthLostCount(Team team)
  {
    int count = 0;
    foreach ( Unit unit in Units( team ) )
    {
      if ( unit.LostStrengthOvernight() )
      {
        count++;
      }
    }
    return count;
  }

  public void RefreshTiles()
  {
    foreach ( Tile tile in Tiles )
    {
      // Supply tiles keep their team; every other tile has its team reset.
      if ( !tile.IsSupplyTile )
      {
        tile.ResetTeam();
      }
    }
  }

  public EdgeType GetEdgeType( Node source, Node destination )
  {
    Tile tile1 = NodeToTile( source );
    Tile tile2 = NodeToTile( destination );
    return ( tile1.GetEdgeType( tile2 ) );
  }

  public void SetTiles( int count, Tile[] tiles, Graph graph )
  {
    // The count argument is not read; the tile array and graph are stored as given and each tile
    // is reparented under _tilesGameObject.
    _tiles = tiles;
    foreach ( Tile t in _tiles )
    {
      t.transform.parent = _tilesGameObject.transform;
    }
    _graph = graph;
  }

  /// <summary>
  /// Tiles and graph nodes correspond by index, so the node's position in _graph.nodes gives the
  /// tile; an unknown node returns null.
  /// </summary>
  public Tile NodeToTile( Node node )
  {
    Tile result = null;
    for ( int i = 0; i < _graph.nodeCount; i++ )
    {
      if ( node == _graph.nodes[i] )
      {
        result = _tiles[i];
        break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reverse lookup of NodeToTile: the tile's index in _tiles picks the graph node; a tile not in
  /// the map returns null.
  /// </summary>
  public Node MapToNode( Tile tile )
  {
    Node result = null;
    for ( int i = 0; i < _tiles.Length; i++ )
    {
      if ( tile == _tiles[i] )
      {
        result = _graph.GetNode( i );
        break;
      }
    }
    return result;
  }

  public bool NodesAreFriendly( Node source, Node destination )
  {
    return NodeToTile( source ).Team == NodeToTile( destination ).Team;
  }

  public float Distance( Tile source, Tile destination )
  {
    // Runs a fresh graph search on every call, unlike GetDistance, which reads the cached table.
    return Algorithms.GetDistance( _graph, new Graphs.OneCostFunction(), MapToNode( source ), MapToNode( destination ) );
  }

  /// <summary>
  /// The interdiction methods pass straight through to the MapInterdictions component found in
  /// Awake.
  /// </summary>
  public void AddInterdiction( MapInterdictions.InterdictionType type, Tile tile1, Tile tile2 )
  {
    _mapInterdictions.AddInterdiction( type, tile1, tile2 );
  }

  public bool HasInterdiction( MapInterdictions.InterdictionType type, Tile tile1, Tile tile2 )
  {
    return _mapInterdictions.HasInterdiction( type, tile1, tile2 );
  }

  public void RemoveInterdiction( MapInterdictions.InterdictionType type, Tile tile1, Tile tile2 )
  {
    _mapInterdictions.RemoveInterdiction( type, tile1, tile2 );
  }

  public void RemoveExitSprites()
  {
    foreach ( GameObject sprite in _exitSprites ) sprite.SetActive( false );
  }

  public Unit Selected
  {
    get
    {
      return _selectedUnit;
    }
  }

  public List<Tile> GetReachableTiles( Unit unit, string action = "Move" )
  {
    var type = Graphs.Utils.GetType( "Graphs." + action + "CostFunction" );
    CostFunction costCalcFunction = Activator.CreateInstance( type ) as CostFunction;
    if ( Instance.Selected == null && AIManager.Instance != null ) AIManager.Instance.SelectedTestUnit = unit;
    // Only "Move" uses the unit's own range; every other action is limited to a cost of 1.
    float moveOrAttackRange = action == "Move" ? unit.Range : 1f;
    PathNode[] neighbourhood = Algorithms.GetReachableNodes( _graph, costCalcFunction, MapToNode( unit.Tile ), moveOrAttackRange ).Nodes;
    List<Tile> results = new List<Tile>();
    foreach ( PathNode pathNode in neighbourhood )
    {
      if ( HasFreeSpace( pathNode.node, unit.Team ) )
      {
        results.Add( NodeToTile( pathNode.node ) );
      }
    }
    // The unit's own tile is always included, even if the search or the free-space check left it
    // out.
    if ( !results.Contains( unit.Tile ) ) results.Add( unit.Tile );
    return results;
  }

  public bool Select( Unit unit )
  {
    // Deselect runs first, so Select(null) acts as a plain deselect and returns false.
    Deselect();
    if ( unit == null ) return false;
    if ( !unit.IsActive ) return false;

    _selectedUnit = unit;
    _selectedUnit.IsSelected = true;
    _selectedTile = UnitToTile( _selectedUnit );
    // Each action overwrites _reachableTiles, so after the loop it holds the tiles of the last
    // action in the unit's list.
    foreach ( string action in _selectedUnit.Actions )
    {
      _reachableTiles = GetReachableTiles( unit, action ).ToArray();;
      foreach ( Tile tile in _reachableTiles )
      {
        // Binds each reachable tile to the Action method named after the action, e.g. "Move" gives
        // ActionMove, or NoAction if none exists.
        tile.Action = FindAction<Action<Tile, Action>>( action, NoAction );
      }
      // The action name must also match a Tile.HighlightType member, or Enum.Parse throws.
      HighlightElements( _reachableTiles, (Tile.HighlightType) Enum.Parse( typeof( Tile.HighlightType ), action ) );
	  if ( Players.Instance.CurrentPlayer.Team == global::Team.Axis )
	  {
		Tile[] axisTiles = _reachableTiles.Where(obj => obj.IsExitTile).ToArray();
		  if(axisTiles != null && axisTiles.Length > 0)
		  {
			  foreach(Tile t in axisTiles)
			  {
				  // The friendly tile is found by dropping the last 10 characters of the exit
				  // tile's name, and its "Axis Exit" child is shown if present.
				  Tile friendlyTile = NameToTile(t.name.Remove(t.name.Length - 10));
				  Transform exitSprite = friendlyTile.transform.FindChild("Axis Exit");
				  if(exitSprite != null)
				  {
					  exitSprite.gameObject.SetActive(true);
				  }
			  }
		  }
	  }
    }
	SoundManager.Instance.PlayEffect(SoundManager.SoundType.SelectUnit);
    return true;
  }

  public bool SelectBreakthrough( Unit unit )
  {
    Debug.Log( "SelectBreakthrough0: " + unit );
    DeselectBreakthrough();
    if ( unit == null ) return false;
    Debug.Log( "SelectBreakthrough1: " + unit );
    if ( !unit.IsActive ) return false;
    Debug.Log( "SelectBreakthrough2: " + unit );

    _selectedUnit = unit;
    _selectedUnit.IsBreakthroughSelected = true;
    _selectedTile = UnitToTile( _selectedUnit );
    foreach ( string action in _selectedUnit.Actions )
    {
      // Reach is always computed for a breakthrough, while the bound method and highlight still
      // come from each of the unit's own actions.
      _reachableTiles = GetReachableTiles( unit, "Breakthrough" ).ToArray(); ;
      foreach ( Tile tile in _reachableTiles )
      {
        tile.Action = FindAction<Action<Tile, Action>>( action, NoAction );
      }
      HighlightElements( _reachableTiles, (Tile.HighlightType) Enum.Parse( typeof( Tile.HighlightType ), action ) );
    }
    SoundManager.Instance.PlayEffect(SoundManager.SoundType.SelectUnit);
    return true;
  }

  void DeselectBreakthrough()
  {
    // Enemy-river interdictions are cleared even when nothing is selected.
    ClearInterdictions( MapInterdictions.InterdictionType.EnemyRiver );
    if ( _selectedUnit == null ) return;
    _selectedUnit.IsBreakthroughSelected = false;
    // Unlike Deselect, dropping a breakthrough selection tells the unit to carry out its
    // breakthrough.
    _selectedUnit.DoBreakthrough();
    _selectedUnit = null;
    _selectedTile = null;
    _reachableTiles = null;
    ClearTileActions();
    Dehighlight();
  }

  void Deselect()
  {
    ClearInterdictions( MapInterdictions.InterdictionType.EnemyRiver );
    if ( _selectedUnit == null ) return;
    _selectedUnit.IsSelected = false;
    _selectedUnit.IsBreakthroughSelected = false;
    _selectedUnit = null;
    _selectedTile = null;
    _reachableTiles = null;
    ClearTileActions();
    Dehighlight();
  }

  void HighlightElements( IEnumerable<Tile> highlightedTiles, Tile.HighlightType type )
  {
    // Highlighted tiles accumulate until Dehighlight replaces the list.
    _highlightedTiles.AddRange( highlightedTiles );
    foreach ( Tile ourTile in GameMap.Instance.Tiles )
    {
      // Every tile's overlay is reset to the same base look and switched on; the highlighted tiles
      // then have their overlay switched off, which is what marks them.
      if ( ourTile.renderer != null )
      {
        ourTile.renderer.material.SetColor( "_MainColor", Color.white );
        ourTile.renderer.material.SetFloat( "_Alpha", 0.5f );
        ourTile.renderer.material.SetFloat( "_Luminosity", 0 );
        ourTile.renderer.material.SetFloat( "_SecondarySlider", 0 );
        ourTile.renderer.enabled = true;
      }
    }
    foreach ( Tile tile in highlightedTiles )
    {
      if ( tile.renderer != null ) tile.renderer.enabled = false;
    }
  }

  void Dehighlight()
  {
    foreach ( Tile ourTile in GameMap.Instance.Tiles )
    {
      if ( ourTile.renderer != null )
      {
        ourTile.renderer.enabled = false;
      }
    }
    _highlightedTiles = new List<Tile>();
  }

  void ClearTileActions()
  {
    foreach ( Tile tile in _tiles )
    {
      // Every tile's click action falls back to the tile's own DoNothing handler.
      tile.Action = tile.DoNothing;
    }
  }

	public void ClearInterdictions()
	{
		_mapInterdictions.Clear();
	}

	public void ClearInterdictions( MapInterdictions.InterdictionType type )
  {
    _mapInterdictions.Clear( type );
  }

  public void ActionRetreat( Unit unit, Tile tile, Action callback )
  {
    if ( unit == null || tile == null ) return;
    StartCoroutine( RetreatAnimator( unit, tile, callback ) );
  }

  public void ActionBreakthrough( Tile tile, Action callback )
  {
    // The event is raised with the selected unit before the coroutine starts, and the movement
    // sound is chosen by unit type.
    EventManager.UnitBreakthrough( Selected, tile );
    StartCoroutine( BreakthroughAnimator( _selectedUnit, tile, callback ) );
	  if(_selectedUnit.UnitType == UnitType.Armour)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitArmor);
	  }
	  else if(_selectedUnit.UnitType == UnitType.Inf)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitInf);
	  }
	  else if(_selectedUnit.UnitType == UnitType.Mech)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitMech);
	  }
  }

  public void ActionMove( Tile tile, Action callback )
  {
    // The move event is raised even when nothing is selected; in that case the move is skipped and
    // only the callback runs, if given.
    EventManager.UnitMoved( Selected, tile );

    if ( Selected != null )
    {
      ActionConfirmMove( tile, callback );
    }
    else
    {
      if (callback != null) callback();
    }
  }

  public void ActionConfirmMove( Tile tile, Action callback )
  {
    // The path starts from the stored selected tile; if either end is not a map tile, only the
    // callback runs, and the sound below still plays.
    if ( MapToNode( _selectedTile ) != null && MapToNode( tile ) != null )
    {
      StartCoroutine( MoveToAnimator( _selectedUnit, Algorithms.FindPath( _graph, new MoveCostFunction(), MapToNode( _selectedTile ), MapToNode( tile ) ), callback ) );
    }
    else
    {
      if ( callback != null )
        callback();
    }
	  if(_selectedUnit.UnitType == UnitType.Armour)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitArmor);
	  }
	  else if(_selectedUnit.UnitType == UnitType.Inf)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitInf);
	  }
	  else if(_selectedUnit.UnitType == UnitType.Mech)
	  {
		  SoundManager.Instance.PlayEffect(SoundManager.SoundType.MoveUnitMech);
	  }
  }

  public bool ShowPath( Tile destination )
  {
    Dehighlight();
    // A tile that was armed by an earlier ShowPath is set back to ActionMove, so only one tile at
    // a time confirms a move.
    if (confirmMoveTile != null && confirmMoveTile.Action == ActionConfirmMove)
    {
      // Reset 
      confirmMoveTile.Action = ActionMove;
    }
    PathNode[] path = Algorithms.FindPath( _graph, new MoveCostFunction(), MapToNode( _selectedTile ), MapToNode( destination ) ).Nodes;
    HighlightElements( path.Select( node => NodeToTile( node.node ) ), Tile.HighlightType.Path );
    // The path's last tile is armed with ActionConfirmMove, so clicking it again carries out the
    // move.
    confirmMoveTile = NodeToTile( path[path.Length -1].node );
    confirmMoveTile.Action = ActionConfirmMove;

    return true;
  }

	Tile confirmMoveTile;

  public void ActionAttack( Tile tile, Action callback )
  {
    // Silent, for now
    Debug.Log( "Attack" );
  }

  public void AddUnit( Unit unit, Tile tile )
  {
    tile.AddUnit( unit );
    // Adds the unit to its tile, the map's list and the player registry together, so lookups such
    // as NameToUnit and Units can find it.
    _allUnits.Add( unit );
    Players.Instance.RegisterUnit( unit );
  }

  public void UnitDestroyed( Unit unit )
  {
    // Subscribed in Start; the unit leaves its tile and the list at once, while its GameObject is
    // destroyed after 5 seconds.
    if ( unit.Tile != null ) unit.Tile.RemoveUnit( unit );
    _allUnits.Remove( unit );
		Destroy(unit.gameObject, 5f);
  }

  public void EndTurn()
  {
    // Selecting null clears the current selection and its highlights before turn state is reset.
    Select( null );
    if ( UndoSystem.Instance != null )
      UndoSystem.Instance.Clear();
    foreach ( Tile tile in _tiles )
    {
      tile.FinishActivation();
      // River-entry counts on tiles are reset each turn.
      tile.UnitsEnteredRiver = 0;
    }
    foreach ( Unit unit in _allUnits )
    {
      unit.FinishActivation();
    }
    _activatedTile = null;
  }

  public void EndDay()
  {
  }

  Tile UnitToTile( Unit unit )
  {
    // Finds the tile by asking each tile whether it holds the unit, not by reading unit.Tile.
    return _tiles.FirstOrDefault( tile => tile.ContainsUnit( unit ) );
  }

  private int Index( Tile tile )
  {
    for ( int i = 0; i < _tiles.Length; i++ )
    {
      if ( _tiles[i] == tile ) return i;
    }
    // A tile not in the array falls back to index 0.
    return 0;
  }

  public bool HasFreeSpace( Node node, Team team )
  {
    Tile tile = NodeToTile( node );
    return tile.HasVacancy( team );
  }

  public void UnactivateUnits( Team team )
  {
    foreach ( Tile tile in _tiles )
    {
      // Calls Activate(false, team) on every tile for the given team.
      tile.Activate( false, team );
    }
  }

  public void UndoActivatedTile( Tile tile )
  {
    Select( null );
    _activatedTile = null;
    // Selection is cleared first, then the map forgets its activated tile and the tile undoes its
    // own activation.
    tile.UndoActivation();
  }

  public Tile[] GetTilesWithCombat()
  {
    return _tiles.Where( tile => tile.HasCombat() ).ToArray();
  }

  public Team Team( Node node )
  {
    return NodeToTile( node ).Team;
  }
  #endregion

  public Tile ActivatedTile
  {
    get
    {
      return _activatedTile;
    }
    // Only null is accepted; assigning a tile is ignored, so tiles become activated only through
    // ActivateTile.
    set
    {
      if ( value == null )
      {
        _activatedTile = value;
      }
    }
  }

  public bool ActivateTile( Tile tile, Team team )
  {
    // When the tile accepts activation, any earlier activated tile is undone and an Undo event
    // raised, so at most one tile stays activated.
    if ( tile.Activate( true, team ) )
    {
      if( _activatedTile != null )
      {
        _activatedTile.UndoActivation();
        EventManager.Undo();
      }

      EventManager.TileActivated( tile );
      _activatedTile = tile;
      SoundManager.Instance.PlayEffect(SoundManager.SoundType.ActivateTile);
      return true;
    }
    return false;
  }
  #endregion

  public T FindAction<T>( string methodRoot, T Default ) where T : class
  {
    // Looks up a public or non-public instance method named "Action" plus the root, and binds it
    // to this object as a delegate of type T.
    MethodInfo method = GetType().GetMethod( "Action" + methodRoot, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
    if ( method != null )
    {
      return Delegate.CreateDelegate( typeof( T ), this, method ) as T;
    }
    return Default;
  }

  #region Dummies

  /// <summary>
  /// Used when no Action method matches; logs and still calls the callback so the caller's sequence
  /// carries on.
  /// </summary>
  public void NoAction( Tile tile, Action callback )
  {
    Debug.Log( "No action" );
    callback();
  }

  public void NoAction( Action callback )
  {
    callback();
  }

  #endregion

  #endregion
}
