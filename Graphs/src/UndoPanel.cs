/*
 * Runs the top panel's undo button and dials. Start picks the victory-point or Meuse panel by game
 * mode and scenario. Outside the tutorial, Update sets the undo button from ButtonIsEnabled and
 * rewrites the day and victory-point dials every frame. Undo only goes through while the button is
 * enabled.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector.AdvancedInspectorAttribute]
public class UndoPanel : MonoBehaviour 
{
	[SerializeField, Inspect] private MenuButton _undoButton;

	[SerializeField, Inspect] private TMPro.TextMeshPro _previousDay;

	[SerializeField, Inspect] private TMPro.TextMeshPro _currentDay;

	[SerializeField, Inspect] private TMPro.TextMeshPro _nextDay;

	[SerializeField, Inspect] private TMPro.TextMeshPro _leftVictoryPoints;

	[SerializeField, Inspect] private TMPro.TextMeshPro _centerVictoryPoints;

	[SerializeField, Inspect] private TMPro.TextMeshPro _rightVictoryPoints;

	[SerializeField, Inspect] private UISprite _dateTimeSprite;

	[SerializeField, Inspect] private UISprite _dateTimeGlow;

	[SerializeField, Inspect] private UISprite _victoryPointsPanel;

	[SerializeField, Inspect] private UISprite _meusePanel;

	[SerializeField, Inspect] private UISprite _redVPGlow;

	[SerializeField, Inspect] private UISprite _timePassedSprite;

	[SerializeField, Inspect] private MenuButton _helpButton;

	private void Start()
	{
        // In the tutorial, undo and help stay disabled, since Update returns before touching the
        // button.
        if (PlayerPrefs.GetString("GameMode") == "Tutorial")
        {
            _victoryPointsPanel.gameObject.SetActive(false);
            _meusePanel.gameObject.SetActive(true);
            _undoButton.isEnabled = false;
            _helpButton.isEnabled = false;
        }
        else
        {
            if (PlayerPrefs.GetString("scenario") == "Race to the Meuse")
		    {
			    _victoryPointsPanel.gameObject.SetActive(false);
			    _meusePanel.gameObject.SetActive(true);
		    }
		    else
		    {
			    _victoryPointsPanel.gameObject.SetActive(true);
			    _meusePanel.gameObject.SetActive(false);
		    }

		    _redVPGlow.alpha = 0;
        }

	}

	public static bool ButtonIsEnabled()
	{
        bool canUndo = UndoSystem.Instance.CanUndo();

        // Undo starts from the undo system's answer and is forced off while the AI acts, a replay
        // exists, a unit action is under way or the game is over.
        if (AIManager.Instance.IsActive ||
            GameManager.Instance.HasReplay)
		{
			canUndo = false;
		}
        else if (GameManager.Instance.currentState == GameManager.GameState.UnitAction)
        {
             canUndo = false; 
        }
        else if (GameManager.Instance.GameOver)
        {
            canUndo = false;
        }

        return canUndo;
	}

	private void Update()
	{
        if (PlayerPrefs.GetString("GameMode") == "Tutorial")
        {
            return;
        }

		bool isEnabled = ButtonIsEnabled();
        if (_undoButton.isEnabled != isEnabled)
        {
            _undoButton.isEnabled = isEnabled;
        }

		_previousDay.text = (Timeline.Instance.CurrentDay - 1).ToString();

		_currentDay.text = Timeline.Instance.CurrentDay.ToString();

		_nextDay.text = (Timeline.Instance.CurrentDay + 1).ToString();

		int oldVP ;

		// The shown center value is the previous net VP, so the center label must already hold
		// integer text.
		oldVP = int.Parse(_centerVictoryPoints.text);

		// A change flashes the red glow to full and fades it out over 0.75 s. This check has to
		// come before the center label is overwritten below.
		if (oldVP != VPManager.Instance.NetVP)
		{
			_redVPGlow.alpha = 1;

			TweenAlpha.Begin(_redVPGlow.gameObject, 0.75f, 0);
		}

		// Dials show one below, at and one above the value: for example, net VP 3 gives 2, 3 and
		// 4.
		_leftVictoryPoints.text = (VPManager.Instance.NetVP-1).ToString();

		_centerVictoryPoints.text = VPManager.Instance.NetVP.ToString();

		_rightVictoryPoints.text = (VPManager.Instance.NetVP+1).ToString();

		if (Players.Instance.CurrentPlayer.Team == Team.Allied)
		{
			_dateTimeSprite.spriteName = "Panel_Dials_Base_Time_Allies";

			_dateTimeGlow.spriteName = "Panel_Dials_Base_Time_Allies_Glow";
		}
		else
		{
			_dateTimeSprite.spriteName = "Panel_Dials_Base_Time_Axis";
			
			_dateTimeGlow.spriteName = "Panel_Dials_Base_Time_Axis_Glow";
		}

		if (_timePassedSprite!=null)
		{
			// The bar's x scale is current time over 750, so 375 gives 0.5, the same scale the
			// turn indicator uses.
			_timePassedSprite.transform.localScale = new Vector3(Timeline.Instance.CurrentTime / 750f, 1 , 1);
		}
	}

	public void Undo()
	{
        if (!_undoButton.isEnabled)
        {
            return;
        }

		GameManager.Instance.DoUndo();
	}
}
