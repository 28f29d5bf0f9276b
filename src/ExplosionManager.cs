using UnityEngine;
using Overload;

//Load from Resources instead of having it as a field.
//Makes things easier and reduces some transient dependencies.
public class ExplosionManager{
	
	public static GameObject m_exploder_go;
	public static Exploder.ExploderObject m_exploder_object = null;
	
	/// <summary>
	/// Each effect list holds Resources prefab names; one is picked at random, so every list must
	/// be non-empty.
	/// </summary>
	public static string[] debris_trail_fire = 
	{
		"debris_trail_fire1"
	};
	
	public static string[] debris_trail_fire_smoke = 
	{
		"debris_trail_fire_smoke1"
	};
	
	public static string[] debris_trail_fire_smoke_large = 
	{
		"debris_trail_fire_smoke_large1",
		"debris_trail_fire_smoke_large2"
	};
	
	public static string[] debris_trail_smoke = 
	{
		"debris_trail_smoke1"
	};
	
	public static string[] debris_trail_spark = 
	{
		"debris_trail_spark1"
	};
	
	public static string[] exp_core = 
	{
		"exp_core1",
		"exp_core2"
	};
	
	public static string[] exp_simple = 
	{
		"exp_simple1",
		"exp_simple2",
		"exp_simple3"
	};
	
	public static string[] exp_minor = 
	{
		"exp_minor1",
		"exp_minor2",
		"exp_minor3"
	};
	
	public static string[] exp_trails_fire = 
	{
		"exp_trails_fire1"
	};
	
	public static string[] exp_trails_fire_large = 
	{
		"exp_trails_fire_large1"
	};
	
	public static string[] exp_trails_spark = 
	{
		"exp_trails_spark1"
	};
	
	public static string[] exp_trails_turbulent = 
	{
		"exp_trails_turbulent1"
	};
	
	public static void Init()
	{
		// One shared exploder object is moved to each target and reused for every explosion.
		m_exploder_go = new GameObject("_exploder");
		m_exploder_go.layer = (int)UnityObjectLayers.DEBRIS;
		m_exploder_object = m_exploder_go.AddComponent<Exploder.ExploderObject>();
		m_exploder_object.FrameBudget = 15f;
		m_exploder_object.Force = 2f;
		m_exploder_object.Radius = 5f;
		m_exploder_object.ExplodeSelf = false;
		m_exploder_object.HideSelf = false;
		m_exploder_object.DestroyOriginalObject = true;
		m_exploder_object.ExplodeFragments = false;
		m_exploder_object.FragmentOptions.UseGravity = false;
		m_exploder_object.FragmentOptions.MaxVelocity = 20f;
		m_exploder_object.FragmentOptions.MaxAngularVelocity = 5f;
		// Fragments go on the "Debris" layer.
		m_exploder_object.FragmentOptions.Layer = "Debris";
		m_exploder_object.m_DeactivateOptions = Exploder.DeactivateOptions.Timeout;
		m_exploder_object.m_DeactivateTimeoutMin = 4f;
		m_exploder_object.m_DeactivateTimeoutMax = 7f;
		m_exploder_object.m_FadeoutOptions = Exploder.FadeoutOptions.ScaleDown;
	}

	public static void ExploderActivate(Transform transform, int pieces, float force, float radius)
	{
		if(transform != null)
		{
			// One piece or fewer is not a split, so nothing is exploded.
			if(pieces > 1)
			{
				m_exploder_go.transform.position = transform.position;
				m_exploder_object.TargetFragments = pieces;
				// Force and radius stay on the shared object and carry over to later calls.
				m_exploder_object.Force = force;
				m_exploder_object.Radius = radius;
				m_exploder_object.Explode();
			}
		}
	}

	public static void DetachAndKillParticleSystems(GameObject go)
	{
		//turn off any sub sparklelight scripts
		SparkleLight sl = go.GetComponent<SparkleLight>();
		if(sl != null)
		{
			sl.m_intense_max = 0f;
			sl.m_intense_min = 0f;
			// Zeroing both bounds makes the flicker output 0, so the light goes dark until
			// destroyed.
			GameObject.Destroy(go, 2f);
		}

		foreach(ParticleSystem ps in go.GetComponents<ParticleSystem>())
		{
			ps.emissionRate = 0;
			// Systems are moved under the effects container so particles already emitted outlive
			// the owner and run out over 2 seconds, when their objects go too.
			ps.transform.parent = GameManager.m_container_effects.transform;
			GameObject.Destroy(ps.gameObject, 2f);
		}
		// GetComponentsInChildren also returns the root's systems, so those are handled twice.
		foreach(ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>())
		{
			ps.emissionRate = 0;
			ps.transform.parent = GameManager.m_container_effects.transform;
			GameObject.Destroy(ps.gameObject, 2f);
		}
	}

