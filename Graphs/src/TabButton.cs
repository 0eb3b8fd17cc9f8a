/*
 * Tab button that plays the commit sound on click. Every frame it colors its "Label" child's text
 * black while its normal sprite is "tab_press" and white otherwise.
 */
using UnityEngine;

[AdvancedInspector.AdvancedInspectorAttribute]
public class TabButton : UIButton 
{
    TMPro.TextMeshPro label;

    void Awake()
	{
        Transform textT = transform.FindChild("Label");
        if (textT == null) { Debug.LogError("Label is null"); return; }
        label = textT.GetComponent<TMPro.TextMeshPro>();
    }

	protected override void OnClick()
    {
        base.OnClick();

        if (SoundManager.Instance != null)
        {
           SoundManager.Instance.PlayEffect(SoundManager.SoundType.CommitButton);
        }
	}

	private void Update()
	{
        label.faceColor = (normalSprite == "tab_press") ? Color.black : Color.white;
    }
}
