using UnityEngine;

/// <summary>
/// The two sides and whose turn it is. The side that moves is the attacker in its combats.
/// Until a side is set, the scenario's starting side for its starting day moves.
/// </summary>
public class Players : SingletonComponent<Players>
{
	private Player _axisPlayer = new Player(Team.Axis);
	private Player _alliedPlayer = new Player(Team.Allied);
	private Player _currentPlayer;

	public Player AxisPlayer
	{
		get { return _axisPlayer; }
	}

	public Player AlliedPlayer
	{
		get { return _alliedPlayer; }
	}

	public Player CurrentPlayer
	{
		get
		{
			if (_currentPlayer == null)
			{
				Team team = Scenario.Instance != null ? Scenario.Instance.GetStartingTeam(Scenario.Instance.StartingDay) : Team.Axis;
				_currentPlayer = GetPlayer(team);
			}
			return _currentPlayer;
		}
	}

	// The side that moves attacks; the other defends.
	public Team Attacker
	{
		get { return CurrentPlayer.Team; }
	}

	public Team Defender
	{
		get { return GetNextPlayer().Team; }
	}

	private Player GetPlayer(Team team)
	{
		return team == Team.Axis ? _axisPlayer : _alliedPlayer;
	}

	// The side that moves after the current one.
	public Player GetNextPlayer()
	{
		return CurrentPlayer == _axisPlayer ? _alliedPlayer : _axisPlayer;
	}

	public void NextPlayer()
	{
		_currentPlayer = GetNextPlayer();
	}

	public void SetCurrentTeam(Team team)
	{
		_currentPlayer = GetPlayer(team);
	}

	// A new day: both sides get their briefing and replacements again.
	public void DayEnded()
	{
		foreach (Player player in new Player[] { _axisPlayer, _alliedPlayer })
		{
			player.HadBriefing = false;
			player.AddedReplacements = false;
		}
	}

	public void RegisterUnit(Unit unit)
	{
		Player player = GetPlayer(unit.Team);
		if (!player.Units.Contains(unit))
		{
			player.Units.Add(unit);
		}
	}
}
