/*
 * Appends "_PC" to the button's normal and pressed sprite names on wake, which selects those
 * sprite variants.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class PaperSprite : MonoBehaviour
{
	private UIButton _button;

	private void Awake()
	{
		this._button = base.GetComponent<UIButton>();
		if (this._button)
		{
			this._button.normalSprite += "_PC";
			this._button.pressedSprite += "_PC";
		}
	}
}
