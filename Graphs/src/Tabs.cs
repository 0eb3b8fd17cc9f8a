/*
 * Switches between tab panels so that only one is active, pairing each panel with a button whose
 * sprite shows it pressed. Start hides every panel and selects the default pair. SelectTab
 * deactivates the current panel, resets its button and activates the new pair.
 */
using AdvancedInspector; 
using UnityEngine;

[AdvancedInspector(true)]
public class Tabs : MonoBehaviour 
{
    [Inspect]
    [SerializeField]
    public GameObject[] tabs;
    
    [Inspect]
    [SerializeField]
    TabButton[] buttons;

    [Inspect]
    [SerializeField]
    public GameObject defaultTab;
    
    [Inspect]
    [SerializeField]
    TabButton defaultButton;

    GameObject currentTab;
    TabButton currentButton;

	void Start() 
    {
        foreach (GameObject go in tabs)
        {
            go.SetActive(false);
        }
        SelectTab(this.defaultTab, this.defaultButton);
	}

    /// <summary>
    /// Reapplies the pressed sprite to the current button every frame.
    /// </summary>
    void Update()
    {
        currentButton.normalSprite = "tab_press";
    }

	public void SelectTab(GameObject tab, TabButton button)
    {
        // Selecting the active tab again changes nothing, not even the button passed in.
        if (tab == currentTab)
        {
            return;
        }

        if (currentTab != null)
        {
            currentTab.SetActive(false);
        }

        if (currentButton != null)
        {
            currentButton.normalSprite = "tab_normal";
        }
        
        currentTab = tab;
        currentTab.SetActive(true);
        currentButton = button;
        currentButton.normalSprite = "tab_press";
    }
}
