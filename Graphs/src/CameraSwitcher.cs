/*
 * Chooses which of three camera objects carries the MainCamera tag, so Camera.main resolves to it,
 * and shows or hides the help and history cameras. The main camera object is never toggled here.
 * Switching back to main hides both of the other cameras.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class CameraSwitcher : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    private GameObject _mainCamera;

    [Inspect]
    [SerializeField]
    private GameObject _helpCamera;

    [Inspect]
    [SerializeField]
    private GameObject _historyCamera;

    private GameObject _activeCamera;

    private void Awake()
    {
        _activeCamera = _mainCamera;
    }

    private void Activate(GameObject camera)
    {
        if (_activeCamera != null)
        {
            // The previous camera is untagged first, so only one of these objects carries
            // MainCamera at a time.
            _activeCamera.tag = "Untagged";
        }
        _activeCamera = camera;
        _activeCamera.tag = "MainCamera";
    }

    public void SwitchToHelp()
    {
        Activate(_helpCamera);

        _helpCamera.SetActive(true);
    }

    public void SwitchToHistory()
    {
        Activate(_historyCamera);

        _historyCamera.SetActive(true);
    }

    public void SwitchToMain()
    {
        Activate(_mainCamera);

        _helpCamera.SetActive(false);
        _historyCamera.SetActive(false);
    }
}
