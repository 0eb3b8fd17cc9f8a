using AdvancedInspector;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public class VictoryPointsBriefing : MonoBehaviour
{
    [Inspect, SerializeField]
    private TextMeshPro[] _vpLabels;

    private void OnEnable()
    {
        if (Players.Instance.CurrentPlayer.Team == Team.Axis)
            transform.FindChild("Title").GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("VICTORY POINTS");
        else
            transform.FindChild("Title").GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("ENEMY VICTORY POINTS");

        foreach (TextMeshPro text in _vpLabels)
        {
            // The VP key is the label name minus its last 12 characters; names shorter than 12
            // throw.
            text.text = VPManager.Instance.GetVPForKey(text.name.Remove(text.name.Length - 12)).ToString();
        }
    }
}
