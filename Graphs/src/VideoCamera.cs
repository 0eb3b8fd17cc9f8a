/*
 * Sets this object's camera to a 4:3 aspect ratio when it wakes.
 */
using UnityEngine;

public class VideoCamera : MonoBehaviour
{
	void Awake()
    {
        this.camera.aspect = 1.3333334f;
	}
}
