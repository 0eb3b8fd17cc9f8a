using UnityEngine;
using AdvancedInspector;
using TMPro;

// This class is the manager for the Commit-Board buttons. It sets up panel and label status.
// In case Allies are playing, "Panel_Commit_Allies" and "ALLIES" are set.
// In case Axis are playing, "Panel_Commit_Axis" and "AXIS" are set.
// Commit button says "Pass" in case no move was taken.
// Commit button says "Commit" in case move/s were taken.
// Commit button says "Moving" while a unit action is running.

[AdvancedInspector.AdvancedInspector]
public class CommitButtonManager : MonoBehaviour {
	[UnityEngine.SerializeField]
	[AdvancedInspector.Inspect]
	UISprite bkg;

	[SerializeField]
	[AdvancedInspector.Inspect]
	TextMeshPro teamName;

	[UnityEngine.SerializeField]
	[AdvancedInspector.Inspect]
	MenuButton button;

	[SerializeField]
	[AdvancedInspector.Inspect]
	TextMeshPro commitLabel;

	ConfirmMessage _confirmMessage;

	void Awake() {
		_confirmMessage = FindObjectOfType<ConfirmMessage>();
	}

	/// <summary>
	/// Returns a language id, not display text; callers translate it and ButtonIsEnabled compares
	/// it against the raw id "Pass".
	/// </summary>
	public static string CommitLabelText() {
		string ret = "Commit";
		if(GameManager.Instance.currentState == GameManager.GameState.IdleNotActivated) {
			ret = "Pass";
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.UnitAction) {
			ret = "Moving";
		}
		return ret;
	}

	/// <summary>
	/// Checks run in order and the first match wins, so AI or replay disables the button before any
	/// per-state rule is checked.
	/// </summary>
	public static bool ButtonIsEnabled() {
		string label = CommitLabelText();

		bool ret = true;
		if(AIManager.Instance.IsActive || GameManager.Instance.HasReplay) {
			ret = false;
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.Combat) {
			ret = false;
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.AxisCommando) {
			ret = GameManager.Instance.SelectedCommandoUnit != null;
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.Replacements) {
			// In Replacements the button is enabled only once no units are left waiting for
			// replacement, whether the list is null or empty.
			ret = GameManager.Instance.UnitsForReplacement == null || GameManager.Instance.UnitsForReplacement.Count == 0;
		}
		else if(GameManager.Instance.HasSurpriseAttack() && label == "Pass") {
			ret = false;
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.UnitAction) {
			ret = false;
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.None) {
			ret = false;
		}
		else if(GameManager.Instance.GameOver) {
			ret = false;
		}

		return ret;
	}

	void Update() {
		string sprite, team;
		if(Players.Instance.CurrentPlayer.Team == Team.Allied) {
			sprite = "Panel_Commit_Allies";
			team = "ALLIES";
		}
		else {
			sprite = "Panel_Commit_Axis";
			team = "AXIS";
		}

		string commitText = CommitLabelText();
		button.isEnabled = ButtonIsEnabled();

		// The label holds translated text, so this compares it with the untranslated id; if they
		// differ, it may retranslate every frame.
		if(teamName.text != team) {
			teamName.text = LanguageManager.Instance.GetTextForId(team);
		}

		if(bkg.spriteName != sprite) {
			bkg.spriteName = sprite;
		}

		// Same comparison of translated text against the raw id as the team name above.
		if(commitLabel.text != commitText) {
			commitLabel.text = LanguageManager.Instance.GetTextForId(commitText);
		}
	}

	public void Commit() {
		// Repeats the per-frame enable check, because Commit can be invoked before Update has
		// refreshed the button state.
		if(!ButtonIsEnabled()) {
			return;
		}
	
		// Confirmation is asked only while moves remain; with no ConfirmMessage in the scene the
		// commit goes ahead without asking.
		if (GameManager.Instance.HasMovesLeft() && _confirmMessage && !_confirmMessage.Confirmed(ConfirmType.Commit)) {
			return;
		}

		if(MenuManager.Instance.UIShown) {
			return;
		}

		if(GameManager.Instance.currentState == GameManager.GameState.AxisCommando) {
			GameManager.Instance.CommitCommando();
		}
		else if(GameManager.Instance.currentState == GameManager.GameState.Replacements) {
			GameManager.Instance.CommitReplacements();
		}
		else{
			// Decides pass versus commit from the translated label shown, so it follows what the
			// player saw during the last Update.
			GameManager.Instance.CommitTurn(commitLabel.text == LanguageManager.Instance.GetTextForId("Pass"));
		}
	}
}
