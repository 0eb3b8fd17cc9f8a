using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

/* Replacement for the CombatManager for the tutorial. The Tutorial needs to be able to dictate the
 * results of battles so they must come from the tutorial description, but we still want to use the
 * combat panel itself and the combat helper. This takes a preset list of combat results that the
 * tutorial replays as the game proceeds. */

[AdvancedInspector]
public class TutorialCombatManager : MonoBehaviour
{

    private static TutorialCombatManager _instance = null;

    /// <summary>
    /// Set by the first instance to wake; null until then.
    /// </summary>
    public static TutorialCombatManager Instance
    {
        get { return _instance; }
    }

    #region Serializable Variables

    [Inspect, SerializeField]
    private CombatPanel combatPanel;

    #endregion

    #region Private Variables

    private List<Tile> _tiles;

    //Callback from CombatPanel closing
    Action<List<Tile>> _callback;

    #endregion

    #region Private Methods

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            //Can only be one instance of this.
            Destroy(gameObject);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Stores the callback and tiles for when the combat panel closes, then resolves after a short
    /// delay.
    /// </summary>
    public IEnumerator SolveCombat(Tile tile, Action<List<Tile>> callback, List<Tile> tiles)
    {
        _callback = callback;
        _tiles = tiles;

        // Waits 0.1 seconds before solving the combat.
        yield return new WaitForSeconds(.1f);

        SolveCombat(tile);
    }

    public void CloseButtonEnabled(bool enabled)
    {
        combatPanel.CloseButtonEnabled(enabled);
    }

    /* Create a combathelper and get the data from it. Send the predetermined damage values to it */
    private void SolveCombat(Tile tile)
    {
        CombatHelper helper = new CombatHelper(tile,null,null);

        // Each call uses up the next scripted combat, so combats must be listed in the order they
        // happen.
        TutorialDescription.TCombat combat = TutorialTimeline.Instance.NextCombat();

        // If no scripted combat is left, nothing is shown and the callback is never called.
        if (combat == null) return;

        helper.SolveTutorialCombat(combat.axisDamageDealt,combat.alliesDamageDealt,
            GameMap.Instance.NameToTile(combat.retreatTile));
        
        List<CombatUnit> units = helper.GetCombatUnits();
        List<string> tileModifiers = helper.GetTileModifiers();
        Tile retreatTile = helper.GetRetreatTile();
        int result = helper.GetCombatResult(Team.Axis);

        combatPanel.CombatTile = tile;
        // The close button starts disabled; the tutorial enables it through CloseButtonEnabled
        // when that step is reached.
        combatPanel.CloseButtonEnabled(false);
        combatPanel.CombatPlay(_callback, _tiles,
            units, tileModifiers,
            retreatTile, result);
    }

    #endregion
}
