/*
 * Places arriving reinforcements on map tiles, allowing at most three units of a team per tile,
 * and moves a unit along a displacement path when its tile is full or held by another team.
 * Displacement first turns the units held back last time into briefing entries, then copies each
 * tile's current unit counts from GameMap, then places the units one by one, raising the counts
 * through AddUnit so later units see earlier placements. Units that find no place are kept in
 * _delayedUnits for the next call and removed from the caller's list. briefingReinforcements
 * records, per unit name, where each unit ended up and where it was meant to go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitDisplacement : MonoBehaviour
{

    private Dictionary<string,int> _unitsCountAllies;
    private Dictionary<string, int> _unitsCountAxis;
    //Reinforce units that in the connected to path between it's intial tile and reinforce tile and have no place
    private List<ScenarioDescription.Reinforcement> _delayedUnits;
    public List<ScenarioDescription.Reinforcement> DelayedUnits
    {
        get { return _delayedUnits; }
    }

    private UnitDisplacementDescription _displacementInfo;

    public List<Reinforce> briefingReinforcements;

    private void Awake()
    {
        _delayedUnits = new List<ScenarioDescription.Reinforcement>();
        _unitsCountAllies = new Dictionary<string, int>();
        _unitsCountAxis = new Dictionary<string, int>();
        briefingReinforcements = new List<Reinforce>();
        _displacementInfo=Resources.Load("Units/UnitDisplacementDescription") as UnitDisplacementDescription;
        if (_displacementInfo==null)
        {
            Debug.LogError("Unit Displacement Description was not found!");
        }
    }

    /// <summary>
    /// A null or empty array clears the held-back units; otherwise the list is replaced by a new
    /// list holding the given units.
    /// </summary>
    public void LoadDelayedUnits(ScenarioDescription.Reinforcement[] units)
    {
        if (units == null || units.Length == 0)
        {
            _delayedUnits.Clear();
        }
        else
        {
            _delayedUnits=new List<ScenarioDescription.Reinforcement>(units);
        }
    }

    public void Displacement(List<ScenarioDescription.Reinforcement> units)
    {
        // An empty list returns before anything is cleared, so the previous briefing and held-back
        // units stay as they were.
        if (units.Count==0)
        {
            return;
        }
        briefingReinforcements.Clear();
        foreach (var unit in _delayedUnits)
        {
    // Units held back last time get an entry at their stored tile with wasDelayed true and
    // isDelayed false; a later entry for the same name updates this one.
    briefingReinforcements.Add(new Reinforce(unit.name, unit.tile, unit.tile, false, true));
        }
        _delayedUnits.Clear();
        foreach (var tile in GameMap.Instance.Tiles)
        {
            // Counts are keyed by tile name, so HasSpace and AddUnit throw for a tile name that
            // GameMap does not list.
            _unitsCountAllies[tile.name] = tile.Units(Team.Allied).Count;
            _unitsCountAxis[tile.name] = tile.Units(Team.Axis).Count;
        }
      
        for (int i = 0; i < units.Count;i++ )
        {
            var tile = GameMap.Instance.NameToTile(units[i].tile);
            // A unit whose tile belongs to another team is held back in every case: it moves to
            // the found tile when there is one, and its count is not added.
            if (units[i].team!=tile.Team)
            {
                string displacement = DisplacementTile(units[i]);
                if (displacement == null)
                {
                    displacement = units[i].tile;
                }
                AddBriefingReinforcement(new Reinforce(units[i].name, displacement, units[i].tile, true));
                units[i].tile = displacement;
                _delayedUnits.Add(units[i]);
            }
            else
            {
                // Example: two Allied units already on the tile leave room, and the count becomes
                // 3; the next Allied unit for that tile finds no space and is displaced or held
                // back.
                if (!HasSpace(units[i].tile, units[i].team))
                {
                    string displacement = DisplacementTile(units[i]);
                    if (displacement == null)
                    {
                        displacement = units[i].tile;
                        _delayedUnits.Add(units[i]);
                        AddBriefingReinforcement(new Reinforce(units[i].name, displacement, units[i].tile,true));
                    }
                    else
                    {
                        AddBriefingReinforcement(new Reinforce(units[i].name, displacement, units[i].tile,false));
                        units[i].tile = displacement;
                        AddUnit(units[i]);
                    }
                }
                else
                {
                    AddUnit(units[i]);
                    AddBriefingReinforcement(new Reinforce(units[i].name, units[i].tile, units[i].tile));
                }
            }
               
        }
        // Matching uses the list's Contains, so every unit added to _delayedUnits in this call
        // drops out of the caller's list, leaving only placed units.
        units.RemoveAll(obj=>_delayedUnits.Contains(obj));
    }

    private void AddBriefingReinforcement(Reinforce unit)
    {
        // Entries are matched by unit name, so a unit held back earlier and handled again has its
        // single entry updated. wasDelayed becomes the opposite of the new isDelayed: a unit
        // placed now after being held back gets wasDelayed true, while one held back again gets
        // false.
        var existingUnit = briefingReinforcements.FirstOrDefault(obj => obj.unitName == unit.unitName);
        if (existingUnit==null)
        {
            briefingReinforcements.Add(unit);
        }
        else
        {
            existingUnit.tileName = unit.tileName;
            existingUnit.prevTileName = unit.prevTileName;
            existingUnit.isDelayed = unit.isDelayed;
            existingUnit.wasDelayed = !existingUnit.isDelayed;
        }
        
    }

    /// <summary>
    /// Check if where is a place for unit
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    private  bool HasSpace(string tile,Team team)
    {
        // Three units per team per tile is the limit; a count below 3 means there is room.
        return team == Team.Allied ? _unitsCountAllies[tile] < 3 : _unitsCountAxis[tile] < 3;
    }

    private void AddUnit(ScenarioDescription.Reinforcement unit)
    {
        if (unit.team==Team.Allied)
        {
            _unitsCountAllies[unit.tile]++;
        }
        else
        {
            _unitsCountAxis[unit.tile]++;
        }
    }


    /// <summary>
    /// Find first place that close to the unit's initial tile
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    private string DisplacementTile(ScenarioDescription.Reinforcement unit)
    {
        // Walks the unit's region list but ignores every tile before the unit's own tile. From
        // there on, including the own tile, it returns the first tile of the unit's team with
        // room. Example: list A, B, C, D and the unit meant for B; if B is full and C is held by
        // another team, D is returned, and A is never tried. A tile in no list gives an empty list
        // and null.
        List<string> displacementPath = _displacementInfo.GetList(unit.tile);
        bool findStart = false;
        for (int i = 0; i < displacementPath.Count;i++ )
        {
            var tile = GameMap.Instance.NameToTile(displacementPath[i]);
            if (tile.name==unit.tile)
            {
                findStart = true;
            }
            if (findStart&&tile.Team==unit.team&&HasSpace(tile.name, unit.team))
            {
                return tile.name;
            }
        }

        return null;
    }

    public class Reinforce
    {
        public string unitName;
        public string tileName;
        public string prevTileName;
        public bool isDelayed;
        public bool wasDelayed;
        public Reinforce(string unitName,string tileName, string prevTileName, bool isDelayed = false, bool wasDelayed=false)
        {
            this.unitName = unitName;
            this.tileName = tileName;
            this.prevTileName = prevTileName;
            this.isDelayed = isDelayed;
            this.wasDelayed = wasDelayed;
        }

        /// <summary>
        /// True when the unit ends on a tile other than the one it was meant for.
        /// </summary>
        public bool IsDisplaced
        {
            get { return tileName != prevTileName; }
        }

    }
}
