// Stand-in for the NGUI UI kit's button (UIButton): keeps its state and sprites, swaps its
// sprite's name on press/disable, and runs onClick when clicked while enabled. No drawing.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum State { Normal, Pressed, Disabled }

	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Public in the game's copy of the kit (CombatPreview writes it directly).
	public string mNormalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[SerializeField] bool mIsEnabled = true;
	[System.NonSerialized] State mState = State.Normal;

	public string normalSprite
	{
		get { Init(); return mNormalSprite; }
		set
		{
			Init();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			Init();
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	UISprite TargetSprite
	{
		get { return GetComponent<UISprite>(); }
	}

	void Init()
	{
		if (string.IsNullOrEmpty(mNormalSprite))
		{
			UISprite sprite = TargetSprite;
			if (sprite != null) mNormalSprite = sprite.spriteName;
		}
	}

	public void SetState(State state)
	{
		Init();
		mState = state;
		string name = mNormalSprite;
		if (state == State.Pressed) name = pressedSprite;
		else if (state == State.Disabled) name = disabledSprite;
		if (string.IsNullOrEmpty(name)) name = mNormalSprite;
		SetSprite(name);
	}

	void SetSprite(string name)
	{
		UISprite sprite = TargetSprite;
		if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal);
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled) SetState(State.Pressed);
	}

	protected virtual void OnDragOut()
	{
		if (isEnabled) SetState(State.Normal);
	}

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}
