/*
 * Singleton that turns mouse and keyboard input into game actions each frame. Outside the
 * tutorial, Update stops while the AI is active. Otherwise it handles keyboard shortcuts, ignores
 * left-button input over the UI, then tracks drags. A drag totalling more than one world unit pans
 * the main camera and suppresses the click; otherwise a left release is passed to the StateStack.
 * The InputEnabled setter can refuse a request to enable input.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; a later instance logs an error and leaves the first in place.
    /// </summary>
    private static InputManager _instance;
    bool _isSwipe;
    /// <summary>
    /// Sum of per-frame drag distances in world units since the press. Once it passes 1, the
    /// gesture counts as a swipe.
    /// </summary>
    float _totalSwipeOffset;
    Vector3 _lastMousePos;
    
    [Inspect]
    [SerializeField]
    private Camera guiCamera;
 
    private bool _inputEnabled = true;
    
    
    public static InputManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool InputEnabled
    {
        get
        {
            return _inputEnabled;
        }
        set
        {
            // Outside the tutorial, a replay, shown menu UI or game over forces false whatever
            // value is passed. An active AI forces false in every mode. Setting true is only a
            // request, and a refused request is not retried later.
            if(PlayerPrefs.GetString("GameMode") != "Tutorial")
            {
                if (GameManager.Instance.HasReplay || MenuManager.Instance.UIShown || GameManager.Instance.GameOver)
                {
                    _inputEnabled = false;
                    return;
                }
            }

            if(AIManager.Instance != null && AIManager.Instance.IsActive)
            {
                _inputEnabled = false;
                return;
            }
            
            _inputEnabled = value;
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            Debug.LogError(name + ": error: already initialized");
            return;
        }
        _instance = this;
    }

    private void KeyboardShortcuts()
    {
        if(PlayerPrefs.GetString("GameMode") == "Tutorial")
            return;
        
        // Cancel hides the menu UI even while input is disabled, because this check comes before
        // the _inputEnabled test.
        if(MenuManager.Instance.UIShown && Input.GetButtonUp("Cancel"))
        {
            MenuManager.Instance.HideUI();
        }

        if (!_inputEnabled)
            return;
        
        // Cancel or a right-button release undoes, and Space commits, only while input is enabled.
        if(Input.GetButtonUp("Cancel") || Input.GetMouseButtonUp(1))
        {
            MenuManager.Instance.Undo();
        }
        if(Input.GetButtonUp("Space"))
        {
            MenuManager.Instance.Commit();
        }
    }

    void Update()
    {
        if(PlayerPrefs.GetString("GameMode") != "Tutorial")
        {
            if(AIManager.Instance.IsActive)
                return;
        }
        
        KeyboardShortcuts();
        
        if (!_inputEnabled)
            return;

        // Any left-button activity over the UI skips swipe tracking and click handling for that
        // frame.
        if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            if(UICamera.isOverUI)
            {
                return;
            }
        }
        
        UpdateSwipeEvent();

        // A drag that became a swipe is not treated as a click on release, because _isSwipe stays
        // true until the next press.
        if (_isSwipe)
        {
            return;
        }
        
        if(Input.GetMouseButtonUp(0))
        {
            SingletonComponent<StateStack>.Instance.HandleClick(Input.mousePosition);
        }
    }

    void UpdateSwipeEvent()
    {
        if(Input.GetMouseButtonDown(0))
        {
            _isSwipe = false;
            _totalSwipeOffset = 0f;
            // The screen point is projected at the near clip plane offset by this object's z, so
            // successive points are comparable in world units.
            _lastMousePos = Camera.main.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                transform.position.z + Camera.main.nearClipPlane));
        }
        if(Input.GetMouseButton(0))
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                transform.position.z + Camera.main.nearClipPlane));
            
            // Delta from the previous frame's point. For example, moves of 0.6 and then 0.5 units
            // total 1.1, so panning starts on the second frame and moves the camera by 0.5 only.
            Vector3 mouseDistance = _lastMousePos - mousePos;
            
            _totalSwipeOffset += mouseDistance.magnitude;
            if(_totalSwipeOffset > 1f)
            {
                _isSwipe = true;
                Camera.main.transform.position += mouseDistance;
            }
            
            // The point is recomputed after the camera has moved, so the next delta is measured
            // from the new camera position.
            _lastMousePos = Camera.main.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                transform.position.z + Camera.main.nearClipPlane));
        }
        
        // Called on every frame that reaches swipe handling, whether or not a drag happened.
        CameraScript.Instance.CheckMargins();
    }
    
}
