/*
 * Forwards one tile to both its assigned small and big preview panels, small first.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class CombatPreviewPanel : MonoBehaviour 
{
	Tile _tile;

	[Inspect][SerializeField]
	CombatPreviewPanelSmall _small;
	[Inspect][SerializeField]
	CombatPreviewPanelBig _big;

	public void SetTile(Tile tile)
	{
		_small.SetTile(tile);
		_big.SetTile(tile);
	}
}
