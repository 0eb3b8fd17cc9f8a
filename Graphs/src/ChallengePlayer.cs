/// <summary>
/// Holds a challenge participant's name, side number and award count.
/// </summary>
public class ChallengePlayer
{
    public string Name;
    public int Side;
    public int Awards;
}
