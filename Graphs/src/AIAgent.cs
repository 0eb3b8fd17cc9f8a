using System;
using AdvancedInspector;
using UnityEngine;

/* Description of a computer opponent. Each entry holds the weights and tile lists the AIBrain uses
 * from a given event on: "default" when the game starts, then the day number as a string. */
[AdvancedInspector]
public class AIAgent : ScriptableObject
{
	[Inspect]
	[SerializeField]
	private AgentData[] events;

	/// <summary>
	/// Returns the first entry for that event, or null when no entry names it.
	/// </summary>
	public AgentData LoadAgentData(string eventName)
	{
		foreach (var entry in events)
		{
			if (entry.eventName == eventName)
				return entry;
		}
		return null;
	}

	[Serializable]
	[Expandable]
	public class AgentData
	{
		[Inspect]
		[SerializeField]
		public string eventName;

		[Inspect]
		[SerializeField]
		public float offensive;

		[Inspect]
		[SerializeField]
		public float defensive;

		[Inspect]
		[SerializeField]
		public float defendSupply;

		[Inspect]
		[SerializeField]
		public float attackSupply;

		[Inspect]
		[SerializeField]
		public TileValue[] tilesValue;

		[Inspect]
		[SerializeField]
		public string[] activationExclusions;

		[Inspect]
		[SerializeField]
		public string[] travelExclusions;
	}

	[Serializable]
	[Expandable]
	public class TileValue
	{
		[Inspect]
		[SerializeField]
		public string tile;

		[Inspect]
		[SerializeField]
		public float value;
	}
}
