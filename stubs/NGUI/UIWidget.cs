// Stand-in for the NGUI UI kit's widgets (UIWidget, UISprite, UILabel) and their assets
// (UIAtlas, UISpriteData, UIFont): they keep their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public UIFont bitmapFont;
}

[System.Serializable]
public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UIFont : MonoBehaviour
{
}
