// Stand-in for Unity 4's UnityEngine: Transform, with parent and children, local position/rotation/scale, and the
// world values composed through the parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// World scale, ignoring rotation between the levels (enough for the colliders' sizes).
		internal Vector3 lossyScale
		{
			// Internal in this stub, while Unity's lossyScale is a public read-only property.
			get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException.
			return children[index];
		}

		// A direct child by name, or a path "a/b" below this transform; inactive children count.
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (c.go.name == part)
					{
						found = c;
						break;
					}
				}
				if ((object)found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRot = localRot * Quaternion.Euler(eulerAngles);
		}

		/// <summary>
		/// TransformPoint and InverseTransformPoint are internal here, while Unity's are public
		/// methods.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localRot * Vector3.Scale(localScl, p) + localPos;
			return (object)parentTransform == null ? q : parentTransform.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)parentTransform != null)
			{
				p = parentTransform.InverseTransformPoint(p);
			}
			Vector3 q = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(SafeDivide(q.x, localScl.x), SafeDivide(q.y, localScl.y), SafeDivide(q.z, localScl.z));
		}

		static float SafeDivide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		void SetParent(Transform value)
		{
			if ((object)value == parentTransform)
			{
				return;
			}
			for (Transform t = value; (object)t != null; t = t.parentTransform)
			{
				if ((object)t == this)
				{
					throw new InvalidOperationException("A transform cannot become a child of itself or of its descendants.");
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if ((object)parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if ((object)value != null)
			{
				value.children.Add(this);
			}
			position = worldPos;
			rotation = worldRot;
			Vector3 ps = (object)value == null ? Vector3.one : value.lossyScale;
			localScl = new Vector3(SafeDivide(worldScale.x, ps.x), SafeDivide(worldScale.y, ps.y), SafeDivide(worldScale.z, ps.z));
			Engine.AwakeTree(go);
		}
	}
}
