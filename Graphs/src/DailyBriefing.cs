/*
 * Runs the daily briefing panel: a column of reusable buttons, each tied by name to one content
 * object. OnTransitionUp reads the buttons for the current day from the BriefingMenu asset,
 * renames and relabels the physical buttons in order, then selects one. ButtonTouched deselects
 * everything and shows the content whose name equals the button name without its " Button" suffix.
 * Tutorial mode uses a fixed button list and reports touches to the tutorial manager. The button
 * name is therefore the single link between a button, its label id and its content.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class DailyBriefing : MonoBehaviour
{
    [SerializeField]
    [Inspect]
    private TMPro.TextMeshPro _dateLabel;
    
    [SerializeField]
    [Inspect]
    private TMPro.TextMeshPro _scenarioNameLabel;
    
    [SerializeField]
    [Inspect]
    private VictoryLine _victoryLine;

    [Inspect]
    [SerializeField]
    private List<GameObject> _contents;

    [Inspect]
    [SerializeField]
    private List<UIButton> _buttons;

    /// <summary>
    /// Loaded in Awake. OnTransitionUp reads it, so Awake must have run before any transition.
    /// </summary>
    private BriefingMenuDescription _briefingMenuInfo;
    
    private void Awake()
    {
        _briefingMenuInfo = Resources.Load("Interface/BriefingMenu") as BriefingMenuDescription;

        // The background is shifted horizontally according to the device model; other platforms
        // keep the position set in the scene.
        var bkg = transform.FindChild("bkg");
        if (PlatformHelper.Iphone4)
        {
            bkg.localPosition = new Vector3(0, bkg.localPosition.y, bkg.localPosition.z);
        } else if (PlatformHelper.Iphone5) {
            bkg.localPosition = new Vector3(-105f, bkg.localPosition.y, bkg.localPosition.z);
        } else if (PlatformHelper.Iphone6) {
            bkg.localPosition = new Vector3(-107f, bkg.localPosition.y, bkg.localPosition.z);
        }
    }
    
    private void Start()
    {
        // In tutorial mode the label shows the localized Tutorial text and the victory line is
        // hidden. The early return skips the scenario name.
        if (PlayerPrefs.GetString("GameMode") == "Tutorial")
        {
            if (_scenarioNameLabel != null)
            {
                _scenarioNameLabel.text = LanguageManager.Instance.GetTextForId("Tutorial");
            }

            if( _victoryLine != null )
            {
                _victoryLine.gameObject.SetActive(false); 
            }
            return;
        }

        if (_scenarioNameLabel != null)
        {
            _scenarioNameLabel.text = LanguageManager.Instance.GetTextForId(Scenario.Instance.ScenarioName);
        }
    }
    
    /// <summary>
    /// Deslect all of our cached buttons and release there content.
    /// </summary>
    private void DeselectAll()
    {
        foreach (var button in _buttons)
        {
            Deselect(button);
        }
    }
    
    /// <summary>
    /// Deslect button and release there content.
    /// </summary>
    private void Deselect(UIButton button)
    {
        if (button == null)
            return;
        
        button.normalSprite = BriefingHelper.NormalButtonSprite;

        // Button names end in " Button", which is 7 characters including the space and is set in
        // OnTransitionUp. Removing the last 7 characters gives the content key, so "Supply Button"
        // becomes "Supply".
        var content = NameToContent(button.name.Remove(button.name.Length - 7));
        if (content == null)
            return;
        
        content.gameObject.SetActive(false);
    }


    /// <summary>
    /// Selects the button and assigns the spirtes, and content passed in
    /// </summary>
    private void Select(UIButton button)
    {
        // The supply display is turned off on every selection, before the null check, so even a
        // null button clears it.
        GameMap.Instance.ShowSupply(false);
        if (button == null)
            return;
        
        button.normalSprite = BriefingHelper.PressedButtonSprite;
        
        var content = NameToContent(button.name.Remove(button.name.Length - 7));
        if (content == null)
            return;

        // Deselect all others
        foreach (var other in _contents)
        {
            other.gameObject.SetActive(false);
        }
        
        // Select the right one
        content.gameObject.SetActive(true);
    }
    
    private UIButton NameToButton(string name)
    {
        foreach (var button in _buttons)
        {
            if (button.name == name)
                return button;
        }
        return null;
    }
    
    private GameObject NameToContent(string name)
    {
        
        // Objectives content is split by team and period. For example, outside the tutorial, in a
        // scenario other than the three named ones, on day 17, the key becomes "Objectives <team>
        // 16-19". The tutorial and the named scenarios each force their own suffix, and any other
        // day falls back to 20-28.
        if(name == "Objectives")
        {
            name += " " + SingletonComponent<Players>.Instance.CurrentPlayer.Team;
            if(PlayerPrefs.GetString("GameMode") == "Tutorial")
            {
                name += " Meuse";
            }
            else if(Scenario.Instance.ScenarioName == "Bitter End") {
                name += " 20-28";
            }
            else if(Scenario.Instance.ScenarioName == "Race to the Meuse"){
                name += " Meuse";
            }
            else if(Scenario.Instance.ScenarioName == "The Endgame") {
                name += " Endgame";
            }
            else if(Timeline.Instance.CurrentDay >= 16 && Timeline.Instance.CurrentDay <= 19) {
                name += " 16-19";
            }
            else {
                name += " 20-28";
            }
        }

        // Linear search by exact name. It returns null when nothing matches, and Select and
        // Deselect treat null as nothing to show or hide.
        foreach (var content in _contents)
        {
            if (content.name == name)
                return content;
        }

        return null;
    }
    
    /// <summary>
    /// Entry point for button clicks. Outside tutorial mode a null button, as returned when
    /// NameToButton finds no match, is tolerated because Deselect and Select check for null.
    /// </summary>
    public void ButtonTouched(UIButton button)
    {
        if (PlayerPrefs.GetString("GameMode") == "Tutorial")
        {
            TutorialButtonTouched(button);
        }
        else
        {
            // Deselect all buttons and there actived content
            DeselectAll();
            
            // Select touched and show it's content
            Select(button);
        }
    }

    public void OnTransitionUp(string buttonName = "Objectives")
    {
        // The background sprite comes from BriefingHelper, as do the normal and pressed button
        // sprites.
        var bkgSprite = transform.FindChild("bkg").GetComponent<UISprite>();
        bkgSprite.spriteName = BriefingHelper.BkgSprite;
        
        // This is null when the asset has no entry for the current day, and the loop below reads
        // its Count. Every day that reaches this call therefore needs an entry.
        var buttonNames = _briefingMenuInfo.ActiveButtons(Timeline.Instance.CurrentDay);
        
        // Deactivate all buttons
        foreach (var uiButton in _buttons)
        {
            uiButton.gameObject.SetActive(false);
        }
        
        
        // Activate days buttons
        for (int i = 0, j = 0; i < buttonNames.Count && j < _buttons.Count; i++)
        {
            // i walks the day's names and j walks the physical buttons. Skipped names use up no
            // button, so the visible buttons stay packed from the top, and names beyond the button
            // count are dropped. Commandos shows only if a commando happened or today is the
            // commando day. Victory Points shows only if the scenario has them.
            if ( buttonNames[i] == "Commandos" && !GameManager.Instance.commandoHappened && Timeline.Instance.CommandoDay != Timeline.Instance.CurrentDay)
                continue;
            
            if( buttonNames[i] == "Victory Points" && !Scenario.Instance.HasVictoryPoints() )
                continue;
            
            // This rename is what NameToButton and NameToContent match on, and the same name is
            // used as the label's translator id.
            _buttons[j].name = buttonNames[i] + " Button";
            _buttons[j].transform.FindChild("Button Name").GetComponent<Translator>().SetId(buttonNames[i]);
            _buttons[j].gameObject.SetActive(true);
            j++;
        }

        // The default target is Objectives. If that name was skipped or is not in today's list,
        // NameToButton returns null and no content is shown.
        ButtonTouched(NameToButton(buttonName + " Button"));

        if (_dateLabel != null)
        {
            // For day 17 this gives "17 " followed by the localized month and " 1944".
            _dateLabel.text = Timeline.Instance.CurrentDay + " " + LanguageManager.Instance.GetTextForId("DECEMBER") + " 1944";
        }
        
        if(_victoryLine != null )
        {
            _victoryLine.Manage();
        }
    }
    
    public void OnTransitionDown()
    {
        // Deselect all buttons and release there content
        DeselectAll();
        GameMap.Instance.ShowSupply(false);
    }

    public void OnTutorialTransitionUp(string buttonName)
    {
        // The tutorial briefing always offers these three buttons in this order, and the remaining
        // buttons are hidden.
        var buttonNames = new List<string>();
        buttonNames.Add("Objectives");
        buttonNames.Add("Supply");
        buttonNames.Add("Axis Artillery");

        // Activate days buttons
        for (int i = 0; i < _buttons.Count; i++)
        {
            if( i < buttonNames.Count )
            {
                _buttons[i].gameObject.SetActive(true);
                _buttons[i].name = buttonNames[i] + " Button";
                _buttons[i].transform.FindChild("Button Name").GetComponent<Translator>().SetId(buttonNames[i]);
            }
            else
            {
                _buttons[i].gameObject.SetActive(false);
            }
        }

        // An empty name falls back to Objectives, the same default that OnTransitionUp uses.
        if(buttonName == string.Empty)
        {
            buttonName = "Objectives";
        }

        ButtonTouched(NameToButton(buttonName + " Button"));

        if (_dateLabel)
        {
            _dateLabel.text = TutorialTimeline.TutorialDay + " " + LanguageManager.Instance.GetTextForId("DECEMBER") + " 1944";
        }
    }

    private void TutorialButtonTouched( UIButton button )
    {
        DeselectAll();
        
        // Select touched and show it's content
        TutorialSelect(button);
    }

    private void TutorialSelect( UIButton button )
    {
        // A button whose key is "Close" is not selected, but it still reaches the check below, so
        // the tutorial can wait on it.
        if(button.name.Remove(button.name.Length - 7) != "Close")
        {
            Select(button);
        }
        
        // The tutorial advances only when the touched button's key equals the one the tutorial
        // manager is waiting for.
        if(TutorialManager.Instance.ButtonWaited == button.name.Remove(button.name.Length - 7))
        {
            TutorialManager.Instance.NextMove();
        }
    }

    public void CloseBriefingEnabled(bool enabled)
    {
      // The Close button lives at a different hierarchy path in the iPhone layout, so the lookup
      // path depends on the platform.
      if (!PlatformHelper.Iphone )
      {
          transform.FindChild("bkg/Menu Panel/Menu/Close Button").GetComponent<UIButton>().isEnabled = enabled;
      }
      else
      {
          transform.FindChild("bkg/Close Button").GetComponent<UIButton>().isEnabled = enabled;
      }
    }
    
}
