/*
 * On enable, calls the game map's DoSupply and then fills each label, chosen by its GameObject
 * name, with the map's out-of-supply, isolated or isolated-strength-lost count for Axis or Allied.
 */
using AdvancedInspector;
using TMPro;
using UnityEngine;

[AdvancedInspector]
public class SupplyBriefing : MonoBehaviour
{
    [Inspect, SerializeField]
    private TextMeshPro[] _supplyLabels;

    private void OnEnable()
    {
        GameMap.Instance.DoSupply();

        foreach (TextMeshPro label in _supplyLabels)
        {
            // Names must match exactly, including case; labels with any other name are left
            // unchanged.
            switch (label.name)
            {
                case "Out of Supply Axis":
                    label.text = GameMap.Instance.OutOfSuppliesCount(Team.Axis).ToString();
                    break;
                case "Out of Supply Allied":
                    label.text = GameMap.Instance.OutOfSuppliesCount(Team.Allied).ToString();
                    break;
                case "Isolated Axis":
                    label.text = GameMap.Instance.IsolatedCount(Team.Axis).ToString();
                    break;
                case "Isolated Allied":
                    label.text = GameMap.Instance.IsolatedCount(Team.Allied).ToString();
                    break;
                case "Lost Strength Axis":
                    label.text = GameMap.Instance.IsolatedStrengthLostCount(Team.Axis).ToString();
                    break;
                case "Lost Strength Allied":
                    label.text = GameMap.Instance.IsolatedStrengthLostCount(Team.Allied).ToString();
                    break;
            }
        }
    }
}
