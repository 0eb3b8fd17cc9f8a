/// <summary>
/// Who made an online game: a player accepting a challenge, or the service's tournament.
/// </summary>
public enum PBEMGameCreatedBy
{
	Player,
	Tournament
}