	//use instantiated prefabs with and sub-objects with a mesh renderer as a mesh overlay
	public static GameObject AddMeshOverlay(string s, Mesh m)
	{
		GameObject ret = null;
		GameObject prefab = (GameObject)Resources.Load(s);
		
		if(prefab != null)
		{
			// Returns null when the prefab is not found; the mesh is set only if the instance has
			// a MeshFilter.
			ret = (GameObject)GameObject.Instantiate(prefab);
			
			if(ret != null)
			{
				MeshFilter mshf = ret.GetComponent<MeshFilter>();
				
				if(mshf != null)
				{
					mshf.sharedMesh = m;
				}
			}
		}
		
		return ret;
	}

	//Explode the Primary Particle System on the object -- useful for animations
	public static GameObject CreateExplosionEffectFromResourcesAndEmitWithProps(string s, Transform transform, 
		int emit_count, ExplosionProps ep, bool all = false)
	{
		GameObject ret = CreateExplosionEffectFromResources(s, transform);
		
		if(ep != null)
		{
			ApplyExplosionPropsToAllPS(ret, ep);
		}
		
		if(all)
		{
			EmitAllParticles(ret, emit_count);
		}
		else
		{
			EmitBaseParticles(ret, emit_count);
		}
		
		return ret;
	}

	//Explode explosion of predetermined type
	public static GameObject CreateExplosionEffectFromResourcesAndEmit(string s, Transform transform, int emit_count, bool all = false)
	{
		GameObject ret = CreateExplosionEffectFromResources(s, transform);

		if(all)
		{
			EmitAllParticles(ret, emit_count);
		}
		else
		{
			EmitBaseParticles(ret, emit_count);
		}

		return ret;
	}

	//instantiate an existing prefab, and apply the explosion props to all particle systems
	public static GameObject CreateExplosionEffectFromResources(string s, Transform transform, ExplosionProps ep)
	{
		GameObject ret = CreateExplosionEffectFromResources(s, transform);
		
		if(ep != null)
		{
			ApplyExplosionPropsToAllPS(ret, ep);
		}
		
		return ret;
	}

	public static GameObject CreateExplosionEffectFromResources(string s, Transform transform)
	{
		// Returns null for a null transform or a name not in Resources.
		GameObject ret = null;
		
		if(transform != null)
		{
			GameObject prefab = (GameObject)Resources.Load(s);
			
			if(prefab != null)
			{
				ret = (GameObject)GameObject.Instantiate(prefab);
			
				ret.transform.position = transform.position;
				ret.transform.rotation = transform.rotation;
	 
				ret.transform.parent = GameManager.m_container_effects.transform;
			}
		}
		else
		{
			Debug.Log("WARNING: You tried to create an explosion with a null transform");
		}

		return ret;
	}

	//instantiate an existing prefab
	public static GameObject CreateExplosionEffect(GameObject particle, Transform transform)
	{
		GameObject ret = null;
		
		if(particle != null)
		{
			ret = (GameObject)GameObject.Instantiate(particle);
			
			// The transform is not null-checked here, unlike the Resources version.
			ret.transform.position = transform.position;
			ret.transform.rotation = transform.rotation;
			
			ret.transform.parent = GameManager.m_container_effects.transform;
		}
		
		return ret;
	}

	//create a core explosion effect
	public static GameObject CreateRandomExplosionCore(Transform transform, ExplosionProps ep)
	{
		// Random.Range with ints excludes the upper bound, so every entry can be picked.
		GameObject ret = CreateExplosionEffectFromResources(exp_core[Random.Range(0, exp_core.Length)], transform);

		//apply scale
		if(ep != null)
		{
			ApplyExplosionPropsToAllPS(ret, ep);
		}
		
		return ret;
	}

