/*
 * Marks calendar day objects as ended by showing their "day ended sprite" child; each object's
 * name must parse as its day number.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class CalendarDays : MonoBehaviour
{
    [Inspect, SerializeField]
    private GameObject[] _days;

    public void MarkDay(int day)
    {
        foreach (GameObject go in _days)
        {
            if (int.Parse(go.name) <= day)
            {
                go.transform.FindChild("day ended sprite").gameObject.SetActive(true);
            }
        }
    }
}
