using UnityEngine;

// This class controls the behavior of the hover popup over tanks and units.
// It takes the popup object and reparents it to the "Hover Panel".
// Size(x,y,z) is also set to avoid mistakes when assetbundle is loaded.
// If a reparenting is not possible (panel does not exist) Unity logs a warning.
// The popup is activated when the cursor enters the unit and deactivated when it exits.
// Popups are also deactivated/activated by cursor drag&Drop.

[AdvancedInspector.AdvancedInspector]
public class HoverObject : UISprite {

	public GameObject hoverObject; //Popups are the gameObjects to reparent.

	void Awake() {
		GameObject panelToReparent = GameObject.Find("Hover Panel");

		if(panelToReparent == null) {
			Debug.LogWarning(name + ": no " + "Hover Panel" + " found.");
		} else {
			// Reparenting moves the popup out of this object's hierarchy, so it is not destroyed
			// with it automatically; OnDestroy handles that.
			hoverObject.transform.parent = panelToReparent.transform;

			// Wrong Scale was causing assetbundle to disappear.
			hoverObject.transform.localScale = new Vector3(1, 1, 1);
		}
	}
	
	void OnHover(bool hover) {
		// NGUI sends OnHover(true) on enter and OnHover(false) on exit, so the popup follows the
		// cursor.
		hoverObject.SetActive(hover);
	}

	void OnDragOver() {
		hoverObject.SetActive(true);
	}

	void OnDragOut() {
		hoverObject.SetActive(false);
	}

	// The reparented popup is destroyed together with this object.
	void OnDestroy() {
		// DestroyImmediate is used because the popup lives under another parent.
		DestroyImmediate(hoverObject);
	}
}
