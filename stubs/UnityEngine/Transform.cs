// Stand-in for Unity's Transform: the hierarchy and the local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			List<Component> before = Host.Subtree(gameObject, true).FindAll(c => c.gameObject.activeInHierarchy);
			if (_parent != null) { _parent.children.Remove(this); }
			_parent = newParent;
			if (_parent != null) { _parent.children.Add(this); }
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
			}
			Host.ActivationChanged(gameObject, before);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Transform Find(string path) { return Host.FindBelow(this, path); }

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			// Multiplies the scales axis by axis and ignores rotations; Unity derives lossyScale
			// from the whole world matrix, so the two differ under rotated, unevenly scaled
			// parents.
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localRotation * Vector3.Scale(point, localScale) + localPosition;
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = _parent == null ? point : _parent.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }
	}
}
