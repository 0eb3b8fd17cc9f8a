// Stand-in for the Vectrosity line kit (Vectrosity.VectorLine, LineType, Joins): a line keeps its
// name, points, material and colour; MakeSpline fills the points with a curve through the
// given ones. Nothing is drawn: Draw3D does nothing.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }

	public enum Joins { None, Weld }

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Material material;
		public LineType lineType;
		public Joins joins = Joins.None;
		public bool continuousTexture;
		public bool active = true;
		public Color color = Color.white;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.name = name;
			this.points3 = points;
			this.material = material;
			this.lineType = lineType;
		}

		/// <summary>Fills points3[0..segments] with a Catmull-Rom curve passing through the given
		/// points (closed when loop is set).</summary>
		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
		{
			int count = splinePoints.Length;
			if (count == 0 || segments < 1 || points3 == null) return;
			int spans = loop ? count : count - 1;
			for (int i = 0; i <= segments && i < points3.Length; i++)
			{
				if (spans < 1)
				{
					points3[i] = splinePoints[0];
					continue;
				}
				float t = (float)i * spans / segments;
				int span = Mathf.Min((int)t, spans - 1);
				float u = t - span;
				Vector3 p0 = SplinePoint(splinePoints, span - 1, loop);
				Vector3 p1 = SplinePoint(splinePoints, span, loop);
				Vector3 p2 = SplinePoint(splinePoints, span + 1, loop);
				Vector3 p3 = SplinePoint(splinePoints, span + 2, loop);
				float u2 = u * u;
				float u3 = u2 * u;
				points3[i] = 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
			}
		}

		static Vector3 SplinePoint(Vector3[] points, int index, bool loop)
		{
			int count = points.Length;
			if (loop) return points[((index % count) + count) % count];
			return points[Mathf.Clamp(index, 0, count - 1)];
		}

		public void Draw3D()
		{
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null) line.active = false;
			line = null;
		}
	}
}
