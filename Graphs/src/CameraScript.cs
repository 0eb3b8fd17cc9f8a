using UnityEngine;

/// <summary>
/// Moves the main camera over the map: focuses it on a point and keeps its centre within the
/// rectangle the map's tiles cover.
/// </summary>
public class CameraScript : SingletonComponent<CameraScript>
{
	private bool _hasMargins;
	private Vector2 _min;
	private Vector2 _max;

	// Centres the main camera on the point; the camera keeps its distance (z).
	public void FocusOn(Vector3 point)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return;

		camera.transform.position = new Vector3(point.x, point.y, camera.transform.position.z);
		CheckMargins();
	}

	// Moves the main camera back inside the map's margins when it has left them.
	public void CheckMargins()
	{
		Camera camera = Camera.main;
		if (camera == null || !FindMargins())
			return;

		Vector3 position = camera.transform.position;
		float x = Mathf.Clamp(position.x, _min.x, _max.x);
		float y = Mathf.Clamp(position.y, _min.y, _max.y);
		if (x != position.x || y != position.y)
		{
			camera.transform.position = new Vector3(x, y, position.z);
		}
	}

	// The margins are the bounds of the tiles' positions, found once the map has its tiles.
	private bool FindMargins()
	{
		if (_hasMargins)
			return true;
		if (GameMap.Instance == null || GameMap.Instance.Tiles == null || GameMap.Instance.Tiles.Length == 0)
			return false;

		_min = new Vector2(float.MaxValue, float.MaxValue);
		_max = new Vector2(float.MinValue, float.MinValue);
		foreach (Tile tile in GameMap.Instance.Tiles)
		{
			Vector3 position = tile.transform.position;
			_min = new Vector2(Mathf.Min(_min.x, position.x), Mathf.Min(_min.y, position.y));
			_max = new Vector2(Mathf.Max(_max.x, position.x), Mathf.Max(_max.y, position.y));
		}
		_hasMargins = true;
		return true;
	}
}
