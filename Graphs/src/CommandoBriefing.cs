/*
 * Runs each time the object is enabled. If the game manager holds a non-empty selected commando
 * string, it swaps the unselected visual for the selected one and builds a localized sentence
 * around that string. With an empty string, the objects and the text are left as they were.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class CommandoBriefing : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    private GameObject _commandoUnselected;

    [Inspect]
    [SerializeField]
    private GameObject _commandoSelected;
    
    [Inspect]
    [SerializeField]
    private TMPro.TextMeshPro _commandoText;
    
    void OnEnable()
    {
        if(GameManager.Instance.selectedCommandoString != string.Empty)
        {
            _commandoUnselected.SetActive(false);
            _commandoSelected.SetActive(true);
            
            _commandoText.text = LanguageManager.Instance.GetTextForId("Axis commandos disrupted") + " ";
            _commandoText.text += GameManager.Instance.selectedCommandoString + " ";
            _commandoText.text += LanguageManager.Instance.GetTextForId("in pre-dawn operations");
        }
    }
}
