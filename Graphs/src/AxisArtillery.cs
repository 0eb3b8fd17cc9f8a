/*
 * Asset holding a list of tile names; HasTile reports whether a name is in the list, by exact,
 * case-sensitive match.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class AxisArtillery : ScriptableObject {
    [SerializeField, Inspect]
    public string[] axisArtilleryTiles;

    public bool HasTile(string tileName) {
        foreach(string tileStr in axisArtilleryTiles) {
            if(tileStr == tileName) {
                return true;
            }
        }

        return false;
    }
}
