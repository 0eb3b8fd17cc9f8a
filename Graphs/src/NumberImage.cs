/*
 * Shows an integer from -99 to 99 with digit sprites. Start records the editor positions of the
 * sign, tens and units sprites as three slots. The Number setter enables only the sprites it
 * needs, picks the digit sprite names and calls SetPosition to centre what is visible.
 */
using UnityEngine;

public partial class NumberImage
{
	private Vector3 left;

	private Vector3 center;

	private Vector3 right;

	private int _number;

	private void Start()
	{
		this.left = this._sign.transform.localPosition;
		this.center = this._tens.transform.localPosition;
		this.right = this._units.transform.localPosition;
	}

	public int Number
	{
		get
		{
			return this._number;
		}
		set
		{
			this._number = value;
			// All three sprites start hidden so that a shorter number does not keep leftover
			// sprites.
			this._tens.enabled = (this._sign.enabled = (this._units.enabled = false));
			if (this._number <= -100 || this._number >= 100)
			{
				Debug.LogError(this._number + " has too many digits to be shown");
				// Out-of-range values are clamped for display; for example, 150 shows as 99.
				this._number = Mathf.Clamp(this._number, -99, 99);
			}
			if (this._number < 0)
			{
				this._sign.enabled = true;
				this._number = -this._number;
			}
			this._units.enabled = true;
			this._units.spriteName = "IF_OotD_victoryBar_" + this._number % 10;
			if (this._number > 9)
			{
				this._tens.enabled = true;
				this._tens.spriteName = "IF_OotD_victoryBar_" + this._number / 10;
			}
			this.SetPosition();
			// The stored value goes back to the raw input, so the getter returns what was
			// assigned, even if negative or out of range, rather than the displayed magnitude.
			this._number = value;
		}
	}

	private void SetPosition()
	{
		// Two glyphs sit at the left-centre and centre-right midpoints, one glyph takes the centre
		// slot, and three use all three slots. For example, -7 puts the sign between left and
		// centre and the 7 between centre and right.
		if (this._sign.enabled)
		{
			if (this._tens.enabled)
			{
				this._sign.transform.localPosition = this.left;
				this._tens.transform.localPosition = this.center;
				this._units.transform.localPosition = this.right;
			}
			else
			{
				this._sign.transform.localPosition = new Vector3((this.left.x + this.center.x) / 2f, this.left.y, this.left.z);
				this._units.transform.localPosition = new Vector3((this.center.x + this.right.x) / 2f, this.left.y, this.left.z);
			}
		}
		else if (this._tens.enabled)
		{
			this._tens.transform.localPosition = new Vector3((this.left.x + this.center.x) / 2f, this.left.y, this.left.z);
			this._units.transform.localPosition = new Vector3((this.center.x + this.right.x) / 2f, this.left.y, this.left.z);
		}
		else
		{
			this._units.transform.localPosition = this.center;
		}
	}
}
