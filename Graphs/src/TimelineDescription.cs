using UnityEngine;
using System;
using AdvancedInspector;

[AdvancedInspector]
public class TimelineDescription : ScriptableObject
{
	[Inspect]
	[SerializeField]
	private TimePassage[] timePassages;
	
	[SerializeField]
	[Inspect]
	private Day[] days;

	// Extends the day with it's own configuration
	[Serializable]
	[Expandable]
	private class Day
	{
		[Inspect]
		[SerializeField]
		public int day;

		[SerializeField]
		[Inspect]
		public float commandoChance;

		[SerializeField]
		[Inspect]
		public bool clearWeather;

		[SerializeField]
		[Inspect]
		public int axisFuelShortage;

		[Inspect]
		[SerializeField]
		public bool alliedSupplyCheck = true;

		[Inspect]
		[SerializeField]
		public bool axisSupplyCheck = true;
	}

	// Extends the day's time configuration
	[Serializable]
	[Expandable]
	private class TimePassage
	{
		[SerializeField]
		[Inspect]
		public int day;

		[SerializeField]
		[Inspect]
		public Time[] timePassage;

		[Serializable]
		[Expandable]
		public class Time
		{
			[Inspect]
			[SerializeField]
			public int minutes;

			[Inspect]
			[SerializeField]
			public int chance;
		}
	}

	// Get the time that will pass on a given day
	public int GetTimePassage(int dayIndex)
	{
		// Temporary fix until the timelines are migrated to include all of the days on the hour chart
		dayIndex = DayToIndex(dayIndex);

		// Get random number
		int random = MyRandom.Range(0, 100);
		
		// If Axis then lower random number by 9%
		if (AIManager.Instance != null && AIManager.Instance.AITeam == Team.Axis)
		{
			// A 9-point shift in the roll, kept within 0 to 99, moves the draw toward earlier or
			// later entries depending on the AI team.
			random = Mathf.Max(0, random - 9);
		}
		// Else is Allied then raise the random number by 9%
		else if (AIManager.Instance != null && AIManager.Instance.AITeam == Team.Allied)
		{
			random = Mathf.Min(99, random + 9);
		}
		
		// Cumulative percentage will have to go over the target random number result
		int cumulative = 0;
		// Each entry's chance adds to the total and the first entry whose total exceeds the roll
		// wins; chances adding to under 100 can return 0 minutes.
		foreach (TimePassage.Time timelapse in timePassages[dayIndex].timePassage)
		{
			cumulative += timelapse.chance;
			if (cumulative > random)
			{
				return timelapse.minutes;
			}
		}

		return 0;
	}

	// Check if axis can setup commando
	public bool Commando(int dayIndex)
	{
		// Temporary fix until the timelines are migrated to include all of the days on the hour chart
		dayIndex = DayToIndex(dayIndex);

		// Compares a roll of 0 to 99 with a percentage, so a chance of 100 always succeeds and 0
		// never does.
		if (MyRandom.Range(0, 100) < days[dayIndex].commandoChance)
		{
			return true;
		}
		
		return false;
	}

	public bool HasSupplyCheck(int day, Team team)
	{
		// Temporary fix until the timelines are migrated to include all of the days on the hour chart
		day = DayToIndex(day);

		if (team == Team.Allied)
		{
			return days[day].alliedSupplyCheck;
		}

		return days[day].axisSupplyCheck;
	}

	public bool HasClearWeather(int day) 
	{
		return days[DayToIndex(day)].clearWeather;
	}
	
	public int GetAxisFuelShortage(int day)
	{
		return days[DayToIndex(day)].axisFuelShortage;
	}

	/// <summary>
	/// Turns a day number into an array index; a day with no entry falls back to the first entry.
	/// </summary>
	private int DayToIndex(int day)
	{
		for (int i = 0; i < days.Length; i++)
		{
			if (day == days[i].day)
			{
				return i;
			}
		}

		return 0;
	}
}
