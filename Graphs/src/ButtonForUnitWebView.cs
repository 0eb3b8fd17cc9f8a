/*
 * Draws a 75-pixel "Close" button in the top-right screen corner with immediate-mode GUI. Pressing
 * it disables this component, which stops the drawing, and then invokes the optional callback.
 */
using UnityEngine;

public class ButtonForUnitWebView : MonoBehaviour
{
    public Texture buttonTexture;
    public GUISkin skin;

    public System.Action callback;

    void OnGUI()
    {
        GUI.skin = skin;
       
        
        if (GUI.Button(new Rect(Screen.width - 75, 0, 75, 75), "Close"))
        {
            this.enabled = false;
            
            if(callback != null)
                  callback();
            
        }

    }

}
