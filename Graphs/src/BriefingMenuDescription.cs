/*
 * Asset that maps a day number to the briefing button names shown that day. ActiveButtons returns
 * the list of the first entry with that day, or null when no entry has it.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class BriefingMenuDescription : ScriptableObject
{
    [Inspect]
    [SerializeField]
    private Day[] days;

    public List<string> ActiveButtons(int day)
    {
        foreach (var entry in days)
        {
            if (entry.day == day)
                return entry.activeButtons;
        }
        return null;
    }

    [System.Serializable]
    [Expandable]
    private class Day
    {
        [SerializeField]
        [Inspect]
        public int day;

        [SerializeField]
        [Inspect]
        public List<string> activeButtons;
    }
}
