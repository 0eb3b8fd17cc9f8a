using System.Collections.Generic;

/// <summary>
/// One side in the game being played, with what it has done this day.
/// </summary>
public class Player
{
	public Team Team;

	// Set once the side has been through its daily briefing.
	public bool HadBriefing;

	// Set once the side has received its replacements this day.
	public bool AddedReplacements;

	// The units the map registered for this side.
	public List<Unit> Units = new List<Unit>();

	public Player(Team team)
	{
		Team = team;
	}
}
