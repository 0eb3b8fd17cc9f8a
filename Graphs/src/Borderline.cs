/*
 * Draws a Vectrosity spline border between two tiles, running through the positions of this
 * object's child transforms. Start builds the line once. Each frame, Update syncs an optional
 * interdiction marker with the map's river interdictions between the two tiles and decides whether
 * the border should show. When it should not, Update destroys the line; otherwise UpdateBorder
 * rebuilds it when continuous updating is on or the line is missing. The Material getter also sets
 * widthMultiplier, so it must be read before the line width is computed.
 */
using UnityEngine;
using Vectrosity;
using AdvancedInspector;

[AdvancedInspector]
public class Borderline : MonoBehaviour {
	[SerializeField]
	[Inspect]
	private Material material1;

	[SerializeField]
	[Inspect]
	private Material material2;

	[SerializeField]
	[Inspect]
	private Material material3;

	private bool _loop = false;
	private Transform[] transforms;
	private Vector3[] _linePoints;
	private VectorLine line;

	private Camera _mainCamera;

	[SerializeField]
	[Inspect]
	private Tile tile1;

	[SerializeField]
	[Inspect]
	private Tile tile2;

	[Inspect]
	[SerializeField]
	private bool updateContinously;

	[SerializeField]
	[Inspect]
	private Interdiction _interdiction;

	
	private bool _isVisible;

	void Start() {
		this._mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		// GetComponentsInChildren also returns this object's own transform at index 0, so the
		// points start at index 1.
		this.transforms = this.GetComponentsInChildren<Transform>();
		this._linePoints = new Vector3[this.transforms.Length - 1];
		for(int i = 1; i < this.transforms.Length; i++) 
			this._linePoints[i-1] = this.transforms[i].position;
		// The width is scaled against the camera zoom, e.g. width 4 with orthographicSize 5 gives
		// 4 * 100 / 5 = 80.
		this._width = width * 100 / this._mainCamera.orthographicSize;
		// Arguments are evaluated left to right, so this.Material sets widthMultiplier before the
		// width product uses it. The array has one slot more than the segment count, e.g. 3 points
		// at smoothness 4 give 12 segments and 13 slots.
		this.line = new VectorLine(this.transform.name + "Border",
		                           new Vector3[this._linePoints.Length * this.smoothness + 1],
		                           this.Material,
		                           this._width * widthMultiplier,
		                           LineType.Continuous);

		this.line.MakeSpline(this._linePoints, this._linePoints.Length * this.smoothness, this._loop);
		this.line.continuousTexture = true;
		this.line.joins = this._joins;
		this.line.Draw3D();
		this._isVisible = true;
	}

	/// <summary>
	/// An activated tile, or exactly one highlighted tile, gives material3 and a thin 0.175
	/// multiplier. Otherwise the material follows tile1's team at full width.
	/// </summary>
	Material Material {
		get {
			if (this.tile1.IsActivated || this.tile2.IsActivated) {
                this.widthMultiplier = 0.175f;
                return this.material3;
			}
			else if (this.tile1.IsHighlighted && !this.tile2.IsHighlighted || this.tile2.IsHighlighted && !this.tile1.IsHighlighted) {
				this.widthMultiplier = 0.175f;
				return this.material3;
			}
			this.widthMultiplier = 1;
			return this.tile1.Team == Team.Allied ? this.material1 : this.material2;
		}
	}

	void Update() {
		if (this._interdiction != null) {
			// EnemyRiver takes precedence over AlreadyUsedRiver when both apply.
			if (GameMap.Instance.HasInterdiction(MapInterdictions.InterdictionType.EnemyRiver, this.tile1, this.tile2)) {
				this._interdiction.Enable(MapInterdictions.InterdictionType.EnemyRiver,
				                          Players.Instance.CurrentPlayer.Team);
			} else if (GameMap.Instance.HasInterdiction(MapInterdictions.InterdictionType.AlreadyUsedRiver, this.tile1, this.tile2)) {
				this._interdiction.Enable(MapInterdictions.InterdictionType.AlreadyUsedRiver,
				                          Players.Instance.CurrentPlayer.Team);
			}
			else
				this._interdiction.Disable();
		}


		// The border shows when exactly one tile is highlighted, either tile is activated, or the
		// tiles belong to different teams.
		if (this.tile1.IsHighlighted && !this.tile2.IsHighlighted || this.tile2.IsHighlighted && !this.tile1.IsHighlighted)
			this._isVisible = true;
		else if (this.tile1.IsActivated || this.tile2.IsActivated)
			this._isVisible = true;
		else if (this.tile1.Team != this.tile2.Team)
			this._isVisible = true;
		else {
			this._isVisible = false;
			VectorLine.Destroy(ref this.line);
		}

		if (!this._isVisible) return;

		// Without continuous updating the line keeps the material, colour and width it was built
		// with, and is rebuilt only after it was destroyed.
		if (!updateContinously && this.line != null) return;
		this.UpdateBorder();

	}

	/// <summary>
	/// Updates the border.
	/// </summary>
	private void UpdateBorder() {
		// Invalid settings leave any existing line as it is.
		if (smoothness < 1) return;
		if (width < 0) return;

		// The line is rebuilt from scratch each time, so moved child transforms and changed
		// materials are picked up.
		VectorLine.Destroy(ref this.line);

		this._linePoints = new Vector3[this.transforms.Length - 1];
		for(int i = 1; i < this.transforms.Length; i++) 
			this._linePoints[i-1] = this.transforms[i].position;
		
		this._width = width * 100 / this._mainCamera.orthographicSize;
		this.line = new VectorLine(this.transform.name + "Border",
		                           new Vector3[this._linePoints.Length * this.smoothness + 1],
		                           this.Material,
		                           this._width * widthMultiplier,
		                           LineType.Continuous);
		
		this.line.MakeSpline(this._linePoints, this._linePoints.Length * this.smoothness, this._loop);
		this.line.continuousTexture = true;
		this.line.joins = this._joins;

		// The highlight tint applies only when exactly one of the two tiles is highlighted.
		if (this.tile1.IsHighlighted && !this.tile2.IsHighlighted || this.tile2.IsHighlighted && !this.tile1.IsHighlighted)
			this.line.SetColor(new Color(232/255f, 195/255f, 132/255f, 1)); //rgb(232, 195, 132)
			
		this.line.Draw3D();
	}

	/// <summary>
	/// Passing null turns off the interdiction syncing in Update.
	/// </summary>
	public void SetInterdiction(Interdiction interdiction) {
		this._interdiction = interdiction;
	}

	[RangeValue(50f, 300f)]
	[Inspect]
	[SerializeField]
	private float width = 4;

	[SerializeField]
	[Inspect]
	[RangeValue(1f, 30f)]
	private int smoothness = 1;

	private float _width = 1;

	[Inspect]
	[SerializeField]
	private Joins _joins = Joins.Weld;

	/// <summary>
	/// Only the Material getter writes this.
	/// </summary>
	private float widthMultiplier = 1f;
}
