/*
 * Handles physical damage effects for a robot. It darkens mesh vertex colours near a hit and
 * breaks small child meshes off as flying debris. It also attaches spark trails to larger pieces,
 * turns the body toward a point, and spins blades with looping sounds. DamageSomeVerts only writes
 * the per-mesh colour arrays in m_dmg_vert_colors and raises m_update_colors. UpdateVertColors
 * later pushes those arrays into the meshes and clears the flag. MaybeSpinBlades ramps the
 * m_blade_spin_speed, m_blade_spin_sound and m_blade_grind_sound levels, and PlayBladeSounds reads
 * them to drive the two looping audio cues.
 */
using UnityEngine;
using System.Collections.Generic;
using Overload;

public partial class Robot : MonoBehaviour {
    public enum DebrisType
    {
        INSTANT_EXPLODE,
        INSTANT_DISAPPEAR,
        INSTANT_DISSOLVE,
        INSTANT_SHATTER,
        QUICK_EXPLODE,
        FIRE_EXPLODE,
        FIRE_SHATTER,
        SMOKEFIRE_EXPLODE,
        SMOKEFIRE_EXPLODE2,
        SPARK_BURNAWAY,
        SPARK_EXPLODE,
        SPARK_EXPLODE_MINOR,
        SMOKE_EXPLODE,
        SMOKE_SHRINK,
        SMOKE_SHATTER,
        NOTHING_SHRINK,

        NEVERDIE,

        /// <summary>
        /// NUM follows the last real member, so its value equals the count of debris types before
        /// it, including NEVERDIE.
        /// </summary>
        NUM
    };

    // Explosion sequence types
    public enum ExplosionType
    {
        FIREY,
        DRIFT,
        SPIN,
        SPARKY,
        STAGED,
        /// <summary>
        /// REACTOR is declared after NUM, so NUM counts only the five sequences above it and
        /// REACTOR takes the value 6.
        /// </summary>
        NUM,
        REACTOR,
    };

    public struct ProjectileIndex
    {
        public bool alive;
        public int type;
        public int slot;
    };

    public struct PathNode
    {
        public float distance;
        public int segnum;
        public int children;
        public int parent;
    };

    public void DamageSomeVerts(Vector3 pos, float damage, float range)
    {
        // Kept only for symmetry; the test below compares plain distance against range, so this
        // squared value is not read.
        float range_sqr = range * range;

        MeshFilter[] mesh_filters = c_go.GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter mf in mesh_filters)
        {
            Mesh nonalloc_mesh = mf.mesh;
            Transform nonalloc_trans = mf.transform;

            // Effect meshes named fx_ and quad meshes are left untouched so particle cards never
            // get darkened.
            if (nonalloc_trans.name.StartsWith("fx_")) continue;
            if (nonalloc_mesh.name.Contains("Quad")) continue;

            int dmg_mesh_index = -1;

            // Distance is measured from the hit to the world-space centre of each mesh's bounds,
            // so a whole mesh is either damaged or skipped, never partly.
            float dist = (nonalloc_trans.TransformPoint(nonalloc_mesh.bounds.center) - pos).magnitude;
            if (dist < range)
            {
                dmg_mesh_index = FindDamageMeshIndex(nonalloc_mesh.name);

                // Damage falls off linearly with distance, e.g. range 2, dist 1, damage 0.5 gives
                // (2-1)*0.5*70 = 35.
                int delta_damage = (int)((range - dist) * (damage) * 70.0f);
                for (int v = 0; v < nonalloc_mesh.vertexCount; v++)
                {
                    // Only the red channel is lowered, by delta_damage plus a random 0 to 9, and
                    // it is clamped at 0 before the byte cast so it cannot wrap around to a bright
                    // value.
                    m_dmg_vert_colors[dmg_mesh_index][v].r = (byte)Mathf.Max(0, m_dmg_vert_colors[dmg_mesh_index][v].r - delta_damage - Random.Range(0, 10));
                }
            }
        }

