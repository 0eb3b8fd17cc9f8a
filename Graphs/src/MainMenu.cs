/*
 * Drives the menu screen as a single instance that slides panels vertically by tweening their
 * local positions between up, centre and down offsets, with one transition allowed at a time. A
 * flag set at the start of each transition is cleared only when the outgoing panel's tween
 * finishes. Login and challenge-password results pick which online panels slide in or out. On
 * Start it clears input focus and starts menu music, and if a stored flag marks a return from
 * online play, it snaps the online panels into place and resets the flag.
 */
using UnityEngine;
using AdvancedInspector;

// This is the main class the Network Main Menu and the Online Main Menu
// Plays Music.
// Takes care of screen Transition Up and Transition Down.
// Takes care of the Password popups jumping in the right place.

[AdvancedInspector.AdvancedInspector]
public class MainMenu : MonoBehaviour {
	/// <summary>
	/// The first Awake sets this; any later copy is logged and destroyed, so Instance keeps the
	/// first.
	/// </summary>
	static private MainMenu _instance;
	
	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject _quitButton;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private float _transitionTime;
	/// <summary>
	/// While true, both transition methods return at once, so rapid clicks cannot start overlapping
	/// tweens.
	/// </summary>
	private bool _transitionPlaying;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject _online;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject _onlineBoard;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject _wrongChallengePassword;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject[] _onlineObjectsUp;

	[AdvancedInspector.Inspect]
	[SerializeField]
	private GameObject _onlineObjectCenter;

	/// <summary>
	/// Hidden panels rest 1500 units above or below the centre, which is the shown position.
	/// </summary>
	private Vector3 _up = new Vector3(0, 1500, 0);
	private Vector3 _center = new Vector3(0, 0, 0);
	private Vector3 _down = new Vector3(0, -1500, 0);

	public static MainMenu Instance { get { return _instance; } }

	void Awake() {

		if(_instance == null) {
        	_instance = this;
      	} else {
      		Debug.LogError(name + " already instantiated");
      		Destroy(gameObject);
      	}
	}

	public void QuitGame() {
		Application.Quit();
	}

	// Move objects up.
	public void TransitionUp(GameObject panelToBeHidden, GameObject panelToBeShown) {

		if(_transitionPlaying) {
			return;
		}

		_transitionPlaying = true;
		
		TweenPosition tweenToBeHidden = TweenPosition.Begin(panelToBeHidden, _transitionTime, _up);
		// EventDelegate.Set replaces any earlier handlers, so only this tween's end reopens
		// transitions.
		EventDelegate.Set(tweenToBeHidden.onFinished, () => _transitionPlaying = false );
		TweenPosition tweenToBeShown = TweenPosition.Begin(panelToBeShown, _transitionTime, _center);
		tweenToBeShown.onFinished.Clear();

		SoundManager.Instance.PlayEffect(SoundManager.SoundType.MenuTransition);
	}

	// Move objects down.
	public void TransitionDown(GameObject panelToBeHidden, GameObject panelToBeShown) {

		if(_transitionPlaying) {
			return;
		}

		TweenPosition tweenToBeShown = TweenPosition.Begin(panelToBeShown, _transitionTime, _center);
		tweenToBeShown.onFinished.Clear();

		_transitionPlaying = true;
		TweenPosition tweenToBeHidden = TweenPosition.Begin(panelToBeHidden, _transitionTime, _down);
		EventDelegate.Set(tweenToBeHidden.onFinished, () => _transitionPlaying = false );

		SoundManager.Instance.PlayEffect(SoundManager.SoundType.MenuTransition);
	}

	public void LoginSuccess() {
		TransitionUp(_online, _onlineBoard);
	}

	public void WrongChallengePassword() {
		// Sliding in only when the error panel is not already centred keeps repeated wrong
		// passwords from moving the board again.
		if(_wrongChallengePassword.transform.localPosition != _center) {
		 	TransitionUp(_onlineBoard, _wrongChallengePassword);
		} 
	}

	public void ChallengePasswordAccepted() {
		if(_wrongChallengePassword.transform.localPosition == _center) {
			TransitionDown(_wrongChallengePassword, _onlineBoard);
		}
	}

	public void PlayTutorial() {
		PlayerPrefs.SetString("GameMode", "Tutorial");
		SceneLoader.LoadScene("tutorial");
	}

	void Start() {

		// Deselect all input fields.
		UIInput[] inputs = GameObject.FindObjectsOfType<UIInput>();
		foreach(UIInput i in inputs) {
			i.RemoveFocus();
		}

		SoundManager.Instance.PlayMusic(SoundManager.SoundType.MenuMusic);

		// GetInt gives 0 for a missing key, so the normal layout is the default.
		if(PlayerPrefs.GetInt("ComingFromOnline") == 1) {
			
			PlayerPrefs.SetInt("ComingFromOnline", 0);

			foreach(GameObject obj in _onlineObjectsUp) {
				// A zero duration places each panel at its target at once instead of animating.
				TweenPosition.Begin(obj, 0.0f, _up);
			}
			TweenPosition.Begin(_onlineObjectCenter, 0.0f, _center);
		}
	}
}
