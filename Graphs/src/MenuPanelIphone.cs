/*
 * Fills an in-game menu panel. Start writes a one-time scenario and game-mode description.
 * OnTransition refreshes the victory-point and day gauges from the scenario singletons and redraws
 * the time-passed bar from the scene's TurnIndicator. Each gauge shows the current value between
 * its neighbours through ThreeNumbers, with the scenario limits as end labels.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class MenuPanelIphone : MonoBehaviour
{
    [SerializeField, Inspect] TMPro.TextMeshPro _scenarioDesc;
    [SerializeField, Inspect] ThreeNumbers _victoryPoints;
    [SerializeField, Inspect] ThreeNumbers _date;
    [SerializeField, Inspect] TMPro.TextMeshPro _vpLeftLimit;
    [SerializeField, Inspect] TMPro.TextMeshPro _vpRightLimit;
    [SerializeField, Inspect] TMPro.TextMeshPro _dateLeftLimit;
    [SerializeField, Inspect] TMPro.TextMeshPro _dateRightLimit;
    [SerializeField, Inspect] TimePassedIndicator _timePassedIndicator;
	
    void Start()
    {
        UpdateScenarioDescription();
    }
	
    public void OnTransition()
    {
        // victory points
        if (!Scenario.Instance.HasVictoryPoints()) {
            // Hides the whole victory-points block. The child path must exist under this object,
            // or Find returns null and the gameObject access throws.
            transform.Find("bkg/Victory Points").gameObject.SetActive(false);
        } else {
            _victoryPoints.SetNumber(VPManager.Instance.NetVP);
            // The Allied limit goes on the left and the Axis limit on the right, because a lower
            // net VP favours the Allies in VictoryManager.
            _vpLeftLimit.text = Scenario.Instance.VPToWin(Team.Allied).ToString();
            _vpRightLimit.text = Scenario.Instance.VPToWin(Team.Axis).ToString();
        }

        // date
        _date.SetNumber(Timeline.Instance.CurrentDay);
        _dateLeftLimit.text = Scenario.Instance.StartingDay.ToString();
        _dateRightLimit.text = Scenario.Instance.EndingDay.ToString();

        ShowTimePassed();
    }

    void ShowTimePassed()
    {
        TurnIndicator turnIndicator = FindObjectOfType<TurnIndicator>();
        // With no TurnIndicator in the scene, the bar drawn on the previous call stays as it was.
        if (turnIndicator == null) {
            return;
        }
        List<Pair<Team, float>> turns = turnIndicator.Turns;

        _timePassedIndicator.ShowTime(turns);
    }

    void UpdateScenarioDescription()
    {
        // Falls back to the Tutorial text id when no Scenario instance exists.
        string scenarioName = "Tutorial";
        if (Scenario.Instance) {
            scenarioName = Scenario.Instance.ScenarioName;
        }
        _scenarioDesc.text = LanguageManager.Instance.GetTextForId(scenarioName) + ": ";

        string gameModeText = "Playing a";

        string gameModeProcessed = ManageGameMode(PlayerPrefs.GetString("GameMode"));
        // Only Online takes the article "an", giving "Playing an Online game"; the other modes
        // keep "a".
        if (gameModeProcessed == "Online") {
            gameModeText += "n";
        }
        gameModeText += " " + gameModeProcessed + " game";

        _scenarioDesc.text += gameModeText;
    }

    /// <summary>
    /// Any value other than the two known keys is shown as Online, including the empty string that
    /// PlayerPrefs returns for a missing key.
    /// </summary>
    private string ManageGameMode(string gameMode) {
        if (gameMode == "ComputerOpponent") 
        {
            return "Computer Opponent";
        } 
        else if (gameMode == "FaceToFace") 
        {
            return "Face to Face";
        } 
        else 
        {
            return "Online";
        }
    }
}
