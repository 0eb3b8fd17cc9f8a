/*
 * Each frame, recolors a UI button's sprites to match the current player's team, and on alternate
 * touches slides a commit panel between two heights by tweening its local y position.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class CommitButtonIphone : MonoBehaviour
{
  private UIButton _button;
  /// <summary>
  /// Only the parity matters: odd counts show the panel, even counts hide it.
  /// </summary>
  private int _touches;

  [SerializeField, Inspect]
  private GameObject _commitPanel;

  private void Awake()
  {
    _button = GetComponent<UIButton>();
  }

  private void Update()
  {
    var normal = "button_small_blue_UP_@2x";
    var pressed = "button_small_blue_DOWN_@2x";

    if (Players.Instance.CurrentPlayer.Team == Team.Allied)
    {
      normal = "button_small_green_UP_@2x";
      pressed = "button_small_green_DOWN_@2x";
    }

    // Both sprites are swapped together, so comparing only the normal sprite avoids rewriting them
    // every frame.
    if (_button.normalSprite != normal)
    {
      _button.normalSprite = normal;
      _button.pressedSprite = pressed;
    }
  }

  public void Touched()
  {
    _touches++;

    ShowCommit(_touches % 2 == 1);
  }

  private void ShowCommit(Boolean show)
  {
    if (show)
    {
      // Keeps the panel's current x and tweens y to 345 over 0.25 seconds.
      TweenPosition.Begin(
        _commitPanel, 0.25f, new Vector3(_commitPanel.transform.localPosition.x, 345f));
    }
    else
    {
      TweenPosition.Begin(
        _commitPanel, 0.25f, new Vector3(_commitPanel.transform.localPosition.x, 500f));
    }
  }
}
