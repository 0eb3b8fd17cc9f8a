// Stand-in for the NGUI UI kit's rect base (UIRect and its anchor points): state only, no layout.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a target, a relative position on it (0..1) and a pixel offset.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public void SetAnchor(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}
}
