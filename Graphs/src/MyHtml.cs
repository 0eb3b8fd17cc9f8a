/*
 * On start, loads a fixed strategic HTML page from the streaming assets folder into the web view
 * and gives the view focus.
 */
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;

public class MyHtml : MonoBehaviour
{
    [SerializeField]
    private WebUIComponent _webUI;

    private void Start()
    {
        _webUI.Source = (Application.dataPath + "/StreamingAssets/HTML/strategic/strategic.html").ToUri();
        _webUI.Focus();
    }
}
