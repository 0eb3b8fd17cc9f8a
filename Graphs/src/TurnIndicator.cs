/*
 * Drives the turn-change panel: it fades in, sets the title and subtitle, slides the scroll marker
 * between the Axis, Allies and dusk marks, and adds one timeline-bar segment per turn. Each
 * segment is kept in _turns as a team and a fraction of the bar between the two time-limit
 * transforms. The field position is the cursor where the next segment starts. RefreshTurnIndicator
 * clears the segments and the cursor, and the Turns setter lays stored segments down again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector.AdvancedInspectorAttribute]
public class TurnIndicator : MonoBehaviour 
{
	[SerializeField,Inspect] private Transform _bkg;

	[SerializeField, Inspect] private TMPro.TextMeshPro _title;

	[SerializeField, Inspect] private TMPro.TextMeshPro _subtitle;

	[SerializeField, Inspect] private UISprite _scrollSprite;

	[SerializeField, Inspect] private GameObject _axisDusk;

	[SerializeField, Inspect] private GameObject _axis;

	[SerializeField, Inspect] private GameObject _allies;

	[SerializeField, Inspect] private GameObject _alliesDusk;
	
	[SerializeField, Inspect] private MenuButton _continueButton;

	[SerializeField, Inspect] private MenuButton _reviewButton;

	private List<UISprite> _turnSprites;

	private Team _currentTeam;

	[SerializeField, Inspect] private Transform _leftTimeLimit;
	
		[SerializeField, Inspect] private Transform _rightTimeLimit;
	
		private Vector3 position;
	
		private List<Pair<Team,float>> _turns;

    public void ContinueButtonEnabled(bool enabled)
    {
        _continueButton.isEnabled = enabled;
    }

    public void PressContinueButton()
    {
        _continueButton.normalSprite = _reviewButton.pressedSprite;
    }

    public void UnpressContinueButton()
    {
        _continueButton.normalSprite = _reviewButton.normalSprite;
    }

    public void ReviewButtonEnabled(bool enabled)
    {
        if (_reviewButton != null)
        {
            _reviewButton.isEnabled = enabled;
        }
    }

    /// <summary>
    /// Copying the normal sprite into the disabled slot keeps the continue button looking the same
    /// when disabled. The panel then starts hidden.
    /// </summary>
    void Awake () 
	{ 
		position = _leftTimeLimit.localPosition;

		_turnSprites = new List<UISprite>();

		_turns = new List<Pair<Team,float>>();

        _continueButton.disabledSprite = _continueButton.normalSprite;

		gameObject.SetActive(false);
	}

	void Start () 
	{
		_scrollSprite.gameObject.SetActive(true);
		_reviewButton.isEnabled = false;
	}

	/// <summary>
	/// Fades the background and all child TextMeshPro texts over 0.5 s. Showing fades text from 0
	/// to 1, and hiding fades it from 1 to 0.
	/// </summary>
	void PlayTransition(bool show)
	{
        if (show)
        {
            TweenAlpha.Begin(_bkg.gameObject, 0.5f, 1);
            TweenTextAlpha.Begin(gameObject, 0.5f, 1, 0);

        }
        else
        {
            TweenAlpha.Begin(_bkg.gameObject, 0.5f, 0);
            TweenTextAlpha.Begin(gameObject, 0.5f, 0, 1);
        }
    }

	private IEnumerator Show(int day, int timePassed, Team nextTeam, int surpriseAttacks, bool passed, bool dayEnded)
	{
        PlayTransition(true);

		// Waits for the fade-in before changing the panel. Outside the tutorial, the continue
		// button is enabled here.
		yield return new WaitForSeconds(.5f);

        if (PlayerPrefs.GetString("GameMode") != "Tutorial")
        {
            _continueButton.isEnabled = true;
        }

		// _currentTeam is still the team that just played. On a team change, the marker snaps to
		// that team's mark so the tween below starts from it.
		if (_currentTeam != nextTeam)
		{
			if (_currentTeam == Team.Allied)
			{
				_scrollSprite.transform.localPosition = _allies.transform.localPosition;
			}
			else
			{
				_scrollSprite.transform.localPosition = _axis.transform.localPosition;
			}
		}

		SelectDay(_bkg, day);
		// Uses the team that just played, before _currentTeam is updated at the end, so the new
		// segment uses that team's prefab.
		ShowTimePassed(_bkg, timePassed, _currentTeam, dayEnded);
        
		// Subtitle priority: two passes first, then one or two predawn turns, then a full predawn
		// attack, else the minutes passed. For example, surpriseAttacks 2 gives "2" followed by
		// the looked-up text.
		if (passed)
		{
            _subtitle.text = LanguageManager.Instance.GetTextForId("Day Over");
		}
        else if (surpriseAttacks > 0 && surpriseAttacks < 3)
		{
            _subtitle.text = surpriseAttacks.ToString() + LanguageManager.Instance.GetTextForId("of 3 Predawn Turns");
		}
		else if (surpriseAttacks == 3)
		{
            _subtitle.text = LanguageManager.Instance.GetTextForId("Predawn Attack");
		}
		else
		{
            _subtitle.text = timePassed.ToString() + " " + LanguageManager.Instance.GetTextForId("minutes");
		}

		if (passed)
		{
            _title.text = LanguageManager.Instance.GetTextForId("Two Consecutive Passes");
		}
		else
		{
            _title.text = LanguageManager.Instance.GetTextForId("Time Passed");
		}

		if (nextTeam == Team.Axis)
		{
			UILabel label = _scrollSprite.transform.FindChild("Axis Label").GetComponent<UILabel>();

			if (surpriseAttacks > 0 && surpriseAttacks < 3)
			{
                label.text = LanguageManager.Instance.GetTextForId("Axis Surprise Attack");
			}
			else
			{
                label.text = LanguageManager.Instance.GetTextForId("AXIS TURN");
			}
		}

		// At day end, the marker goes to the dusk mark of the team that just played. Otherwise it
		// moves to the other team's mark and plays the sound, but only on a team change; it stays
		// put when the same team moves again.
		if (dayEnded)
		{
			if (_currentTeam == Team.Axis)
			{
				TweenPosition.Begin(_scrollSprite.gameObject, 1f, _axisDusk.transform.localPosition);
			}
			else
			{
				TweenPosition.Begin(_scrollSprite.gameObject, 1f, _alliesDusk.transform.localPosition);
			}
		}
		else if (_currentTeam != nextTeam)
		{
			if (_currentTeam == Team.Axis)
			{
				TweenPosition.Begin(_scrollSprite.gameObject, 1f, _allies.transform.localPosition);
			}
			else
			{
				TweenPosition.Begin(_scrollSprite.gameObject, 1f, _axis.transform.localPosition);
			}

			SoundManager.Instance.PlayEffect(SoundManager.SoundType.TurnIndicator);
		}

		_currentTeam = nextTeam;
	}

	public void ShowTurnIndicator(int day, int timePassed, Team nextTeam, int surpriseAttacks, bool passed, bool dayEnded) 
	{
		StartCoroutine (Show (day, timePassed, nextTeam, surpriseAttacks, passed, dayEnded));
	}

	public void HideTurnIndicator() 
	{
		_continueButton.isEnabled = false;

		PlayTransition (false);

	}

	/// <summary>
	/// Destroys every segment sprite, empties the turn list, returns the cursor to the left limit
	/// and snaps the marker to the current player's team.
	/// </summary>
	public void RefreshTurnIndicator()
	{
		if (_turnSprites!=null && _turnSprites.Count>0)
		{
			foreach(UISprite sprite in _turnSprites)
			{
				Destroy (sprite.gameObject);
			}
			_turnSprites.Clear ();
		}

		if (_turns!=null && _turns.Count>0)
		{
			_turns.Clear();
		}

		position = _leftTimeLimit.localPosition;

		_currentTeam = Players.Instance.CurrentPlayer.Team;

		if (_currentTeam==Team.Axis) 
		{ 
			_scrollSprite.transform.localPosition = _axis.transform.localPosition;
		}
		else 
		{
			_scrollSprite.transform.localPosition = _allies.transform.localPosition;
		}
	}

	private void SelectDay(Transform bkg, int day)
	{	
        // On iPhone the day argument is unused. Start, end and current day come from the scenario
        // and timeline, or are 16, 18 and the tutorial day in the tutorial.
        if (PlatformHelper.Iphone)
		{	
            Transform startDate = bkg.FindChild("Date/ScenarioStart");
            Transform endDate = bkg.FindChild("Date/ScenarioEnd");
            Transform currDate = bkg.FindChild("Date/CurrentDate");

            int startDay = 16;
            int endDay = 18;
            int currentDay = 16;

            if (PlayerPrefs.GetString("GameMode") != "Tutorial")
            {
                startDay = Scenario.Instance.StartingDay;
                endDay = Scenario.Instance.EndingDay;
                currentDay = Timeline.Instance.CurrentDay;
            }
            else 
            {
                currentDay = TutorialTimeline.Instance.Day;
            }

            if (startDate)
            {
                startDate.GetComponent<TMPro.TextMeshPro>().text = startDay.ToString();
            }

            if (endDate)
            {
                endDate.GetComponent<TMPro.TextMeshPro>().text = endDay.ToString();
            }

            if (currDate)
            {
                currDate.GetComponent<ThreeNumbers>().SetNumber(currentDay);
            }
        }
		else 
		{
			// Otherwise only the sprite named after the day, among 16 to 28, is shown; a day
			// outside that range hides them all.
			for (int i = 16; i <= 28; i++)
			{
				if( i != day )
				{
					bkg.FindChild("Days/bkg/" + i.ToString()).GetComponent<UISprite>().enabled = false;
				}
				else
				{
					bkg.FindChild("Days/bkg/" + i.ToString()).GetComponent<UISprite>().enabled = true;
				}
			}
		}
	}

	public List<Pair<Team,float>> Turns { get { return _turns; } 
		// Assigning replaces the list and builds three sprites per turn from the current cursor,
		// advancing it as it goes. Existing sprites are not removed here.
		set { _turns = value; 
			if (_turns!=null && _turns.Count>0) 
				foreach(Pair<Team,float> turn in _turns) 
				{
					for (int i = 0; i < 3; i++) 
					{
						string prefixPath = (PlatformHelper.Iphone ? "TurnIndicatorIphone/" : "TurnIndicator/") ;

						string path = prefixPath + turn.first.ToString() + "Time";

						GameObject newObj = (GameObject)Instantiate( Resources.Load(path) as GameObject );

						UISprite newSprite = newObj.GetComponent<UISprite>();

						newSprite.transform.parent = _bkg;

						newSprite.transform.localScale = new Vector3(turn.second, 1, 1);

						newSprite.transform.localPosition = position;

						if (_turnSprites == null)
						{
							_turnSprites = new List<UISprite>();
						}

						_turnSprites.Add(newSprite);
					}
				
					// The cursor moves by the bar width times the fraction: for example, limits at
					// -300 and 300 with 0.1 move it 60.
					position.x += ( (_rightTimeLimit.localPosition.x-_leftTimeLimit.localPosition.x) * turn.second);
				}
		}
	}

	private void ShowTimePassed(Transform bkg, int time, Team currentTeam, bool dayEnded)
	{
		// A zero time still draws a 5-minute sliver, and a day end adds 30.
		if (time == 0) 
		{
			time = 5;
		}
		
		if (dayEnded)
		{
			time += 30;
		}

		// Fraction of a 750-unit bar, capped at the room left before the right limit. For example,
		// 30 gives 0.04, but with the cursor 98% along, the cap gives 0.02.
		float value = Mathf.Min( time / 750f, ((_rightTimeLimit.localPosition.x-position.x) /  (_rightTimeLimit.localPosition.x-_leftTimeLimit.localPosition.x))   );

		_turns.Add(new Pair<Team,float>(currentTeam,value));

		for (int i = 0; i < 3; i++) 
		{
			string prefixPath = (PlatformHelper.Iphone ? "TurnIndicatorIphone/" : "TurnIndicator/") ;

			string path = prefixPath + currentTeam.ToString() + "Time";

			GameObject newObj = (GameObject)Instantiate( Resources.Load(path) as GameObject );

			UISprite newSprite = newObj.GetComponent<UISprite>();

			newSprite.transform.parent = bkg;

			newSprite.transform.localScale = new Vector3(value, 1, 1);

			// Each sprite grows from zero width to its fraction over 2 s.
			iTween.ScaleFrom( newSprite.gameObject, new Vector3(0,1,1), 2f );

			newSprite.transform.localPosition = position;

			_turnSprites.Add(newSprite);
		}

		position.x += ((_rightTimeLimit.localPosition.x-_leftTimeLimit.localPosition.x) * value);
	}
}
