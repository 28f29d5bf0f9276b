/*
 * Scales the light's range, and each listed emitter's emission rate, start lifetime and start
 * size, once at start. If m_jitter is positive, it also moves each emitter to a random offset
 * every frame.
 */
using UnityEngine;

public class ParticleStartModifier : MonoBehaviour
{
	public ParticleSystem[] emitters;

	public float m_light_scale = 1.0f;
	public float m_emission_rate = 1.0f;
	public float m_lifetime = 1.0f;
	public float m_part_scale = 1.0f;

	public float m_jitter = 0.0f;
	
	private Light c_light;
	
	// Use this for initialization
	void Start () 
	{
		c_light = gameObject.GetComponent<Light>();
		
		if(c_light != null)
		{
			c_light.range *= m_light_scale;
		}
		
		for(int i = 0; i < emitters.Length; i++)
		{
			emitters[i].emissionRate *= m_emission_rate;
			emitters[i].startLifetime *= m_lifetime;
			emitters[i].startSize *= m_part_scale;
		}
	}

	public void Update()
	{
		if(m_jitter > 0.0f)
		{
			for(int i = 0; i < emitters.Length; i++)
			{
				// The local position is replaced each frame rather than added to, so offsets stay
				// within m_jitter of the parent and never drift.
				emitters[i].transform.localPosition = (Random.onUnitSphere * Random.Range(0.0f, m_jitter));
			}
		}
	}
}
