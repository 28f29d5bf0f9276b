/*
 * Four multipliers, each defaulting to 1, that ExplosionManager.ApplyExplosionProps uses to scale
 * particle speed, emission, lifetime and size.
 */
using UnityEngine;

public class ExplosionProps {

	public float m_scale = 1.0f;
	public float m_emit_rate = 1.0f;
	public float m_lifetime = 1.0f;
	public float m_speed = 1.0f;
	
	public ExplosionProps(float scl = 1.0f, float rate = 1.0f, float life = 1.0f, float spd = 1.0f)
	{
		m_scale = scl;
		m_emit_rate = rate;
		m_lifetime = life;
		m_speed = spd;
	}
}
