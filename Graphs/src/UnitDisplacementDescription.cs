/*
 * An asset holding four ordered lists of tile names, one per map region, that UnitDisplacement
 * loads from Resources and walks to find a nearby tile with room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedInspector;

/// <summary>
/// Finds path for displacemnet for every tile
/// </summary>
[AdvancedInspector]
public class UnitDisplacementDescription : ScriptableObject
{

    [Inspect]
    [SerializeField]
    private List<string> northAllied;
    [Inspect]
    [SerializeField] 
    private List<string> southAllied;
    [SerializeField]
    [Inspect] 
    private List<string> westAllied;
    [SerializeField]
    [Inspect] 
    private List<string> axis;


    /// <summary>
    /// The lists are checked in a fixed order, so a name found in several lists gets the last one,
    /// with axis taking precedence. The stored list itself is returned, and a new empty list when
    /// no list holds the name.
    /// </summary>
    public List<string> GetList(string name)
    {
        List<string> list = new List<string>();
        if (northAllied.Contains(name))
        {
            list = northAllied;
        }
        if (southAllied.Contains(name))
        {
            list = southAllied;
        }
        if (westAllied.Contains(name))
        {
            list = westAllied;
        }
        if (axis.Contains(name))
        {
            list = axis;
        }
        return list;
    }
}
