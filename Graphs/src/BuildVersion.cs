/*
 * On start, shows the localised "Build Version" label and SerialChecker.buildVersion on this
 * object's TextMeshPro.
 */
using UnityEngine;
using TMPro;
using System;
using AdvancedInspector;

[AdvancedInspector]
public class BuildVersion : MonoBehaviour {

    TextMeshPro _versionNumber;

    void Start() {
        _versionNumber = GetComponent<TextMeshPro>();
        _versionNumber.text = LanguageManager.Instance.GetTextForId("Build Version") + ": " + SerialChecker.buildVersion;
    }
}
