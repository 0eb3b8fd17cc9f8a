/*
 * Passes an enabled flag to one serialized MenuButton so tutorial steps can lock or unlock the
 * commit control.
 */
using UnityEngine;
using System;
using AdvancedInspector;

[AdvancedInspector]
public class TutorialCommit : MonoBehaviour
{
    #region Serializable Variables

    [Inspect, SerializeField]
    private MenuButton _button;

    #endregion

    #region Private Methods

    public void CommitEnabled(bool enabled)
    {
        _button.isEnabled = enabled;
    }

    #endregion
}
