/// <summary>
/// What lies between two neighbouring tiles.
/// </summary>
public enum EdgeType
{
	None,
	Normal,
	Path,
	River,
	Road
}
