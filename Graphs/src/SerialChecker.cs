/// <summary>
/// What kind of build this is. It holds no key and checks no serial: this is a live build, so no
/// test serial replaces the player's, and it is no store build, so the serial is read from the
/// registry (none here).
/// </summary>
public static class SerialChecker
{
	public static bool isSteamBuild = false;

	public static bool liveBuild = true;

	// Compared with the version the online service reports.
	public static string buildVersion = "1.0.0";
}
