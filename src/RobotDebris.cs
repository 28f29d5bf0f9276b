/*
 * Runs a spawned piece of debris from birth to removal. Start tags it, plays an optional birth
 * explosion, and parents trail emitters and an optional glowing overlay to it. Update counts the
 * lifetime down and moves the spark trail over the mesh. Die plays the death effect when lifetime
 * runs out or ApplyDamage brings hp to zero; damage first raises the effect one step. Dissolve and
 * shrink keep the object alive, so later calls to Die from Update finish the job, and m_died
 * decides whether a call destroys the object at once and releases the trails.
 */
using Overload;
using UnityEngine;

public class RobotDebris : MonoBehaviour
{
    /// <summary>
    /// Effect played once in Start; NONE and NUM match no case there, so nothing is spawned.
    /// </summary>
    public enum BirthEffect
    {
        EXPLODE_SMALL,
        EXPLODE_MEDIUM,
        EXPLODE_LARGE,
        NONE,
        NUM
    }

    /// <summary>
    /// How Die removes the debris; NEVER_DIE is swapped for SHRINK or SHATTER the first time Die
    /// runs.
    /// </summary>
    public enum DeathEffect
    {
        EXPLODE_MINOR,
        EXPLODE_NORMAL,
        EXPLODE_MAJOR,
        DISSOLVE_AWAY,
        SHATTER,
        SHATTER_NO_EXPLODE,
        SHRINK,
        NEVER_DIE,
        INSTANT,
        NUM
    }

    public enum ScorchEffect
    {
        NONE,
        SCORCH1,
        NUM
    }

    /// <summary>
    /// Which emitters Start attaches; NONE and DISSOLVE_AWAY attach none.
    /// </summary>
    public enum TrailEffect
    {
        SMOKE,
        FIRE,
        FIRE_SMOKE,
        SPARK,
        DISSOLVE_AWAY,
        NONE,
        NUM
    }

    private Rigidbody c_rigidbody;
    private Transform c_transform;
    private Mesh c_mesh;
    private GameObject c_go_overlay;

    public BirthEffect m_birth_effect = BirthEffect.NONE;
    public DeathEffect m_death_effect = DeathEffect.EXPLODE_MINOR;
    public ScorchEffect m_scorch_effect = ScorchEffect.NONE;
    public TrailEffect m_trail_effect = TrailEffect.SPARK;

    /// <summary>
    /// Seconds of game time before Update starts calling Die, which then runs every frame until the
    /// object is gone.
    /// </summary>
    public float m_lifetime = 0.5f;
    /// <summary>
    /// Health that ApplyDamage reduces; at zero or below the debris dies by damage.
    /// </summary>
    public float m_hp = 20;

    /// <summary>
    /// Relaxed toward 1 every frame by Update.
    /// </summary>
    public float m_explosion_dampen = 0.6f;

    /// <summary>
    /// These three multipliers feed every ExplosionProps built in Start and Die.
    /// </summary>
    public float m_part_scale = 1;
    public float m_part_emit = 1;
    public float m_part_speed = 1;

    /// <summary>
    /// Set once a death effect has completed; the next call to Die just destroys the object.
    /// </summary>
    private bool m_died;
    private GameObject c_go_trail;
    private GameObject c_go_trail2;

    /// <summary>
    /// Current uniform scale during the SHRINK death, counting down from 1.
    /// </summary>
    private float m_shrink_amt = 1;

