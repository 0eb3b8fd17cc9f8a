/*
 * Records blocked crossings between pairs of tiles, in a separate list for each kind, and treats
 * each pair as unordered, so (a, b) and (b, a) count as the same pair. AddInterdiction creates
 * both lists the first time it runs and skips pairs already present in either order. Only the
 * already-used kind is reported to UndoSystem. Update passes a left-click release to the
 * Interdiction component on the collider the mouse ray hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapInterdictions : MonoBehaviour {
	public enum InterdictionType {
		EnemyRiver = 0,
		AlreadyUsedRiver = 1
	}
	/// <summary>
	/// Both lists stay null until the first AddInterdiction, which is why HasInterdiction and both
	/// Clear overloads check for null.
	/// </summary>
	private	List<KeyValuePair<Tile, Tile>> _enemyRiverInterdictions;
	private List<KeyValuePair<Tile, Tile>> _alreadyUsedRiverInterdictions;

	public void AddInterdiction(InterdictionType type, Tile tile1, Tile tile2) {
		if (this._enemyRiverInterdictions == null) {
			this._enemyRiverInterdictions = new List<KeyValuePair<Tile, Tile>>();
			this._alreadyUsedRiverInterdictions = new List<KeyValuePair<Tile, Tile>> ();
		}
		// A duplicate returns early, which also keeps UndoSystem from registering the same
		// crossing twice.
		if (this.HasInterdiction(type, tile1, tile2))
			return;
		else if (type == InterdictionType.EnemyRiver) {
			this._enemyRiverInterdictions.Add (new KeyValuePair<Tile, Tile> (tile1, tile2));
		} else if (type == InterdictionType.AlreadyUsedRiver) {
			_alreadyUsedRiverInterdictions.Add(new KeyValuePair<Tile, Tile> (tile1, tile2));
			if (UndoSystem.Instance != null) UndoSystem.Instance.RegisterInterdiction (tile1, tile2);
		}
	}

	/// <summary>
	/// Builds both orderings and checks each one, because AddInterdiction stores the pair in
	/// whatever order it was given.
	/// </summary>
	public bool HasInterdiction(InterdictionType type, Tile tile1, Tile tile2) {
		KeyValuePair<Tile, Tile> kvp1 = new KeyValuePair<Tile, Tile>(tile1, tile2);
		KeyValuePair<Tile, Tile> kvp2 = new KeyValuePair<Tile, Tile>(tile2, tile1);

		if (type == InterdictionType.EnemyRiver) {
			return this._enemyRiverInterdictions != null && (this._enemyRiverInterdictions.Contains(kvp1) || this._enemyRiverInterdictions.Contains(kvp2));
		} else if (type == InterdictionType.AlreadyUsedRiver) {
			return this._alreadyUsedRiverInterdictions != null && (this._alreadyUsedRiverInterdictions.Contains(kvp1) || this._alreadyUsedRiverInterdictions.Contains(kvp2));
		}
		return false;
	}

	/// <summary>
	/// Removes both orderings; each List.Remove drops one match, and AddInterdiction never stores
	/// the same pair twice.
	/// </summary>
	public void RemoveInterdiction(InterdictionType type, Tile tile1, Tile tile2) {
		KeyValuePair<Tile, Tile> kvp1 = new KeyValuePair<Tile, Tile>(tile1, tile2);
		KeyValuePair<Tile, Tile> kvp2 = new KeyValuePair<Tile, Tile>(tile2, tile1);
		if (type == InterdictionType.EnemyRiver) {
			this._enemyRiverInterdictions.Remove(kvp1);
			this._enemyRiverInterdictions.Remove(kvp2);
		} else if (type == InterdictionType.AlreadyUsedRiver) {
			this._alreadyUsedRiverInterdictions.Remove(kvp1);
			this._alreadyUsedRiverInterdictions.Remove(kvp2);
		}
	}

	public void Clear() {
		if (this._enemyRiverInterdictions != null) {
			this._enemyRiverInterdictions.Clear();
		}
		if (this._alreadyUsedRiverInterdictions != null) {
			this._alreadyUsedRiverInterdictions.Clear();
		}
	}

	public void Clear(InterdictionType type) {
		if (type == InterdictionType.EnemyRiver && this._enemyRiverInterdictions != null) {
			this._enemyRiverInterdictions.Clear();
		}
		if (type == InterdictionType.AlreadyUsedRiver && this._alreadyUsedRiverInterdictions != null) {
			this._alreadyUsedRiverInterdictions.Clear();
		}
	}

	void Update () {
		if (Input.GetMouseButtonUp (0) && Camera.main != null) {
			Ray r = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit h;
			// The ray reaches 1000 units, and only colliders that pass the given layer mask count
			// as hits.
			if (Physics.Raycast (r, out h, 1000f, 2048)) {
				h.collider.gameObject.GetComponent<Interdiction>().Touched();
			}
		}
	}
}
