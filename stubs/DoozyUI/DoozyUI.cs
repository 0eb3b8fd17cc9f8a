// Stand-in for the DoozyUI kit: the game only imports its namespace, so this just makes it exist.
namespace DoozyUI
{
	internal static class Placeholder { }
}
