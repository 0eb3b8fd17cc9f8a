using AdvancedInspector;
using UnityEngine;

/* This file will be the description for the tutorial. It contains all of the tutorial units, prefabs,
 * combat results and a time indicator. The TutorialTimeline will read
 * and report this data closer to where it needs to be. */

[AdvancedInspector]
public class TutorialDescription : ScriptableObject
{
	#region Serializable Variables

    [SerializeField, Inspect]
    private TUnit[] _units;

	[SerializeField, Inspect]
	private string[] _prefabs;

	/// <summary>
	/// Played back in order, one entry for each combat the tutorial triggers.
	/// </summary>
	[SerializeField, Inspect]
	private TCombat[] _combat;

    [Inspect, SerializeField]
	private int[] _timePassage;

	#endregion

	#region Properties
    public TUnit[] Units
    {
        get { return _units; }
    }

	public string[] Prefabs
	{
		get { return _prefabs; }
	}

	public TCombat[] Combat
	{
		get { return _combat; }
	}

	public int[] TimePassage
	{
		get { return _timePassage; }
	}
	
	#endregion

	#region Serializable Classes

	[System.Serializable, ExpandableAttribute]
	public class TUnit
	{
        [Inspect, SerializeField]
        public string unit;

        [SerializeField, Inspect]
        public string tile;


        [Inspect, SerializeField]
        public Team team;
     }

	[System.Serializable, ExpandableAttribute]
	public class TCombat
	{
		[SerializeField, Inspect]
		public int axisDamageDealt;
		[SerializeField, Inspect]
		public int alliesDamageDealt;

		/// <summary>
		/// Tile name, looked up through GameMap.NameToTile when the combat is resolved.
		/// </summary>
		[Inspect, SerializeField]
		public string retreatTile;
	}

	#endregion
}
