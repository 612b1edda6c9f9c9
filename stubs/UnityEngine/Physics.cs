// Stand-in for Unity's physics types (Collider and kin, Rigidbody, ConstantForce, Collision, Physics): property holders with no simulation; rays hit a collider's box, contacts come from the host (EngineHost.Contact).
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World-space box around the collider (position, rotation ignored, local scale).
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// The ray against the collider's world box (rotation ignored); a disabled collider is not hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled)
			{
				return false;
			}
			Bounds b = bounds;
			float near = 0f;
			float far = distance;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = ray.origin[axis];
				float d = ray.direction[axis];
				float min = b.center[axis] - b.extents[axis];
				float max = b.center[axis] + b.extents[axis];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < min || o > max)
					{
						return false;
					}
					continue;
				}
				float t1 = (min - o) / d;
				float t2 = (max - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
				{
					return false;
				}
			}
			hitInfo.collider = this;
			hitInfo.distance = near;
			hitInfo.point = ray.origin + ray.direction * near;
			return true;
		}

		protected Vector3 WorldCenter(Vector3 center)
		{
			return transform.position + transform.rotation * Vector3.Scale(center, transform.localScale);
		}

		protected float MaxScale()
		{
			Vector3 s = transform.localScale;
			return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.localScale);
				return new Bounds(WorldCenter(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				float d = radius * 2f * MaxScale();
				return new Bounds(WorldCenter(center), new Vector3(d, d, d));
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		// 0 = x, 1 = y, 2 = z.
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				float d = radius * 2f * MaxScale();
				Vector3 size = new Vector3(d, d, d);
				size[direction] = Math.Max(d, height * MaxScale());
				return new Bounds(WorldCenter(center), size);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;

		// With no simulation a force only changes the velocity, as one fixed step of it would.
		public void AddForce(Vector3 force)
		{
			if (!isKinematic)
			{
				velocity += force * (Time.fixedDeltaTime / mass);
			}
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force;
	}

	public static class Physics
	{
		private static readonly bool[,] s_Ignored = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_Ignored[layer1, layer2] = ignore;
			s_Ignored[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_Ignored[layer1, layer2];
		}

		// The nearest collider of the active scene objects on the mask's layers that the ray hits (NGUI's UICamera picks its target so).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit hit;
				if ((layerMask & (1 << ((Collider)o).gameObject.layer)) != 0 && ((Collider)o).Raycast(ray, out hit, distance) && (!any || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					any = true;
				}
			}
			return any;
		}
	}
}