        // Colours are not applied here; the flag tells the caller that UpdateVertColors must run
        // to make the damage visible.
        m_update_colors = true;
    }

    // Actually update the mesh colors for damaged verts
    public void UpdateVertColors()
    {
        int mesh_index;
        MeshFilter[] mesh_filters = c_go.GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter mf in mesh_filters)
        {
            Mesh mesh = mf.mesh;

            // The mesh name is the key into m_dmg_vert_colors; a result of -1 means the mesh has
            // no damage array and is skipped.
            mesh_index = FindDamageMeshIndex(mesh.name);
            // mf.mesh is the per-renderer mesh instance in Unity, so writing colors32 changes this
            // robot only and not the shared mesh asset.
            if (mesh_index > -1) mesh.colors32 = m_dmg_vert_colors[mesh_index];
        }

        m_update_colors = false;
    }

    // MeshFilter lookup by proximity
    public void MaybeDislodgePiece(Vector3 pos, bool ignore_size= false)
    {
        Transform[] trans_list = this.GetComponentsInChildren<Transform>();
        GameObject go;
        Transform closest_trans = null;
        // Comparisons use squared distance, so this start value means only d_ pieces within about
        // 316 units (the square root of 99999) can be chosen.
        float closest_dist = 99999.0f; 
        float dist;

        foreach(Transform t in trans_list)
        {
            go = t.gameObject;
            // Only children whose name starts with d_ and that carry a MeshFilter count as
            // detachable pieces.
            if (go != null && go.GetComponent<MeshFilter>() != null && go.name.StartsWith("d_"))
            {
    		    dist = (t.position - pos).sqrMagnitude;
    		    if(dist < closest_dist)
    		    {
    		        closest_dist = dist;
    		        closest_trans = t;
    		    }
            }
        }
    
        if(closest_trans != null)
        {
            go = closest_trans.gameObject;
    		MeshFilter mf = go.GetComponent<MeshFilter>();
    		Mesh mesh = mf.sharedMesh;

    		Vector3 local_position_avg = mesh.bounds.center;
    		// This product of the half-extents is a relative size, not a true volume; it is only
    		// compared against m_total_volume.
    		float mesh_volume = mesh.bounds.extents.x * mesh.bounds.extents.y * mesh.bounds.extents.z;
            
    		// Example: a relative volume of 0.1 against a total of 1 gives sqrt(0.1) ≈ 0.32, under
    		// 0.35, so the piece may come off unless it is large and ignore_size is false.
    		float size_percent = Mathf.Sqrt(mesh_volume / m_total_volume);
    		if(size_percent < 0.35f || ignore_size) 
    		{
    		    Rigidbody go_rigidbody = go.GetComponent<Rigidbody>();
    		    // A piece that already has a Rigidbody gets no new physics or effects here.
    		    if(go_rigidbody == null) 
    		    {
    		        go_rigidbody = go.AddComponent<Rigidbody> ();
    		        go_rigidbody.useGravity = false;
    		        go_rigidbody.mass = c_rigidbody.mass * (0.1f + size_percent);
    		        go_rigidbody.drag = 0.2f;
    		        go_rigidbody.detectCollisions = true;
    		        go_rigidbody.inertiaTensor = go_rigidbody.inertiaTensor * 25.0f;
    		        // The bounds centre is limited to unit length and its unit direction is added,
    		        // so pieces fly outward at up to 2 times 1 to 2, e.g. centre (0, 0.5, 0) gives
    		        // (0, 1.5, 0) scaled by 1 to 2.
    		        go_rigidbody.velocity = 
    			        (((local_position_avg.magnitude > 1.0f) ? 
    					        local_position_avg.normalized : 
    					        local_position_avg)
    					        + local_position_avg.normalized) 
    			        * Random.Range(1.0f, 2.0f); 

    		        // Reactor pieces carry 2 to 4 times the body's velocity, while other robots
    		        // pass on only 0.6 to 0.8 of it.
    		        if(type == EnemyType.REACTOR)
    		        {
    		            go_rigidbody.velocity += this.c_rigidbody.velocity * Random.Range(2.0f, 4.0f);
    		        }
    		        else
    		        {
    		            go_rigidbody.velocity += this.c_rigidbody.velocity * Random.Range(0.6f, 0.8f);
    		        }

    		        go.layer = (int)UnityObjectLayers.DEBRIS; // Debris layer, no interaction with player
    		        go.tag = "Exploder";	// Explodey
    		        // Detaching the piece removes it from this hierarchy, so later child searches
    		        // will not find it again.
    		        closest_trans.parent = null;
    		        ExplosionManager.ExploderActivate(closest_trans, Random.Range(5, 10), Random.Range(2.0f, 4.0f), 5.0f);

                    // Runs after the reparent, because the Animator must be rebound once its child
                    // hierarchy has changed.
                    this.FixAnimationForDislodgedPiece();
    		        ExplosionProps explosion_props = new ExplosionProps(1.0f, 1.0f, 0.9f, 0.7f);
    		        ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", closest_trans, Random.Range(15, 20), explosion_props, true);
    		        ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", closest_trans, Random.Range(10, 15), explosion_props, true);
    		        // Larger pieces are more likely to add a minor explosion, e.g. size 0.3 needs
    		        // a random value above 0.4, about 60% of the time.
    		        if(Random.Range(0.0f, 1.0f) + size_percent > 0.7f) 
    		        {
    		            explosion_props.m_scale = 0.7f;
    		            ExplosionManager.CreateMinorExplosion(closest_trans, explosion_props);
    		        }
    	        }
            }
        }
    }

    public void FixAnimationForDislodgedPiece(bool play_again = true)
    {
        if (c_anim != null)
        {
            // The current layer-0 state is captured before Rebind, because Rebind resets playback;
            // it is replayed below at the same normalized time and speed.
            AnimatorStateInfo state = c_anim.GetCurrentAnimatorStateInfo(0);
            c_anim.Rebind();

            if (play_again)
            {
                c_anim.Play(state.shortNameHash, 0, state.normalizedTime);
                c_anim.speed = state.speed;
            }
        }
    }

    // MeshFilter lookup, but not by proximity
    public Transform DislodgeRandomPiece(bool with_streaks)
    {
        Transform[] trans_list = this.GetComponentsInChildren<Transform>();
        List<Transform> pieces = new List<Transform>();

        foreach (Transform t in trans_list)
        {
            GameObject go = t.gameObject;
            if (go != null && go.GetComponent<MeshFilter>() != null)
            {
                MeshFilter mf = go.GetComponent<MeshFilter>();
                Mesh mesh = mf.sharedMesh;

                Vector3 local_position_avg = mesh.bounds.center;
                float mesh_volume = mesh.bounds.extents.x * mesh.bounds.extents.y * mesh.bounds.extents.z;

                float size_percent = Mathf.Sqrt(mesh_volume / m_total_volume);
                if (size_percent < 0.35f)
                {
                    pieces.Add(t);
                }
            }
        }

        if (pieces.Count > 0)
        {
            Transform result = pieces[Random.Range(0, pieces.Count)];
            GameObject go = result.gameObject;
            Rigidbody go_rigidbody = go.GetComponent<Rigidbody>();
            // The random choice is not retried, so picking a piece that already has a Rigidbody
            // also returns null.
            if (go_rigidbody == null)
            {
                MeshFilter mf = go.GetComponent<MeshFilter>();
                Mesh mesh = mf.sharedMesh;

                Vector3 local_position_avg = mesh.bounds.center;
                float mesh_volume = mesh.bounds.extents.x * mesh.bounds.extents.y * mesh.bounds.extents.z;
                float size_percent = Mathf.Sqrt(mesh_volume / m_total_volume);

                go_rigidbody = go.AddComponent<Rigidbody>();
                go_rigidbody.useGravity = false;
                go_rigidbody.mass = c_rigidbody.mass * (0.1f + size_percent);
                go_rigidbody.drag = 0.2f;
                go_rigidbody.detectCollisions = true;
                go_rigidbody.inertiaTensor = go_rigidbody.inertiaTensor * 25.0f;
                go_rigidbody.velocity =
                    (((local_position_avg.magnitude > 1.0f) ?
                            local_position_avg.normalized :
                            local_position_avg)
                            + local_position_avg.normalized)
                    * Random.Range(1.0f, 2.0f);
                // Inherits only 0.2 to 0.4 of the body's velocity, less than MaybeDislodgePiece
                // gives.
                go_rigidbody.velocity += this.c_rigidbody.velocity * Random.Range(0.2f, 0.4f);
                go.layer = (int)UnityObjectLayers.DEBRIS; // Debris layer, no interaction with player
                go.tag = "Exploder";	// Explodey
                result.parent = null;
                ExplosionManager.ExploderActivate(result, Random.Range(5, 10), Random.Range(2.0f, 4.0f), 5.0f);

                // Rebinds without replaying, so the animation is left at its reset state.
                this.FixAnimationForDislodgedPiece(false);
                ExplosionProps explosion_props = new ExplosionProps(1.0f, 1.0f, 0.9f, 0.7f);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", result, Random.Range(15, 20), explosion_props, true);
                if (with_streaks)
                {
                    ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", result, Random.Range(10, 15), explosion_props, true);
                }
                // Unlike MaybeDislodgePiece, a minor explosion always follows here.
                ExplosionManager.CreateMinorExplosion(result, explosion_props);

                return result;
            }
        }

        return null;

    }

    // Add trail sparks
    public void AddSparksToRandomPiece(int count)
    {
        Transform[] trans_list = this.GetComponentsInChildren<Transform>();
        List<Transform> pieces = new List<Transform>();

        foreach (Transform t in trans_list)
        {
            GameObject go = t.gameObject;
            if (go != null && go.GetComponent<MeshFilter>() != null)
            {
                MeshFilter mf = go.GetComponent<MeshFilter>();
                Mesh mesh = mf.sharedMesh;

                Vector3 local_position_avg = mesh.bounds.center;
                float mesh_volume = mesh.bounds.extents.x * mesh.bounds.extents.y * mesh.bounds.extents.z;

                float size_percent = Mathf.Sqrt(mesh_volume / m_total_volume);
                // Only pieces larger than 0.2 of the body size get sparks, the opposite end from
                // the small pieces that get dislodged.
                if (size_percent > 0.2f)
                {
                    pieces.Add(t);
                }
            }
        }

        // Picks up to count distinct pieces without replacement; once the pool is empty the
        // remaining iterations do nothing.
        for (int i = 0; i < count; i++)
        {
            if (pieces.Count > 0)
            {
                int random_index = Random.Range(0, pieces.Count);
                Transform result = pieces[random_index];
                pieces.Remove(pieces[random_index]);

                GameObject go = result.gameObject;
                MeshFilter mf = go.GetComponent<MeshFilter>();
                Mesh mesh = mf.sharedMesh;

                GameObject spark_go = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_spark1", result, new ExplosionProps(1, 1, 1.2f, 1.0f));
                spark_go.transform.parent = result;
                // These three lists are appended together, so one index refers to the spark, its
                // host piece and that piece's mesh.
                m_sparks_trans.Add(spark_go.transform);
                m_sparks_mesh_trans.Add(result);
                m_sparks_mesh.Add(mesh);
            }
        }
    }

    // Helpers
    public void ApplyTorqueTowardsPosition(Vector3 pos, float spd)
    {
	    Vector3 offset = pos - c_transform.position;
	    // Within 0.1 units the direction is unstable, so no torque is applied.
	    if(offset.magnitude > 0.1f) {
		    // The cross product of forward and the target direction gives the axis that turns
		    // forward toward the target, and its length is the sine of the angle between them.
		    Vector3 torque = Vector3.Cross(transform.forward, offset.normalized);

            Quaternion full_orientation = transform.rotation * c_rigidbody.inertiaTensorRotation;
            // The torque is moved into the inertia tensor's principal frame, scaled per axis by
            // the tensor, and moved back, so the turn rate stays similar for any mass
            // distribution.
            Vector3 transformed_torque = full_orientation 
                * Vector3.Scale(c_rigidbody.inertiaTensor, Quaternion.Inverse(full_orientation) * torque);

            c_rigidbody.AddTorque(spd * transformed_torque, ForceMode.Impulse);
	    }
    }

    public void MaybeSpinBlades(bool spin)
    {
        if (has_blades)
        {
            if (spin && !m_dying)
            {
                // The first spin call only creates the two emitters; their emission is first set
                // on the next call.
                if (m_spark_effect_go == null)
                {
                    // Emitters
                    m_spark_effect_go = GameObject.Instantiate(m_spark_effect_prefab);
                    m_spark_effect_go.transform.position = m_left_blade_transform.position +
                        m_left_blade_transform.right * 0.05f;
                    m_spark_effect_go.transform.rotation = m_left_blade_transform.rotation;
                    m_spark_effect_go.transform.parent = m_left_blade_transform;
                    m_spark_script = m_spark_effect_go.GetComponent<RotateEffect2>();

                    m_spark_effect_go2 = GameObject.Instantiate(m_spark_effect_prefab);
                    m_spark_effect_go2.transform.position = m_right_blade_transform.position +
                        m_right_blade_transform.right * -0.05f;
                    m_spark_effect_go2.transform.rotation = m_right_blade_transform.rotation;
                    // The right emitter is mirrored by a 180 degree turn about its own up axis,
                    // and m_y_rot is set to match.
                    m_spark_effect_go2.transform.Rotate(Vector3.up, 180, Space.Self); // Because right effect is flipped wrt axis
                    m_spark_effect_go2.transform.parent = m_right_blade_transform;
                    m_spark_script2 = m_spark_effect_go2.GetComponent<RotateEffect2>();
                    m_spark_script2.m_y_rot = 180;
                }
                else
                {
                    m_spark_script.m_emit_sparks = m_blade_spin_speed;
                    m_spark_script2.m_emit_sparks = m_blade_spin_speed;
                }
                // Each call adds one fixed timestep, so the spin takes about 1 second of fixed
                // time to reach full speed; sound reaches full in about a third of that.
                m_blade_spin_speed = Mathf.Min(m_blade_spin_speed + Time.fixedDeltaTime, 1.0f);
                m_blade_spin_sound = Mathf.Min(m_blade_spin_sound + Time.fixedDeltaTime * 3.0f, 1.0f);
                if (m_blade_spin_sound >= 1.0f)
                {
                    // The grind level only starts rising once the spin sound is at full level,
                    // then needs about 0.25 seconds more.
                    m_blade_grind_sound = Mathf.Min(m_blade_grind_sound + Time.fixedDeltaTime * 4.0f, 1.0f);
                }
            }
            else
            {
                // Spin-down is slower than spin-up: about 1.4 seconds for speed, 0.67 for spin
                // sound and 0.5 for grind, each clamped at 0.
                m_blade_spin_speed = Mathf.Max(m_blade_spin_speed - Time.fixedDeltaTime * 0.7f, 0);
                m_blade_spin_sound = Mathf.Max(m_blade_spin_sound - Time.fixedDeltaTime * 1.5f, 0);
                m_blade_grind_sound = Mathf.Max(m_blade_grind_sound - Time.fixedDeltaTime * 2.0f, 0);
                // Emitters exist only after a spin call has run, so both scripts are updated only
                // when the first one is set.
                if (m_spark_script != null)
                {
                    m_spark_script.m_emit_sparks = m_blade_spin_speed;
                    m_spark_script2.m_emit_sparks = m_blade_spin_speed;
                }
            }

            // Spin trans
            if (m_blade_spin_speed > 0 && !m_is_dying)
            {
                PlayBladeSounds();

                // The blades turn in opposite directions, at up to 2.5 degrees per call when the
                // spin speed is 1.
                m_left_blade_transform.Rotate(Vector3.right, m_blade_spin_speed * 2.5f);
                m_right_blade_transform.Rotate(Vector3.right, m_blade_spin_speed * -2.5f);
            }
            else if (m_is_dying)
            {
                PlayBladeSounds();
            }
        }
    }

    public void PlayBladeSounds()
    {
        // A negative handle means the loops are not yet playing; starting them on this call skips
        // the property update until the next call.
        if (m_sound_blade1 < 0)
        {
            m_sound_blade1 = GameManager.m_audio_layer.PlayCuePosLoop(59, c_transform.position, 0, -1);
            m_sound_blade2 = GameManager.m_audio_layer.PlayCuePosLoop(60, c_transform.position, 0, -1);
            // Both loops are parented to the robot so they follow it as it moves.
            GameManager.m_audio_layer.SetSoundParent(m_sound_blade1, c_transform);
            GameManager.m_audio_layer.SetSoundParent(m_sound_blade2, c_transform);
        }
        else
        {
            // With full spin and no hit, the first property is 0.4 and the second is 0.0 to 0.02;
            // each hit level raises the second property by up to 0.2.
            GameManager.m_audio_layer.SetSoundProps(m_sound_blade1, m_blade_spin_sound * 0.4f, -0.1f + m_blade_spin_sound * Random.Range(0.1f, 0.12f) + m_blade_hit_sound * 0.2f);
            GameManager.m_audio_layer.SetSoundProps(m_sound_blade2, m_blade_grind_sound * 0.4f + m_blade_hit_sound * 0.5f, -0.1f + m_blade_grind_sound * m_blade_grind_sound * Random.Range(0.2f, 0.22f) + m_blade_hit_sound * 0.5f);
            // The hit level fades by 3% each call, which halves it after about 23 calls.
            m_blade_hit_sound *= 0.97f;
        }
    }
}
