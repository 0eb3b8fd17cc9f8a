// Stand-in for the NGUI UI kit's panels and scroll views (UIPanel, UIScrollView): state only.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public int sortingOrder;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Nothing is laid out here, so there are no bounds to recompute.</summary>
	public void InvalidateBounds() { }
}
