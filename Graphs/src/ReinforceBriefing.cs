/*
 * Rebuilds a reinforcement briefing on each enable. It destroys the objects made last time and
 * hides all tiles. Then, for each reinforcement listed by the scene's UnitDisplacement, it loads
 * the unit prefab by name and places it on its previous tile. It shows both the previous and
 * target tiles, adds a delay mark, and adds an arrow toward the target tile for displaced units.
 * Layout and arrow direction both depend on which of the four side arrays holds a tile.
 */
using AdvancedInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AdvancedInspector]
public class ReinforceBriefing : MonoBehaviour
{
    [SerializeField, Inspect]
    private Transform[] _tiles;

    [SerializeField, Inspect]
    private Transform _spriteContainer;

    [SerializeField, Inspect]
    private GameObject _wasDelayedSprite;

    [SerializeField, Inspect]
    private GameObject _isDelayedSprite;

    [SerializeField, Inspect]
    private Transform[] _top;

    [SerializeField, Inspect]
    private Transform[] _left;

    [SerializeField, Inspect]
    private Transform[] _bottom;

    [SerializeField, Inspect]
    private Transform[] _right;

    /// <summary>
    /// Everything created by the last OnEnable, removed at the start of the next one so repeated
    /// enables do not stack copies.
    /// </summary>
    private List<GameObject> objects;

    private void OnEnable()
    {
        UnitDisplacement unitDisplacement = FindObjectOfType<UnitDisplacement>();


        // With no UnitDisplacement in the scene, the previous briefing objects are left in place.
        if (unitDisplacement == null)
            return;

        if (objects == null)
            objects = new List<GameObject>();
        else if (objects.Count > 0)
        {
            foreach (GameObject go in objects)
            {
                // DestroyImmediate rather than Destroy, so old units are already gone from their
                // tiles when PositionChildren counts children below.
                DestroyImmediate(go);
            }

            objects.Clear();
        }


        foreach (Transform t in _tiles)
        {
            t.gameObject.SetActive(false);
        }

        foreach (UnitDisplacement.Reinforce unit in unitDisplacement.briefingReinforcements)
        {
            GameObject unitGo = (GameObject)Instantiate(Resources.Load("Units/" + unit.unitName));
            // Tiles are matched by GameObject name, and the first match is used.
            Transform prevTile = _tiles.FirstOrDefault(obj => obj.name == unit.prevTileName);
            Transform prevTileUnit = prevTile.FindChild("Unit");
            Transform tile = _tiles.FirstOrDefault(obj => obj.name == unit.tileName);
            prevTile.gameObject.SetActive(true);
            tile.gameObject.SetActive(true);


            // Parenting under the previous tile's "Unit" child lets PositionChildren spread this
            // unit alongside any units already placed there.
            unitGo.transform.parent = prevTileUnit;
            unitGo.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
            UIPanel panel = NGUITools.AddMissingComponent<UIPanel>(unitGo);
            panel.sortingOrder = 11;
            PositionChildren(prevTileUnit);

            objects.Add(unitGo);

            // A unit that was delayed shows only the was-delayed mark, even if it is also flagged
            // as delayed now.
            if (unit.wasDelayed)
            {
                GameObject sprite = (GameObject)Instantiate(_wasDelayedSprite);
                sprite.transform.parent = unitGo.transform;
                sprite.transform.localScale = new Vector3(1f, 1f, 1f);
                sprite.transform.localPosition = Vector3.zero;
                sprite.SetActive(true);
                objects.Add(sprite);
            }
            else if (unit.isDelayed)
            {
                GameObject sprite = (GameObject)Instantiate(_isDelayedSprite);
                sprite.transform.parent = unitGo.transform;
                sprite.transform.localScale = new Vector3(1f, 1f, 1f);
                sprite.transform.localPosition = Vector3.zero;
                sprite.SetActive(true);
                objects.Add(sprite);
            }

            if (unit.IsDisplaced)
            {
                objects.Add(GetDisplacedSprite(unitGo.transform, tile));
            }
            // After the marks and the arrow, so they render on the UI layer with the unit.
            ToUI(unitGo);
        }
    }

