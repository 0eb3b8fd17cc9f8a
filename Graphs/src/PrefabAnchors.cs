/*
 * Attaches a UI widget to a scene object found by name, using anchor settings chosen by placement
 * from an inspector-configured list. SetAnchors picks the matching entry through GetPlacementInfo
 * and anchors the widget to the target. It then sets each of the four edges from the edge type's
 * fraction, given by GetValue, and the stored value. A null object, no matching entry, a missing
 * target or a missing widget makes it return without changing anything.
 */
using System;
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class PrefabAnchors : MonoBehaviour 
{
    [SerializeField]
    [Inspect]
    private FullAnchor[] _anchors;

    public void SetAnchors(GameObject go, PrefabPlacement placement)
    {
        if (go == null)
        {
            return;
        }

        // Only the first entry with a matching placement is used; later duplicates are ignored.
        FullAnchor placementInfo = GetPlacementInfo(placement);

        if (placementInfo == null)
        {
            return;
        }

        // GameObject.Find returns null for inactive objects, so an inactive target also ends the
        // call below.
        GameObject anchor = GameObject.Find(placementInfo.objectName);
        UIWidget widget = go.GetComponent<UIWidget>();

        if (anchor == null || widget == null)
        {
            return;
        }

        widget.SetAnchor(anchor);
        // For example, an edge typed Right with value 10 is set with fraction 1 and value 10.
        widget.leftAnchor.Set(GetValue(placementInfo.leftAnchor.type), placementInfo.leftAnchor.value);
        widget.rightAnchor.Set(GetValue(placementInfo.rightAnchor.type), placementInfo.rightAnchor.value);
        widget.bottomAnchor.Set(GetValue(placementInfo.bottomAnchor.type), placementInfo.bottomAnchor.value);
        widget.topAnchor.Set(GetValue(placementInfo.topAnchor.type), placementInfo.topAnchor.value);
    }

    private FullAnchor GetPlacementInfo(PrefabPlacement placement)
    {
        if (_anchors == null)
        {
            return null;
        }

        foreach (FullAnchor anchor in _anchors)
        {
            if (anchor.placement == placement)
            {
                return anchor;
            }
        }

        return null;
    }

    /// <summary>
    /// Left and Bottom map to 0, Right and Top to 1, and Center falls through to 0.5.
    /// </summary>
    private float GetValue(Type type)
    {
        if (type == Type.Left || type == Type.Bottom)
        {
            return 0;
        }

        if (type == Type.Right || type == Type.Top)
        {
            return 1;
        }

        return 0.5f;
    }

    [Expandable]
    [Serializable]
    private class Anchor
    {
        [SerializeField]
        [Inspect]
        public float value;

        [SerializeField]
        [Inspect]
        public Type type;
    }

    /// <summary>
    /// Holds one placement's settings: the target object's name plus one anchor per edge.
    /// </summary>
    [Expandable]
    [Serializable]
    private class FullAnchor
    {
        [Inspect]
        [SerializeField]
        public PrefabPlacement placement;

        [SerializeField]
        [Inspect]
        public string objectName;

        [Inspect]
        [SerializeField]
        public Anchor leftAnchor;

        [SerializeField]
        [Inspect]
        public Anchor rightAnchor;

        [Inspect]
        [SerializeField]
        public Anchor bottomAnchor;

        [SerializeField]
        [Inspect]
        public Anchor topAnchor;
    }

    public enum PrefabPlacement
    {
        Top,
        Center,
        Bottom
    }

    private enum Type
    {
        Left,
        Center,
        Right,
        Bottom,
        Top
    }
}