    // Use this for initialization
    private void Start()
    {
        c_rigidbody = gameObject.GetComponent<Rigidbody>();
        c_transform = gameObject.GetComponent<Transform>();
        c_mesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

        // Replaces the prefab's tag; the shatter deaths later change it to "Exploder".
        gameObject.tag = "Debris";

        // Arguments are scale, emit rate, lifetime and speed, the same order the EXPLODE_LARGE
        // copy uses.
        var ep = new ExplosionProps(m_part_scale, m_part_emit, 1, m_part_speed);

        switch (m_birth_effect)
        {
            case BirthEffect.EXPLODE_SMALL:
                ExplosionManager.CreateMinorExplosion(c_transform, ep);
                // Particle count is the emit multiplier times a random 10 to 15, truncated; with
                // m_part_emit 2 that is 20 to 29.
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks_minor1", c_transform,
                    (int)(ep.m_emit_rate * Random.Range(10f, 15f)), ep);
                break;
            case BirthEffect.EXPLODE_MEDIUM:
                ExplosionManager.CreateSimpleExplosion(c_transform, ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks_minor1", c_transform,
                    (int)(ep.m_emit_rate * Random.Range(20f, 25f)), ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform,
                    (int)(ep.m_emit_rate * Random.Range(10f, 15f)), ep);
                break;
            case BirthEffect.EXPLODE_LARGE:
                // Large births use a copy with scale, lifetime and speed raised 10% for the main
                // blast only; the sparks and streaks keep ep.
                var ep2 = new ExplosionProps(ep.m_scale * 1.1f, ep.m_emit_rate, ep.m_lifetime * 1.1f, ep.m_speed * 1.1f);
                ExplosionManager.CreateSimpleExplosion(c_transform, ep2);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform,
                    (int)(ep.m_emit_rate * Random.Range(20f, 25f)), ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform,
                    (int)(ep.m_emit_rate * Random.Range(15f, 20f)), ep);
                break;
        }

        // The birth effects are done with ep, so its emit rate is reset to 1 and smoke and fire
        // trails do not scale with m_part_emit.
        ep.m_emit_rate = 1;

        switch (m_trail_effect)
        {
            case TrailEffect.SMOKE:
                c_go_trail = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_smoke1", c_transform, ep);
                break;
            case TrailEffect.FIRE:
                c_go_trail = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_fire1", c_transform, ep);
                // The spark trail emits at m_part_emit times m_part_scale but at scale 1; for
                // example 2 and 1.5 give an emit rate of 3.
                ep.m_emit_rate = m_part_emit*m_part_scale;
                ep.m_scale = 1;
                c_go_trail2 = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_spark1", c_transform, ep);
                break;
            case TrailEffect.FIRE_SMOKE:
                c_go_trail = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_fire_smoke1", c_transform, ep);
                ep.m_emit_rate = m_part_emit*m_part_scale;
                ep.m_scale = 1;
                c_go_trail2 = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_spark1", c_transform, ep);
                break;
            case TrailEffect.SPARK:
                ep.m_emit_rate = m_part_emit*m_part_scale;
                ep.m_scale = 1;
                c_go_trail2 = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_spark1", c_transform, ep);
                break;
            case TrailEffect.DISSOLVE_AWAY:
                break;
        }

        switch (m_scorch_effect)
        {
            case ScorchEffect.SCORCH1:
                c_go_overlay = ExplosionManager.AddMeshOverlay("shell_glowing1", c_mesh);
                break;
        }

        // The overlay is given the debris pose before parenting, so it stays on the mesh as the
        // debris tumbles.
        if (c_go_overlay != null)
        {
            c_go_overlay.transform.position = c_transform.position;
            c_go_overlay.transform.rotation = c_transform.rotation;
            c_go_overlay.transform.parent = c_transform;
        }

        if (c_go_trail != null)
        {
            // The smoke or fire trail is pinned to one random mesh vertex; once parented it stays
            // at that spot in local space.
            c_go_trail.transform.position = c_transform.TransformPoint(c_mesh.vertices[Random.Range(0, c_mesh.vertexCount)]);
            c_go_trail.transform.parent = c_transform;
        }

        // Only parented here; Update moves this emitter to a new vertex every frame.
        if (c_go_trail2 != null)
        {
            c_go_trail2.transform.parent = c_transform;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Lifetime is not clamped, so once it reaches zero every later frame calls Die; SHRINK and
        // the second call that destroys a shattered object rely on this.
        m_lifetime -= RUtility.FRAMETIME_GAME;

        if (m_lifetime <= 0)
        {
            Die();
        }

        // Climbs by 5 per second of game time up to 1; from 0.6 it reaches 1 after 0.08 seconds.
        m_explosion_dampen = Mathf.Min(1, m_explosion_dampen + RUtility.FRAMETIME_GAME * 5);

        switch (m_trail_effect)
        {
            case TrailEffect.FIRE:
            case TrailEffect.FIRE_SMOKE:
            case TrailEffect.SPARK:
                // Start creates c_go_trail2 for these three trail types, so it is set here;
                // jumping it to a random vertex each frame spreads sparks over the surface.
                c_go_trail2.transform.position = c_transform.TransformPoint(c_mesh.vertices[Random.Range(0, c_mesh.vertexCount)]);
                break;
            case TrailEffect.DISSOLVE_AWAY:
                break;
        }
    }

    /// <summary>
    /// Called from Update when lifetime runs out and from ApplyDamage with by_damage true.
    /// </summary>
    private void Die(bool by_damage = false)
    {
        if (m_died)
        {
            Destroy(gameObject);
            return;
        }

        if (m_death_effect == DeathEffect.NEVER_DIE)
        {
            m_death_effect = RUtility.RandomBool() ? DeathEffect.SHRINK : DeathEffect.SHATTER;
        }

        // Raises the death effect one step; see UpgradeDeathEffect for the mapping.
        if (by_damage)
        {
            UpgradeDeathEffect();
        }

        // c_transform is assigned only in Start, so a lethal hit that arrives before Start has run
        // would find it null.
        if (c_transform == null)
        {
            Debug.Log("Trying to reacquire transform for object: " + name);
            c_transform = gameObject.GetComponent<Transform>();
        }

        m_died = true;

        ExplosionProps ep = new ExplosionProps(m_part_scale, m_part_emit, 1, m_part_speed);
        // Integer Random.Range leaves out the upper bound, so the count is 5 to 9.
        int shatter_num = Random.Range(5, 10);

        switch (m_death_effect)
        {
            case DeathEffect.DISSOLVE_AWAY:
                // Dissolve turns into a delayed INSTANT death: m_died stays false and lifetime
                // restarts at 0.5 to 0.8 s. Changing the trail type stops Update from moving the
                // spark trail.
                m_died = false;
                m_death_effect = DeathEffect.INSTANT;
                m_trail_effect = TrailEffect.DISSOLVE_AWAY;
                m_lifetime = Random.Range(0.5f, 0.8f);
                break;
            case DeathEffect.INSTANT:
                Destroy(gameObject);
                break;
            case DeathEffect.SHRINK:
                m_died = false;
                // Each call removes half a frame of game time from the scale; at 1/60 s per frame
                // that is about 0.0083, so roughly 120 calls take it from 1 to 0.
                m_shrink_amt -= RUtility.FRAMETIME_GAME * 0.5f;

                c_transform.localScale = Vector3.one * m_shrink_amt;

                if (m_shrink_amt <= 0)
                {
                    m_died = true;
                    Destroy(gameObject);
                }
                break;
            case DeathEffect.SHATTER_NO_EXPLODE:
                // The tag is changed before ExploderActivate runs. The object is not destroyed
                // here: m_died is now true, so the next call to Die removes it.
                gameObject.tag = "Exploder";
                ExplosionManager.ExploderActivate(c_transform, shatter_num, 1.5f, 5f);
                break;
            case DeathEffect.SHATTER:
                gameObject.tag = "Exploder";
                ExplosionManager.ExploderActivate(c_transform, shatter_num, 1.5f, 5f);
                ExplosionManager.CreateMinorExplosion(c_transform, ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks_minor1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(10f, 15f)), ep);
                break;
            case DeathEffect.EXPLODE_MINOR:
                ExplosionManager.CreateMinorExplosion(c_transform, ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks_minor1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(15f, 25f)), ep);

                Destroy(gameObject);
                break;
            case DeathEffect.EXPLODE_NORMAL:

                ExplosionManager.CreateSimpleExplosion(c_transform, ep);

                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(15f, 20f)), ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(15f, 20f)), ep);

                // Volume is 0.4 to 0.6 times scale, capped at 0.7; with m_part_scale 1.5 the range
                // 0.6 to 0.9 is clipped to 0.7.
                GameManager.m_audio_layer.PlayCuePos(30, c_transform.position, Mathf.Min(0.7f, Random.Range(0.4f, 0.6f)*ep.m_scale), Random.Range(-0.2f, 0.0f));

                Destroy(gameObject);
                break;
            case DeathEffect.EXPLODE_MAJOR:
                var ep2 = new ExplosionProps(ep.m_scale * 1.1f, ep.m_emit_rate, ep.m_lifetime * 1.1f, ep.m_speed * 1.1f);
                GameObject obj = ExplosionManager.CreateSimpleExplosion(c_transform, ep2);
                // Shake values grow with the emit and scale multipliers; with both at 1 they are
                // 1, 1, 15 and 5.
                ExplosionManager.AddExplosionLiteData(obj, Overload.CameraShakeType.EXPLODE_MEDIUM, 1 * ep.m_emit_rate, 1 * ep.m_emit_rate, 15 * ep.m_scale, 5);

                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(30f, 50f)), ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(25f, 35f)), ep);
                ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks_major1", c_transform,
                    (int) (ep.m_emit_rate*Random.Range(15f, 20f)), ep);

                GameManager.m_audio_layer.PlayCuePos(28, c_transform.position, Mathf.Min(0.7f, Random.Range(0.3f, 0.4f)*ep.m_scale), Random.Range(0.0f, 0.2f));

                Destroy(gameObject);
                break;
        }
        // The attachments are released only when a death effect has finished. The trails are moved
        // to the effects container so they outlive the debris, their emitters are stopped, and
        // they are destroyed one second later so live particles can fade.
        if (m_died)
        {
            if (c_go_overlay != null)
            {
                // The overlay is retagged before it is destroyed.
                c_go_overlay.tag = "IgEx";
                Destroy(c_go_overlay);
            }
            if (c_go_trail != null)
            {
                c_go_trail.transform.parent = GameManager.m_container_effects.transform;
                ExplosionManager.KillAllEmitters(c_go_trail);
                Destroy(c_go_trail, 1);
            }
            if (c_go_trail2 != null)
            {
                c_go_trail2.transform.parent = GameManager.m_container_effects.transform;
                ExplosionManager.KillAllEmitters(c_go_trail2);
                Destroy(c_go_trail2, 1);
            }
        }
    }

    /// <summary>
    /// Advances the death effect one step for deaths caused by damage. Shrink and dissolve become a
    /// minor explosion, which then moves up to normal and major; major stays major.
    /// Shatter-without-explosion becomes SHATTER. Any other effect, including SHATTER and INSTANT,
    /// becomes SHATTER_NO_EXPLODE.
    /// </summary>
    private void UpgradeDeathEffect()
    {
        switch (m_death_effect)
        {
            default:
                m_death_effect = DeathEffect.SHATTER_NO_EXPLODE;
                break;

            case DeathEffect.SHATTER_NO_EXPLODE:
                m_death_effect = DeathEffect.SHATTER;
                break;

            case DeathEffect.SHRINK:
            case DeathEffect.DISSOLVE_AWAY:
                m_death_effect = DeathEffect.EXPLODE_MINOR;
                break;

            case DeathEffect.EXPLODE_MINOR:
                m_death_effect = DeathEffect.EXPLODE_NORMAL;
                break;

            case DeathEffect.EXPLODE_NORMAL:
            case DeathEffect.EXPLODE_MAJOR:
                m_death_effect = DeathEffect.EXPLODE_MAJOR;
                break;
        }
    }

    /// <summary>
    /// The damage is truncated to an int before it is subtracted, so a hit of 7.9 removes 7 hp.
    /// </summary>
    public void ApplyDamage(DamageInfo di)
    {
        m_hp -= (int)di.damage;

        if (m_hp <= 0)
        {
            if (c_rigidbody != null)
            {
                // A lethal hit changes the velocity directly by push_force / mass / 60 along
                // push_dir; force 600 on mass 2 adds 5.
                c_rigidbody.velocity += (di.push_force / c_rigidbody.mass / 60f) * di.push_dir;
            }

            // Later hits while hp stays at or below zero call Die(true) again, which raises the
            // effect again or destroys the object once m_died is set.
            Die(true);
        }
        else
        {
            if (c_rigidbody != null)
            {
                // A hit that does not kill pushes the body with an ordinary force instead.
                c_rigidbody.AddForce(di.push_force * di.push_dir);
            }
        }
    }
}
