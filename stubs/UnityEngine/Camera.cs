// Stand-in for Unity's Camera: a property holder whose point conversions use the plain projection math (no pixels are drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		/// <summary>
		/// Here this is a float and is not rounded, unlike Unity, where pixelWidth and pixelHeight
		/// are ints; a viewport width of 0.5 on a 1023-pixel screen gives 511.5 here.
		/// </summary>
		public float pixelWidth
		{
			get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.width; }
		}

		public float pixelHeight
		{
			get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
		}

		// Drawing is not done here.
		public void Render()
		{
		}

		// Half extents of the view at camera-space depth z (perspective grows with z).
		private Vector2 HalfView(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		private Vector3 ToCameraSpace(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		private Vector3 FromCameraSpace(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCameraSpace(position);
			Vector2 half = HalfView(c.z);
			if (half.x == 0f || half.y == 0f)
			{
				return new Vector3(0.5f, 0.5f, c.z);
			}
			return new Vector3((c.x / half.x + 1f) * 0.5f, (c.y / half.y + 1f) * 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView(position.z);
			Vector3 c = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return FromCameraSpace(c);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return ViewportToScreenPoint(v);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
	}
}
