/*
 * Draws a single-triangle tail from a preview panel to its target tile. Awake builds the mesh and
 * moves the object under the scene's "Tail Container" at the origin. Each LateUpdate takes the
 * four corners of the small or big rectangle, depending on which preview is active, maps them
 * through the tutorial or menu manager, and picks two of them as the triangle's base with the
 * tile's world position as the tip.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class CombatTail : MonoBehaviour 
{
	public Tile target;

	Mesh _tailMesh;

	[Inspect][SerializeField]
	GameObject _smallPreview;
	[Inspect][SerializeField]
	GameObject _bigPreview;

	[Inspect][SerializeField]
    Transform[] _smallRectangle;
	[Inspect][SerializeField]
	Transform[] _bigRectangle;

	// Use this for initialization
	void Awake () 
	{
		_tailMesh = new Mesh();
        // Placeholder triangle; LateUpdate replaces the vertices each frame while the triangle
        // indices stay 0, 1, 2.
        _tailMesh.vertices = new Vector3[] { 
                                            new Vector3(-100, 0, -200), 
                                            new Vector3 (100, 0, -200), 
                                            new Vector3(200, 500, -200)
                                            };
		_tailMesh.uv = new Vector2[]{new Vector2(0,0),new Vector2(0,0),new Vector2(0,0)};
		_tailMesh.triangles = new int[]{0, 1, 2};
		_tailMesh.RecalculateNormals();
		
		GetComponent<MeshFilter>().mesh = _tailMesh;
		transform.parent = GameObject.Find("Tail Container").transform;
		transform.position = Vector3.zero;
		transform.localScale = new Vector3(1, 1, 1);
	}

	bool _tutorial;
	// Use this for initialization
	void Start () 
	{
		// Read once at start, so a later mode change is not seen.
		_tutorial = (PlayerPrefs.GetString("GameMode") == "Tutorial");
	}

	void LateUpdate()
	{
		// With no target, the mesh keeps its last shape.
		if (target == null)
			return;

        Transform[] rect = _smallRectangle;
        if (_bigPreview.activeSelf)
            rect = _bigRectangle;

        Vector3[] v = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
			if (_tutorial)
			{
				v[i] = TutorialManager.Instance.UITailPoint(rect[i].transform.position);
			}
			else
			{
                	v[i] = MenuManager.Instance.UITailPoint(rect[i].transform.position);
			}
        }
        Vector3[] finalP = new Vector3[3];
        finalP[2] = target.WorldPosition;
        // The comparisons treat v[0] to v[3] as top-left, top-right, bottom-right and bottom-left.
        // A tip above or below picks the near horizontal edge, a tip to the side picks the near
        // vertical edge, and a tip in a corner region picks a diagonal pair. A tip inside the
        // rectangle leaves both base points at Vector3.zero.
        if (finalP[2].x >= v[0].x && finalP[2].x <= v[1].x)
        //vertical
        {
            if (finalP[2].y >= v[2].y && finalP[2].y <= v[1].y)
            {
                //inside, it wont be an issue
            }
            else if (finalP[2].y > v[0].y)
            {
                finalP[0] = v[0];
                finalP[1] = v[1];
            }
            else
            {
                finalP[0] =  v[3];
                finalP[1] =  v[2];
            }
        }
        else if (finalP[2].x < v[0].x)
        //horizontal
        {
            if (finalP[2].y >= v[2].y && finalP[2].y <= v[1].y)
            {
                finalP[0] = v[0];
                finalP[1] = v[3];
            }
            else if (finalP[2].y > v[0].y)
            {
                finalP[0] = v[1];
                finalP[1] =  v[3];
            }
            else
            {
                finalP[0] = v[0];
                finalP[1] = v[2];
            }
        }
        else
        {
            if (finalP[2].y >= v[2].y && finalP[2].y <= v[1].y)
            {
                finalP[0] = v[1];
                finalP[1] = v[2];
            }
            else if (finalP[2].y > v[0].y)
            {
                finalP[0] =v[0];
                finalP[1] = v[2];
            }
            else
            {
                finalP[0] = v[1];
                finalP[1] = v[3];
            }
        }
        // All three points share z -200, matching the mesh's initial depth.
        finalP[0].z = finalP[1].z = finalP[2].z = -200;
		_tailMesh.vertices = finalP;
	}
}
