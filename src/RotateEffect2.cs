using UnityEngine;

public class RotateEffect2 : MonoBehaviour {

	private float m_rotation = 0.0f;
	public float m_rotate_speed = 30.0f;
	
	private Transform c_transform;
	private Light c_light;
	private ParticleSystem[] c_ps;
	
	public float m_emit_sparks = 0.0f;
	public float m_y_rot = 0.0f;

	// Use this for initialization
	void Start () 
	{
		c_transform = gameObject.GetComponent<Transform>();
		c_light = gameObject.GetComponent<Light>();
		c_ps = gameObject.GetComponentsInChildren<ParticleSystem>();
		m_emit_sparks = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// m_emit_sparks is reset to 0 at Start and must be raised from outside to do anything.
		if(m_emit_sparks > 0.0f)
		{
			if(m_emit_sparks < 1.0f)
			{
				for(int i = 0; i < c_ps.Length; i++)
				{
					//change transparency
					Color ct = c_ps[i].startColor;
					// Squaring the alpha fades it faster near zero: 0.5 gives 0.25.
					ct.a = m_emit_sparks * m_emit_sparks;
					c_ps[i].startColor = ct;
				}
			}
			
			//tick rotation
			for(int sim_iter = 0; sim_iter < 90; sim_iter++)
			{
				//calculate the current rotation
				m_rotation += 4f;
				
				//apply the rotation
				c_transform.localRotation = Quaternion.Euler(m_rotation, m_y_rot, 0.0f);
				
				//hit with extra sparks
				if(Random.value < (m_emit_sparks * 0.25f))
				{
					//Emit all
					for (int i = 0; i < c_ps.Length; i++) 
					{
						c_ps[i].Emit(1);
					}
				}
			}
		}
		
		if(c_light)
		{
			c_light.intensity = Random.Range(3.0f, 6.0f) * m_emit_sparks;
		}
	}
}
