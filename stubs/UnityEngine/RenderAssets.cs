// Engine stand-in: render assets as data holders (Shader, Material, Texture/Texture2D, Mesh, BoneWeight, Sprite); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		// A shader here is only its name: Find gives the one shader of that name, made on first use.
		public static Shader Find(string name)
		{
			Shader s;
			// Any name gives a shader here, one per name, and it is made again if the cached one
			// was destroyed; Unity's Shader.Find gives null when no shader of that name exists.
			if (!s_Shaders.TryGetValue(name, out s) || !s) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		internal object m_Owner; // the renderer whose `material` getter made this copy
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public IEnumerable<string> TexturePropertyNames { get { return m_Textures.Keys; } }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : default(Color); }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipmap argument is ignored and no mip levels are kept, while Unity builds a mip
		/// chain for the texture when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be non-negative");
			m_Width = width; m_Height = height; this.format = format; name = "";
			m_Pixels = new Color[width * height];
		}

		// What the texture's format keeps of a colour: 8 bits a channel; Alpha8 keeps alpha only (reads back white), RGB24 drops alpha.
		Color Store(Color c)
		{
			float r = Q(c.r), g = Q(c.g), b = Q(c.b), a = Q(c.a);
			if (format == TextureFormat.Alpha8) return new Color(1f, 1f, 1f, a);
			if (format == TextureFormat.RGB24) return new Color(r, g, b, 1f);
			return new Color(r, g, b, a);
		}
		static float Q(float v) { return (float)Math.Round(Math.Min(1f, Math.Max(0f, v)) * 255f) / 255f; }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size is smaller than the texture");
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(colors[i]);
		}
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { } // no GPU copy to update here
	}

	/// <summary>
	/// A sprite holds no data here, unlike Unity's Sprite, which carries its texture, rect and
	/// pivot.
	/// </summary>
	public sealed class Sprite : Object { }

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		Color32[] m_Colors32; // set when colours came in as Color32, kept exact
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		internal object m_Owner; // the MeshFilter whose `mesh` getter made this copy
		public Bounds bounds;

		public Mesh() { name = ""; }

		internal Mesh Copy(string newName)
		{
			Mesh m = (Mesh)MemberwiseClone();
			m.m_SubMeshes = new List<int[]>(m_SubMeshes);
			m.name = newName; m.m_Owner = null; m.m_Destroyed = false;
			return m;
		}

		static T[] Dup<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return Dup(m_Vertices); } set { m_Vertices = Dup(value); } }
		public Vector2[] uv { get { return Dup(m_UV); } set { m_UV = Dup(value); } }
		public BoneWeight[] boneWeights { get { return Dup(m_BoneWeights); } set { m_BoneWeights = Dup(value); } }
		public Matrix4x4[] bindposes { get { return Dup(m_Bindposes); } set { m_Bindposes = Dup(value); } }
		public Color[] colors
		{
			get { if (m_Colors32 == null) return Dup(m_Colors); Color[] r = new Color[m_Colors32.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors32[i]; return r; }
			set { m_Colors = Dup(value); m_Colors32 = null; }
		}
		public Color32[] colors32
		{
			get { if (m_Colors32 != null) return Dup(m_Colors32); Color32[] r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
			set { m_Colors32 = Dup(value); m_Colors = new Color[0]; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				if (value < 0) throw new ArgumentException("subMeshCount must be non-negative");
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}
		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
			set { if (!CheckIndices(value)) return; m_SubMeshes = new List<int[]> { Dup(value) }; RecalculateBounds(); }
		}
		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
			return Dup(m_SubMeshes[submesh]);
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			if (!CheckIndices(triangles)) return;
			m_SubMeshes[submesh] = Dup(triangles);
			RecalculateBounds();
		}
		bool CheckIndices(int[] t)
		{
			if (t == null) return true;
			if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
			foreach (int i in t) if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return false; }
			return true;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_UV = new Vector2[0];
			m_Colors = new Color[0]; m_Colors32 = null; m_BoneWeights = new BoneWeight[0];
			for (int i = 0; i < m_SubMeshes.Count; i++) m_SubMeshes[i] = new int[0];
			bounds = default(Bounds);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = default(Bounds); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals() { } // no normals are kept: nothing reads them
		/// <summary>
		/// Does nothing here; Unity's Mesh.Optimize reorders the mesh's vertex and index data for
		/// faster drawing.
		/// </summary>
		public void Optimize() { }
	}
}
