// Stand-in for the iTween animation kit (iTween): a tween is a component added to the object
// that moves (MoveTo, world position) or scales (ScaleFrom, local scale) it over game time, lands
// exactly on the target at the end, then removes itself. Count tells how many still run.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	enum Kind { Move, Scale }

	[System.NonSerialized] Kind kind;
	[System.NonSerialized] Vector3 from;
	[System.NonSerialized] Vector3 to;
	[System.NonSerialized] float time = 1f;
	[System.NonSerialized] float elapsed;
	[System.NonSerialized] bool started;
	[System.NonSerialized] bool done;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Hashtable args = new Hashtable();
		args["position"] = position;
		args["time"] = time;
		MoveTo(target, args);
	}

	/// <summary>Reads "position" (Vector3) and "time" (seconds, default 1); the ease type is
	/// accepted and the path is a straight line.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = Add(target, Kind.Move, args);
		tween.to = (Vector3)args["position"];
	}

	/// <summary>Sets the scale to the given one at once and goes back to the current scale.</summary>
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		Hashtable args = new Hashtable();
		args["time"] = time;
		Vector3 current = target.transform.localScale;
		iTween tween = Add(target, Kind.Scale, args);
		tween.to = current;
		target.transform.localScale = scale;
	}

	/// <summary>The number of tweens still running on the object.</summary>
	public static int Count(GameObject target)
	{
		int count = 0;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween != null && !tween.done) count++;
		}
		return count;
	}

	static iTween Add(GameObject target, Kind kind, Hashtable args)
	{
		// A new tween of a kind replaces the running one of that kind, as the kit does.
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old != null && !old.done && old.kind == kind) old.Finish(false);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		if (args.Contains("time")) tween.time = System.Convert.ToSingle(args["time"]);
		return tween;
	}

	Vector3 Value
	{
		get { return kind == Kind.Move ? transform.position : transform.localScale; }
		set
		{
			if (kind == Kind.Move) transform.position = value;
			else transform.localScale = value;
		}
	}

	void Update()
	{
		if (done) return;
		if (!started)
		{
			from = Value;
			started = true;
		}
		elapsed += Time.deltaTime;
		if (time <= 0f || elapsed >= time)
		{
			Finish(true);
			return;
		}
		Value = from + (to - from) * (elapsed / time);
	}

	void Finish(bool land)
	{
		if (land) Value = to;
		done = true;
		Destroy(this);
	}
}
