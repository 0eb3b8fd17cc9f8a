/// <summary>
/// The two sides. The names build object, sprite and resource names ("AxisBonuses",
/// "TurnIndicator/AlliedTime"). The numbers are those MenuManager compares with the "PlayerSide"
/// pref: PlayerSide == (int)Axis means the player is Allied.
/// </summary>
public enum Team
{
	Allied = 1,
	Axis = 2
}
