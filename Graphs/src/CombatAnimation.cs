/*
 * On wake, raises a sibling UISpriteAnimation from exactly 12 to 30 frames per second; any other
 * rate is left as it is.
 */
using UnityEngine;

public class CombatAnimation : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 
	{
        UISpriteAnimation anim = GetComponent<UISpriteAnimation>();
        if (anim == null)
        {
            return;
        }
        if (anim.framesPerSecond == 12)
        {
            anim.framesPerSecond = 30;
        }
	}
}
