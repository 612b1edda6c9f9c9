// Stand-in for UnityEngine.Transform: parent/children, child lookup by name path, local and world position/rotation/scale.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Transform, this class does not implement IEnumerable, so foreach over a
	/// transform's children does not compile here; childCount with GetChild does the same walk.
	/// </summary>
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		/// <summary>
		/// These are public fields here, where Unity has properties, so assigning a single
		/// component such as localPosition.x compiles and changes the transform; with Unity's
		/// properties that is a compile error.
		/// </summary>
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParentKeepWorld(value); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Path of child names relative to this transform ("a/b/c"); inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						next = c;
						break;
					}
				}
				if (ReferenceEquals(next, null))
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		/// <summary>
		/// Internal here, public in Unity.
		/// </summary>
		internal bool IsChildOf(Transform other)
		{
			for (Transform t = this; !ReferenceEquals(t, null); t = t.parentTransform)
			{
				if (ReferenceEquals(t, other))
				{
					return true;
				}
			}
			return false;
		}

		internal void SetParentKeepWorld(Transform newParent)
		{
			if (ReferenceEquals(newParent, parentTransform))
			{
				return;
			}
			if (!ReferenceEquals(newParent, null) && newParent.IsChildOf(this))
			{
				Debug.LogError("Cannot make an object a child of itself or of its own child");
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			List<GameObject> tree = EngineHost.Subtree(gameObject);
			bool[] before = EngineHost.LiveStates(tree);
			SetParentRaw(newParent);
			position = pos;
			rotation = rot;
			Vector3 ps = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			EngineHost.ApplyActivation(tree, before);
		}

		internal void SetParentRaw(Transform newParent)
		{
			if (!ReferenceEquals(parentTransform, null))
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (!ReferenceEquals(newParent, null))
			{
				newParent.children.Add(this);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentTransform, null) ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// Internal here, public in Unity, so code outside this assembly cannot read it.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return ReferenceEquals(parentTransform, null) ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		/// <summary>
		/// Internal here and at InverseTransformPoint, where Unity makes both public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return ReferenceEquals(parentTransform, null) ? v : parentTransform.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = ReferenceEquals(parentTransform, null) ? p : parentTransform.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return Affine(TransformPoint); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return Affine(InverseTransformPoint); }
		}

		static Matrix4x4 Affine(System.Func<Vector3, Vector3> map)
		{
			Vector3 o = map(Vector3.zero);
			Vector3 cx = map(Vector3.right) - o;
			Vector3 cy = map(Vector3.up) - o;
			Vector3 cz = map(Vector3.forward) - o;
			Matrix4x4 m = Matrix4x4.identity;
			m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
			m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
			m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
			m.m03 = o.x; m.m13 = o.y; m.m23 = o.z;
			return m;
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(d, worldUp);
			}
		}
	}
}
