// Stand-in for the NGUI UI kit's event camera (UICamera): what the game reads (isOverUI) and what
// the start uses to deliver UI events (hoveredObject, Notify). No raycasting of its own.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The UI object under the pointer, set by whoever delivers the pointer (the start).</summary>
	public static GameObject hoveredObject;

	/// <summary>True while the pointer is over a UI object (hoveredObject is set and active).</summary>
	public static bool isOverUI
	{
		get { return hoveredObject != null && hoveredObject.activeInHierarchy; }
	}

	/// <summary>Sends the event to the object's components by name, as the kit does for
	/// OnPress(bool), OnClick, OnHover(bool)... An inactive object, or one whose buttons are all
	/// disabled (their collider would be off), gets nothing.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		UIButton[] buttons = go.GetComponents<UIButton>();
		if (buttons.Length > 0)
		{
			bool anyEnabled = false;
			foreach (UIButton b in buttons) if (b.isEnabled) anyEnabled = true;
			if (!anyEnabled) return;
		}
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
