/*
 * Runs one pooled shot of a single ProjType. ProjectileManager calls Initialize once per instance,
 * and Fire then reuses that instance for each new shot, resetting per-shot state from values
 * stored at Initialize. While the shot is alive, Update counts its lifetime down and FixedUpdate
 * applies acceleration, homing and motion specific to its type. Homing targets come from
 * GameManager.m_robot_list through FindEnemyTarget and need a clear line-of-sight raycast.
 * Collisions and robot triggers send a DamageInfo to whatever was hit, and depending on ProjType
 * the shot may end through Explode, which spawns effects, leaves its trails to fade and
 * deactivates the object so it can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using Overload;
using UnityEngine.Rendering;

public class Projectile : MonoBehaviour
{
	/// <summary>
	/// Multiplies m_push_force into DamageInfo.push_force, so the default m_push_force of 1 sends
	/// 1000.
	/// </summary>
	public const float PUSH_FORCE = 1000f;

    /// <summary>
    /// Component caches filled in Initialize; c_rigidbody becomes null after a CHARGES shot sticks,
    /// and Fire rebuilds it.
    /// </summary>
    public Rigidbody c_rigidbody;
    public Transform c_transform;
    MeshFilter c_meshfilter;
    Renderer c_renderer;
    Light c_light;
    Collider c_collider;
	/// <summary>
	/// Set only when the prefab has a child named _mesh; HUNTER motion rotates it every physics
	/// step.
	/// </summary>
	Transform c_mesh_transform;

    GameObject c_go;
    /// <summary>
    /// Copied from the owning ProjectileManager in Initialize; it selects every type-specific
    /// branch below.
    /// </summary>
    ProjType m_type;

    ProjectileManager m_proj_manager = null;

    /// <summary>
    /// Damage, push, acceleration and homing values are copied into the m_init_* fields at
    /// Initialize, so the per-shot scaling in Fire starts from them every time and never builds up
    /// across reuses.
    /// </summary>
    public float m_damage = 10.0f;
    public float m_stun_multiplier = 1.0f;
    public float m_push_force = 1.0f;
    public float m_push_torque = 1.0f;

    /// <summary>
    /// A negative max means a fixed value: Lifetime and InitSpeed then return the min instead of a
    /// random value between min and max.
    /// </summary>
    public float m_lifetime_min = 5.0f;
    public float m_lifetime_max = -1.0f;
    public float m_init_speed_min = 15.0f;
    public float m_init_speed_max = -1.0f;
	public float m_acceleration = 0.0f;
    /// <summary>
    /// Fraction of the owner rigidbody's velocity added at launch; 0 turns this off.
    /// </summary>
    public float m_player_vel_inherit = 0f;

    /// <summary>
    /// Set by Fire and cleared by Explode or KillInstant; it gates the lifetime countdown, forced
    /// motion and collision handling.
    /// </summary>
    public bool m_alive = false;

    /// <summary>
    /// Compared as a squared distance in both target searches, and also sets the fitness scale.
    /// </summary>
    public float m_homing_max_dist = 20.0f;
    public float m_homing_min_dot = 0.8f; // pass on targets that aren't roughly in front of us
    public float m_homing_strength = 0.0f;
    /// <summary>
    /// Rate per second at which m_homing_cur_strength climbs toward m_homing_strength after a
    /// target is acquired.
    /// </summary>
    public float m_homing_acquire_speed = 5.0f;
    public bool m_track_direction = false;

    /// <summary>
    /// Used when Explode is not told that something was damaged; m_death_damage_particle replaces
    /// it in that case, and THUNDERBOLT also spawns it on each robot it passes through.
    /// </summary>
    public GameObject m_death_particle = null;
    public GameObject m_death_damage_particle = null;
    public float m_decal_size = 0.25f;
    public Material m_decal_mat;
    public GameObject m_trail_particle = null;
    public GameObject m_trail_renderer = null;
    /// <summary>
    /// Seconds that the detached trail instances stay alive after Explode, so they fade out instead
    /// of vanishing.
    /// </summary>
    public float m_trail_post_lifetime = 1f;
    public GameObject m_muzzle_flash_particle = null;

    /// <summary>
    /// NUM_SOUNDEFFECTS means no sound: Explode plays the cue only for values below it.
    /// </summary>
    public SoundEffect m_death_sound_effect = SoundEffect.NUM_SOUNDEFFECTS;
    public float m_death_sound_volume = 1f;

    /// <summary>
    /// Robots already damaged by trigger contact since the last Fire, so each robot is damaged once
    /// per shot.
    /// </summary>
    List<GameObject> m_passthru_list;

    float m_init_speed;
    float m_lifetime;

    float m_init_damage;
    float m_init_push_force;
    float m_init_push_torque;
    float m_init_acceleration;
    float m_init_homing_strength;

    /// <summary>
    /// Per-shot instances parented to this object in Fire; Explode detaches them, and KillInstant
    /// destroys them.
    /// </summary>
    GameObject m_trail_particle_instance;
    GameObject m_trail_renderer_instance;
    ParticleSystem m_trail_ps; // particle system of instance

    /// <summary>
    /// Homing target; Fire clears it, it is dropped when the robot dies, and FindEnemyTarget picks
    /// it again on m_target_timer.
    /// </summary>
    Robot m_cur_target=null;
    /// <summary>
    /// HUNTER corkscrew phase in radians, randomised in Fire, and its ramp from 0 to 1.
    /// </summary>
    float m_no_target_spin = 0f;
    float m_no_target_strength = 0f;
    /// <summary>
    /// Counts down on every FixedUpdate; a retarget search runs once it reaches zero, after which
    /// it is reloaded.
    /// </summary>
    float m_target_timer = 0f;
    /// <summary>
    /// Limits flare robot-wake calls to one every 0.2 seconds.
    /// </summary>
    float m_robot_notify_timer = 0f;
    /// <summary>
    /// Counted wall bounces for REFLEX and CREEPER, reset in Fire.
    /// </summary>
    int m_bounces;
    /// <summary>
    /// Charge strength passed to Fire; it scales THUNDERBOLT size and damage, and the death
    /// particles.
    /// </summary>
    float m_strength;
    /// <summary>
    /// Drift force for flares, and the last travel direction when m_track_direction is set.
    /// </summary>
    Vector3 move_dir;
    float m_homing_cur_strength;

	[HideInInspector]
	public GameObject m_owner;

	/// <summary>
	/// Cleared after a counted bounce and set again each Update, so several contacts within one
	/// rendered frame count as a single bounce.
	/// </summary>
	bool m_bounce_allow=true;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_alive)
		{
            m_lifetime -= Time.deltaTime;
            m_bounce_allow = true;
			if( m_lifetime<=0f )
				Explode();
		    else if (m_type == ProjType.FLARE)
		    {
		        if (c_light)
		        {
		            // The flare light shrinks as its lifetime runs out, with random flicker; with
		            // 4 s left the range is 7 to 10 and the intensity 4 to 5.
		            c_light.range = Random.Range(5f, 8f) + m_lifetime*0.5f;
	                c_light.intensity = Random.Range(3f, 4f) + m_lifetime*0.25f;
		        }
		        // Flares keep waking nearby robots, at most once every 0.2 seconds.
		        m_robot_notify_timer -= Time.deltaTime;
		        if (m_robot_notify_timer <= 0)
		        {
		            Robot.MaybeAwakenRobots(c_transform.position);
		            m_robot_notify_timer = 0.2f;
		        }
		    }
		}
	}

	void FixedUpdate()
	{
        // Runs before the alive check; Fire resets it to 0 so a new shot searches on its first
        // step.
        m_target_timer -= Time.fixedDeltaTime;
		if (m_alive)
		{
			// add acceleration/deceleration every physics frame
			if( m_acceleration!=0f )
			{
				// The force is scaled by mass, so m_acceleration acts as a pure acceleration along
				// the current facing, and a negative value slows the shot.
				c_rigidbody.AddForce(c_transform.forward * (c_rigidbody.mass * m_acceleration));
			}

		    if (m_homing_strength > 0)
		    {
		        // search for enemy targets if we strayed off path or done anything else to require a new search
		        if (m_cur_target == null)
		        {
		            // do a repeat-search if our check interval has invalidated our old search
		            m_homing_cur_strength = 0;
		            // Without a target there is no pull, and searches are limited to one every
		            // 0.05 seconds.
		            if (m_homing_strength > 0 && m_target_timer <= 0)
		            {
		                FindEnemyTarget();
		                m_target_timer = 0.05f;
		            }
		        }
		        else
		        {
		            // Homing strength ramps up after acquiring a target: with an acquire speed of
		            // 5 and a 0.02 s step it grows by 0.1 per step until capped at
		            // m_homing_strength. CREEPER uses it as a force and the other types as degrees
		            // of turn.
		            m_homing_cur_strength = Mathf.Min(m_homing_cur_strength + Time.fixedDeltaTime*m_homing_acquire_speed,
		                m_homing_strength);
		            if (TargetAlive())
		            {
		                // still have a target, move towards it
		                if (m_type == ProjType.CREEPER)
		                    MoveTowardsTarget();
		                else
		                    SteerTowardsTarget();

		                // do a repeat-search if our check interval has invalidated our old search
		                if (m_target_timer <= 0)
		                {
		                    // While locked on, the search repeats every 0.15 seconds, slower than
		                    // the untargeted rate. The current target's fitness bonus usually
		                    // keeps it chosen.
		                    FindEnemyTarget();
		                    m_target_timer = 0.15f;
		                }
		            }
		            else
		            {
		                // our target died, search for another
		                m_cur_target = null;
		                // Dropping the strength to zero makes the next lock ramp up again from
		                // nothing.
		                m_homing_cur_strength = 0;
		            }
		        }
		    }

		    if (m_type == ProjType.HUNTER)
		    {
		        // HUNTER corkscrew: the side force ramps to full in 0.1 s and the phase advances
		        // about 10 rad/s. Per unit of mass the force is 15 with no lock and 15 + 200 = 215
		        // at a homing strength of 1, so a locked hunter spirals much harder.
		        m_no_target_strength = Mathf.Min(1f, (m_no_target_strength + Time.fixedDeltaTime*10f));
		        m_no_target_spin += (Time.fixedDeltaTime*10.0f%6.2831855f);
		        Vector2 spin_vec = RUtility.AngleToVector(m_no_target_spin);
		        float strength = m_no_target_strength * (15f + m_homing_cur_strength * 200f);
		        c_rigidbody.AddForce(c_transform.right * spin_vec.x * (strength * c_rigidbody.mass));
		        c_rigidbody.AddForce(c_transform.up * spin_vec.y * (strength * c_rigidbody.mass));
				// Visual spin only: the child mesh turns 6 degrees per physics step.
				c_mesh_transform.Rotate(Vector3.forward, 6f, Space.Self);
		    }
		    else if (m_type == ProjType.FLARE)
		    {
		       
		        // Flare wander keeps 90% of the previous drift and adds a random vector of at most
		        // unit length, which gives a smoothed random walk.
		        move_dir = move_dir*0.9f + Random.onUnitSphere*Random.Range(-1.0f, 1.0f);
                c_rigidbody.AddForce(move_dir);
		    }
		}
	    if (m_track_direction)
	    {
	        // for rotated objecs, track the direction they're traveling since they don't always stay oriented by themselves
	        if (c_rigidbody != null && c_rigidbody.velocity != Vector3.zero)
	        {
	            // Runs only when the velocity is nonzero, since a zero vector has no direction to
	            // face.
	            move_dir = c_rigidbody.velocity.normalized;
                transform.rotation = Quaternion.LookRotation(move_dir);
	        }
	    }
	}

    /// <summary>
    /// Picks the best visible living robot within m_homing_max_dist with no facing requirement.
    /// Fitness is the max distance minus the distance, with the distance clamped to at least 3:
    /// with a max of 20, a robot 5 away scores 15 and one 2 away scores 17. m_cur_target is null
    /// when nothing scores above 0.
    /// </summary>
    public void FindEnemyTargetNearby()
    {
        Vector3 target_diff;
        float target_mag;
        float target_fitness;
        float best_fitness = 0;
        int best_robot = -1;
        for (int i = 0; i < GameManager.m_robot_list.Count; i++)
        {
            if (GameManager.m_robot_list[i] != null && GameManager.m_robot_list[i].alive)
            {
                target_diff = GameManager.m_robot_list[i].c_transform.position - c_transform.position;
                if (target_diff.sqrMagnitude < m_homing_max_dist*m_homing_max_dist)
                {
                    if (CanSeeTarget(target_diff, (int)UnityObjectLayers.ENEMIES, GameManager.m_robot_list[i].c_go))
                    {
                        // measure the fitness of this target - close ones are better
                        target_mag = target_diff.magnitude;
                        target_fitness = (m_homing_max_dist - Mathf.Max(target_mag, 3f));
                        // try to be the target for more missiles
                        if( m_cur_target==GameManager.m_robot_list[i] )
                            target_fitness *= 1.25f;
                        // The comparison is strictly greater, so on equal scores the earlier robot
                        // in the list wins. A current target 10 away scores 12.5 and beats a new
                        // robot 8 away, which scores 12.
                        if (target_fitness > best_fitness)
                        {
                            best_fitness = target_fitness;
                            best_robot = i;
                        }
                    }
                }
            }
        }
        if (best_robot > -1)
            m_cur_target = GameManager.m_robot_list[best_robot];
        else
            m_cur_target = null;
    }

	/// <summary>
	/// Homing search for shots that fly forward; CREEPER is sent to the nearby search. A candidate
	/// must be alive, in range, roughly ahead along the velocity and visible.
	/// </summary>
	public void FindEnemyTarget()
	{
        if (m_type==ProjType.CREEPER)
        {
            FindEnemyTargetNearby();
            return;
        }
		Vector3 target_diff;
		float target_mag;
        float target_dot;
		float target_fitness;
		float best_fitness=0;
		int best_robot=-1;
        for (int i = 0; i < GameManager.m_robot_list.Count; i++)
		{
			if( GameManager.m_robot_list[i]!=null && GameManager.m_robot_list[i].alive )
			{
               target_diff = GameManager.m_robot_list[i].c_transform.position-c_transform.position;
				if( target_diff.sqrMagnitude<m_homing_max_dist*m_homing_max_dist )
				{
                    // Cosine between the travel direction and the direction to the robot; a zero
                    // velocity normalizes to zero, gives 0 and rejects every robot.
                    target_dot = Vector3.Dot(c_rigidbody.velocity.normalized, target_diff.normalized);
                    // The current target only needs a cosine above 0.1 (about 84 degrees off)
                    // instead of m_homing_min_dot (0.8 is about 37 degrees), so a lock survives
                    // while the shot turns.
                    if (target_dot > m_homing_min_dot || (m_cur_target == GameManager.m_robot_list[i] && target_dot>0.1f))
					{
                        if (CanSeeTarget(target_diff, (int)UnityObjectLayers.ENEMIES, GameManager.m_robot_list[i].c_go))
						{
							// measure the fitness of this target - close ones are better
							target_mag = target_diff.magnitude;
							// The distance floor here is 8, and fitness is then weighted by
							// cosine^1.5. With a max of 20, a robot 12 away straight ahead scores
							// 8, while at a cosine of 0.81 it scores about 5.8.
							target_fitness= (m_homing_max_dist-Mathf.Max(target_mag,8f));

							target_fitness*= Mathf.Pow(target_dot, 1.5f);

                            // As in the nearby search, the current target gets a 25% bonus, so
                            // it is kept against equally fit robots.
                            if (m_cur_target == GameManager.m_robot_list[i])
                                target_fitness *= 1.25f;
							if( target_fitness>best_fitness )
							{
								best_fitness=target_fitness;
								best_robot=i;
							}
						}
					}
				}
			}
		}
        if (best_robot>-1)
			m_cur_target=GameManager.m_robot_list[best_robot];
		else
			m_cur_target=null;
	}


	/// <summary>
	/// Raycasts toward the target against the Default layer, the target's layer and LEVEL. It
	/// returns true only when the first hit is target_go or one of its children, so level geometry
	/// in between blocks the lock.
	/// </summary>
	public bool CanSeeTarget(Vector3 target_diff, int target_layer, GameObject target_go)
	{
		bool targeting_ok;
		int mask = 1;
		mask |= 1 << target_layer;
		mask |= 1 << (int)UnityObjectLayers.LEVEL;
		RaycastHit hitInfo;
		Vector3 dir_norm = target_diff.normalized;
		targeting_ok = Physics.Raycast(c_transform.position, dir_norm, out hitInfo, 999, mask);

		if (targeting_ok && hitInfo.collider != null && hitInfo.collider.gameObject != null &&
			hitInfo.collider.gameObject.transform.IsChildOf(target_go.transform))
			return true;
		return false;
	}

    /// <summary>
    /// Turns the facing toward the target by at most m_homing_cur_strength degrees per call, then
    /// points the whole velocity along the new forward at the same speed. A strength of 2 at 50
    /// physics steps per second turns at most 100 degrees per second.
    /// </summary>
    public void SteerTowardsTarget()
    {
		Vector3 target_diff = m_cur_target.c_transform.position - c_transform.position;
        Vector3 TargetDir = target_diff.normalized;
        Quaternion NewRot = Quaternion.LookRotation(TargetDir, c_transform.up);
		
        Quaternion OldRot = c_transform.rotation;
        Quaternion PartRot = Quaternion.RotateTowards(OldRot, NewRot, m_homing_cur_strength);
        c_transform.rotation = PartRot;
        c_rigidbody.velocity = c_transform.forward * c_rigidbody.velocity.magnitude;
    }


    /// <summary>
    /// A mass-scaled force, so the pull is an acceleration equal to m_homing_cur_strength and the
    /// velocity keeps its own direction.
    /// </summary>
    public void MoveTowardsTarget()
    {
        Vector3 target_diff = m_cur_target.c_transform.position - c_transform.position;
        Vector3 TargetDir = target_diff.normalized;

        c_rigidbody.AddForce(TargetDir*m_homing_cur_strength*c_rigidbody.mass);
    }

    public bool TargetAlive() 
    {
        if (m_cur_target != null && m_cur_target.alive)
            return true;
        return false;
    }

	/// <summary>
	/// Every collision of a live shot first sends ApplyDamage and wakes nearby robots; ProjType
	/// then decides whether the shot ends.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if( m_alive )
		{
            // do damage
            DamageInfo d = new DamageInfo();
			d.damage = m_damage;
            d.stun_multiplier = m_stun_multiplier;
			d.push_force = m_push_force*Projectile.PUSH_FORCE;
			d.push_torque = m_push_torque;
			d.owner = m_owner;
			d.push_dir=c_transform.forward;
			d.pos = c_transform.position;
            // DontRequireReceiver lets walls and other objects without an ApplyDamage method take
            // the message without an error.
            collision.gameObject.SendMessage("ApplyDamage", d, SendMessageOptions.DontRequireReceiver);
            Robot.MaybeAwakenRobots(c_transform.position);
            switch (m_type)
            {
                // explode immediately
                default:
                    // Passes true when the hit was on the ENEMIES layer, which picks the damage
                    // death effect.
                    Explode(collision.gameObject.layer == (int)UnityObjectLayers.ENEMIES);
                    break;
                // flares are entirely handled by timer
                case ProjType.FLARE:
                    break;
                // charges defer to the owner and get destroyed with it
                case ProjType.CHARGES:
                    // Sticks to what it hit: parenting makes it follow that object, and removing
                    // the rigidbody stops its physics. Fire adds a rigidbody back on reuse.
                    c_transform.parent = collision.gameObject.transform;
                    UnityEngine.GameObject.Destroy(c_rigidbody);
                    break;
                case ProjType.REFLEX:
                    if (collision.gameObject.layer == (int)UnityObjectLayers.ENEMIES)
                    {
						Explode(true);
                    }
                    else if (m_bounce_allow)
                    {
                        // REFLEX explodes on its third counted wall bounce and CREEPER below on
                        // its eleventh; enemy hits explode at once.
                        m_bounces++;
                        if (m_bounces > 2)
                        {
                            Explode();
                        }
						m_bounce_allow=false;
                    }
                    break;
				// FLAK_MINI passes over non-enemy hits and lives until its lifetime ends.
				case ProjType.FLAK_MINI:
					if( collision.gameObject.layer==(int)UnityObjectLayers.ENEMIES )
					{
						Explode(true);
					}
					break;
                case ProjType.CREEPER:
                    if (collision.gameObject.layer == (int)UnityObjectLayers.ENEMIES)
                        Explode(true);
                    else if (m_bounce_allow)
                    {
                        m_bounces++;
                        if (m_bounces > 10)
                        {
                            Explode();
                        }
                        m_bounce_allow = false;
                    }
                    break;
                case ProjType.THUNDERBOLT:
                    Explode();
                    break;
            }
		}
	}
	
	/// <summary>
	/// Trigger contact damages robots without ending the shot. The pass-through list keeps a robot
	/// whose several colliders enter from being damaged more than once.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		// Searches the collider's object and its parents, so a hit on any child collider of a
		// robot counts.
		Robot robot=other.GetComponentInParent<Robot>();
		if(robot!=null)
		{
			GameObject other_go = robot.gameObject;
			// do we have any effect collider non-hits to filter out? sensors?  
			if( other_go == null || OnPassThruList(other_go))
				return;

			DamageInfo d = new DamageInfo();
			d.damage = m_damage;
            d.stun_multiplier = m_stun_multiplier;
			d.push_force = m_push_force*Projectile.PUSH_FORCE;
			d.push_torque = m_push_torque;
			d.owner = m_owner;
			d.push_dir=c_transform.forward;
			d.pos=c_transform.position;
			
			other_go.SendMessage("ApplyDamage", d, SendMessageOptions.DontRequireReceiver);
			m_passthru_list.Add( other_go );
			switch(m_type)
			{
			// THUNDERBOLT plays an impact effect and sound at every robot it passes through.
			case ProjType.THUNDERBOLT:
				GameObject go = ExplosionManager.CreateExplosionEffect(m_death_damage_particle, c_transform);
				GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.IMPACT_ROBO_1, c_transform.position, 
					0.5f, Random.Range(-0.15f,0.15f));
				break;
			}
		}
	}

	public bool OnPassThruList(GameObject go)
	{
		return m_passthru_list.Contains(go);
	}

    /// <summary>
    /// Ends the shot: it plays the death sound, detaches the trails, spawns the death effect and
    /// the DETONATOR flak, then deactivates the object so the pool can reuse it.
    /// </summary>
    public void Explode(bool damaged_something=false)
    {
		m_alive = false;
        if (m_death_sound_effect < SoundEffect.NUM_SOUNDEFFECTS)
            GameManager.m_audio_layer.PlayCuePos((int)m_death_sound_effect, c_transform.position, m_death_sound_volume, Random.Range(-0.1f, 0.1f));
        // detach the trail particles from us so they can linger
        if (m_trail_particle_instance != null)
        {
            // Stopping emission lets the particles already emitted fade before the delayed
            // Destroy.
            ParticleSystem[] pss = m_trail_particle_instance.GetComponents<ParticleSystem>();
            foreach (var ps in pss)
            {
                ps.enableEmission = false;
            }
            // Reparenting is needed because SetActive(false) on this object would otherwise hide
            // the trails at once.
            m_trail_particle_instance.transform.parent = GameManager.m_container_effects.transform;
            UnityEngine.GameObject.Destroy(m_trail_particle_instance, m_trail_post_lifetime);
        }

        if (m_trail_renderer_instance != null)
        {
            m_trail_renderer_instance.transform.parent = GameManager.m_container_effects.transform;
            UnityEngine.GameObject.Destroy(m_trail_renderer_instance, m_trail_post_lifetime);
        }

        // create death explosion for visual effect
        if (damaged_something && m_death_damage_particle != null)
        {
            GameObject go = ExplosionManager.CreateExplosionEffect(m_death_damage_particle, c_transform);
            // The effect is scaled by m_strength and credited to m_owner when it has an Explosion
            // component.
            ModifyExplosionStrength(go);
			Explosion ex = go.GetComponent<Explosion>();
			if( ex!=null )
			{
				ex.m_owner=m_owner;
			}
        }
        else if (m_death_particle != null)
        {
            GameObject go = ExplosionManager.CreateExplosionEffect(m_death_particle, c_transform);
            ModifyExplosionStrength(go);
			Explosion ex = go.GetComponent<Explosion>();
			if( ex!=null )
			{
				ex.m_owner=m_owner;
			}
        }

        // detonation spawns a ton of FLAK_MINI
        if (m_type == ProjType.DETONATOR)
        {
            // A second, lower-pitched cue plays on top of the usual death sound.
            GameManager.m_audio_layer.PlayCuePos((int)m_death_sound_effect, c_transform.position, 0.8f, Random.Range(-0.3f, -0.2f));
			ProjType created_type=ProjType.FLAK_MINI;
            for (int i = 0; i < 20; i++)
            {
                Quaternion rot = Random.rotationUniform;
                // Twenty FLAK_MINI shots with no owner, taken in turn from the FLAK_MINI pool and
                // fired in uniformly random directions.
                GameManager.m_proj_manager[(int)created_type].FireProjectile(c_transform.position, rot, null);
            }
            // re-allow firing of the next missile (the detonator explodtion counts for one shot)
            GameManager.m_player_ship.m_refire_missile_time = 0.3f;
        }

        // Components stay in place, so the next Fire only needs to reactivate the object.
        c_go.SetActive(false);
    }

    /// <summary>
    /// Only for strength above 0: a strength of 2 sets the emission rate to 2, particle scale and
    /// lifetime to 1.4, light scale to 1.8, and jitter to 0.
    /// </summary>
    public void ModifyExplosionStrength(GameObject dp)
    {
        if (m_strength > 0)
        {
            ParticleStartModifier psm = dp.GetComponent<ParticleStartModifier>();
            if (psm != null)
            {
                psm.m_emission_rate = 1f + m_strength * 0.5f;
                psm.m_part_scale = 1f + m_strength * 0.2f;
                psm.m_lifetime = 1f + m_strength * 0.2f;
                psm.m_light_scale = 1f + m_strength * 0.4f;
                psm.m_jitter = 0f;
            }
        }
    }

    /// <summary>
    /// Removes the shot at once with no sound, effect or lingering trail.
    /// </summary>
    public void KillInstant()
    {
		m_alive=false;
        // The trails go with the shot, or they would stay on it and be added to at each reuse.
        if (m_trail_particle_instance != null)
            UnityEngine.GameObject.Destroy(m_trail_particle_instance);
        if (m_trail_renderer_instance != null)
            UnityEngine.GameObject.Destroy(m_trail_renderer_instance);
        c_go.SetActive(false);
    }

	/// <summary>
	/// One-time setup called by the ProjectileManager constructor; it must run before Fire, because
	/// it caches components, creates the pass-through list and stores the base tuning.
	/// </summary>
	public void Initialize(GameManager gm, ProjectileManager pm)
	{
        m_proj_manager = pm;
        m_type = m_proj_manager.m_type;
		m_alive = false;
		c_go = gameObject;
		c_rigidbody = GetComponent<Rigidbody>();
		c_transform = GetComponent<Transform>();
		c_meshfilter = GetComponent<MeshFilter>();
		GameObject mesh_go=c_go.GetChildByName("_mesh");
		if(mesh_go!=null)
		{
			c_mesh_transform=mesh_go.transform;
		}
		c_renderer = GetComponent<Renderer>();
		c_light = GetComponent<Light>();
		c_collider = GetComponent<Collider>();
        m_cur_target = null;
		m_passthru_list=new List<GameObject>();
		c_go.SetActive(false);

        // Base values that Fire restores before each shot's type-specific scaling.
        m_init_damage = m_damage;
        m_init_push_force = m_push_force;
        m_init_push_torque = m_push_torque;
        m_init_acceleration = m_acceleration;
        m_init_homing_strength = m_homing_strength;
    }

    /// <summary>
    /// Reactivates this instance as a new shot. It resets per-shot state, places the shot, applies
    /// type adjustments, launches it with a one-step force and spawns its trails and muzzle flash.
    /// </summary>
    public void Fire(Vector3 pos, Quaternion rot, GameObject owner, float strength=0f)
    {
        m_alive = true;
		m_bounces = 0;
		m_bounce_allow=true;
        m_cur_target = null;
        m_homing_cur_strength = 0f;
        m_target_timer = 0;
        // A random starting phase makes hunters fired together spiral differently.
        m_no_target_spin = Random.Range(0, 6.2831855f);
        m_no_target_strength = 0;
		m_passthru_list.Clear();

        // Restores the base values so the previous shot's THUNDERBOLT or CREEPER changes do not
        // stack.
        m_damage = m_init_damage;
		m_acceleration = m_init_acceleration;
        m_push_force = m_init_push_force;
        m_push_torque = m_init_push_torque;
        m_homing_strength = m_init_homing_strength;
        m_strength = strength;

		c_transform.parent = GameManager.m_container_projectiles.transform;
		// A charge that stuck lost its rigidbody there, so it gets one like the prefab's back.
		if (c_rigidbody == null)
		{
			Rigidbody prefab_rb = m_proj_manager.m_proj_prefab.GetComponent<Rigidbody>();
			c_rigidbody = c_go.AddComponent<Rigidbody>();
			// Copies mass, drag, angular drag and gravity from the manager's prefab.
			c_rigidbody.mass = prefab_rb.mass;
			c_rigidbody.drag = prefab_rb.drag;
			c_rigidbody.angularDrag = prefab_rb.angularDrag;
			c_rigidbody.useGravity = prefab_rb.useGravity;
		}
		m_owner = owner;
        c_go.SetActive(true);
		// Lifetime and speed are rolled again for each shot.
		m_lifetime=Lifetime();
		m_init_speed=InitSpeed(owner);
		c_transform.position = pos;
		c_transform.rotation = rot;

		Vector3 move_dir = rot * Vector3.forward;
		// Clears motion left from the previous use before the launch force is added.
		c_rigidbody.velocity = Vector3.zero;
		c_rigidbody.angularVelocity = Vector3.zero;

        if (m_homing_strength > 0)
        {
            // Homing searches read GameManager.m_robot_list, so it is refreshed at launch.
            GameManager.UpdateRobotList();
        }

        if (m_type == ProjType.CREEPER)
        {
            // add a bunch of rotation to the creeper
            Vector3 rot_vec = Random.onUnitSphere * Random.Range(15f, 25f);
            // Each creeper gets a little extra acceleration, spin and ±10% homing, so a volley
            // spreads out.
            m_acceleration += Random.Range(0f, .2f);
            c_rigidbody.AddTorque(rot_vec*c_rigidbody.mass);
            m_homing_strength *= Random.Range(0.9f, 1.1f);
        }
        else if (m_type == ProjType.THUNDERBOLT)
        {
            // create appropriate size
            c_transform.localScale = Vector3.one*(1.0f + m_strength);
            // At strength 1 the thunderbolt is twice the size, does 3× damage, 1.25× push and
            // torque, 1.4× speed, with particle start size 6.
            m_damage *= (1.0f + m_strength*2.0f);
            m_push_force *= (1.0f + m_strength*0.25f);
            m_push_torque *= (1.0f + m_strength*0.25f);
            m_init_speed *= (1.0f + m_strength*0.4f);
            var ps = c_go.GetComponentInChildren<ParticleSystem>();
            if (ps!=null)
            {
                ps.startSize = 3f*(1.0f + m_strength);
            }
        }

		// A force of mass × speed / fixedDeltaTime acting for one physics step changes the
		// velocity by m_init_speed: a speed of 15 with a 0.02 s step is a force of 750 × mass.
		c_rigidbody.AddForce(move_dir * (c_rigidbody.mass*(m_init_speed/Time.fixedDeltaTime)));

        // if this is fired from a moving object... make it inherit some of that speed
        if (m_player_vel_inherit>0f)
        {
            Rigidbody owner_rb = owner.GetComponentInChildren<Rigidbody>();
            Vector3 owner_vel = owner_rb.velocity;
            // The same one-step trick adds m_player_vel_inherit times the owner's velocity.
            c_rigidbody.AddForce((c_rigidbody.mass*m_player_vel_inherit)/Time.fixedDeltaTime*owner_vel);
        }

		// create trail particle effect
		if (m_trail_particle!=null)
		{
			m_trail_particle_instance=(GameObject)Object.Instantiate(m_trail_particle, c_transform.position, c_transform.rotation);
			// Parented so the trail follows the shot until Explode detaches it.
			m_trail_particle_instance.transform.parent = c_transform;
            if (m_type == ProjType.THUNDERBOLT)
            {
                ParticleStartModifier psm = m_trail_particle_instance.GetComponent<ParticleStartModifier>();
                if (psm != null)
                {
                    // Larger charges give thunderbolt trails more jitter, longer life and denser
                    // emission.
                    psm.m_jitter = 0.005f + m_strength * 0.015f;
                    psm.m_lifetime = 1f + m_strength * 1.5f;
                    psm.m_emission_rate = 1f + m_strength * 2f;
                }
            }
        }

        if (m_trail_renderer!=null)
        {
            m_trail_renderer_instance = (GameObject)Object.Instantiate(m_trail_renderer, c_transform.position, c_transform.rotation);
            m_trail_renderer_instance.transform.parent = c_transform;
        }

        if (m_muzzle_flash_particle != null)
        {
            GameObject dp = ExplosionManager.CreateExplosionEffect(m_muzzle_flash_particle, c_transform);
            // The muzzle flash is parented to the owner so it moves with the ship instead of
            // staying at the launch point.
            if (m_owner!=null)
                dp.transform.parent = m_owner.transform;
		}
    }

	public float Lifetime()
	{
        return m_lifetime_max < 0.0f ? m_lifetime_min : Random.Range(m_lifetime_min, m_lifetime_max);
    }

	/// <summary>
	/// Shots from anything other than the player's ship are multiplied by the difficulty table
	/// entry for the current level.
	/// </summary>
	public float InitSpeed(GameObject owner)
	{
		float speed_raw = m_init_speed_max < 0.0f ? m_init_speed_min : Random.Range(m_init_speed_min, m_init_speed_max);
		if (owner != GameManager.m_player_ship.c_go)
			speed_raw *= GameManager.dl_projectile_initial_speed_scale[GameManager.m_difficulty_level];
		return speed_raw;
	}
}
