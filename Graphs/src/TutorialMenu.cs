/*
 * Drives the tutorial's on-screen menus by tweening panels between inspector-assigned positions
 * and toggling a full-screen sprite behind them. Many public methods only pass an enable flag on
 * to another component (commit, combat close, calendar button, continue, briefing close), so
 * tutorial steps can gate what the player may press. The turn flow is a pair: ShowTurnIndicator
 * blocks input and shows the indicator with values from TutorialTimeline, and Continue hides it,
 * picks the next TutorialManager step and unblocks input. The calendar and daily briefing also
 * slide in and out through the shared TransitionUp and TransitionDown helpers.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class TutorialMenu : MonoBehaviour
{
    #region RunTime Variables

    /// <summary>
    /// Local target that TransitionUp tweens a panel to; _down below is where TransitionDown sends
    /// a hidden panel.
    /// </summary>
    private Vector3 _center = new Vector3(0,0,0);
    /// <summary>
    /// Counts menu toggles, but MenuTransition masks it to 0 or 1, so it only holds which side the
    /// menu panel is on.
    /// </summary>
    private int _menuHits;
    private Vector3 _down = new Vector3(0f, -3000f, 0f);

    #endregion

    #region Serializable Variables

    [SerializeField, Inspect]
    private TutorialCommit _commitManager;

    [Inspect, SerializeField]
    private GameObject _bigSprite;

    [SerializeField, Inspect]
    private TurnIndicator _turnIndicator;

    [SerializeField, Inspect]
    private DailyBriefing _dailyBriefing;

    [SerializeField, Inspect]
    private float _transitionTime;

    [SerializeField, Inspect]
    private Transform _menuLeft;

    [Inspect, SerializeField]
    private Transform _menuRight;

    [SerializeField, Inspect]
    private GameObject _menuPanel;

    [Inspect, SerializeField]
    private GameObject _calendar;

    [SerializeField, Inspect]
    private PrefabAnchors _prefabAnchors;

    [SerializeField, Inspect]
    private PopupManager _popupManager;

    [Inspect, SerializeField]
    private Camera _UICamera;

    [SerializeField, Inspect]
    private PassPopup _passPopup;

    #endregion

    #region Public Methods

    public void CommitEnabled(bool enabled)
    {
        _commitManager.CommitEnabled(enabled);
    }

    public void Commit()
    {
        TutorialManager.Instance.Commit(false);
    }

    public void CloseCombatEnabled(bool enabled)
    {
        TutorialCombatManager.Instance.CloseButtonEnabled(enabled);
    }

    public void CalendarEnabled(bool enabled)
    {
        _menuPanel.GetComponent<TutorialMenuPanel>().CalendarEnabled(enabled);
    }

    public void ContinueButtonEnabled(bool enabled)
    {
        _turnIndicator.ContinueButtonEnabled(enabled);
    }

    public void ShowTurnIndicator(bool pass)
    {
        // Input stays off while the indicator is shown; Continue turns it back on, so the two
        // calls must stay paired.
        InputManager.Instance.InputEnabled = false;
        _bigSprite.SetActive(true);
        _turnIndicator.gameObject.SetActive(true);
        // The time passed, the team and the day-ended flag are read from TutorialTimeline each
        // time this runs.
        _turnIndicator.ShowTurnIndicator(16, TutorialTimeline.Instance.NextTimePassed(),
            TutorialTimeline.Instance.NextTeam(), 10, pass, TutorialTimeline.Instance.DayEnded);
    }

    public void Continue()
    {
        _bigSprite.SetActive(false);
        _turnIndicator.gameObject.SetActive(false);
        // Order matters: state None starts the UI phase first; otherwise an Allied current player
        // hands control to the AI turn, and any other team gets the next scripted move.
        if (TutorialManager.Instance.currentState == TutorialManager.TutorialState.None)
        {
            TutorialManager.Instance.StartUIPhase();
        }
        else if (Players.Instance.CurrentPlayer.Team == Team.Allied)
            TutorialManager.Instance.AITurn();
        else
        {
            TutorialManager.Instance.NextMove();
        }
        InputManager.Instance.InputEnabled = true;
    }
    
    public void ShowDailyBriefing()
    {
        // The menu panel is parked at its left anchor before the briefing slides up.
        TweenPosition.Begin(_menuPanel, _transitionTime, _menuLeft.localPosition);
        TransitionUp(_dailyBriefing.gameObject);
        _dailyBriefing.OnTutorialTransitionUp("Objectives");
    }

    public void HideDailyBriefing()
    {
        TransitionDown(_dailyBriefing.gameObject);
    }

    public void CloseBriefingEnabled(bool enabled)
    {
        _dailyBriefing.CloseBriefingEnabled(enabled);
    }

    #region Transitions

    /// <summary>
    /// The big sprite is shown with the panel moving to centre, and TransitionDown hides it again,
    /// so the two calls should come in pairs.
    /// </summary>
    void TransitionUp(GameObject panelToBeShown)
    {
        _bigSprite.SetActive(true);
        TweenPosition.Begin(panelToBeShown, _transitionTime, _center);
    }

    void TransitionDown(GameObject panelToBeHidden)
    {
        _bigSprite.SetActive(false);
        TweenPosition.Begin(panelToBeHidden, _transitionTime, _down);
    }

    public void MenuTransition()
    {
        // Example: from 0 the count goes to 1 and the panel tweens right; from 1 it goes to 2,
        // masks to 0, and tweens left.
        _menuHits++;
        _menuHits &= 1;
        if (_menuHits == 0)
        {
            TweenPosition.Begin(_menuPanel, _transitionTime, _menuLeft.localPosition);
        }
        else
        {
            TweenPosition.Begin(_menuPanel, _transitionTime, _menuRight.localPosition);
        }
    }

    public void ShowCalendar()
    {
        TweenPosition.Begin(_menuPanel, _transitionTime, _menuLeft.localPosition);
        // Input is blocked while the calendar is up; HideCalendar unblocks it.
        InputManager.Instance.InputEnabled = false;
        TransitionUp(_calendar);
        // Advances the tutorial only when the current step is waiting on the "Calendar" button, so
        // opening the calendar at other times does not skip a step.
        if(TutorialManager.Instance.ButtonWaited == "Calendar")
            TutorialManager.Instance.NextMove();
    }

    public void HideCalendar()
    {
        InputManager.Instance.InputEnabled = true;
        TransitionDown(_calendar);
    }

    #endregion

    public void BackToMainMenu()
    {
        SceneLoader.LoadScene("mainmenu");
    }

    #endregion

    #region Private Methods

    public void SetAnchors(GameObject go, PrefabAnchors.PrefabPlacement placement)
    {
        // A null object is ignored, so callers may pass a missing prefab without checking.
        if(go == null)
            return;
        _prefabAnchors.SetAnchors(go, placement);
    }

    private void Start()
    {
        // Starting at the left anchor matches _menuHits being 0, so the first MenuTransition moves
        // the panel right.
        _menuPanel.transform.localPosition = _menuLeft.transform.localPosition;
        _menuPanel.SetActive(true);
        _turnIndicator.ReviewButtonEnabled(false);
    }

    public void ShowPopup(PopupManager.Type type)
    {
        // The popup is placed at the mouse, turned from screen to world space through the UI
        // camera.
        _popupManager.transform.position = _UICamera.ScreenToWorldPoint(Input.mousePosition);
        _popupManager.ShowPopup(type);
    }

    public void ShowPass()
    {
        _passPopup.ShowPass();
    }

    #endregion
}
