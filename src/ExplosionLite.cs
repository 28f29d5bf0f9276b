using UnityEngine;
using Rewired;
using Overload;

/// <summary>
/// Starts once on spawn: pushes rigidbodies in range, shakes the camera by distance, fades its
/// light, then destroys itself when the particle lifetime runs out.
/// </summary>
public class ExplosionLite : MonoBehaviour
{
	public float m_exp_radius = 0f;
	public float m_exp_force = 0f;
	public float m_light_lifetime = 1f;
	public float m_particle_lifetime = 2f;
	public float m_robot_force_multiplier = 2f;
	public Overload.CameraShakeType m_camera_shake;
	public float m_cam_shake_intensity;
	public float m_cam_shake_length = 1f;
	private GameObject c_go;
	private Light c_light;
	private Transform c_transform;
	private float m_light_life;
	private float m_light_initial_intensity;

	public bool dying = false;

	// Use this for initialization
	void Start () 
	{
		c_light = GetComponent<Light> ();
		c_transform = GetComponent<Transform> ();
		c_go = gameObject;

		if (c_light != null) 
		{
			m_light_initial_intensity = c_light.intensity;
			// Light life runs from 1 down to 0 and drives the Sinerp fade in Update.
			m_light_life = 1.0f;
		}

		// Both must be positive; a zero radius would also divide by zero in the falloff.
		if (m_exp_force > 0.0f && m_exp_radius > 0.0f) 
		{
			CreateExplosionForceLite ();
		}

		// NONE and NUM are not real shakes and have no preset to play.
		if ((m_camera_shake != CameraShakeType.NONE) && (m_camera_shake != CameraShakeType.NUM)) 
		{
			// Falloff runs from full at distance 0 to nothing at m_exp_radius.
			ExplosionManager.CreateCameraShakeAtPosition (c_transform, m_camera_shake, 
				m_cam_shake_intensity, m_cam_shake_length, 0.0f, m_exp_radius);
		}
	}


	public void CreateExplosionForceLite()
	{
		Vector3 start_point = c_transform.position;

		Collider[] cols = Physics.OverlapSphere(start_point, m_exp_radius);
		
		float force_mod;
		Rigidbody rb;
		Robot rr;
		PlayerShip ps;
		RobotDebris rd;
		GameObject previous_hit = null;
		Vector3 dir;


		//foreach collider, apply explosion force
		foreach(Collider c in cols)
		{
			// Colliders tagged "IgEx" or on layer 15 are never pushed.
			if(c && (c.gameObject.tag != "IgEx") && (c.gameObject.layer != 15)) //hazard_ignore_explosion
			{
				rb = c.GetComponent<Rigidbody>();
				
				//maybe it is a compound collider
				if(!rb)
				{
					rb = c.GetComponentInParent<Rigidbody>();
				}

				//no luck
				if(!rb)
				{
					continue;
				}

				// Robot is looked up in parents so one robot with several colliders is found from
				// any of them.
				rr = c.GetComponentInParent<Robot>();
				ps = c.GetComponent<PlayerShip>();
				dir = rb.position - start_point;

				//linear falloff with distance
				force_mod = Mathf.Max(0.0f, (m_exp_radius - dir.magnitude) / m_exp_radius);
				
				//if it is a robot, add it
				if(rr != null)
				{
					//if this is the same hit we tagged already, skip
					if(previous_hit == rr.gameObject)
					{
						continue;
					}
					else
					{
						previous_hit = rr.gameObject;
					}

					force_mod *= m_robot_force_multiplier;
				}
				//if its the player, also hit it
				else if(ps != null)
				{
					if(previous_hit == ps.gameObject)
					{
						continue;
					}
					else
					{
						previous_hit = ps.gameObject;
					}
				}

				//debris don't take as much hit
				else if(c.gameObject.tag == "Debris" || c.gameObject.tag == "Exploder")
				{
					force_mod *= 0.1f;
				}

				//add force to all rigid bodies in area
				if(force_mod > 0.0f)
				{
					// Example: force 2 and modifier 0.6 give 2 * 0.6 * 1000 = 1200 along the
					// direction away from the centre.
					rb.AddForce(dir.normalized * (m_exp_force * force_mod * 1000.0f));
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		//light stuff
		if(c_light != null)
		{
			// Uses a fixed game frame time, so the fade takes m_light_lifetime seconds only at
			// that frame rate.
			m_light_life -= (RUtility.FRAMETIME_GAME / m_light_lifetime);
			
			if(m_light_life > 0.0f)
			{
				c_light.intensity = Mathfx.Sinerp(0.0f, m_light_initial_intensity, m_light_life);
			}
			else
			{
				c_light.intensity = 0.0f;
			}
		}
		
		m_particle_lifetime -= RUtility.FRAMETIME_GAME;
		
		// The flag stops Destroy from being requested again on later frames before the object is
		// gone.
		if(m_particle_lifetime <= 0.0f && !dying)
		{
			dying = true;
			Destroy(this.gameObject);
		}
	}
}
