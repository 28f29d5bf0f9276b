/*
 * Fixed ring pool of one ProjType. The constructor creates max_alive instances of the prefab at
 * the start, and FireProjectile hands them out in turn, restarting the oldest slot whether or not
 * it is still alive.
 */
using UnityEngine;
using Overload;

public class ProjectileManager
{
	public int MAX_PROJECTILES=20;
	public ProjType m_type;
	public int m_next_proj;
	public Projectile[] m_proj;
	public GameObject m_proj_prefab;
	public GameManager gm;

	public ProjectileManager(GameManager g, int idx, int max_alive, GameObject prefab)
	{
		gm=g;
		// The index passed in is both the pool's slot and its ProjType.
		m_type=(ProjType)idx;
		m_proj_prefab=prefab;
		MAX_PROJECTILES=max_alive;
		m_proj = new Projectile[MAX_PROJECTILES];
        for (int i = 0; i < MAX_PROJECTILES; i++)
        {
			GameObject go = (GameObject)Object.Instantiate(m_proj_prefab);
            go.name = m_proj_prefab.name + i;
            go.transform.parent = GameManager.m_container_projectiles.transform;
			// Pooled shots persist across scene loads.
			Object.DontDestroyOnLoad(go);
			m_proj[i]=go.GetComponent<Projectile>();
			m_proj[i].Initialize(gm,this);
		}
	}

	public void KillAll()
	{
		for (int i = 0; i < MAX_PROJECTILES; i++)
		{
			m_proj[i].KillInstant();
		}
	}

	public void FireProjectile(Vector3 pos, Quaternion rot, GameObject owner=null, float strength=0f)
	{
		if (owner == GameManager.m_player_ship.c_go) {
			// Player shots report their type and slot index to Robot before firing.
			Robot.TrackProjectile ((int)m_type, m_next_proj);
		}
		m_proj[m_next_proj].Fire (pos, rot, owner, strength);
		// Wraps around: with 20 slots, index 19 is followed by 0.
		m_next_proj = (m_next_proj + 1) % MAX_PROJECTILES;
    }

    /// <summary>
    /// Explodes every live shot in this pool at once.
    /// </summary>
    public void ExplodeDetonators ()
    {
        for (int i = 0; i < MAX_PROJECTILES; i++)
        {
            if (m_proj[i].m_alive)
            {
                // explode it
                m_proj[i].Explode ();
            }
        }
    }
}
