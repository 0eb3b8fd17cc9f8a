/*
 * The resolution dropdown, and the sprite whose enabled flag records windowed mode.
 */
using AdvancedInspector;
using UnityEngine;

public partial class MoreSettingsScene
{
	[SerializeField][Inspect]
	private UIPopupList _resolutionPopupList;

	[SerializeField]
	[Inspect]
	private UISprite _windowedModeSelected;
}
