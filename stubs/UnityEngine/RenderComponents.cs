// Engine stand-in: render components as data holders (renderers, MeshFilter, Camera, Light, LensFlare, ReflectionProbe, TextMesh); nothing is drawn.
using System;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public class Renderer : Component
	{
		internal Material[] m_Materials = new Material[0];
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;

		internal virtual Mesh RenderMesh { get { return null; } }

		// World-space box around the drawn mesh's bounds (its 8 corners through the transform).
		public Bounds bounds
		{
			get
			{
				Mesh m = RenderMesh;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = m.bounds, wb = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					wb.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? lb.max.x : lb.min.x, (i & 2) != 0 ? lb.max.y : lb.min.y, (i & 4) != 0 ? lb.max.z : lb.min.z)));
				return wb;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

		// As in the engine, reading `material(s)` gives this renderer its own copy of each shared material (once).
		Material Own(int i)
		{
			Material s = m_Materials[i];
			if (s == null || ReferenceEquals(s.m_Owner, this)) return s;
			Material m = new Material(s) { name = s.name + " (Instance)" };
			m.m_Owner = this;
			return m_Materials[i] = m;
		}
		public Material material
		{
			get { return m_Materials.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh RenderMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		internal override Mesh RenderMesh { get { return sharedMesh; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// As in the engine, reading `mesh` gives this filter its own copy of the shared mesh (once), named "<name> Instance",
		// or a new empty mesh when it has none.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { m_Owner = this };
				if (ReferenceEquals(sharedMesh.m_Owner, this)) return sharedMesh;
				sharedMesh = sharedMesh.Copy(sharedMesh.name + " Instance");
				sharedMesh.m_Owner = this;
				return sharedMesh;
			}
			set { sharedMesh = value; if (value != null && value.m_Owner == null) value.m_Owner = this; }
		}
	}

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public DepthTextureMode depthTextureMode = DepthTextureMode.None;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class ReflectionProbe : Behaviour
	{
		static int s_RenderId;
		// No renderer here: a render request only gets its id.
		public int RenderProbe() { return ++s_RenderId; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
