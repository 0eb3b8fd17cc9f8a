/*
 * Controls the save-slot panel used for resuming games, opening it for either the
 * computer-opponent or the face-to-face mode. The ResumeCO and ResumeFTF buttons start ResumeAnim,
 * which hides any open panel, then either closes it or reloads the slots for the requested mode
 * and shows it. _panelShown remembers which mode's slots are on screen, so Resume knows which play
 * panel should load the chosen slot.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class PlayPanel : MonoBehaviour 
{
	#region Private Serialized

    [SerializeField]
    [Inspect]
    PlayComputerOpponent _playComputer;

    [SerializeField]
    [Inspect]
    PlayFaceToFace _playFace;

    [Inspect]
    [SerializeField]
    SavePanel _savePanel;

	#endregion Private Serialized

    #region Private Non-Serialized

    /// <summary>
    /// Blocks overlapping transitions; it is set for the whole run of ResumeAnim.
    /// </summary>
    bool _isPlaying = false;
    /// <summary>
    /// Empty when no slot panel is shown; otherwise holds the mode whose slots were loaded.
    /// </summary>
    string _panelShown = string.Empty;

	#endregion Private Non-Serialized

    #region Methods

    #region Save/Resume
    
    public void ResumeCO()
    {
        StartCoroutine(ResumeAnim("ComputerOpponent"));
    }

    public void ResumeFTF()
    {
        StartCoroutine(ResumeAnim("FaceToFace"));
    }

    /// <summary>
    /// Resume the game from the save.
    /// </summary>
    public void Resume()
    {
        // SlotNameValid shows its own feedback message when it fails, so nothing more is needed
        // here.
        if(!_savePanel.SlotNameValid())
            return;

        if(_panelShown == "ComputerOpponent")
        {
            FindObjectOfType<PlayComputerOpponent>().Resume(_savePanel.SlotName);
        }
        else if(_panelShown == "FaceToFace")
        {
            FindObjectOfType<PlayFaceToFace>().Resume(_savePanel.SlotName);
        }
    }

    #endregion Save/Resume

    #region Transition Methods

    IEnumerator ResumeAnim(string mode)
    {
        // Clicks that arrive while a transition is running are ignored rather than queued.
        if(_isPlaying)
            yield break;
        
        _isPlaying = true;

        // hide any currently shown panel (if any)
        if(_panelShown != string.Empty)
        {
            yield return StartCoroutine(SavePanelTransition(false));
        }

        // showing the same panel, hide it
        if(_panelShown == mode)
        {
            _panelShown = string.Empty;
        }
        else
        {
            // show the selected panel
            _savePanel.LoadSaveSlots(mode);
            yield return StartCoroutine(SavePanelTransition(true));
            // The mode is recorded only after the show transition ends.
            _panelShown = mode;
        }

        yield return null;

        _isPlaying = false;
    }

    IEnumerator SavePanelTransition(bool shown)
    {
        yield return StartCoroutine(_savePanel.Transition(shown));
        // Adds a 0.05 s pause after each transition, so a hide followed by a show has a short gap
        // between them.
        yield return new WaitForSeconds(0.05f);
    }
    #endregion Transition Methods
	#endregion Methods
}
