/*
 * Picks one of three day calendars from the scenario name saved in player preferences and shows it
 * at start, then marks elapsed days on it each time OnTransitionUp is called.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class Calendar : MonoBehaviour
{
    [Inspect, SerializeField]
    private CalendarDays _calendarMeuse;

    [Inspect, SerializeField]
    private CalendarDays _calendarBulge;

    [Inspect, SerializeField]
    private CalendarDays _calendarEndgame;

    private CalendarDays _activeCalendar;

    private void Start()
    {
        // Any other scenario name, including an unset preference, falls back to the Bulge
        // calendar.
        if (PlayerPrefs.GetString("scenario") == "Race to the Meuse")
        {
            _activeCalendar = _calendarMeuse;
        }
        else if (PlayerPrefs.GetString("scenario") == "The Endgame")
        {
            _activeCalendar = _calendarEndgame;
        }
        else
        {
            _activeCalendar = _calendarBulge;
        }

        _activeCalendar.gameObject.SetActive(true);
    }

    public void OnTransitionUp()
    {
        // Guards calls that arrive before Start has chosen a calendar.
        if (_activeCalendar != null)
        {
            // Passing the day before the current one marks every earlier day as ended.
            _activeCalendar.MarkDay(Timeline.Instance.CurrentDay - 1);
        }
    }
}
