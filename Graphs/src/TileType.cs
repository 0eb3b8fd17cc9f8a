/// <summary>
/// Kind of a tile or map. The code names no value of it.
/// </summary>
public enum TileType
{
}
