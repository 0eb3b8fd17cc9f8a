/// <summary>
/// An open challenge as the service lists it (PBEM.ListChallenges). challengerSide: 1 = Axis, 2 = Allied.
/// </summary>
public class PBEMChallenge
{
	public int id;
	public string mapName;
	public string challengerPlayer;
	public int challengerSide;
	public string issueDate;
	public bool privateGame;
	public bool paired;
}
