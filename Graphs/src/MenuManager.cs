/*
 * Runs the in-game UI as a single instance. Panels are shown by tweening them to a centre point
 * and hidden by tweening them far below, with one active panel tracked at a time; a full-screen
 * sprite and game input are toggled alongside each move. Other calls are passed on to the commit,
 * undo, turn indicator, popup, save and replacements widgets. The end-of-game screen is built by
 * picking a child panel whose name joins a team and an outcome. The "GameMode" preference chooses
 * several branches, such as keeping chat and blocking some buttons during replays online.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using AdvancedInspector;

[AdvancedInspector]
public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and cleared in OnDestroy only while it still refers to this
	/// component.
	/// </summary>
	private static MenuManager _instance;

	[SerializeField, Inspect] private CommitButtonManager _commitButton;
	[SerializeField, Inspect] private UndoPanel _undoButton;
	[SerializeField, Inspect] private GameObject _bigSprite;
	[SerializeField, Inspect] private float _transitionTime;
	/// <summary>
	/// Panel currently tweened to the centre; null means none. UIShown and HideUI read it.
	/// </summary>
	private GameObject _activeUI = null;
	/// <summary>
	/// Parity counter for the side menu: odd means it was last tweened to the right anchor, even
	/// means to the left anchor.
	/// </summary>
	private int _menuHits = 0;
	[Inspect][SerializeField] private GameObject _menuPanel;
	[Inspect][SerializeField] private Transform _menuLeft;
	[SerializeField][Inspect] private Transform _menuRight;
	[SerializeField][Inspect] private TurnIndicator _turnIndicator;
	private bool _turnIndicatorShown = false;
	[SerializeField] [Inspect] private GameObject _chatButton;
	[Inspect][SerializeField] private ChatPanel _chatPanel;
	[SerializeField][Inspect] private UIButton[] _disabledDuringReplay;
	[SerializeField][Inspect] private DailyBriefing _dailyBriefing;
	[SerializeField][Inspect] private Calendar _calendar;
	[Inspect][SerializeField] private GameObject _victory;
	/// <summary>
	/// Tween targets: _center shows a panel and _down moves it 3000 units below to hide it.
	/// </summary>
	private Vector3 _center = new Vector3(0f, 0f, 0f);
	private Vector3 _down = new Vector3(0f, -3000, 0f);
	[SerializeField][Inspect] private UnityEngine.Camera _UICamera;
	[Inspect][SerializeField] private PopupManager _popupManager;
	[SerializeField][Inspect] private PassPopup _passPopup;
	[Inspect][SerializeField] private SavePanel _savePanel;
	/// <summary>
	/// Save panel visibility, and a guard so a second toggle is ignored while one animation is
	/// still running.
	/// </summary>
	private bool _savePanelShown = false;
	private bool _savePanelTransitionPlaying = false;
	[Inspect][SerializeField] private ReplacementsInterface _replacementsInterface;

	public static MenuManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// A duplicate destroys its own game object, but Unity destroys it only after the current
	/// frame, so the chat check below still runs for the duplicate too.
	/// </summary>
	void Awake() 
	{
        if (_instance != null) 
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }

        // The chat button is removed for every mode except "Online", including when the key was
        // never set.
        if (PlayerPrefs.GetString("GameMode") != "Online")
        {
            Destroy(_chatButton.gameObject);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Start()
    {
        // Clears focus from every UIInput found in the scene when it starts.
        UIInput[] inputs = UnityEngine.GameObject.FindObjectsOfType<UIInput>();
        foreach (UIInput input in inputs)
        {
            input.RemoveFocus();
        }
    }

	public void Commit()
	{
		_commitButton.Commit();
    }

    public void Undo()
    {
        // The undo panel is optional; Unity's implicit bool check also treats a destroyed
        // component as absent.
        if (_undoButton)
        {
            _undoButton.Undo();
        }
    }

	public bool UIShown
	{
		get
		{
			// Also true while the turn indicator is up, even though that indicator never sets
			// _activeUI.
			return _activeUI != null || _turnIndicatorShown;
		}
	}

	public void HideUI()
	{
		// The briefing has its own hide path so its OnTransitionDown and music switch run. With
		// nothing active, TransitionDown(null) only re-enables input.
		if (_activeUI == _dailyBriefing.gameObject)
		{
			HideDailyBriefing();
		}
		else
		{
			TransitionDown(_activeUI);
		}
	}

	public void TransitionUp(GameObject panelToBeShown)
	{
		// Replaces _activeUI without hiding the previous panel, so callers must hide it first.
		_activeUI = panelToBeShown;
		InputManager.Instance.InputEnabled = false;
		TweenPosition.Begin(panelToBeShown, _transitionTime, _center);
		_bigSprite.SetActive(true);
	}

	public void TransitionDown(GameObject panelToBeHidden)
	{
		_activeUI = null;
		// A null panel skips the tween and sprite, but input is still re-enabled.
		if (panelToBeHidden != null)
		{
			TweenPosition.Begin(panelToBeHidden, _transitionTime, _down);
			_bigSprite.SetActive(false);
		}
		InputManager.Instance.InputEnabled = true;
	}

	public void MenuTransition()
	{
		if (!_menuPanel.activeSelf)
		{
			// On first use the inactive panel is snapped to the left anchor, so the tween starts
			// from there.
			_menuPanel.transform.localPosition = _menuLeft.localPosition;
			_menuPanel.SetActive(true);
		}
		++_menuHits;
		// Keeps only the lowest bit. The first call takes 0 to 1 and tweens right; the second
		// takes 1 to 2, masked to 0, and tweens left.
		_menuHits &= 1;
		if (_menuHits == 0)
		{
			TweenPosition.Begin(_menuPanel, _transitionTime, _menuLeft.localPosition);
            // Closing the menu while the save panel is open calls ShowSavePanel, which toggles the
            // save panel and so hides it.
            if (_savePanelShown)
            {
                ShowSavePanel();
            }
		}
		else
		{
			TweenPosition.Begin(_menuPanel, _transitionTime, _menuRight.localPosition);
            _menuPanel.GetComponent<MenuPanel>().OnTransition();
        }
	}

	public void BackToMainMenu()
	{
        if (PlayerPrefs.GetString("GameMode") == "Online")
        {
            PlayerPrefs.SetInt("ComingFromOnline", 1);
        }

        // An online game that ended without a timeout passes control to the network manager
        // instead of loading the main menu directly.
        if (GameManager.Instance.GameOver && !GameManager.Instance.timedOut && PlayerPrefs.GetString("GameMode") == "Online")
        {
            NetworkGameManager.Instance.HandleOnNewTurn();
        }
        else
        {
		    SceneLoader.LoadScene("mainmenu");
        }
	}

	#region TurnIndicator
	public void ShowTurnIndicator(int day, int timePassed, Team nextTeam, int surpriseAttacks, bool passed, bool dayEnded)
	{
		EventManager.TurnIndicator();
		// Blocks input and shows the sprite without touching _activeUI; _turnIndicatorShown
		// records the state instead.
		InputManager.Instance.InputEnabled = false;
		_turnIndicator.gameObject.SetActive(true);
		_turnIndicator.ShowTurnIndicator(day, timePassed, nextTeam, surpriseAttacks, passed, dayEnded);
		_bigSprite.SetActive(true);
		_turnIndicatorShown = true;
	}
	
	public void ContinueNextPlayer()
	{
		_turnIndicator.ContinueButtonEnabled(false);
		GameManager.Instance.ContinueNextPlayer();
	}

	public void HideTurnIndicator()
	{
		_turnIndicator.HideTurnIndicator();
		InputManager.Instance.InputEnabled = true;
		_bigSprite.SetActive(false);
		_turnIndicatorShown = false;
	}

	/// <summary>
	/// Replay version: shows the continue button pressed for 0.25 s and released for 0.05 s, then
	/// deactivates the indicator and advances the turn directly.
	/// </summary>
	public IEnumerator ReplayHideTurnIndicator()
	{
		_turnIndicator.PressContinueButton();
		yield return new WaitForSeconds(.25f);
		_turnIndicator.UnpressContinueButton();
		yield return new WaitForSeconds(0.05f);
		_turnIndicator.gameObject.SetActive(false);
		GameManager.Instance.ContinueNextPlayer();
		_bigSprite.SetActive(false);
	}

	public void RefreshTurnIndicator()
	{
		_turnIndicator.RefreshTurnIndicator();
	}

	public System.Collections.Generic.List<Pair<Team, float>> TurnIndicatorTurns
	{
		get { return _turnIndicator.Turns; }
		set { _turnIndicator.Turns = value; }
	}
	#endregion

	public void ShowChat()
	{
		TransitionUp(_chatPanel.gameObject);
	}
	
	public void HideChat()
	{
		TransitionDown(_chatPanel.gameObject);
	}
	
	void Update()
	{
        // Each frame in online mode, the listed buttons stay disabled while GameManager reports a
        // replay and are enabled again once it does not.
        if (PlayerPrefs.GetString("GameMode") == "Online")
        {
            foreach (UIButton button in _disabledDuringReplay)
            {
                button.isEnabled = !GameManager.Instance.HasReplay;
            }
        }
    }
	
	public void ShowDailyBriefing(string buttonName = "Objectives")
	{
		// An explicit null is mapped to the default, since a default parameter applies only when
		// the argument is omitted.
		if (buttonName == null)
		{
			buttonName = "Objectives";
		}

		// With any panel already active, the briefing is only told which tab to show; there is no
		// transition and no music change.
		if (_activeUI != null)
		{
			if (buttonName == null)
			{
				buttonName = "Objectives";
			}
			_dailyBriefing.OnTransitionUp(buttonName);
			return;
		}
		TransitionUp(_dailyBriefing.gameObject);
		_dailyBriefing.OnTransitionUp(buttonName);

		// Allied current player gets the Allies briefing track; any other team gets the Axis one.
		SoundManager.SoundType music = (Players.Instance.CurrentPlayer.Team == Team.Allied) ? SoundManager.SoundType.BriefingAllies : SoundManager.SoundType.BriefingAxis;
		SoundManager.Instance.PlayMusic(music);
	}
	
	public void HideDailyBriefing()
	{
		// With no active panel there is nothing to hide, so the transition and music change are
		// skipped.
		if (_activeUI == null)
		{
			return;
		}
		TransitionDown(_dailyBriefing.gameObject);
		_dailyBriefing.OnTransitionDown();

		SoundManager.SoundType music = (Players.Instance.CurrentPlayer.Team == Team.Allied) ? SoundManager.SoundType.BriefingAllies : SoundManager.SoundType.BriefingAxis;
		SoundManager.Instance.PlayMusic(music);
	}

	public void ShowCalendar()
	{
		TransitionUp(_calendar.gameObject);
		_calendar.OnTransitionUp();
	}
	
	public void ShowVictory(Team team, string scenario, bool draw = false)
	{
		InputManager.Instance.InputEnabled = false;

		SoundManager.Instance.GameEnded();
		string mode = PlayerPrefs.GetString("GameMode");

		// The draw check comes first, so a draw plays the tie sound in every mode.
		if (draw)
		{
			SoundManager.Instance.PlayEndGame(SoundManager.SoundType.GameTie);
		}
		else if (mode == "FaceToFace")
		{
			SoundManager.Instance.PlayEndGame(draw ? SoundManager.SoundType.GameTie : SoundManager.SoundType.GameWon);
		}
		else if (mode == "ComputerOpponent")
		{
			SoundManager.Instance.PlayEndGame((team == AIManager.Instance.AITeam) ? SoundManager.SoundType.GameLost : SoundManager.SoundType.GameWon);
		}
		else if (mode == "Online")
		{
			// The local side is taken as the opposite of the stored "PlayerSide": a stored Axis
			// gives Allied, and any other value gives Axis.
			Team player = (PlayerPrefs.GetInt("PlayerSide") == (int)Team.Axis) ? Team.Allied : Team.Axis;
            if (player == team)
            {
                SoundManager.Instance.PlayEndGame(SoundManager.SoundType.GameWon);
            }
            else
            {
                SoundManager.Instance.PlayEndGame(SoundManager.SoundType.GameLost);
            }
		}

		_bigSprite.SetActive(true);
		_victory.SetActive(true);
		// Names the child panel to show. For example, ComputerOpponent with player team Allied and
		// winner Axis gives "AlliedLose".
		string victoryString = string.Empty;
		if (mode == "ComputerOpponent")
		{
			victoryString = AIManager.Instance.PlayerTeam.ToString();
			victoryString += (draw) ? "Draw" : (team == AIManager.Instance.PlayerTeam) ? "Win" : "Lose";
		}
		else if (mode == "FaceToFace")
		{
			victoryString = team.ToString() + (draw ? "Draw" : "Win");
		}
		else if (mode == "Online")
		{
			Team player = (PlayerPrefs.GetInt("PlayerSide") == (int)Team.Axis) ? Team.Allied : Team.Axis;
			victoryString = player.ToString();
			if (draw)
			{
				victoryString += "Draw";
			}
			else if (player == team)
			{
				victoryString += "Win";
			}
			else
			{
				victoryString += "Lose";
			}
		}

		Transform teamPanel = _victory.transform.FindChild(victoryString);
		if (teamPanel != null)
		{
			// Every panel except "AxisWin" enables a head child: "Meuse" for the scenario named
			// "Race to the Meuse", otherwise "Default".
			if (victoryString != "AxisWin")
			{
				string head = (Scenario.Instance.ScenarioName == "Race to the Meuse") ? "Meuse" : "Default";

				Transform headChild = teamPanel.transform.FindChild(head);
				if (headChild != null)
				{
					headChild.gameObject.SetActive(true);
				}
			}
			// The panel starts at 4x scale and bounces down to 1x over one second;
			// ShowVictoryLabels waits that same second before fading the text.
			teamPanel.transform.localScale = new Vector3(4f, 4f, 1f);
			teamPanel.gameObject.SetActive(true);
			TweenScale ts = NGUITools.AddMissingComponent<TweenScale>(teamPanel.gameObject);
			ts.duration = 1f;
			ts.from = new Vector3(4f, 4f, 1f);
			ts.to = new Vector3(1f, 1f, 1f);
			ts.method = UITweener.Method.BounceIn;
			ts.ResetToBeginning();
			ts.PlayForward();

			StartCoroutine(ShowVictoryLabels(teamPanel.gameObject));

			Transform vpLabel = teamPanel.transform.FindChild("VPLabel");
			Transform vpSprite = teamPanel.transform.FindChild("VPSprite");
			// In scenarios with victory points, the label shows either the early-victory text or
			// the net VP. Otherwise the label and sprite are hidden.
			if (Scenario.Instance.HasVictoryPoints())
			{
				if (vpLabel != null)
				{
                    if (VictoryManager.Instance.earlyVictory)
                    {
                        vpLabel.GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("AXIS EARLY VICTORY");
                    }
                    else
                    {
                        vpLabel.GetComponent<TextMeshPro>().text = LanguageManager.Instance.GetTextForId("VP") + ": " + VPManager.Instance.NetVP;
                    }
				}
				if (vpSprite != null)
				{
					vpSprite.gameObject.SetActive(true);
				}
			}
			else
			{
				if (vpLabel != null)
				{
					vpLabel.gameObject.SetActive(false);
				}
				if (vpSprite != null)
				{
					vpSprite.gameObject.SetActive(false);
				}
			}

            Transform dayLabel = teamPanel.transform.FindChild("DayLabel");
            if (dayLabel != null)
            {
                // Joins the current day number, the localized month text and a fixed year.
                dayLabel.GetComponent<TextMeshPro>().text = (Timeline.Instance.CurrentDay + " " + LanguageManager.Instance.GetTextForId("DECEMBER") + " 1944");
            }
		}
	}

	IEnumerator ShowVictoryLabels(GameObject obj)
	{
		// One second matches the scale tween started in ShowVictory, so the text fades in after
		// the bounce ends.
		yield return new WaitForSeconds(1f);
		TweenTextAlpha.Begin(obj, 1f, 1f, -1f);
	}

	public void ShowPopup(PopupManager.Type type)
	{
		// Places the popup under the mouse by converting the screen position through the UI
		// camera.
		_popupManager.transform.position = _UICamera.ScreenToWorldPoint(Input.mousePosition);
		_popupManager.ShowPopup(type);
	}

	public Vector3 UITailPoint(Vector3 point)
	{
		// Maps a UI-camera world point into main-camera world space by going through screen
		// coordinates.
		return UnityEngine.Camera.main.ScreenToWorldPoint(_UICamera.WorldToScreenPoint(point));
	}

	public void ShowPass()
	{
		_passPopup.ShowPass();
	}

	public void ShowResigned()
	{
		_passPopup.ShowResigned();
	}

	public void ShowTournamentTimerEnded()
	{
		_passPopup.ShowTournamentTimerEnded();
	}

	public void ShowSavePanel()
	{
		StartCoroutine(ShowSavePanelAnim());
	}

	IEnumerator ShowSavePanelAnim()
	{
		if (_savePanelTransitionPlaying)
			yield break;

		_savePanelTransitionPlaying = true;
		_savePanel.LoadSaveSlots(PlayerPrefs.GetString("GameMode"));
		// Tweens to the opposite of the current state. The flag flips only after the transition
		// completes, and one more frame passes before the guard clears.
		yield return StartCoroutine(_savePanel.Transition(!_savePanelShown, true));
		_savePanelShown = !_savePanelShown;
        yield return null;
		_savePanelTransitionPlaying = false;
	}

	public void ShowReplacements(bool show)
	{
        // The replacements interface is optional, so both show and refresh do nothing without it.
        if (_replacementsInterface)
        {
		    _replacementsInterface.Show(show);
        }
	}
	
	public void RefreshReplacements(System.Collections.Generic.List<Unit> units, System.Collections.Generic.List<UnitType> replacements)
	{
        if (_replacementsInterface)
        {
		    _replacementsInterface.Refresh(units, replacements);
        }
	}
}
