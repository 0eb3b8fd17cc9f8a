using UnityEngine;

public class TweenTextAlpha : MonoBehaviour 
{

	/// <summary>
	/// Starts an alpha fade on every TextMeshPro under target, reusing an existing fader on each
	/// object.
	/// </summary>
	public static void Begin(GameObject target, float duration, float to, float from = -1)
	{

		TMPro.TextMeshPro[] texts = target.GetComponentsInChildren<TMPro.TextMeshPro>();

		if (texts == null && texts.Length == 0) return;

		foreach (TMPro.TextMeshPro text in texts)
		{
			TMProAlpha tweener = NGUITools.AddMissingComponent<TMProAlpha>(text.gameObject);

			tweener.duration = duration;
			tweener.alpha = to;
			tweener.start = from;

			tweener.Play();
		}
	}

	public static bool IsPlaying(GameObject target)
	{
		// True while any fader is still attached to the target object or its children.
		return target.GetComponentInChildren<TMProAlpha> () != null;
	}

}
