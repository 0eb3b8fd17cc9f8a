/*
 * Every frame, enables or disables the undo button as UndoPanel.ButtonIsEnabled reports.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class UndoButtonIphone : MonoBehaviour
{
    [SerializeField, Inspect] UIButton _undoButton;
    
	void Update ()
    {
        _undoButton.isEnabled = UndoPanel.ButtonIsEnabled();
	}
}
