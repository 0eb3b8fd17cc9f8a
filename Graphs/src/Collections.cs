using System.Collections.Generic;

/// <summary>
/// List helpers.
/// </summary>
public static class Collections
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) with MyRandom, so a replay with the same seed
	/// shuffles the same way.
	/// </summary>
	public static void MyShuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = MyRandom.Next(i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	public static void Swap<T>(List<T> list, int first, int second)
	{
		T item = list[first];
		list[first] = list[second];
		list[second] = item;
	}
}
