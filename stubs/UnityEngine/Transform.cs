// Stand-in for Unity's Transform and RectTransform: the hierarchy (parent, ordered children, sibling index,
// enumeration), local/world position, rotation and scale, and the RectTransform's anchors, pivot and size.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		protected Transform() { }

		// the local placement of another transform (Instantiate)
		internal virtual void CopyLocalFrom(Transform src)
		{
			_localPosition = src._localPosition;
			_localRotation = src._localRotation;
			_localScale = src._localScale;
		}

		public Transform parent
		{
			get => _parent;
			set => SetParent(value);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount => _children.Count;

		public Transform GetChild(int index) => _children[index];

		public IEnumerator GetEnumerator()
		{
			// like Unity: walks by index, so children moved away while walking are skipped
			for (int i = 0; i < _children.Count; i++) yield return _children[i];
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			// Unlike Unity, which rejects a parent that is this transform or one of its
			// descendants, any p is accepted here; and no OnTransformParentChanged is sent, only
			// OnTransformChildrenChanged to the old and new parents.
			if (ReferenceEquals(p, _parent)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			Transform old = _parent;
			old?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays)
			{
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = pos;
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive) Lifecycle.Activate(gameObject);
			else if (wasActive && !nowActive) Lifecycle.Deactivate(gameObject);
			if (old != null) old.ChildrenChanged();
			if (p != null) p.ChildrenChanged();
		}

		static float Div(float a, float b) => b == 0 ? a : a / b;

		internal void ChildrenChanged()
		{
			if (!IsNull(gameObject) && gameObject.activeInHierarchy) Messages.SendToAll(gameObject, "OnTransformChildrenChanged");
		}

		/// <summary>
		/// A root transform gives 0 here, while Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : 0;

		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is here, while Unity reorders it among the scene's
			// roots.
			if (_parent == null) return;
			List<Transform> list = _parent._children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
			_parent.ChildrenChanged();
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		// --- space ---

		public virtual Vector3 localPosition
		{
			get => _localPosition;
			set => _localPosition = value;
		}

		public Quaternion localRotation
		{
			get => _localRotation;
			set => _localRotation = value;
		}

		public Vector3 localScale
		{
			get => _localScale;
			set => _localScale = value;
		}

		public Vector3 position
		{
			get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
			set => _localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + _localRotation * Vector3.Scale(localScale, p);
			return _parent != null ? _parent.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = _parent != null ? _parent.InverseTransformPoint(p) : p;
			Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		/// <summary>
		/// Built from lossyScale, so under a rotated, non-uniformly scaled parent this drops the
		/// shear that Unity's matrix keeps.
		/// </summary>
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		Vector2 _anchoredPosition;

		public Vector2 anchorMin { get => _anchorMin; set { _anchorMin = value; DimensionsChanged(); } }
		public Vector2 anchorMax { get => _anchorMax; set { _anchorMax = value; DimensionsChanged(); } }
		public Vector2 pivot { get => _pivot; set { _pivot = value; DimensionsChanged(); } }
		public Vector2 sizeDelta { get => _sizeDelta; set { _sizeDelta = value; DimensionsChanged(); } }
		public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }

		internal override void CopyLocalFrom(Transform src)
		{
			base.CopyLocalFrom(src);
			if (!(src is RectTransform r)) return;
			_anchorMin = r._anchorMin;
			_anchorMax = r._anchorMax;
			_pivot = r._pivot;
			_sizeDelta = r._sizeDelta;
			_anchoredPosition = r._anchoredPosition;
		}

		Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : Vector2.zero;

		// a root Canvas (Screen Space - Overlay) is driven by the screen: the screen's size, centred on the screen,
		// so world units are screen pixels
		bool DrivenByScreen => _parent == null && gameObject != null && gameObject.GetComponent<Canvas>() != null;

		public Rect rect
		{
			get
			{
				Vector2 size = DrivenByScreen
					? new Vector2(Screen.width, Screen.height)
					: Vector2.Scale(ParentSize, _anchorMax - _anchorMin) + _sizeDelta;
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		// where the anchors put the pivot, in the parent's local space, when anchoredPosition is zero
		Vector2 AnchorReference
		{
			get
			{
				if (!(_parent is RectTransform p)) return Vector2.zero;
				Rect pr = p.rect;
				Vector2 a = new Vector2(Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}

		public override Vector3 localPosition
		{
			get
			{
				if (DrivenByScreen) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
				Vector2 p = AnchorReference + _anchoredPosition;
				return new Vector3(p.x, p.y, _localPosition.z);
			}
			set
			{
				_anchoredPosition = (Vector2)value - AnchorReference;
				_localPosition.z = value.z;
			}
		}

		public Vector2 offsetMin
		{
			get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
			set
			{
				Vector2 offset = value - offsetMin;
				_sizeDelta -= offset;
				_anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
				DimensionsChanged();
			}
		}

		public Vector2 offsetMax
		{
			get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
			set
			{
				Vector2 offset = value - offsetMax;
				_sizeDelta += offset;
				_anchoredPosition += Vector2.Scale(offset, _pivot);
				DimensionsChanged();
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 s = _sizeDelta;
			s[i] = size - ParentSize[i] * (_anchorMax[i] - _anchorMin[i]);
			sizeDelta = s;
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}

		void DimensionsChanged()
		{
			if (gameObject != null && gameObject.activeInHierarchy) Messages.SendToAll(gameObject, "OnRectTransformDimensionsChange");
		}
	}
}
