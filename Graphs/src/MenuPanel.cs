using AdvancedInspector;
using UnityEngine;

public partial class MenuPanel
{
	private void Update()
	{
		if (AIManager.Instance)
		{
			// While the AI is active the buttons are disabled, and they are enabled again once it
			// stops.
			this.ButtonsEnabled(!AIManager.Instance.IsActive);
		}
		// Saving is off in online games; this runs every frame after the line above, so the save
		// button cannot stay enabled there.
		if (PlayerPrefs.GetString("GameMode") == "Online" && this._saveButton != null)
		{
			this._saveButton.isEnabled = false;
		}
	}

	public void OnTransition()
	{
		// The component is optional; without it a transition does nothing.
		MenuPanelIphone component = base.GetComponent<MenuPanelIphone>();
		if (component != null)
		{
			component.OnTransition();
		}
	}
}
