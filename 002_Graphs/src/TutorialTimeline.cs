using UnityEngine;

/// <summary>
/// The tutorial's scripted clock, sides and combats, read from its TutorialDescription.
/// Declaration only: the members its callers use, with bodies that do nothing yet; the tutorial's
/// own issue fills them in.
/// </summary>
public class TutorialTimeline : MonoBehaviour
{
	private static TutorialTimeline _instance;

	public static TutorialTimeline Instance
	{
		get { return _instance; }
	}

	// Minutes since 06:00, as Timeline.CurrentTime.
	public int Time
	{
		get;
		private set;
	}

	public int Day
	{
		get;
		private set;
	}

	public bool DayEnded
	{
		get;
		private set;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public int NextTimePassed()
	{
		return 0;
	}

	public Team NextTeam()
	{
		return Team.Axis;
	}

	// The next scripted combat, or null once they are used up.
	public TutorialDescription.TCombat NextCombat()
	{
		return null;
	}
}
