// Stand-in for Unity's Transform and RectTransform: a hierarchy with local position/rotation/scale,
// world values composed through the parents (world = parent ∘ local). RectTransform keeps its fields plainly.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t._parent != null)
					t = t._parent;
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = _gameObject.activeInHierarchy;
			if (_parent != null)
				_parent._children.Remove(this);
			_parent = p;
			if (p != null)
				p._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p != null ? p.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActiveChanged(_gameObject, wasActive);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				t = t._children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		/// <summary>
		/// offsetMin and offsetMax are plain fields here, not tied to sizeDelta and
		/// anchoredPosition as Unity's offset properties are.
		/// </summary>
		public Vector2 offsetMin;
		public Vector2 offsetMax;

		/// <summary>
		/// anchoredPosition is plain localPosition in this stub; in Unity it is measured from the
		/// anchor reference point, so the two differ once anchors or the parent's pivot are off
		/// centre.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// rect comes from sizeDelta and pivot alone; Unity adds the parent's size times (anchorMax
		/// - anchorMin), so stretched anchors give a bigger rect there.
		/// </summary>
		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y));
			fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height));
			fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height));
			fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y));
		}
	}
}
