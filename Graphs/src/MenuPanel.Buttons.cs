/*
 * Collects every MenuButton under the panel on wake and lets callers enable or disable them
 * together. Any button whose object is named MainMenu is left as it is.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public partial class MenuPanel : MonoBehaviour
{
	private MenuButton[] _buttons;

	[SerializeField][Inspect]
	private MenuButton _saveButton;

	private void Awake()
	{
		this._buttons = base.GetComponentsInChildren<MenuButton>();
	}

	public void ButtonsEnabled(bool enabled)
	{
		foreach (MenuButton menuButton in this._buttons)
		{
			if (menuButton.gameObject.name != "MainMenu")
			{
				menuButton.isEnabled = enabled;
			}
		}
	}
}
