/// <summary>
/// Holds a game participant's name, side, status flags, awards and tournament time left.
/// </summary>
public class GamePlayer
{
    public string Name;
    public int Side;
    public bool Active;
    public bool Viewed;
    public int Awards;
    public int TournamentTimeLeft;
}
