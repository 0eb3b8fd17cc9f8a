// Stand-in for the NGUI UI kit's helper functions (NGUITools): only what the game calls.
using UnityEngine;

public static class NGUITools
{
	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}
}
