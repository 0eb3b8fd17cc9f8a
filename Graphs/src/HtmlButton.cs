/*
 * A two-state button seen through the HTML camera, driven by a raycast from the mouse each frame.
 * Pressing over the up object swaps it for the down object. Releasing restores the up object and,
 * if the ray hits the down object, invokes the HtmlViewer method whose name equals this object's
 * name.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class HtmlButton : MonoBehaviour
{
    [SerializeField]
    [Inspect]
    private GameObject _up;

    [SerializeField]
    [Inspect]
    private GameObject _down;

    [Inspect]
    [SerializeField]
    private Camera _htmlCamera;
    
	// Update is called once per frame
	private void Update()
    {
        Ray ray = _htmlCamera.ScreenPointToRay(Input.mousePosition);
        
        RaycastHit hit;
        
        if (Physics.Raycast(ray, out hit))
        {
            if(Input.GetMouseButtonDown(0))
            {
                if(hit.collider.gameObject == _up)
                {
                    _up.SetActive(false);
                    _down.SetActive(true);
                }
            }
            if(Input.GetMouseButtonUp(0))
            {
                _up.SetActive(true);
                _down.SetActive(false);
                if(hit.collider.gameObject == _down)
                {
                    FindObjectOfType<HtmlViewer>().Invoke(gameObject.name, 0f);
                }
            }
        }
    }

}
