/*
 * Shows a fading on-screen status message for online requests, with text localized through
 * LanguageManager. Each public message method sets the text, tweens sprite and text alpha up to
 * full, and resets the timers and the fading flag. Update then either animates waiting dots while
 * the "Please wait" text is shown, or times how long any other message has been fully visible and
 * fades it out. Awake must run before Response, because error codes become text through the asset
 * it loads.
 */
using UnityEngine;

[AdvancedInspector.AdvancedInspector]
public class MultiplayerFeedback : MonoBehaviour
{
    private MultiplayerErrors _mpErrors = null;

    [AdvancedInspector.Inspect]
    [SerializeField]
    private UISprite _feedbackSprite = null;
    [AdvancedInspector.Inspect]
    [SerializeField]
    private TMPro.TextMeshPro _feedbackText = null;

    /// <summary>
    /// Seconds the current non-waiting message has spent at full alpha; reaching 2 starts the
    /// fade-out.
    /// </summary>
    private float _time = 0.0f;
    /// <summary>
    /// _dotTime paces the dot animation and _waitingTime counts toward the 40 second timeout; both
    /// advance only while the waiting text is shown.
    /// </summary>
    private float _dotTime = 0.0f;
    private float _waitingTime = 0.0f;
    /// <summary>
    /// Set once the fade-out starts; Update does nothing until a message method clears it.
    /// </summary>
    private bool _fading = false;

    void Awake()
    {
        _mpErrors = Resources.Load("Multiplayer/OnlineErrors") as MultiplayerErrors;
    }

    public void LanguageChanged()
    {
        _feedbackText.text = LanguageManager.Instance.GetTextForId("Please restart the game to apply changes.");
        // Fade-in time shrinks as opacity rises: alpha 0 gives 0.5 s and alpha 0.6 gives 0.2 s, so
        // an already visible panel brightens quickly.
        TweenAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f);
        TweenTextAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f, -1);
        _time = _dotTime = _waitingTime = 0.0f;
        _fading = false;
    }

    public void WinnerByTimeout(string winner)
    {
        _feedbackText.text = LanguageManager.Instance.GetTextForId("Game finished by timeout. Winner: ") + winner;
        TweenAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f);
        TweenTextAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f, -1);
        _time = _dotTime = _waitingTime = 0.0f;
        _fading = false;
    }

    public void RequestSent(string request)
    {
        // Existing waiting text is kept as it is, so repeated requests don't restart the dot
        // animation.
        if (!_feedbackText.text.StartsWith(LanguageManager.Instance.GetTextForId("Please wait")))
        {
            _feedbackText.text = LanguageManager.Instance.GetTextForId("Please wait");
        }
        TweenAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f);
        TweenTextAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f, -1);
        _time = _dotTime = _waitingTime = 0.0f;
        _fading = false;
    }

    public void Response(int errorCode)
    {
        _feedbackText.text = LanguageManager.Instance.GetTextForId(_mpErrors.GetError(errorCode));
        TweenAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f);
        TweenTextAlpha.Begin(_feedbackSprite.gameObject,
                        ((1.0f - _feedbackSprite.alpha) / 2.0f), 1.0f, -1);
        _time = _dotTime = _waitingTime = 0.0f;
        _fading = false;
    }

    public bool IsPlaying()
    {
        // True during fade-in, display and fade-out alike; only a fully transparent sprite counts
        // as idle.
        return _feedbackSprite.alpha != 0.0f;
    }

    void Update()
    {
        if (_fading)
        {
            return;
        }
        if (_feedbackText.text.StartsWith(LanguageManager.Instance.GetTextForId("Please wait")))
        {
            _dotTime += Time.deltaTime;
            if (_dotTime >= 0.5f)
            {
                // Cycles every 0.5 s: base text, then one, two and three dots, then back to the
                // base text.
                if (_feedbackText.text.EndsWith("..."))
                {
                    _feedbackText.text = LanguageManager.Instance.GetTextForId("Please wait");
                }
                else
                {
                    _feedbackText.text += ".";
                }
                _dotTime = 0.0f;
            }
            _waitingTime += Time.deltaTime;

            // After 40 s the text no longer starts with the waiting text, so the next frame takes
            // the fade-out branch.
            if (_waitingTime >= 40.0f)
            {
                _feedbackText.text = LanguageManager.Instance.GetTextForId("Request timed out.");
            }
        }
        else
        {
            _waitingTime = 0.0f;
            _dotTime = 0.0f;
            // The clock starts only once the fade-in tween has reached exactly full alpha.
            if (_feedbackSprite.alpha == 1.0f)
            {
                _time += Time.deltaTime;
            }
            if (_time >= 2.0f && _fading == false)
            {
                _fading = true;
                TweenAlpha.Begin(_feedbackSprite.gameObject, 0.5f, 0.0f);
                TweenTextAlpha.Begin(_feedbackSprite.gameObject, 0.5f, 0.0f, -1);
            }
        }
    }
}
