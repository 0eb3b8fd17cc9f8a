using UnityEngine;

/// <summary>
/// The tutorial's scripted clock, sides and combats, read from its TutorialDescription
/// (Resources "Tutorial/TutorialDescription"). Each turn indicator takes the next time passage;
/// the day ends with the last one. Sides alternate from the Axis; combats are played in order.
/// </summary>
public class TutorialTimeline : MonoBehaviour
{
	public const string DescriptionPath = "Tutorial/TutorialDescription";

	// The tutorial's day (the briefing and history are dated 17 December).
	public const int TutorialDay = 17;

	private static TutorialTimeline _instance;

	private TutorialDescription _description;
	private int _timeIndex;
	private int _combatIndex;
	private Team _nextTeam = Team.Axis;

	public static TutorialTimeline Instance
	{
		get { return _instance; }
	}

	public TutorialDescription Description
	{
		get { return _description; }
	}

	// Minutes since 06:00, as Timeline.CurrentTime.
	public int Time
	{
		get;
		private set;
	}

	public int Day
	{
		get { return TutorialDay; }
	}

	// True once every time passage has been taken.
	public bool DayEnded
	{
		get { return _timeIndex >= _description.TimePassage.Length; }
	}

	void Awake()
	{
		_instance = this;
		_description = Resources.Load(DescriptionPath) as TutorialDescription;
		if (_description == null)
			Debug.LogError("TutorialTimeline: no TutorialDescription at " + DescriptionPath);
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// The minutes the next turn takes; the clock moves on by them.
	public int NextTimePassed()
	{
		if (DayEnded)
			return 0;
		int minutes = _description.TimePassage[_timeIndex++];
		Time += minutes;
		return minutes;
	}

	// The side that moves next: the sides alternate, the Axis first.
	public Team NextTeam()
	{
		Team team = _nextTeam;
		_nextTeam = team == Team.Axis ? Team.Allied : Team.Axis;
		return team;
	}

	// The next scripted combat, or null once they are used up.
	public TutorialDescription.TCombat NextCombat()
	{
		if (_combatIndex >= _description.Combat.Length)
			return null;
		return _description.Combat[_combatIndex++];
	}
}
