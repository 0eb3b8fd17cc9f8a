using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class CommitPanelIphone : MonoBehaviour
{
    [SerializeField, Inspect] MenuButton _button;
    [SerializeField, Inspect] TMPro.TextMeshPro _label;
    [SerializeField, Inspect] ConfirmMessage _confirmMessage;

	// Use this for initialization
	void Start () 
    {
		// Show clock only if online game and tournament mode turned on
		if ( PlayerPrefs.GetString("GameMode") != "Online" || PlayerPrefs.GetInt("TournamentMode") != 1)
        {
            // The clock stays only when the mode is Online and TournamentMode is 1. A child
            // IngameClock must exist.
            Destroy(GetComponentInChildren<IngameClock>().gameObject);
        }
	}
	
	void Update () 
    {
        // Polled every frame so the button and label follow game state.
        _button.isEnabled = CommitButtonManager.ButtonIsEnabled();
        _label.text = CommitButtonManager.CommitLabelText();
	}

	public void Commit()
    {
        if (!_button.isEnabled) {
            return;
        }

        // With moves left, commit waits for confirmation. That step is skipped if no
        // _confirmMessage is assigned.
        if (GameManager.Instance.HasMovesLeft() && _confirmMessage && !_confirmMessage.Confirmed(ConfirmType.Commit)) {
            return;
        } 

        if (MenuManager.Instance.UIShown)
        {
            return;
        }

        if (GameManager.Instance.currentState == GameManager.GameState.AxisCommando)
        {
            GameManager.Instance.CommitCommando();
        }
        else if (GameManager.Instance.currentState == GameManager.GameState.Replacements)
        {
            GameManager.Instance.CommitReplacements();
        }
        else
        {
            // Pass is detected by comparing the label with the localized "Pass". This works only
            // because the label comes from CommitLabelText.
            GameManager.Instance.CommitTurn(_label.text == LanguageManager.Instance.GetTextForId("Pass"));
        }
	}
}
