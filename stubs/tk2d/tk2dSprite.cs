// Stand-in for the 2D Toolkit sprite (tk2dSprite): keeps the current sprite's name, id, scale and
// sorting order. There is no sprite collection here: ids are handed out per name on first use,
// shared by all sprites, so an id always maps back to the same name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSprite : MonoBehaviour
{
	static readonly List<string> spriteNames = new List<string>();

	[SerializeField] string _spriteName;
	[SerializeField] Vector3 _scale = new Vector3(1f, 1f, 1f);
	[SerializeField] int _sortingOrder;

	public int spriteId
	{
		get { return string.IsNullOrEmpty(_spriteName) ? -1 : GetSpriteIdByName(_spriteName); }
		set { _spriteName = value >= 0 && value < spriteNames.Count ? spriteNames[value] : null; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { tk2dSpriteDefinition def = new tk2dSpriteDefinition(); def.name = _spriteName; return def; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int SortingOrder
	{
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		int id = spriteNames.IndexOf(name);
		if (id < 0)
		{
			spriteNames.Add(name);
			id = spriteNames.Count - 1;
		}
		return id;
	}

	public void SetSprite(string spriteName)
	{
		_spriteName = spriteName;
	}
}
