/*
 * Drives the replacements overlay. It swaps one group of objects for another and shows, for the
 * current player's side, how many armour and infantry replacements are available. Refresh
 * activates the current team's branch under _toShow and hides the other team's, then writes counts
 * to three number labels per unit type through ShowNumber.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class ReplacementsInterface : MonoBehaviour
{
	#region Serialized
	[SerializeField]
	[Inspect]
	GameObject _toHide, _toShow;

    #endregion Serialized

    #region Methods

    /// <summary>
    /// Shows _toShow and hides _toHide when show is true, and does the opposite when it is false.
    /// </summary>
    public void Show(bool show)
	{
		_toHide.SetActive(!show);
		_toShow.SetActive(show);
    }

    public void Refresh(List<Unit> units, List<UnitType> replacements)
    {
        // Shows figures only for the side whose turn it is; the opposite side's branch is
        // deactivated.
        Team teamToShow = SingletonComponent<Players>.Instance.CurrentPlayer.Team;
        Team hiddenTeam = teamToShow == Team.Allied ? Team.Axis : Team.Allied;

        // handle visibility of armour units
        _toShow.transform.FindChild(teamToShow.ToString()).gameObject.SetActive(true);
        _toShow.transform.FindChild(hiddenTeam.ToString()).gameObject.SetActive(false);

        int numArmour = 0;
        int numInf = 0;
        int numArmourRep = 0;
        int numInfRep = 0;
        // count how many of each type of units we have on the board
        if(units != null && units.Count > 0)
        {
            // get the number of armour units
            numArmour = units.Where(obj => obj.UnitType == UnitType.Armour).ToList().Count;

            // get the number of infantry
            numInf = units.Where(obj => obj.UnitType == UnitType.Inf || obj.UnitType == UnitType.Mech).ToList().Count;
            
            // count how many of each unit type we have in replacements
            numArmourRep = replacements.Where(obj => obj == UnitType.Armour).ToList().Count;

            numInfRep = replacements.Where(obj => obj == UnitType.Inf || obj == UnitType.Mech).ToList().Count;
        }
        // The number shown is capped by both counts. For example, 3 armour units on the board with
        // 5 armour replacements shows 3, while 0 units on the board shows 0 whatever the
        // replacements are.
        int numArmourToShow = Mathf.Min(numArmour, numArmourRep);
        int numInfToShow = Mathf.Min(numInf, numInfRep);


        ShowNumber(teamToShow, UnitType.Armour, numArmourToShow);
        ShowNumber(teamToShow, UnitType.Inf,    numInfToShow);

    }

    /// <summary>
    /// Finds "Team/Type/Numbers" under _toShow and fills its three labels with number - 1, number
    /// and number + 1. For example, 2 gives "1", "2" and "3", and 0 gives "-1", "0" and "1".
    /// </summary>
    void ShowNumber(Team team, UnitType type, int number)
    {
        Transform number_transform = _toShow.transform.FindChild(team.ToString() + "/" + type.ToString() + "/Numbers");

        TMPro.TextMeshPro leftLabel = number_transform.FindChild("Left Label").GetComponent<TMPro.TextMeshPro>();
        TMPro.TextMeshPro centerLabel = number_transform.FindChild("Center Label").GetComponent<TMPro.TextMeshPro>();
        TMPro.TextMeshPro rightLabel = number_transform.FindChild("Right Label").GetComponent<TMPro.TextMeshPro>();

        leftLabel.text = (number - 1).ToString();
        centerLabel.text = number.ToString();
        rightLabel.text = (number + 1).ToString();
    }

	#endregion Methods
}
