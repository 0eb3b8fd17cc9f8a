/// <summary>
/// An online game as downloaded to play a turn (PBEM.DownloadGame) and uploaded after it (PBEM.UploadGame).
/// ErrorCode is PBEM.ERR_OK or the service's code; Data is "{}" for a game nobody has played yet.
/// </summary>
public class PBEMGameFile
{
	public int ErrorCode;
	public string Data;
	public string MapName;
	public int InstanceID;
	public PBEMGameCreatedBy CreatedBy;
	public GamePlayer[] players;
	public float RealTimeSinceStartup;
	public bool GameOver;
	public string PlayerNext;
	/// <summary>
	/// Index 0 is side 1 (Axis), index 1 side 2 (Allied).
	/// </summary>
	public float[] ScoreSide;
	public int WinningSide;
}
