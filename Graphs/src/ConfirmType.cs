/// <summary>
/// The questions ConfirmMessage asks before an action.
/// </summary>
public enum ConfirmType
{
	Commit,
	Resign
}
