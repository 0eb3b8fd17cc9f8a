// Stand-in for the NGUI UI kit's input controls (UIInput, UIPopupList, UISlider) and its sprite
// animation (UISpriteAnimation): they keep their values; nothing is drawn or typed.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	public void RemoveFocus()
	{
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	[SerializeField] string mSelectedItem;
	/// <summary>Runs when the chosen item changes (the scene's event trigger).</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (value == mSelectedItem) return;
			mSelectedItem = value;
			UIPopupList previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	[SerializeField] float mValue = 1f;
	/// <summary>Runs when the value changes (the scene's event trigger).</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			UISlider previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
}
