// Stand-in for Unity's rendering types (Shader, Material, Texture, Texture2D, RenderTexture, Mesh, MeshFilter, Renderer and kin): property holders, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader, which is made and cached on first request; Unity returns null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string prop)
		{
			Color c;
			return m_Colors.TryGetValue(prop, out c) ? c : Color.white;
		}

		public void SetColor(string prop, Color c)
		{
			m_Colors[prop] = c;
		}

		public Texture GetTexture(string prop)
		{
			Texture t;
			return m_Textures.TryGetValue(prop, out t) ? t : null;
		}

		public void SetTexture(string prop, Texture t)
		{
			m_Textures[prop] = t;
		}

		public Vector2 GetTextureOffset(string prop)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(prop, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string prop, Vector2 v)
		{
			m_Offsets[prop] = v;
		}

	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	// Pixels held as Color32, row 0 at the bottom (as Unity keeps them).
	public class Texture2D : Texture
	{
		private Color32[] m_Pixels;
		private byte[] m_Encoded;
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D() : this(2, 2)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
			this.format = format;
		}

		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(width, 0);
			m_Height = Math.Max(height, 0);
			m_Pixels = new Color32[m_Width * m_Height];
			m_Encoded = null;
			return true;
		}

		public void SetPixel(int x, int y, Color c)
		{
			// Coordinates outside the texture are ignored here; Unity clamps or wraps them
			// according to the texture's wrap mode.
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
			{
				m_Pixels[y * m_Width + x] = c;
				m_Encoded = null;
			}
		}

		// Reads from RenderTexture.active; nothing is rendered here, so the area read is opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, Color.black);
				}
			}
		}

		// Takes the size from a PNG or JPEG header and keeps the bytes; pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
			{
				return false;
			}
			int w = 0;
			int h = 0;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					int marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						break;
					}
					i += 2 + len;
				}
			}
			if (w <= 0 || h <= 0)
			{
				return false;
			}
			Resize(w, h);
			m_Encoded = data;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			// Bytes kept by LoadImage come back only for PNG input; other textures are encoded
			// from m_Pixels, which LoadImage never fills, so a JPEG-loaded texture encodes as
			// fully transparent black, while Unity encodes the decoded image.
			if (m_Encoded != null && m_Encoded[0] == 0x89)
			{
				return m_Encoded;
			}
			// Filter type 0 per row, RGBA 8-bit, rows top first.
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(zs);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, m_Width);
			PutInt(ihdr, 4, m_Height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte[] b, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		/// <summary>
		/// Empty in this stub; Unity frees the texture's hardware resources here.
		/// </summary>
		public void Release()
		{
		}
	}

	public class Mesh : Object
	{
		/// <summary>
		/// Public fields hand out the arrays themselves, so editing an element changes the mesh;
		/// Unity's properties return copies that must be assigned back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
		}

		// All sub-meshes' triangles together; setting it makes one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] t in m_SubMeshes)
				{
					all.AddRange(t);
				}
				return all.ToArray();
			}
			set
			{
				m_SubMeshes = new List<int[]> { (int[])value.Clone() };
			}
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			// Returns the shared mesh itself and creates one if none is set; Unity instead gives
			// the filter its own copy of a shared mesh on first access.
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] m_Materials;
		// The renderer whose own copies m_Materials are; Instantiate shares this reference, so a copied renderer makes its own on first use.
		private WeakReference<Renderer> m_MaterialsOwner;

		private bool OwnsMaterials()
		{
			Renderer r;
			return m_MaterialsOwner != null && m_MaterialsOwner.TryGetTarget(out r) && ReferenceEquals(r, this);
		}

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials ?? new Material[0]; }
			set { m_Materials = value; }
		}

		// The renderer's own copies of its materials; one is made when none is set, so callers can always change it.
		public Material[] materials
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0)
				{
					m_Materials = new Material[] { new Material(Shader.Find("Diffuse")) };
					m_MaterialsOwner = new WeakReference<Renderer>(this);
				}
				if (!OwnsMaterials())
				{
					Material[] own = new Material[m_Materials.Length];
					for (int i = 0; i < own.Length; i++)
					{
						own[i] = m_Materials[i] != null ? new Material(m_Materials[i]) : null;
					}
					m_Materials = own;
					m_MaterialsOwner = new WeakReference<Renderer>(this);
				}
				return m_Materials;
			}
			set
			{
				m_Materials = value;
				m_MaterialsOwner = new WeakReference<Renderer>(this);
			}
		}

		public Material material
		{
			get { return materials[0]; }
			set { materials = new Material[] { value }; }
		}

		public Bounds bounds
		{
			// A zero-size box at the object's position; Unity's bounds enclose the rendered mesh
			// in world space.
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool isVisible
		{
			// True whenever the renderer is enabled and its object is active; Unity reports
			// whether any camera sees it.
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}
}