	//create a simple explosion effect
	public static GameObject CreateSimpleExplosion(Transform transform, ExplosionProps ep)
	{
		GameObject ret = CreateExplosionEffectFromResources(exp_simple[Random.Range(0, exp_simple.Length)], transform);
		
		//apply scale
		if(ep != null)
		{
			ApplyExplosionPropsToAllPS(ret, ep);
		}
		
		return ret;
	}

	//create a minor explosion effect
	public static GameObject CreateMinorExplosion(Transform transform, ExplosionProps ep)
	{
		GameObject ret = CreateExplosionEffectFromResources(exp_minor[Random.Range(0, exp_minor.Length)], transform);
		
		//apply scale
		if(ep != null)
		{
			ApplyExplosionPropsToAllPS(ret, ep);
		}
		
		return ret;
	}

	//apply explosion properties to particle systems
	public static void ApplyExplosionPropsToBasePS(GameObject go, ExplosionProps ep)
	{
		foreach(ParticleSystem ps in go.GetComponents<ParticleSystem>()) 
		{
			ApplyExplosionProps(ps, ep);
		}
	}

	//apply explosion properties to particle systems
	public static void ApplyExplosionPropsToAllPS(GameObject go, ExplosionProps ep)
	{
		// No effect was made for a null transform or an unknown name.
		if(go == null) return;
		foreach(ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>()) 
		{
			ApplyExplosionProps(ps, ep);
		}
	}

	//Emit a base payload for an already instantiated object
	public static void EmitBaseParticles(GameObject go, int count)
	{
		if(go == null) return;
		foreach(ParticleSystem ps in go.GetComponents<ParticleSystem>())
		{
			ps.Emit(count);
		}
	}

	//emit all particles
	public static void EmitAllParticles(GameObject go, int count)
	{
		if(go == null) return;
		foreach(ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>()) 
		{
			ps.Emit(count);
		}
	}

	//apply explosion offsets to a single particle system
	public static void ApplyExplosionProps(ParticleSystem ps, ExplosionProps ep)
	{
		// Multiplies the current values, so applying props again compounds them.
		ps.startSpeed *= ep.m_speed;
		ps.emissionRate *= ep.m_emit_rate;
		ps.startLifetime *= ep.m_lifetime;
		ps.startSize *= ep.m_scale;
	}

	//add a simpe particle mover
	public static void MakeParticleMove(GameObject go, Vector3 move_speed)
	{
		ParticleMoveSimple pmv = go.AddComponent<ParticleMoveSimple>();
		pmv.move_speed = move_speed;
	}

	//stop emission on all particle systems of a game object
	public static void KillAllEmitters(GameObject go)
	{
		foreach(ParticleSystem ps in go.GetComponents<ParticleSystem>()) 
		{
			ps.emissionRate = 0; 
		}
		foreach(ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>()) 
		{
			ps.emissionRate = 0; 
		}
	}

	//functions for explosionlite

	public static void AddExplosionLiteData(GameObject go, Overload.CameraShakeType cst, float cs_intensity, float cs_length, 
		float exp_radius, float exp_force)
	{
		if(go != null)
		{
			ExplosionLite el = go.GetComponent<ExplosionLite>();

			if(el != null)
			{
				el.m_camera_shake = cst;
				el.m_cam_shake_length = cs_length;
				el.m_cam_shake_intensity = cs_intensity;
				el.m_exp_radius = exp_radius;
				el.m_exp_force = exp_force;
			}
		}
	}

	public static void CreateCameraShakeAtPosition(Transform trans, Overload.CameraShakeType cst, float cs_intensity, 
		float cs_length, float range_start, float range_end)
	{
		//sanity check
		if(cst != CameraShakeType.NUM && cst != CameraShakeType.NONE)
		{
			//player position = nonshifted world position
			Vector3 pla_pos = PlayerShip.c_transform.position;
			Vector3 dir = trans.position - pla_pos;

			//squared length is cheaper to compute
			if(dir.sqrMagnitude < (range_end * range_end))
			{
				//percent linear falloff
				float fall_mod = Mathf.Min(1f, (range_end - dir.magnitude) / (range_end - range_start));
				float cs_int_mod = cs_intensity * fall_mod;
				GameManager.m_shake_manager.PlayCameraShake(cst, cs_int_mod, cs_length);
			}
		}
	}
}
