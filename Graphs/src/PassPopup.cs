/*
 * Pops up a localised status text (pass, resigned or time expired) at full opacity and fades it
 * out. Each Show method sets the text, restores alpha to 1 and restarts the hold timer.
 * FixedUpdate then waits _delayTime and lowers the alpha each step until it reaches 0, where it
 * stops.
 */
using AdvancedInspector;
using TMPro;
using UnityEngine;

public partial class PassPopup
{
	private float _currentDelay;

	private void Awake()
	{
		this._text = base.GetComponent<TextMeshPro>();
	}

	public void ShowPass()
	{
		this._text.text = LanguageManager.Instance.GetTextForId("Pass");
		this._text.color = new Color(this._text.color.r, this._text.color.g, this._text.color.b, 1f);
		this._currentDelay = 0f;
	}

	public void ShowResigned()
	{
		this._text.text = LanguageManager.Instance.GetTextForId("Resigned");
		this._text.color = new Color(this._text.color.r, this._text.color.g, this._text.color.b, 1f);
		this._currentDelay = 0f;
	}

	public void ShowTournamentTimerEnded()
	{
		this._text.text = LanguageManager.Instance.GetTextForId("Time Expired");
		this._text.color = new Color(this._text.color.r, this._text.color.g, this._text.color.b, 1f);
		this._currentDelay = 0f;
	}

	private void FixedUpdate()
	{
		// Zero alpha means idle, and the popup stays hidden until a Show method resets it.
		if (this._text.color.a == 0f)
		{
			return;
		}
		if (this._currentDelay < this._delayTime)
		{
			// Inside FixedUpdate, Time.deltaTime gives the fixed step length, so the hold is
			// counted in game seconds.
			this._currentDelay += Time.deltaTime;
		}
		else
		{
			// The alpha runs from 0 to 1 and fades in steps of _decaySpeed 255ths.
			byte alphaByte = 0;
			if (this._text.color.a * 255f > (byte)this._decaySpeed)
			{
				// For example, alpha 1 gives 255; with _decaySpeed 10 the next alpha is about
				// 245/255, then about 235/255, and so on until the remainder is no larger than 10,
				// after which it drops to 0.
				alphaByte = (byte)(this._text.color.a * 255f - this._decaySpeed);
			}
			// The alpha never goes below 0, because alphaByte stays 0 when the decrement would overshoot.
			this._text.color = new Color(this._text.color.r, this._text.color.g, this._text.color.b, alphaByte / 255f);
		}
	}
}
