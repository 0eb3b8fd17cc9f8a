// Stand-in for the TextMesh Pro text component and its assets (TMPro.TextMeshPro,
// TextMeshProFont, TextContainer): state only, no text is laid out or drawn.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
		public Color faceColor = Color.white;
		public TextMeshProFont font;
		public float fontSize = 36f;
		public int sortingOrder;
		public bool isOrthographic = true;
	}

	public class TextMeshProFont : ScriptableObject
	{
	}

	public class TextContainer : MonoBehaviour
	{
		[SerializeField] Vector2 m_size = new Vector2(20f, 5f);

		public Vector2 size
		{
			get { return m_size; }
			set { m_size = value; }
		}
	}
}
