/*
 * Sets up the replacements briefing on each enable. It shows the button when the game manager has
 * units for replacement. Otherwise it shows the no-button object, plus a no-replacements notice if
 * the current player has not added replacements. It then enables the current team's pencil. For
 * each date label, starting at the current day, it writes the day with the localized month and the
 * Allied and Axis armour and infantry replacement counts due that day.
 */
using AdvancedInspector;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public class ReplacementsBriefing : MonoBehaviour
{

    [SerializeField, Inspect]
    private GameObject _noReplacements;

    [SerializeField, Inspect]
    private GameObject _button;

    [SerializeField, Inspect]
    private GameObject _noButton;

    [SerializeField, Inspect]
    private UISprite _alliedPencil;

    [SerializeField, Inspect]
    private UISprite _axisPencil;

    [SerializeField, Inspect]
    private TextMeshPro[] _dates;

    private void OnEnable()
    {
        // Both pencils are turned off first, so only the current team's pencil ends up showing.
        _axisPencil.enabled = false;
        _alliedPencil.enabled = false;

        // A null list is treated the same as an empty one.
        if (GameManager.Instance.UnitsForReplacement != null && GameManager.Instance.UnitsForReplacement.Count > 0)
        {
            _button.SetActive(true);
            _noButton.SetActive(false);
            _noReplacements.SetActive(false);
        }
        else
        {
            _button.SetActive(false);
            _noButton.SetActive(true);

            if (!Players.Instance.CurrentPlayer.AddedReplacements)
            {
                _noReplacements.SetActive(true);
            }
            else
            {
                _noReplacements.SetActive(false);
            }
        }

        // Any team other than Axis gets the allied pencil.
        if (Players.Instance.CurrentPlayer.Team == Team.Axis)
        {
            _axisPencil.enabled = true;
        }
        else
        {
            _alliedPencil.enabled = true;
        }

        for(int i = 0; i < _dates.Length; i++)
        {
            // Label i shows day CurrentDay + i. Example: with current day 17 and three labels, the
            // days are 17, 18 and 19, each followed by the text for id "Dec".
            int day = Timeline.Instance.CurrentDay + i;

            _dates[i].text = day.ToString() + " " + LanguageManager.Instance.GetTextForId("Dec");

            int armourEntries = 0, infEntries = 0;

            var replacements = Timeline.Instance.GetReplacements(Team.Allied, day);
            if (replacements != null)
            {
                foreach (var entry in replacements)
                {
                    // Only Armour and Inf entries are counted; Armour goes into the armor column and
                    // other types are ignored.
                    if (entry == UnitType.Armour)
                        armourEntries++;
                    else if (entry == UnitType.Inf)
                        infEntries++;
                }
            }

            // Each date label needs AlliedArmor, AlliedInf, AxisArmor and AxisInf children that
            // carry a TextMeshPro.
            _dates[i].transform.FindChild("AlliedArmor").GetComponent<TextMeshPro>().text = armourEntries.ToString();
            _dates[i].transform.FindChild("AlliedInf").GetComponent<TextMeshPro>().text = infEntries.ToString();


            // The counters are reset before the Axis pass so Allied totals do not carry over.
            armourEntries = infEntries = 0;
            replacements = Timeline.Instance.GetReplacements(Team.Axis, day);
            if (replacements != null)
            {
                foreach (var entry in replacements)
                {
                    if (entry == UnitType.Armour)
                        armourEntries++;
                    else if (entry == UnitType.Inf)
                        infEntries++;
                }
            }


            _dates[i].transform.FindChild("AxisArmor").GetComponent<TextMeshPro>().text = armourEntries.ToString();
            _dates[i].transform.FindChild("AxisInf").GetComponent<TextMeshPro>().text = infEntries.ToString();

        }
    }
}
