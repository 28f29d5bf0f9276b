using UnityEngine;

// One UI render tier: a dynamic mesh of MXnumQuads quads that the UIManager fills each frame.
public class UnityRenderLayer : MonoBehaviour
{
	public int MXnumQuads = 4000;
	public int m_atlas_index = 0;			// atlas the quads' UVs refer to (out of range: keep the UIManager's current one)

	public Vector3[] MXvertices;
	public Vector2[] MXUVs;
	public Color[] MXcolors;
	public Mesh c_mesh;

	int m_num_drawn;						// quads written last frame

	public void InitRenderLayer(int i)
	{
		MXvertices = new Vector3[MXnumQuads * 4];
		MXUVs = new Vector2[MXnumQuads * 4];
		MXcolors = new Color[MXnumQuads * 4];

		// Quad vertices run bottom-left, top-left, top-right, bottom-right: two clockwise triangles
		int[] tris = new int[MXnumQuads * 6];
		for (int q = 0; q < MXnumQuads; q++)
		{
			tris[q * 6 + 0] = q * 4 + 0;
			tris[q * 6 + 1] = q * 4 + 1;
			tris[q * 6 + 2] = q * 4 + 2;
			tris[q * 6 + 3] = q * 4 + 0;
			tris[q * 6 + 4] = q * 4 + 2;
			tris[q * 6 + 5] = q * 4 + 3;
		}

		c_mesh = new Mesh();
		c_mesh.name = "UI layer " + i;
		c_mesh.vertices = MXvertices;
		c_mesh.uv = MXUVs;
		c_mesh.colors = MXcolors;
		c_mesh.triangles = tris;

		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) mf = gameObject.AddComponent<MeshFilter>();
		mf.mesh = c_mesh;
		m_num_drawn = 0;
	}

	// Quads from num_quads on are collapsed to a point so last frame's leftovers vanish
	public void EndDrawing(int num_quads)
	{
		for (int v = num_quads * 4; v < m_num_drawn * 4; v++)
		{
			MXvertices[v] = Vector3.zero;
		}
		m_num_drawn = num_quads;
	}

	public void DrawFinal()
	{
		c_mesh.vertices = MXvertices;
		c_mesh.uv = MXUVs;
		c_mesh.colors = MXcolors;
	}
}
