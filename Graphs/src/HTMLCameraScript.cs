/*
 * Orthographic camera size scales with screen height: 768 pixels gives 5.
 */
using UnityEngine;

public class HTMLCameraScript : MonoBehaviour {

    void Awake() {
		GetComponent<Camera>().orthographicSize = Screen.height * 5f / 768f;
    }
}
