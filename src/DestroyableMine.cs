/*
 * Makes a physics mine that gets a random yaw, spins about the world up axis and takes damage from
 * sudden velocity changes. Each physics step compares the Rigidbody's velocity with the previous
 * step's, and a large change becomes damage through ApplyDamage, which other code can also call.
 * When hit points reach zero the mine is deactivated and, if a death particle is set, an explosion
 * is spawned and destroyed after its longest particle lifetime.
 */
using UnityEngine;
using Overload;

public class DestroyableMine : MonoBehaviour {

    GameObject c_go;
    Rigidbody c_rigidbody;
    Transform c_transform;

    public float m_hp = 100f;

    public float m_collide_dmg_multiplier = 10f;
    Vector3 velocity;
    Vector3 diff;
    Vector3 last_contact_pos;

    // Damage
    public GameObject m_death_particle;

	// Use this for initialization
	void Start () {
        velocity = Vector3.zero;

        c_transform = GetComponent<Transform>();
        c_rigidbody = GetComponent<Rigidbody>();
        c_go = gameObject;

        Vector3 euler = Vector3.up * Random.Range(0f, 360f);
        c_transform.rotation = Quaternion.Euler(euler);

        // Make the thing spin
        if (c_rigidbody != null)
        {
            c_rigidbody.AddTorque(Vector3.up * 10f * c_rigidbody.mass);
        }
	}

	// Update is called once per frame
	void Update () {
	
	}

    void FixedUpdate() {
        // Compare velocities to last frame to see if a very large difference exists
        diff = velocity - c_rigidbody.velocity;
        // A squared threshold of 0.04 means a velocity change of more than 0.2 between steps.
        if (diff.sqrMagnitude > 0.04f)
        {
            // Magnitude plus its square grows faster for hard hits: a change of 1 gives d = 2 and,
            // with the default multiplier, 2 × 10 × 10 = 200 damage.
            float d = diff.magnitude + diff.sqrMagnitude;
            Debug.Log("Bumped base damage: " + d);

            ApplyDamage(d * m_collide_dmg_multiplier * 10f);
        }
        // Stored after the comparison so the next step measures against this one.
        velocity = c_rigidbody.velocity;
    }

    void OnCollisionEnter(Collision collision) {
        last_contact_pos = collision.contacts[0].point;
    }

    // Actual damage
    public void ApplyDamage(float damage)
    {
        DamageInfo di = new DamageInfo();
        di.damage = damage;
        di.owner = null;
        di.push_dir = Vector2.zero;
        di.push_force = 0f;
        ApplyDamage(di);
    }

    public void ApplyDamage(DamageInfo di)
    {
        // Damage properties
        m_hp -= di.damage;

        // Destroy!
        if (m_hp <= 0f)
        {
            Debug.Log("Should destroy the mine now");
            c_go.SetActive(false);
            if (m_death_particle != null)
            {
		        // Create an explosion to show the mine's destruction
                GameObject go_explosion = ExplosionManager.CreateExplosionEffect(m_death_particle, c_transform);
                float particle_lifetime = 0f;
                ParticleSystem[] particle_systems = go_explosion.GetComponents<ParticleSystem>();
                foreach (ParticleSystem p in particle_systems)
                {
                    particle_lifetime = Mathf.Max(particle_lifetime, p.startLifetime);
                }

		        Destroy(go_explosion, particle_lifetime + 0.5f);  // Buffer of 0.5 seconds
            }
		}
	}
}
