/*
 * Turns off six of the tutorial menu buttons when the component starts, leaving the main menu
 * button as it was. Only the calendar button can be turned back on, through CalendarEnabled, which
 * TutorialMenu calls.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class TutorialMenuPanel : MonoBehaviour
{
    #region Serializable Variables

    [SerializeField, Inspect]
    private MenuButton _briefingButton;

    [SerializeField, Inspect]
    private MenuButton _settingsButton;

    [SerializeField, Inspect]
    private MenuButton _mainMenuButton;

    [SerializeField, Inspect]
    private MenuButton _calendarButton;

    [SerializeField, Inspect]
    private MenuButton _supplyButton;

    [SerializeField, Inspect]
    private MenuButton _reviewButton;

    [SerializeField, Inspect]
    private MenuButton _resignButton;

    #endregion

    #region Private Methods

    private void Start()
    {
        _settingsButton.isEnabled = false;
        _briefingButton.isEnabled = false;
        _calendarButton.isEnabled = false;
        _supplyButton.isEnabled = false;
        _reviewButton.isEnabled = false;
        _resignButton.isEnabled = false;
    }

    public void CalendarEnabled(bool enabled)
    {
        // A call made before Start runs is undone, because Start disables the calendar button
        // again.
        _calendarButton.isEnabled = enabled;
    }

    #endregion
}
