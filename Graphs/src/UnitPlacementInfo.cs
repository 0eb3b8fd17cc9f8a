/*
 * Keeps an inspector-editable list of tiles, each with the units placed on it, grouping units by
 * their Tile reference.
 */
using AdvancedInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AdvancedInspector]
public class UnitPlacementInfo : MonoBehaviour
{
    [System.Serializable]
    [Expandable]
    public class TileWithUnits
    {
        [Inspect]
        [SerializeField]
        public Tile Tiles;
        [Inspect]
        [SerializeField]
        public List<Unit> units;

        public TileWithUnits() { }
        public TileWithUnits(Tile tile, Unit unit)
        {
            Tiles = tile;
            units = new List<Unit>();
            units.Add(unit);
        }

    }

    [Inspect]
    [SerializeField]
    public List<TileWithUnits> elementsUnits;

    /// <summary>
    /// Returns the unit list of the first entry for this tile, which callers share and can change,
    /// or a new empty list when no entry matches; an entry whose list was never set gives null.
    /// </summary>
    public List<Unit> GetUnitsInTile(Tile tile)
    {
        foreach (var element in elementsUnits.Where(element => element.Tiles == tile))
        {
            return element.units;
        }
       
        return new List<Unit>();
    }

    /// <summary>
    /// Adds the unit to the entry for its Tile, creating the missing list, entry or outer list.
    /// When entries are added only here, each tile has one entry.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (elementsUnits==null)
        {
            elementsUnits = new List<TileWithUnits>();
        }
        foreach (var tileWithUnits in elementsUnits)
        {
            if (tileWithUnits.Tiles==unit.Tile)
            {
                if (tileWithUnits.units == null)
                {
                    tileWithUnits.units = new List<Unit>();
                }
                tileWithUnits.units.Add(unit);
                return;
            }
        }
        elementsUnits.Add(new TileWithUnits(unit.Tile, unit));
    }
}
