using UnityEngine;

// This class sets the master sound volume (effects and music) from a UISlider.

public class MasterVolume : MonoBehaviour {
	UISlider _slider;

	public float Volume {
		get { return _slider.value; }
	}

	void Awake() {
		_slider = GetComponent<UISlider>();
	}

	void Start() {
		// Defaults to full volume when nothing is stored; only the slider is set here, and
		// AudioListener.volume changes when ValueChanged runs.
		_slider.value = UserPrefs.GetFloat("MasterVolume", 1.0f);
	}
	
	// Called from event trigger
	public void ValueChanged() {
		// The value is stored and applied together, so it is reloaded by Start the next time.
		UserPrefs.SetFloat("MasterVolume", _slider.value);
		AudioListener.volume = _slider.value;
	}
}