    /// <summary>
    /// Builds an arrow from the unit toward the target tile's "Unit" child. For Top and Bottom
    /// tiles the gap is measured on x, and for Right tiles on y. The size of the gap picks a Short,
    /// Medium or Long template under the sprite container, which is copied onto the unit and
    /// stretched along that axis. A Left tile, or a tile on no side, gets no arrow, and null is
    /// returned.
    /// </summary>
    private GameObject GetDisplacedSprite(Transform unit, Transform tile)
    {
        Transform tileUnit = tile.FindChild("Unit");

        string side = GetSide(tile);

        GameObject go = null;

        if (side == "Top" || side == "Bottom")
        {
            float distance = unit.position.x - tileUnit.position.x;

            // Gaps up to 0.2 either way use the short arrow, up to 0.4 the medium one, beyond that
            // the long one.
            if (Mathf.Abs(distance) <= 0.2f)
            {
                side = "Short" + side;
            }
            else if (Mathf.Abs(distance) <= 0.4f)
            {
                side = "Medium" + side;
            }
            else
            {
                side = "Long" + side;
            }

            // Short gaps on bottom tiles use the medium bottom template.
            if (side == "ShortBottom")
                side = "MediumBottom";

            go = (GameObject)Instantiate(_spriteContainer.FindChild(side).gameObject);
            go.transform.parent = unit;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = Vector3.zero;

            // The copy is first placed at scale 1, and the offset of its Arrow child is measured;
            // the wanted gap divided by that offset gives the x scale. Example: a gap of 0.3 with
            // a measured offset of 0.5 gives a scale of 0.6, which moves the Arrow to 0.3. A gap
            // of the opposite sign gives a negative scale and mirrors the arrow.
            float currentDistance = unit.position.x - go.transform.FindChild("Arrow").position.x;
            go.transform.localScale = new Vector3(distance / currentDistance, 1f, 1f);

            go.SetActive(true);
        }
        else if (side == "Right")
        {
            float distance = unit.position.y - tileUnit.position.y;

            if (Mathf.Abs(distance) <= 0.2f)
            {
                side = "Short" + side;
            }
            else if (Mathf.Abs(distance) <= 0.4f)
            {
                side = "Medium" + side;
            }
            else
            {
                side = "Long" + side;
            }


            go = (GameObject)Instantiate(_spriteContainer.FindChild(side).gameObject);
            go.transform.parent = unit;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = Vector3.zero;

            // Same stretch as for Top and Bottom tiles, but measured and scaled along y.
            float currentDistance = unit.position.y - go.transform.FindChild("Arrow").position.y;

            go.transform.localScale = new Vector3(1f, distance / currentDistance,1f);

            go.SetActive(true);
        }

        return go;
    }


    /// <summary>
    /// Checks the side arrays in the order Top, Left, Bottom, Right and returns the first one
    /// holding the tile. If none holds it, it logs an error and returns a value that matches no
    /// side.
    /// </summary>
    private string GetSide(Transform tile)
    {
        if (_top.Contains(tile)) return "Top";
        if (_left.Contains(tile)) return "Left";
        if (_bottom.Contains(tile)) return "Bottom";
        if (_right.Contains(tile)) return "Right";

        Debug.LogError("Reinforce Briefing => Side is null");

        return string.Empty;
    }

    /// <summary>
    /// Spaces a tile's children 44 units apart, centred on zero: along x on Top and Bottom tiles,
    /// along y otherwise. Example: 3 children start at -44 and sit at -44, 0, 44. Four children
    /// start at -88 + 22 = -66 and sit at -66, -22, 22, 66.
    /// </summary>
    private void PositionChildren(Transform parent)
    {

        // The parent is a tile's "Unit" child, so its own parent is the tile that the side arrays
        // hold.
        string tileSide = GetSide(parent.parent);
        
        int initialPosition = -44 * (parent.childCount / 2);

        if (parent.childCount % 2 == 0)
            initialPosition += 22;

        
        for (int i = 0; i < parent.childCount; i++)
        {
            if (tileSide == "Top" || tileSide == "Bottom")
            {
                parent.GetChild(i).localPosition = new Vector3(initialPosition + i * 44, 0f, 0f);
            }
            else 
            {
                parent.GetChild(i).localPosition = new Vector3(0f, initialPosition + i * 44, 0f);
            }
        }
    }

    /// <summary>
    /// Puts the object and all its descendants on the "UI" layer and sets sorting order 10 on each
    /// tk2dSprite among them.
    /// </summary>
    private void ToUI(GameObject obj)
    {
        // Includes inactive children, so delay and arrow sprites under the unit render on the UI
        // layer too.
        foreach (Transform child in obj.transform.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = LayerMask.NameToLayer("UI");

            tk2dSprite sprite = child.GetComponent<tk2dSprite>();

            if (sprite != null)
                sprite.SortingOrder = 10;
        }
    }
}
