/*
 * Shows local HTML help and history pages in Awesomium web views. From the main menu it enables
 * the HTML camera and slides the MainMenu object away; in game it switches cameras through
 * CameraSwitcher. GetPath builds each page path from the streaming assets HTML folder, a language
 * folder and the relative page. Show and hide methods come in pairs that toggle the same objects,
 * so each hide undoes its matching show.
 */
using AdvancedInspector;
using Awesomium.Core;
using Awesomium.Unity;
using UnityEngine;

[AdvancedInspector]
public class HtmlViewer : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    private WebUIComponent _webUI;

    [SerializeField]
    [Inspect]
    private WebUIComponent _secondWebUI;

    [Inspect]
    [SerializeField]
    private Camera _htmlCamera;

    /// <summary>
    /// These page paths are relative to the language folder that GetPath inserts.
    /// </summary>
    private string _historyURL = "History/strategic.html";
    private string _helpURL = "Help/rules_summary.html";
    private string _helpURLIphone = "iphone-Help/rules_summary.html";

    private void Awake() {
    }

    public void MainMenuShowHistory()
    {
        _htmlCamera.gameObject.SetActive(true);
        // The child named MainMenuHideHistory is shown here and hidden again by
        // MainMenuHideHistory.
        _htmlCamera.transform.FindChild("MainMenuHideHistory").gameObject.SetActive(true);

        var mainMenu = GameObject.Find("MainMenu");
        if (mainMenu != null)
        {
            // The menu moves 1500 units up over 0.25 s, out of the view; the hide methods tween it
            // back to the origin.
            TweenPosition.Begin(mainMenu, 0.25f, new Vector3(0, 1500, 0));
        }
        _webUI.Source = GetPath(_historyURL).ToUri();
        _webUI.Focus();
    }

    public void MainMenuHideHistory()
    {
        _htmlCamera.gameObject.SetActive(false);
        _htmlCamera.transform.FindChild("MainMenuHideHistory").gameObject.SetActive(false);

        var mainMenu = GameObject.Find("MainMenu");
        if (mainMenu != null)
        {
            TweenPosition.Begin(mainMenu, 0.25f, new Vector3(0, 0, 0));
        }
    }

    public void MainMenuShowHelp()
    {
        _htmlCamera.gameObject.SetActive(true);
        _htmlCamera.transform.FindChild("MainMenuHideHelp").gameObject.SetActive(true);

        var mainMenu = GameObject.Find("MainMenu");
        if (mainMenu != null)
        {
            TweenPosition.Begin(mainMenu, 0.25f, new Vector3(0, 1500, 0));
        }
        _webUI.Source = GetPath(_helpURL).ToUri();
        _webUI.Focus();
    }

    public void MainMenuHideHelp()
    {
        _htmlCamera.gameObject.SetActive(false);
        _htmlCamera.transform.FindChild("MainMenuHideHelp").gameObject.SetActive(false);

        var mainMenu = GameObject.Find("MainMenu");
        if (mainMenu != null)
        {
            TweenPosition.Begin(mainMenu, 0.25f, new Vector3(0, 0, 0));
        }
    }

    public void GameShowHelp()
    {
        // Input is turned off while help is shown. When GameHideHelp later requests it back, the
        // InputManager setter can still keep it off during a replay, shown UI, game over or active
        // AI.
        if (InputManager.Instance != null)
        {
            InputManager.Instance.InputEnabled = false;
        }
        FindObjectOfType<CameraSwitcher>().SwitchToHelp();
        _webUI.Source = GetPath(_helpURL).ToUri();
        _webUI.Focus();
    }

    public void GameHideHelp()
    {
        FindObjectOfType<CameraSwitcher>().SwitchToMain();
        if (InputManager.Instance != null)
        {
            InputManager.Instance.InputEnabled = true;
        }
    }

    public void GameShowHistory(int day)
    {
        // History opens in the second web view. For day 17 it loads History/17dec1.html under the
        // language folder.
        FindObjectOfType<CameraSwitcher>().SwitchToHistory();
        _secondWebUI.Source = GetPath("History/" + day + "dec1.html").ToUri();
        _secondWebUI.Focus();
    }

    public void GameHideHistory()
    {
        FindObjectOfType<CameraSwitcher>().SwitchToMain();
    }

    #region Manual
    public void IOS_CartsTables()
    {
    }

    public void IOS_DesignGuide()
    {
    }
    public void IOS_GameplayTips()
    {
    }
    public void IOS_InterfaceHints()
    {
    }
    public void IOS_Rules()
    {
    }
    public void IOS_StrategyGuide()
    {
    }
    #endregion

    #region Paths
    public static string GetPath(string url)
    {
        // With Language set to Spanish this gives dataPath + "/StreamingAssets/HTML/es.lproj/" +
        // url, because GetResolutionPath adds nothing.
        var path = Application.dataPath + "/StreamingAssets/HTML/"
            + GetLanguagePath() + "/"
            + GetResolutionPath() 
            + url;

        Debug.LogError(path);

        return path;
    }

    public static string GetLanguagePath()
    {
        // Reads the Language preference with English as the default; any language not listed also
        // maps to the English folder.
        switch (UserPrefs.GetString("Language", "English"))
        {
            case "English":
                return "en.lproj";
            case "Spanish":
                return "es.lproj";
            case "Japanese":
                return "ja.lproj";
            default:
                return "en.lproj";
        }
    }

    public static string GetResolutionPath()
    {
        return string.Empty;
    }

    #endregion
}
