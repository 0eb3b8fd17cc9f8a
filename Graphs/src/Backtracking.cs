using System.Collections.Generic;

public static partial class Utils
{
	/// <summary>
	/// Enumerates index sets by backtracking.
	/// </summary>
	public static class Backtracking
	{
		/// <summary>
		/// Every non-empty set of indexes 0..n-1, each in ascending order, in the order a
		/// depth-first walk finds them: {0}, {0,1}, {0,1,2}, {0,2}, {1}, {1,2}, {2} for n = 3.
		/// </summary>
		public static int[][] Combinations(int n)
		{
			List<int[]> combinations = new List<int[]>();
			Extend(new List<int>(), 0, n, combinations);
			return combinations.ToArray();
		}

		private static void Extend(List<int> chosen, int next, int n, List<int[]> combinations)
		{
			for (int i = next; i < n; i++)
			{
				chosen.Add(i);
				combinations.Add(chosen.ToArray());
				Extend(chosen, i + 1, n, combinations);
				chosen.RemoveAt(chosen.Count - 1);
			}
		}
	}
}
