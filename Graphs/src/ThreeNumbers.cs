/*
 * Shows a number between its predecessor and its successor in three child labels, which Awake
 * looks up once by name.
 */
using UnityEngine;

public class ThreeNumbers : MonoBehaviour
{
    TMPro.TextMeshPro _left;
    TMPro.TextMeshPro _center;
    TMPro.TextMeshPro _right;
    
    void Awake()
    {
        _left = transform.FindChild("Left").GetComponent<TMPro.TextMeshPro>();
        _center = transform.FindChild("Center").GetComponent<TMPro.TextMeshPro>();
        _right = transform.FindChild("Right").GetComponent<TMPro.TextMeshPro>();
    }

    public void SetNumber(int value)
    {
        // For example, SetNumber(18) writes 17, 18 and 19.
        _left.text = (value - 1).ToString();
        _center.text = value.ToString();
        _right.text = (value + 1).ToString();
    }
}
