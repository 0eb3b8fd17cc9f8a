/*
 * Collects new-game choices from the menu: a scenario picked by enabling one sprite, a side
 * toggled between 1 and 2, a password, and a paired checkmark. Button handlers change this state,
 * and the read-only properties expose it to the code that starts the game.
 */
using System.Collections;
using UnityEngine;

[AdvancedInspector.AdvancedInspector]
public class NewGameMenu : MonoBehaviour 
{
	[SerializeField][AdvancedInspector.Inspect] public NewGameDescription newGameDescription;
	[SerializeField][AdvancedInspector.Inspect] private UISprite[] _scenarioSprites;
    [AdvancedInspector.Inspect]
    [SerializeField]
    private UIButton _teamToggle = null;
    [SerializeField][AdvancedInspector.Inspect] private UIInput _passwordInput;
    [AdvancedInspector.Inspect]
    [SerializeField]
    private UISprite _pairedCheckmark = null;

	/// <summary>
	/// Always 1 or 2; it starts at 1 in Start and flips on each team click.
	/// </summary>
	private int side;

	void Start()
	{
		side = 1;
	}

    public void OnScenarioClicked(UISprite spriteClicked)
    {
        // Radio-style selection: every sprite is disabled, then only the clicked one is enabled.
        foreach (UISprite sprite in _scenarioSprites)
        {
            sprite.enabled = false;
        }
        spriteClicked.enabled = true;
    }

    public void OnTeamClicked()
    {
        side++;
        if (side == 3)
		{
			side = 1;
		}

        StartCoroutine(DoAnimation(_teamToggle));
    }

    public void OnCheckmarkClicked()
    {
        _pairedCheckmark.enabled = !_pairedCheckmark.enabled;
    }

    private IEnumerator DoAnimation(UIButton button)
    {
        // Shows an intermediate switch image for 0.1 s, then the image for the new side.
        button.normalSprite = "IF_Pref_switch_2";

        yield return new WaitForSeconds(0.1f);

        if (side == 1)
        {
            button.normalSprite = "IF_Pref_switch_3";
        }
        else
        {
            button.normalSprite = "IF_Pref_switch_1";
        }

        yield return new WaitForSeconds(0.1f);
    }

	public string SelectedScenario
    {
        get
        {
            // Returns the GameObject name of the first enabled sprite, or an empty string when
            // none is enabled.
            foreach (UISprite sprite in _scenarioSprites)
            {
                if (sprite.enabled)
                {
                    return sprite.gameObject.name;
                }
            }
            return string.Empty;
        }
    }

    public string Password
    {
        get
        {
            return _passwordInput.value;
        }
    }

	public bool Paired
    {
        get
        {
            return _pairedCheckmark.enabled;
        }
    }

    public int Side
    {
        get
        {
            return side;
        }
    }
}
