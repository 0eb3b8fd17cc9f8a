/*
 * Asset holding a default screen resolution and a list of resolutions edited in the inspector,
 * each stored as a width and height with a display string.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

[AdvancedInspector]
public class ResolutionDescription : ScriptableObject
{
    #region Serialized

    [Inspect]
    [SerializeField]
    Resolution _defaultResolution;

    [Inspect]
    [SerializeField]
    List<Resolution> _resolutions;
    #endregion Serialized

    #region Properties

    /// <summary>
    /// Returns the asset's own list, so changes made by callers change the asset's data.
    /// </summary>
    public List<Resolution> Resolutions
    {
        get
        {
            return _resolutions;
        }
    }

    public Resolution DefaultResolution
    {
        get
        {
            return _defaultResolution;
        }
    }

    #endregion Properties

    [ExpandableAttribute]
    [System.Serializable]
    public class Resolution
    {
        [Inspect]
        [SerializeField]
        public int width;

        [Inspect]
        [SerializeField]
        public int height;

        /// <summary>
        /// Formats as width, " x ", height; for example, 1280 and 720 give "1280 x 720".
        /// </summary>
        public string ResolutionAsString()
        {
            return width.ToString() + " x " + height.ToString();
        }
    }
}
