/// <summary>
/// Kind of a unit. The names are also child names (ReplacementsInterface).
/// </summary>
public enum UnitType
{
	Inf,
	Mech,
	Armour
}
