/*
 * While enabled, shows the history page for the current day, or for the fixed tutorial day in
 * Tutorial game mode, and hides it again on disable.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class HistoryBriefing : MonoBehaviour
{

    [Inspect, SerializeField]
    private HtmlViewer _htmlViewer;


    private void OnEnable()
    {
        if (PlayerPrefs.GetString("GameMode") != "Tutorial")
            _htmlViewer.GameShowHistory(Timeline.Instance.CurrentDay);
        else
            _htmlViewer.GameShowHistory(TutorialTimeline.TutorialDay);
    }

    private void OnDisable()
    {
        _htmlViewer.GameHideHistory();
    }
}
