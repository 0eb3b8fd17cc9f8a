using UnityEngine;

/// <summary>
/// The supply overlay of the Supply briefing: each tile's overlay renderer is coloured by whether its
/// controller traces supply (GameMap.CheckSupplies(tile, team), which also accepts a supplied friendly
/// neighbour). It only reads the map: the units' supply days change in the SupplyCheck phase alone.
/// </summary>
public class SupplyMap : MonoBehaviour
{
	[SerializeField]
	private Color _suppliedColor = new Color(0f, 0.8f, 0f, 1f);

	[SerializeField]
	private Color _outOfSupplyColor = new Color(0.9f, 0f, 0f, 1f);

	private bool _shown;

	public void DoSupply()
	{
		DoSupply(true);
	}

	public void DoSupply(bool show)
	{
		// Hiding when nothing is shown would also hide a unit's highlighted reach.
		if (!show && !_shown)
			return;

		_shown = show;
		foreach (Tile tile in GameMap.Instance.Tiles)
		{
			Renderer overlay = tile.renderer;
			if (overlay == null)
				continue;

			if (show)
			{
				bool supplied = GameMap.Instance.CheckSupplies(tile, tile.Team);
				overlay.material.SetColor("_MainColor", supplied ? _suppliedColor : _outOfSupplyColor);
				overlay.material.SetFloat("_Alpha", 0.5f);
			}
			overlay.enabled = show;
		}
	}
}
