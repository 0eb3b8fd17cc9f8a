/*
 * Draws a speech-bubble tail as a single triangle from a tutorial box to a target. Awake builds
 * the mesh and moves the object under "Tail Container" at the world origin. Each LateUpdate then
 * rewrites all three vertices: two box corners chosen by where the target lies, and the target
 * point itself. The target is the commit point when _target is "Commit", otherwise the point of
 * the tile with that name.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class TutorialTail : MonoBehaviour
{
    #region RunTime Variables

    private Mesh _tailMesh;

    #endregion

    #region Serializable Variables

    [SerializeField, Inspect]
    private Transform _upperLeft;

    [SerializeField, Inspect]
    private Transform _upperRight;
    
    [SerializeField, Inspect]
    private Transform _lowerLeft;
    
    [SerializeField, Inspect]
    private Transform _lowerRight;

    [Inspect, SerializeField]
    private string _target;

    #endregion

    #region Private Methods

    void Awake()
    {
        _tailMesh = new Mesh();
        var vertices = new Vector3[3];
        vertices[0] = new Vector3(-100, 0, -200);
        vertices[1] = new Vector3(100, 0, -200);
        vertices[2] = new Vector3(200, 500, -200);
        _tailMesh.vertices = vertices;
        _tailMesh.uv = new Vector2[3];
        _tailMesh.uv[0] = new Vector2(0, 0);
        _tailMesh.uv[1] = new Vector2(0, 0);
        _tailMesh.uv[2] = new Vector2(0, 0);
        // The triangle indices stay 0, 1, 2 for good; LateUpdate only replaces the vertices.
        _tailMesh.triangles = new int[] {0, 1, 2};
        _tailMesh.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = _tailMesh;
        // Needs an active object named "Tail Container" in the scene when Awake runs.
        transform.parent = GameObject.Find("Tail Container").transform;
        transform.position = Vector3.zero;
        transform.localScale = new Vector3(1,1,1);
    }

    void LateUpdate()
    {
        // Corners go clockwise: upper-left, upper-right, lower-right, lower-left.
        var points = new Vector3[4];
        points[0] = TutorialManager.Instance.UITailPoint(_upperLeft.position);
        points[1] = TutorialManager.Instance.UITailPoint(_upperRight.position);
        points[2] = TutorialManager.Instance.UITailPoint(_lowerRight.position);
        points[3] = TutorialManager.Instance.UITailPoint(_lowerLeft.position);

        var stems = new Vector3[3];
        if (_target == "Commit")
        {
            stems[2] = TutorialManager.Instance.CommitPoint();
        }
        else
        {
            stems[2] = TutorialManager.Instance.TilePoint(_target);
        }

        // Example: corners spanning x 0 to 100 with the top at y 50 and a target at (50, 80) fall
        // in this branch and use the top edge, points[0] and points[1].
        if (stems[2].x >= points[0].x && stems[2].x <= points[1].x)
        {
            if (stems[2].y > points[0].y)
            {
                stems[0] = points[0];
                stems[1] = points[1];
            }
            else
            {
                stems[0] = points[3];
                stems[1] = points[2];
            }
        }
        else if (stems[2].x < points[0].x)
        {
            // Left of the box, the base is a diagonal pair of corners so the tail stays wide
            // toward the target; the right-hand branch uses the other diagonals.
            if (stems[2].y > points[0].y)
            {
                stems[0] = points[1];
                stems[1] = points[3];
            }
            else
            {
                stems[0] = points[0];
                stems[1] = points[2];
            }
        }
        else
        {
            if (stems[2].y > points[0].y)
            {
                stems[0] = points[0];
                stems[1] = points[2];
            }
            else
            {
                stems[0] = points[1];
                stems[1] = points[3];
            }
        }
		// All three vertices are put at the z depth of -200 that Awake used.
		stems[0].z = stems[1].z = stems[2].z = -200;
		_tailMesh.vertices = stems;
    }

    #endregion
}
