/// <summary>
/// Inspector tabs of the game's components.
/// </summary>
public enum GeneralTabs
{
	Administration
}
