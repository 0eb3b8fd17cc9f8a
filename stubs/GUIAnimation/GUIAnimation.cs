// Stand-in for the GUI animation kit: the game only imports its namespace, so this just makes it exist.
namespace GUIAnimation
{
	internal static class Placeholder { }
}
