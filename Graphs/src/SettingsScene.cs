/*
 * Runs the settings screen's on/off switches. Each UIButton is tied to an integer UserPrefs key
 * derived from its name, where 1 means on. Start shows the stored state of every switch, and
 * Toggle flips the stored value and plays a short switch animation. After the animation it
 * restarts the menu music or ambient sounds when those switches change, and plays a click. One
 * toggle runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[System.Serializable]
[AdvancedInspector]
public class SettingsScene : MonoBehaviour
{
    #region Serialized

    [Inspect] [UnityEngine.SerializeField] private UIButton[] buttons;

    #endregion //Serialized

    #region NonSerialized

    private bool toggleRunning = false;

    #endregion //NonSerialized

    #region MonoBehaviour

    public void Awake()
    {
        this.toggleRunning = false;

        // This keeps the object active when Awake runs, so Start and the toggle coroutines can
        // run.
        this.gameObject.SetActive(true);
    }

	public void Start()
	{
        foreach(var button in this.buttons)
        {
            // A key that has never been stored reads as 0, so switches start off.
            button.normalSprite = UserPrefs.GetInt(ToggleName(button), 0) == 1 ? "IF_Pref_switch_3" : "IF_Pref_switch_1";
        }
	}

	#endregion //MonoBehaviour

    #region Methods
    #region Toggle

    /// <summary>
    /// The key is the button name without its last seven characters, so every button name must be
    /// at least seven characters long. The sound checks below only match "Music" or "Ambient
    /// Sounds" followed by seven more characters.
    /// </summary>
    private string ToggleName(UIButton button)
    {
        return button.name.Remove(button.name.Length - 7);
    }

    public void Toggle(UIButton button)
    {
        // Clicks during a running animation are dropped, so a value cannot flip twice before its
        // sprite updates.
        if (toggleRunning)
            return;

        toggleRunning = true;
        var toggleName = ToggleName(button);
        // Flips between 0 and 1; any stored value other than 1 becomes 1.
        UserPrefs.SetInt(toggleName, UserPrefs.GetInt(toggleName, 0) == 1 ? 0 : 1);

        StartCoroutine(DoAnimation(button, UserPrefs.GetInt(toggleName, 0) == 1));
    }

    IEnumerator DoAnimation(UIButton button, bool state)
    {
        button.normalSprite = "IF_Pref_switch_2";
        // Shows the middle switch sprite for 0.05 s before the final on or off sprite.
        yield return new UnityEngine.WaitForSeconds(0.05f);

        if (state)
            button.normalSprite = "IF_Pref_switch_3";
        else
            button.normalSprite = "IF_Pref_switch_1";

        yield return null;

        // Both sound calls run on every toggle of the named switch, turning it on or off. Any
        // effect of the new setting is left to SoundManager.
        if (ToggleName(button) == "Music")
            SoundManager.Instance.PlayMusic(SoundManager.SoundType.MenuMusic);
        else if (ToggleName(button) == "Ambient Sounds")
            SoundManager.Instance.PlayBkgSounds();

        SoundManager.Instance.PlayEffect(SoundManager.SoundType.MenuButton);
        // The guard is released only after the sounds are triggered, so the next toggle waits for
        // the whole animation.
        toggleRunning = false;
    }
    #endregion Toggle
    #endregion Methods
}
