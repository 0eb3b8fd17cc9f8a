/*
 * Asset that decides whether defenders retreat. HasRetreat is certain when hits equal strength;
 * otherwise it rolls against a table entry's retreatChance. HasPreviewRetreat keeps only the
 * certain case.
 */
using UnityEngine;
using System;
using AdvancedInspector;

[AdvancedInspector]
public class RetreatTable : ScriptableObject
{
	
	[Inspect, SerializeField] Retreat[] retreatTable;

	public bool HasRetreat(int strength, int hitsTaken, bool objective)
	{
		if (strength == hitsTaken)
		{
			return true;
		}
		
		// Objective tiles raise strength before the lookup: 5 becomes 6, and 8 becomes 10.
		if (objective)
		{
			strength += strength < 7 ? 1 : 2;
		}
		
		foreach (var retreat in retreatTable)
		{
			if (retreat.strength == strength && retreat.hitsTaken == hitsTaken)
			{
				int chance = MyRandom.Range(0, 10);
				return chance < retreat.retreatChance;
			}
		}

		// Strengths above 15 with no table entry use fixed odds for 8, 9 or 10 hits.
		if (strength > 15)
		{
			int chance = MyRandom.Range(0, 10);
			if (hitsTaken == 8)
			{
				return chance < 3;
			}
			
			if (hitsTaken == 9)
			{
				return chance < 7;
			}
			
			if (hitsTaken == 10)
			{
				return true;
			}
		}

		return false;
	}

	public bool HasPreviewRetreat(int strength, int hitsTaken, bool objective)
	{
		return strength == hitsTaken;
	}
	
	[Serializable]
	[Expandable]
	private class Retreat
	{
		[Inspect, SerializeField]
		public int strength;
		[SerializeField, Inspect]
		public int hitsTaken;
		[SerializeField, Inspect]
		public int retreatChance;
	}
}
