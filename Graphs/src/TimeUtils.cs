/// <summary>
/// Clock texts. The game counts minutes from midnight (06:00 is 360).
/// </summary>
public static class TimeUtils
{
	// 450 -> "07:30"
	public static string MinutesToTime(int minutes)
	{
		return string.Format("{0:00}:{1:00}", minutes / 60, minutes % 60);
	}
}
