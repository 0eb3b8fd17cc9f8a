/*
 * Fills the victory-points briefing each time it is enabled: the title reads as the player's own
 * points for Axis and as the enemy's otherwise, and each label shows the points looked up from its
 * own name.
 */
using AdvancedInspector;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public class VictoryPointsBriefing : MonoBehaviour
{
    [Inspect, SerializeField]
    private TextMeshPro[] _vpLabels;

    /// <summary>
    /// Runs on every enable, so the labels show VPManager's values at the moment the briefing
    /// opens; the Title child must exist.
    /// </summary>
    private void OnEnable()
    {
        if (Players.Instance.CurrentPlayer.Team == Team.Axis)
            transform.FindChild("Title").GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("VICTORY POINTS");
        else
            transform.FindChild("Title").GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("ENEMY VICTORY POINTS");

        foreach (TextMeshPro label in _vpLabels)
        {
            // The VP key is the label name minus its last 12 characters; names shorter than 12
            // throw.
            label.text = VPManager.Instance.GetVPForKey(label.name.Remove(label.name.Length - 12)).ToString();
        }
    }
}
