/*
 * Fills the resolution dropdown from the ResolutionDescription asset in Resources and applies the
 * choice on Commit. The windowed-mode sprite's enabled state doubles as the setting: it starts
 * off, each click flips it, and Commit passes its inverse as the fullscreen flag.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[Serializable]
[AdvancedInspector]
public partial class MoreSettingsScene : MonoBehaviour
{
	private ResolutionDescription _resolutionDescription;

	private void Start()
	{
		this._resolutionDescription = Resources.Load("Interface/Resolution") as ResolutionDescription;
		this._windowedModeSelected.enabled = false;
		if (this._resolutionDescription != null)
		{
			foreach (ResolutionDescription.Resolution resolution in this._resolutionDescription.Resolutions)
			{
				this._resolutionPopupList.items.Add(resolution.ResolutionAsString());
			}
		}
	}

	public void WindowedModeClicked()
	{
		this._windowedModeSelected.enabled = !this._windowedModeSelected.enabled;
	}

	public void Commit()
	{
		if (this._resolutionDescription == null)
		{
			return;
		}
		// Falls back to the default when no listed resolution's string matches the dropdown value;
		// if several match, the last one wins.
		ResolutionDescription.Resolution chosenResolution = this._resolutionDescription.DefaultResolution;
		foreach (ResolutionDescription.Resolution resolution in this._resolutionDescription.Resolutions)
		{
			if (this._resolutionPopupList.value == resolution.ResolutionAsString())
			{
				chosenResolution = resolution;
			}
		}
		Screen.SetResolution(chosenResolution.width, chosenResolution.height, !this._windowedModeSelected.enabled);
	}
}
