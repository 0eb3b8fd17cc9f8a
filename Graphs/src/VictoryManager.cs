/*
 * Decides the game result. CheckVictory branches on the scenario name and returns None when no
 * result is reached yet. It reads the shared singletons Scenario, VPManager, Timeline and GameMap.
 * Only the first VictoryManager to run Awake is kept; any later copy destroys its game object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VictoryManager : MonoBehaviour
{

    #region Victory
    // singleton access
    private static VictoryManager _instance;
    public static VictoryManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public enum VictoryType
    {
        None,
        Draw,
        Axis,
        Allied,
    }

    /// <summary>
    /// Set only in the Bulge and Luck of the Draw scenarios, when a supplied Axis crossing wins
    /// early. It is never reset in this class.
    /// </summary>
    public bool earlyVictory = false;

    #endregion
    void Awake()
    {
        // If singleton exists delete incoming duplicates otherwise make this instance the singleton
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // Destroys the whole game object, so any other components on the duplicate are removed
            // too.
            Destroy(gameObject);
        }
    }

    public VictoryType CheckVictory(bool onLine = false)
    {
        VictoryType ret = VictoryType.None;
        if (Scenario.Instance.HasVictoryPoints() && !onLine)
        {
            // Skipped when onLine is true, so the later NetVP comparisons use whatever values
            // VPManager already holds.
            VPManager.Instance.VPCheck();
        }

        // This scenario is judged only on day 18; on every other day the method returns None.
        if (Scenario.Instance.ScenarioName == "Race to the Meuse" && Timeline.Instance.CurrentDay == 18)
        {
            List<Unit> axisUnits = GameMap.Instance.Units(Team.Axis);

            foreach (Unit u in axisUnits)
            {
                // Axis wins if any unit on or beside the Meuse can trace supply. Otherwise the
                // owner of Bastogne decides: Axis ownership gives Draw, and any other owner gives
                // Allied.
                if (u.Tile.AdjacentToMeuse || u.Tile.CrossMeuse)
                {
                    if (u.Tile.TracesSupplies(Team.Axis))
                    {
                        ret = VictoryType.Axis;
                    }
                }
            }
            if (ret == VictoryType.None)
            {
                if (GameMap.Instance.NameToTile("Bastogne").Team == Team.Axis)
                {
                    ret = VictoryType.Draw;
                }
                else
                {
                    ret = VictoryType.Allied;
                }
            }
        }
        else if (Scenario.Instance.ScenarioName == "Battle of the Bulge" ||
                 Scenario.Instance.ScenarioName == "Luck of the Draw")
        {
            // A supplied Axis-held crossing wins on day 19 or earlier. Otherwise net VP is
            // compared each call; if the limits are -10 and 10, a NetVP of -12 gives Allied and 4
            // gives None.
            if (Timeline.Instance.CurrentDay <= 19)
            {
                foreach (Tile t in GameMap.Instance.CrossMeuse.Where(tile => tile.Team == Team.Axis))
                {
                    if (t.TracesSupplies(Team.Axis))
                    {
                        ret = VictoryType.Axis;
                        earlyVictory = true;
                    }
                }
            }
            if (ret == VictoryType.None)
            {
                if (VPManager.Instance.NetVP <= Scenario.Instance.VPToWin(Team.Allied))
                {
                    ret = VictoryType.Allied;
                }
                else if (VPManager.Instance.NetVP >= Scenario.Instance.VPToWin(Team.Axis))
                {
                    ret = VictoryType.Axis;
                }
            }
        }
        else if (Scenario.Instance.ScenarioName == "The Endgame")
        {
            // free meuse crossing axis victory
            List<Unit> axisUnits = GameMap.Instance.Units(Team.Axis);
            foreach (Unit u in axisUnits)
            {
                if (u.Tile.CrossMeuse && u.Tile.TracesSupplies(Team.Axis))
                {
                    ret = VictoryType.Axis;
                }
            }

            if (ret == VictoryType.None)
            {
                // Without a supplied crossing, the VP check runs only on day 28: -10 or less gives
                // Allied, 10 or more gives Axis, and anything else gives Draw.
                if (Timeline.Instance.CurrentDay == 28)
                {
                    if (VPManager.Instance.NetVP <= -10)
                    {
                        ret = VictoryType.Allied;
                    }
                    else if (VPManager.Instance.NetVP >= 10)
                    {
                        ret = VictoryType.Axis;
                    }
                    else
                    {
                        ret = VictoryType.Draw;
                    }
                }
            }

        }
        else if (Scenario.Instance.ScenarioName == "Bitter End" &&
                 Timeline.Instance.CurrentDay == 28)
        {

            // On day 28, any net VP below 25, including a negative total, gives Allied.
            if (VPManager.Instance.NetVP >= 25)
            {
                ret = VictoryType.Axis;
            }
            else
            {
                ret = VictoryType.Allied;
            }
        }
        return ret;
    }
}
