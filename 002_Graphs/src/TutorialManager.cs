using UnityEngine;

/// <summary>
/// Drives the tutorial scene step by step. Declaration only: the members its callers use, with
/// bodies that do nothing yet; the tutorial's own issue fills them in.
/// </summary>
public class TutorialManager : StateMachineBase
{
	public enum TutorialState
	{
		None
	}

	private static TutorialManager _instance;

	public static TutorialManager Instance
	{
		get { return _instance; }
	}

	// Name of the briefing button the current step waits for ("Calendar", ...).
	public string ButtonWaited
	{
		get;
		set;
	}

	void Awake()
	{
		_instance = this;
		currentState = TutorialState.None;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void Commit(bool pass)
	{
	}

	public void StartUIPhase()
	{
	}

	public void AITurn()
	{
	}

	public void NextMove()
	{
	}

	public void Breakthrough(Tile tile)
	{
	}

	// World point of the tutorial tail for a point of the UI.
	public Vector3 UITailPoint(Vector3 point)
	{
		return point;
	}

	public Vector3 CommitPoint()
	{
		return Vector3.zero;
	}

	public Vector3 TilePoint(string tileName)
	{
		return Vector3.zero;
	}
}
