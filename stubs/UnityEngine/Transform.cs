// Stand-in for the game engine's scripting API (UnityEngine): Transform (hierarchy and placement).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentRef) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActivationChanged(gameObject, was);
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentRef != null) t = t.parentRef;
				return t;
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// A name finds a direct child; a path ("a/b/c") walks down the hierarchy. Inactive children are found too.
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return parentRef == null ? _localPosition : parentRef.TransformPoint(_localPosition); }
			set { _localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentRef == null ? _localRotation : parentRef.rotation * _localRotation; }
			set { _localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}
		/// <summary>
		/// The parents' scales are multiplied component by component, ignoring any rotation between
		/// them; Unity takes lossyScale from the world matrix, so the two differ under a rotated
		/// parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return parentRef == null ? _localScale : Vector3.Scale(parentRef.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
		}
	}
}
