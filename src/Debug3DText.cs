/*
 * Drives a 3D text label: UpdateText sets its string, and UpdateFade sets its material's alpha
 * from a distance or an explicit override. Start must cache the material and base colour before
 * UpdateFade is called.
 */
using UnityEngine;

public class Debug3DText : MonoBehaviour {

    public float m_fade_start = 0f;
    public float m_fade_end = 0f;

    private TextMesh c_text_mesh;
    private MeshRenderer c_mesh_renderer;
    private Material c_material;
    private Color m_color;

    public void Start() {
        c_text_mesh = gameObject.GetComponent<TextMesh>();
        c_mesh_renderer = gameObject.GetComponent<MeshRenderer>();
        if (c_mesh_renderer != null)
        {
            c_material = c_mesh_renderer.material;
        }
        m_color = c_material.color;
    }

    public void UpdateText(string s)
    {
        // Robots set their label in their own Start, which may run before this one's.
        if (c_text_mesh == null) c_text_mesh = gameObject.GetComponent<TextMesh>();
        if (c_text_mesh != null)
        {
            c_text_mesh.text = s;
        }
    }

    public void UpdateFade(float dist = 0f, float a_override = -1f)
    {
        if (a_override > -1f)
        {
            m_color.a = a_override;
        }
        else
        {
            // Alpha falls linearly from 1 at m_fade_start to 0 at m_fade_end; e.g. start 10, end
            // 20, dist 15 gives (20-15)/(20-10) = 0.5.
            m_color.a = Mathf.Clamp((m_fade_end - dist) / (m_fade_end - m_fade_start), 0f, 1f);
        }
        c_material.color = m_color;
    }
}
