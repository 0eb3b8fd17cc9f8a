/// <summary>
/// An online game as the service lists it (PBEM.ListGames).
/// </summary>
public class PBEMGame
{
	public int InstanceID;
	public string mapName;
	public string TurnPlayer;
	public GamePlayer[] players;
	public PBEMGameCreatedBy CreatedBy;
	public bool GameOver;
	public string LastChangeDate;

	/// <summary>
	/// Set by the client when the list arrives; PBEM.DownloadGame copies it to the game file.
	/// </summary>
	public float RealTimeSinceStartup { get; set; }
}
