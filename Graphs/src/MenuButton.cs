using UnityEngine;
using AdvancedInspector;


// This class sets the delay of some buttons, the sound when the buttons are pressed, and color of the labels.

[AdvancedInspector.AdvancedInspector]
public class MenuButton : UIButton {

	
	TMPro.TextMeshPro label;
	private float delay = 0.25f;
	private bool onClickEnabled = true;
	// The normal sprite while a delayed click shows the pressed one.
	private string originalSprite;

	void Awake() {

		Transform t = transform.FindChild("Label");

		// The chat button has no label; returning early also keeps its 0.25 second click delay.
		if(name == "Chat Button") {
			return;
		}

		if(t == null) {
			// Searches in order: own "Label" child, then "Button Label" on the grandparent, then
			// its own "Button Label", then "<name> Label" on the grandparent. This assumes a
			// grandparent exists.
			t = transform.parent.parent.FindChild("Button Label");
			if(t == null) {
				t = transform.FindChild("Button Label");
			}
		}

		if(t == null) {
			t = transform.parent.parent.FindChild(gameObject.name + " Label");
		}

		if(t == null) {
			Debug.LogError("Label is null");
		} else {
			label = t.GetComponent<TMPro.TextMeshPro>();
		}

		// Buttons whose label matches one of these translated ids fire without delay; the label is
		// read once, in Awake, so later text changes do not affect this.
		if (IsSpecial()) {
			delay = 0.0f;
		}



	}

	bool IsSpecial() {
		if(label == null) {
			return false;
		}
		return label.text == LanguageManager.Instance.GetTextForId("Cancel") ||
				label.text == LanguageManager.Instance.GetTextForId("Close") ||
				label.text == LanguageManager.Instance.GetTextForId("Next") ||
				label.text == LanguageManager.Instance.GetTextForId("Undo") ||
				label.text == LanguageManager.Instance.GetTextForId("Commit") ||
				label.text == LanguageManager.Instance.GetTextForId("Menu") ||
				label.text == LanguageManager.Instance.GetTextForId("Continue");
	}

	protected override void OnClick() {
		// Clicks made while a delayed click is pending are dropped.
		if(onClickEnabled)
			StartCoroutine(DelayOnClick());
	}

	void Update() {
		if(label == null) {
			return;
		}

		// Only Undo, Commit and Pass labels turn grey when disabled.
		if(label.text == LanguageManager.Instance.GetTextForId("Undo") 
			|| label.text == LanguageManager.Instance.GetTextForId("Commit") 
			|| label.text == LanguageManager.Instance.GetTextForId("Pass")) {
			if(isEnabled) {
				label.color = Color.white;
			} else {
				label.color = Color.grey;
			}
		}
	}
	
	System.Collections.IEnumerator DelayOnClick() {

		// Set before the wait so that clicks during the delay are ignored.
		onClickEnabled = false;	

		// This string is used to save the original sprite so it can be restored later.
		originalSprite =  normalSprite; 
		// While the delay is running, the normal sprite is replaced by the pressedSprite.
		// This create a visual feedback and avoid that the player click multiple time causing a bug.
		if(delay > 0) {
			normalSprite = pressedSprite;
			if(label) {
				label.faceColor = Color.black;
			}
			yield return new WaitForSeconds(delay);
		}
		// Re-enabled before base.OnClick so that a handler may click again.
		onClickEnabled = true;
		base.OnClick();

		if(SoundManager.Instance != null) {
			if(label != null) {
				// Commit, Pass and Continue play the commit sound, and all other buttons play the
				// menu sound.
				if(label.text == LanguageManager.Instance.GetTextForId("Commit") 
					|| label.text == LanguageManager.Instance.GetTextForId("Pass")
					|| label.text == LanguageManager.Instance.GetTextForId("Continue")) {
					SoundManager.Instance.PlayEffect(SoundManager.SoundType.CommitButton);
				} else {
					SoundManager.Instance.PlayEffect(SoundManager.SoundType.MenuButton);
				}
			} else {
				SoundManager.Instance.PlayEffect(SoundManager.SoundType.MenuButton);
			}
		}

		// The sprite is restored to his normal value as soon as the delay
		// period is exhausted.
		normalSprite = originalSprite;
		if(label) {
			label.faceColor = Color.white;
		}
	}

	// Deactivation stops a delayed click: the click is dropped, and the button takes clicks again
	// with its normal sprite and white label.
	void OnDisable() {
		if(onClickEnabled) {
			return;
		}
		onClickEnabled = true;
		normalSprite = originalSprite;
		if(label) {
			label.faceColor = Color.white;
		}
	}

	protected override void OnPress(bool isPressed) {
		base.OnPress(isPressed);

		if(label == null) {
			return;
		}
		
		if(isPressed) {
			label.faceColor = Color.black;
		} else {
			label.faceColor = Color.white;
		}
	}

	protected override void OnDragOver() {
		base.OnDragOver();
		if(label == null) {
			return;
		}
		
		label.faceColor = Color.black;
	}

	protected override void OnDragOut() {
		base.OnDragOut();
		if(label == null) {
			return;
		}
		
		label.faceColor = Color.white;
	}
}
