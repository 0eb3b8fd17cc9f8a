/// <summary>
/// Where a unit's modifier applies: to the unit itself or to its zone.
/// </summary>
public enum ModType
{
	Unit,
	Zone
}
