using UnityEngine;

/// <summary>
/// Language interface offers a language changed function to be called
/// from elements that need to care to the language changed.
/// </summary>
public class LanguageInterface : MonoBehaviour 
{
	/// <summary>
	/// Switches language and refreshes the multiplayer messages, which are not updated through the
	/// language event.
	/// </summary>
	public void LanguageChosen (string value) 
	{
		LanguageManager.Instance.LanguageChanged(value);

		// refresh message strings if multiplayer game is in progress
		MultiplayerFeedback mf = FindObjectOfType<MultiplayerFeedback>();
		if( mf != null)
		{
			mf.LanguageChanged();
		}

	}


}
