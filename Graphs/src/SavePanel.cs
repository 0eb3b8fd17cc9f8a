/*
 * Manages the save-slot panel, used both in game to save and from the menu to choose a slot to
 * resume. A slot is identified by its child GameObject name, held in _slotName, and it counts as
 * empty when its label shows the localised "Empty Save Slot." text. LoadSaveSlots resets every
 * slot and fills the ones that have saves for a mode, Transition fades and slides the panel, and
 * SaveGame asks for a second press before overwriting a filled slot. Feedback messages appear
 * through _feedback.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class SavePanel : MonoBehaviour
{
	#region Serialized
    [Inspect]
    [SerializeField]
    MyAnimation _selectedAnimation;

    [Inspect]
    [SerializeField]
    float _transitionTime;
    #endregion Serialized

    #region Non-Serialized

    /// <summary>
    /// Name of the selected slot's GameObject; set to an empty string when nothing is selected.
    /// </summary>
    string _slotName;

    /// <summary>
    /// Set after a first Save press on a filled slot; the next press overwrites it. Choosing any
    /// slot resets it, which cancels the pending confirmation.
    /// </summary>
    bool pressedOnce = false;

	#endregion //Non-Serialized

	#region Serialized
    
	[SerializeField]
	[Inspect]
	UIButton[] _slots;

	[Inspect]
	[SerializeField]
	FadingTextPopup _feedback;
	#endregion //Serialized

	#region Properties

    public string SlotName
    {
        get
        {
            return _slotName;
        }
    }

    #endregion Properties

	#region Methods
    /// <summary>
    /// Passing null clears the selection and hides the marker. Otherwise it records the slot's name
    /// and reparents the animated marker onto the slot button, so it follows the button.
    /// </summary>
    private void SlotChosen(UIButton slotButton)
    {
		pressedOnce = false;

		if(slotButton == null)
        {
            _slotName = string.Empty;
            _selectedAnimation.gameObject.SetActive(false);
            return;
        }

        _slotName = slotButton.gameObject.name;

        _selectedAnimation.transform.parent = slotButton.transform;

        // The marker's offset from the slot depends on the platform: 125 on iPhone, 80 elsewhere.
        Vector3 newPosition = PlatformHelper.Iphone? new Vector3(125f, 0f, 0f) : new Vector3(80f, 0f, 0f);

        _selectedAnimation.transform.localPosition = newPosition;

        _selectedAnimation.Play();
    }
    #endregion Methods

    #region Load / Save Methods
    public void LoadSaveSlots(string mode)
    {
        // Deselect every slot
        SlotChosen(null);

		// Resets every slot to blank first, so a slot that held a save in another mode does not
		// keep stale text.
		foreach(UIButton slotButton in _slots)
		{
			slotButton.normalSprite = PlatformHelper.Iphone ? "scenario_paper_" : "IF_NG_GameBox_Blank";
			slotButton.transform.FindChild("Label").GetComponent<TMPro.TextMeshPro>().text = LanguageManager.Instance.GetTextForId("Empty Save Slot.");
		}
		
		// Reload all slots
        List<SaveGame> allSaveGames = SaveGameManager.Instance.GetSavedGames(mode);

        foreach(SaveGame saveGame in allSaveGames)
        {
            // Saves are matched to slots by child name; a save whose slot name has no matching
            // child is skipped.
            Transform slot = transform.FindChild(saveGame.saveSlot);
            
			if(slot == null)
            {
                continue;
            }

            // The sprite name ends with the saved team, so each side needs its own sprite asset.
            slot.GetComponent<UIButton>().normalSprite = (PlatformHelper.Iphone? "savedGame_" : "IF_NG_GameBox_") + saveGame.team;

			TMPro.TextMeshPro label = slot.FindChild("Label").GetComponent<TMPro.TextMeshPro>();

			label.text = LanguageManager.Instance.GetTextForId(saveGame.scenarioName) + "\n";
			// Second line: the saved time (offset by 360, as in the in-game date popup) and day;
			// the third line is the last move.
			label.text += TimeUtils.MinutesToTime(360 + saveGame.currentTime) + ", " + saveGame.currentDay + " " + LanguageManager.Instance.GetTextForId("Dec") + " 1944\n";
			label.text += saveGame.lastMove;
        }
    }
    #endregion Load/ Save Methods

    #region Transition Methods

    public IEnumerator Transition(bool shown, bool inGame = false)
    {
        // Any selection is cleared on both show and hide, so a slot has to be picked again after
        // each transition.
        SlotChosen(null);

        float from = shown ? 0f : 1f;
		float to = shown ? 1f : 0f;
		
		// Snaps alpha to the start value with a zero-length tween before fading to the target.
		TweenAlpha.Begin(this.gameObject, 0f, from);
		TweenAlpha.Begin(this.gameObject, _transitionTime, to);
		TweenTextAlpha.Begin(this.gameObject, _transitionTime, to, from);
		if(!inGame)
		{
			// Slides 15 units right on show and 15 left on hide, relative to the current position,
			// so a show followed by a hide returns the panel to where it started.
			Vector3 offset = shown ? new Vector3(15f, 0f) : new Vector3(-15f, 0f);
			TweenPosition.Begin(this.gameObject, _transitionTime, this.transform.localPosition + offset);
		}

        yield return new WaitForSeconds(_transitionTime);
		if(!shown)
		{
			// The feedback is hidden only after the fade-out, so it stays visible while the panel
			// is shown.
			_feedback.Hide();
		}
    }

    #endregion Transition Methods

	#region Save/Resume

	public void SaveGame()
	{
		// Saving is allowed only from a scene whose name starts with "test1", the scene the play
		// panels load.
		if(!Application.loadedLevelName.StartsWith("test1"))
		{
			Debug.LogError("Trying to save the game from scene: " + Application.loadedLevelName);
			return;
		}

		// This check runs before the confirmation logic, so a pending second press cannot save
		// while moves can still be undone.
		if(UndoSystem.Instance.CanUndo() || !GameManager.Instance.CanSave())
		{
			CannotSave();
			return;
		}

		if(pressedOnce)
		{
			// Second press after a confirmation prompt: overwrites the selected slot and clears
			// the pending state.
			SaveGameManager.Instance.Save(PlayerPrefs.GetString("GameMode"), _slotName);
			pressedOnce = false;
		}
		else
		{
			// With no slot selected nothing is saved; a slot is treated as filled when its label
			// differs from the localised empty-slot text.
			if(string.IsNullOrEmpty(_slotName))
			{
				SlotNameInvalid();
				return;
			}
			Transform slot = transform.FindChild(_slotName);
			TMPro.TextMeshPro tmp = slot.FindChild("Label").GetComponent<TMPro.TextMeshPro>();
			if(tmp.text != LanguageManager.Instance.GetTextForId("Empty Save Slot."))
			{
				pressedOnce = true;
				OverrideSlot();
			}
			else
			{
				SaveGameManager.Instance.Save(PlayerPrefs.GetString("GameMode"), _slotName);
			}
		}
	}

	public void OverrideSlot()
	{
		_feedback.SetMessage(LanguageManager.Instance.GetTextForId("Press \"Save\" again if you wish to override the selected save slot."));
		_feedback.Show();
	}

	public void CannotSave()
	{
		_feedback.SetMessage(LanguageManager.Instance.GetTextForId("You cannot Save the game while you have moves in progress."));
		_feedback.Show();
	}

    /// <summary>
    /// Used before resuming: a slot is accepted only if it is selected, exists under this panel and
    /// holds a save. Each failure shows the same invalid-slot message.
    /// </summary>
    public bool SlotNameValid()
    {
        if(_slotName == string.Empty)
        {
            SlotNameInvalid();
            return false;
        }

        Transform slot = transform.FindChild(_slotName);

        if(slot == null)
        {
            SlotNameInvalid();
            return false;
        }

        // maybe it is an empty slot choice?
        TMPro.TextMeshPro tmp = slot.FindChild("Label").GetComponent<TMPro.TextMeshPro>();
        if(tmp.text == LanguageManager.Instance.GetTextForId("Empty Save Slot."))
        {
            SlotNameInvalid();
            return false;
        }

        return true;
    }

    public void SlotNameInvalid()
    {
        _feedback.SetMessage(LanguageManager.Instance.GetTextForId("Please chooose a valid slot."));
        _feedback.Show();
    }
	#endregion Save/Resume
}
