/*
 * Fades a popup's sprite and text in, holds them fully visible for a set time, then fades them
 * out. SetMessage puts text on a child Label. Show caches the sprite and resets the timer that
 * Update advances.
 */
using UnityEngine;
using AdvancedInspector;
using TMPro;

[AdvancedInspector]
[RequireComponent (typeof(UISprite))]
public class FadingTextPopup : MonoBehaviour {

	[Inspect]
	[SerializeField]
	private float _fadeDuration;

	[Inspect]
	[SerializeField]
	private float _visibleDuration;

	private bool _showing;
	private float _timePassed;

	private UIWidget _popupSprite;

	public void SetMessage(string message) {
		var text = transform.FindChild("Label");
		if (text == null) {
			Debug.LogError("No child named Label found.");
			return;	
		}
		var textMesh = text.GetComponent<TextMeshPro>();
		if (textMesh == null) {
			Debug.LogError("Child Label has no TextMeshPro component attached.");
			return;
		}

		var localText = textMesh.GetComponent<Translator>();
		// The message is passed as the Translator id and also written directly to the text.
		if (localText)
			localText.SetId(message);

		textMesh.text = message;
	}

	public void Show() {
		_popupSprite = GetComponent<UISprite>();
		if (_popupSprite == null) {
			Debug.LogError ("No UISprite attached");
			return;
		} 
		gameObject.SetActive(true);
		_showing = true;
		_timePassed = 0.0f;
		TweenAlpha.Begin (gameObject, _fadeDuration, 1f);
		TweenTextAlpha.Begin (gameObject, _fadeDuration, 1f, -1f);
	}

	public void Hide() {		
		gameObject.SetActive(false);
	}
	
	void Update() {
		if (!_showing)
			return;

		// The hold timer runs only once fade-in has brought alpha to exactly 1, so fade-in time is
		// not counted.
		if (_popupSprite.alpha == 1f) {
			_timePassed += Time.deltaTime;
			if (_timePassed >= _visibleDuration) {
				// Clearing the flag stops fade-out from restarting every frame; the object stays
				// active until Hide.
				_showing = false;
				TweenAlpha.Begin (gameObject, _fadeDuration, 0f);
				TweenTextAlpha.Begin (gameObject, _fadeDuration, 0f, -1f);
			}
		}
	}
}
