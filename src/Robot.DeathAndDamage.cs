/*
 * Runs a robot's damage and death sequence. ApplyDamage lowers hp, adds stun, scars vertices and
 * pushes the body; the first time hp reaches zero it starts the explosion and sets the push that
 * ExplodeLater reuses. ExplodeLater puts the robot in the dying state and picks effects, timers
 * and spin for its explosion type. DyingAction then runs each physics step, using
 * Time.fixedDeltaTime, and calls ExplodeNow when either death timer runs out; ExplodeNow plays the
 * final blast, detaches debris, drops pickups and deactivates the object. The three m_sparks_
 * lists are parallel and shared by ExplodeLater, MaybeStopSparks and DyingAction, and
 * UpdateMaterialGlows turns the glow fields they change into shader values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Pathfinding;
using Pathfinding.RVO;
using Rewired;
using Overload;

public partial class Robot : MonoBehaviour
{
	public void ExplodeLater()
	{
		// Both flags are needed: UpdateMaterialGlows checks AI_mode for the headlight fade, and
		// m_dying for eye easing and thruster flames.
		AI_mode = AIModeType.DYING;
		m_dying = true;
		GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_die, c_transform.position, 0.8f, UnityEngine.Random.Range(-0.1f,0.1f));
		// Integer Random.Range excludes its max, so this gives -3 to 0. DyingAction uses the count
		// as pitch (count*-0.05) and interval, so a start of -3 plays first at +0.15 pitch.
		m_death_sound_count = UnityEngine.Random.Range(-3,1);
		m_death_sound_timer = 0f;

		// Gives 2 or 3; the STAGED and REACTOR cases below override these counts.
		int do_lights = UnityEngine.Random.Range(2,4);
		int do_sparks = UnityEngine.Random.Range(2,4);
		GameObject go;
		switch (m_explosion_type)
		{
			case ExplosionType.DRIFT:
				go = ExplosionManager.CreateSimpleExplosion(c_transform, new ExplosionProps(1.4f,1.3f,1.0f,1.3f));
		      ExplosionManager.AddExplosionLiteData(go, CameraShakeType.EXPLODE_MEDIUM, 1.25f, 1.25f, 20f, 8f);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", c_transform, UnityEngine.Random.Range(2,4), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(2,4), false);	
				// DyingAction explodes when either timer reaches zero. Here the max timer (2 to
				// 2.5) is below the dying timer (3.5 to 6), so it ends the drift unless hard
				// impacts wear the dying timer down first.
				m_dying_timer = UnityEngine.Random.Range(3.5f,6f);
				m_dying_max_timer = UnityEngine.Random.Range(2f,2.5f);
				m_dying_spin = c_transform.up*UnityEngine.Random.Range(-0.7f,0.7f) + c_transform.right*UnityEngine.Random.Range(-0.7f,0.7f) + c_transform.forward*UnityEngine.Random.Range(-0.3f,0.3f);
				// DyingAction blends velocity toward this speed for the DRIFT type.
				m_drift_speed = UnityEngine.Random.Range(1f,3f);
				break;

			case ExplosionType.SPIN:
				go = ExplosionManager.CreateSimpleExplosion(c_transform, new ExplosionProps(1.4f,1.3f,1.0f,1.3f));
		      ExplosionManager.AddExplosionLiteData(go, CameraShakeType.EXPLODE_MEDIUM, 1.25f, 1.25f, 20f, 8f);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", c_transform, UnityEngine.Random.Range(1,3), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(3,5), false);	
				m_dying_timer = UnityEngine.Random.Range(5f,8.5f);
				m_dying_max_timer = UnityEngine.Random.Range(3f,3.5f);
				// The spin is mostly about local up with a random sign, plus a slight roll about
				// forward.
				m_dying_spin = c_transform.up * UnityEngine.Random.Range(1f,1.5f) * (RUtility.RandomBool()?-1f:1f) + c_transform.forward*UnityEngine.Random.Range(-0.1f,0.1f);
				break;

			case ExplosionType.STAGED:			
				go = ExplosionManager.CreateSimpleExplosion(c_transform, new ExplosionProps(1.4f,1.3f,1.0f,1.3f));
		      ExplosionManager.AddExplosionLiteData(go, CameraShakeType.EXPLODE_MEDIUM, 1.25f, 1.25f, 20f, 8f);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", c_transform, UnityEngine.Random.Range(1,3), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(2,4), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform, UnityEngine.Random.Range(35,45), new ExplosionProps(1.1f,1.0f,1.3f,1.3f), true);
				// Delay before the first secondary pop in DyingAction's STAGED branch.
				m_staged_timer = UnityEngine.Random.Range(0.5f,1f);
				// Only one piece comes off at the start; the staged timer dislodges the rest over
				// time.
				do_lights = 1;
				do_sparks = UnityEngine.Random.Range(3,5);
				m_dying_timer = UnityEngine.Random.Range(6f,9f);
				m_dying_max_timer = UnityEngine.Random.Range(3f,3.5f);
				m_dying_spin = c_transform.up*UnityEngine.Random.Range(0.5f,0.8f) * (RUtility.RandomBool()?-1f:1f) + c_transform.right*UnityEngine.Random.Range(-0.5f,0.5f) + c_transform.forward*UnityEngine.Random.Range(-0.5f,0.5f);
				break;

			case ExplosionType.REACTOR:
				// The large dying timer leaves the self-destruct time in m_dying_max_timer as the
				// usual end, unless impacts or further damage wear 1000 seconds down.
				m_dying_timer = 1000f;
				m_dying_max_timer = StateManager.SELF_DESTRUCT_TIME;
				MakeCoreExplode();
				m_staged_timer = UnityEngine.Random.Range(0.25f,0.5f);
				do_sparks = UnityEngine.Random.Range(6,9);
				StateManager.m_must_escape = true;
				break;
		}		

		// Non-reactor wrecks get much less drag so they coast. A drag of 1 becomes 0.1, and they
		// are shoved by the last hit.
		if (m_explosion_type!=ExplosionType.REACTOR)
		{
			c_rigidbody.drag = c_rigidbody.drag*0.05f + 0.05f;
			c_rigidbody.angularDrag = c_rigidbody.angularDrag*0.5f;
			// The force scales with mass and push: mass 10 and push 500 give 100 along the last
			// push direction.
			c_rigidbody.AddForce(last_damage_push_dir * ((c_rigidbody.mass*last_damage_push_amt)/50f));

			// Clearing only drops references to earlier flames; it does not destroy them.
			m_flames_go.Clear();
			DislodgeRandomPiecesAndAddFlames(do_lights,true);
		}

		// MaybeStopSparks and DyingAction index all three lists by the same i, so they are cleared
		// together to keep them the same length.
		m_sparks_mesh_trans.Clear();
		m_sparks_trans.Clear();
		m_sparks_mesh.Clear();

		AddSparksToRandomPiece(do_sparks);

		// Seeds the previous velocity so DyingAction's first impact check doesn't compare against
		// a stale value.
		m_prev_velocity = c_rigidbody.velocity;
	}

	/// <summary>
	/// Finds every child named "core", plays the big blast there, dislodges three pieces nearby and
	/// destroys the core; children named "_lights" are destroyed too. The camera shake and the two
	/// sounds at the end play once, whether or not a core was found.
	/// </summary>
	public void MakeCoreExplode()
	{
		GameObject go;
		// The array is taken up front and Unity defers Destroy to the end of the frame, so
		// destroying objects inside the loop doesn't change what it walks.
		foreach (Transform t in GetComponentsInChildren<Transform>())
		{
			go = t.gameObject;
			if (go!=null && go.name=="core")
			{
	      	ExplosionManager.CreateExplosionEffectFromResources("exp_flash1", t, new ExplosionProps(2.0f,1.0f,1.5f,1.0f));
	      	ExplosionManager.CreateExplosionEffectFromResources("exp_streaks_large", t, new ExplosionProps(1.25f,1.0f,1.5f,1.25f));
	      	ExplosionManager.CreateRandomExplosionCore(t, new ExplosionProps(1.4f,1.3f,1.0f,1.3f));

		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", t, UnityEngine.Random.Range(4,6), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", t, UnityEngine.Random.Range(5,8), false);
	      	ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", t, UnityEngine.Random.Range(40,50), new ExplosionProps(1.1f,1.0f,1.3f,1.1f), true);
	      	ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_spark1", t, UnityEngine.Random.Range(5,8), false);
	      	ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_turbulent1", t, UnityEngine.Random.Range(5,8), false);

	      	// Each attempt uses a random point 1 to 3 units from the core.
	      	for (int i=0; i<3; i++)
	      		{ MaybeDislodgePiece (t.position + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(1f,3f), true); }

	      	GameObject.Destroy(go);
	      }
			else if (go.name=="_lights")
				{ GameObject.Destroy(go); }
		}

		GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_LARGE, 1.2f, 2.0f);
		GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_explode, c_transform.position, 1f, UnityEngine.Random.Range(-0.2f,-0.1f));
		GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_die, c_transform.position, 1f, UnityEngine.Random.Range(-0.3f,-0.2f));
	}

	/// <summary>
	/// Each pass tries to knock one piece loose. A flame is attached only if one came off; it is
	/// parented to the robot body and tracked in m_flames_go.
	/// </summary>
	public void DislodgeRandomPiecesAndAddFlames(int count, bool with_sparks = true)
	{
		Transform t;
		GameObject flame;
		for (int i=0; i<count; i++)
		{
			t = DislodgeRandomPiece(with_sparks);
			if (t!=null)
			{
      		flame = ExplosionManager.CreateExplosionEffectFromResources("debris_trail_fire_smoke1", t, null);
				flame.transform.parent = c_transform;
				m_flames_go.Add(flame);
			}
			// Runs even when t is null; then it only prunes spark entries whose transforms were
			// destroyed.
			MaybeStopSparks(t);
		}
	}

	/// <summary>
	/// Picks any transform in the hierarchy, including the root. Only pieces with a MeshFilter get
	/// a small explosion at a random vertex, and half of those also try to dislodge a piece there.
	/// </summary>
	public void ExplosionOnRandomPiece()
	{
		Transform[] ts = GetComponentsInChildren<Transform>();
		int len = ts.Length;

		if (len > 0)
		{
			Transform t = ts[UnityEngine.Random.Range(0,len)];
			GameObject go = t.gameObject;

			if (go.GetComponent<MeshFilter>()!=null)
			{
				MeshFilter mf = go.GetComponent<MeshFilter>();
				Mesh m = mf.sharedMesh;

				Vector3 old_pos = t.position;
				// TransformPoint maps the mesh-local vertex to world space; the result is then
				// jittered 0.1 to 0.3 units.
				Vector3 new_pos = t.TransformPoint(m.vertices[UnityEngine.Random.Range(0,m.vertexCount)]) + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.1f,0.3f);			
				// The explosion helper takes a Transform, so the piece is moved to the spot for
				// the spawn and put back right after.
				t.position = new_pos;

	      	ExplosionManager.CreateSimpleExplosion(t, new ExplosionProps(UnityEngine.Random.Range(0.8f,1.2f),UnityEngine.Random.Range(0.8f,1.2f),UnityEngine.Random.Range(0.8f,1.2f),UnityEngine.Random.Range(0.8f,1.2f)));

	      	t.position = old_pos;

				if (RUtility.RandomBool())
					{ MaybeDislodgePiece(new_pos, true); }
			}
		}
	}

	/// <summary>
	/// Walks the three parallel spark lists. Entries with a destroyed transform are removed, and
	/// i-- revisits the slot that shifted down. The first entry whose mesh transform matches t has
	/// its spark object destroyed and is removed, so at most one match is handled per call.
	/// </summary>
	public void MaybeStopSparks(Transform t)
	{
		for (int i=0; i<m_sparks_mesh_trans.Count; i++) {
		   if (m_sparks_mesh_trans[i]==null || m_sparks_trans[i]==null)
		   	{ m_sparks_trans.RemoveAt(i); m_sparks_mesh_trans.RemoveAt(i); m_sparks_mesh.RemoveAt(i); i--; }
		   else if (t == m_sparks_mesh_trans[i])
		   {
		 		GameObject.Destroy(m_sparks_trans[i].gameObject);
				m_sparks_trans.RemoveAt(i);
				m_sparks_mesh_trans.RemoveAt(i);
				m_sparks_mesh.RemoveAt(i);
				return;
		   }
		}
	}

	/// <summary>
	/// Called once per physics step while dying. The random multipliers make the glows wander and
	/// flicker. Under-glow loses 5% per step down to a floor of 0.1, so 0.4 becomes 0.38.
	/// </summary>
	public void DyingAction()
	{
		m_eye_glow *= UnityEngine.Random.Range(0.75f,1.2f);
		m_headlight_glow *= UnityEngine.Random.Range(0.8f,1.1f);
		m_thruster_glow *= UnityEngine.Random.Range(0.65f,1.3f);
		m_under_glow *= 0.95f;
		m_under_glow = Mathf.Max(m_under_glow,0.1f);
		m_damage_flicker = Mathf.Max(m_damage_flicker,UnityEngine.Random.Range(0.1f,0.5f));

		m_dying_max_timer -= Time.fixedDeltaTime;
		m_dying_timer -= Time.fixedDeltaTime;
		m_death_sound_timer -= Time.fixedDeltaTime;
		// In the last second before either timer ends, any glow above 1 drops 10% per step.
		if (m_dying_timer < 1f || m_dying_max_timer<1f)
		{
			m_eye_glow = (m_eye_glow>1f) ? m_eye_glow*0.9f : m_eye_glow;
			m_headlight_glow = (m_headlight_glow>1f) ? m_headlight_glow*0.9f : m_headlight_glow;
			m_thruster_glow = (m_thruster_glow>1f) ? m_thruster_glow*0.9f : m_thruster_glow;
		}

		// The reactor skips the loop sound. Each cue lowers the pitch and lengthens the gap: a
		// count of -3 plays at +0.15 pitch, and the next cue comes after 0.65-2*0.02 = 0.61 s.
		if (m_death_sound_timer < 0f && m_explosion_type!=ExplosionType.REACTOR)
		{
			GameManager.m_audio_layer.PlayCuePos((int)m_sound_death_loop, c_transform.position, UnityEngine.Random.Range(0.7f,0.8f), m_death_sound_count*-0.05f);
			m_death_sound_count++;
			m_death_sound_timer = 0.65f+m_death_sound_count*0.02f;
		}

		// A sharp velocity change counts as an impact and brings the explosion closer. A change of
		// 12 in one step takes (12-4)*0.25 = 2 s off the dying timer.
		float dv = (m_prev_velocity - c_rigidbody.velocity).magnitude;
		if (dv > 4f)
		{
			m_dying_timer -= (dv-4f)*0.25f;
		}
		m_prev_velocity = c_rigidbody.velocity;

		// Each step every live spark jumps to a random vertex of its mesh, so it crawls over the
		// surface.
		for (int i=0; i<m_sparks_mesh_trans.Count; i++) {
		   if (m_sparks_mesh_trans[i]!=null && m_sparks_trans[i]!=null)
		   	{ m_sparks_trans[i].position = m_sparks_mesh_trans[i].TransformPoint(m_sparks_mesh[i].vertices[UnityEngine.Random.Range(0,m_sparks_mesh[i].vertexCount)]); }
		}

		switch (m_explosion_type)
		{
			case ExplosionType.DRIFT:
				c_rigidbody.AddTorque(c_rigidbody.mass*m_dying_spin*100f);
				// Speed relaxes toward m_drift_speed, since a speed equal to it is unchanged.
				// Speed 10 with drift 2 becomes 10*0.998+0.004 = 9.984 after one step.
				c_rigidbody.velocity = c_rigidbody.velocity.normalized*m_drift_speed*0.002f + c_rigidbody.velocity*0.998f;
				break;
			case ExplosionType.SPIN:
				c_rigidbody.AddTorque(c_rigidbody.mass*m_dying_spin*200f);
				// Spin compounds by 0.5% a step, about 1.65 times after 100 steps.
				m_dying_spin *= 1.005f;
				break;
			case ExplosionType.STAGED:
				c_rigidbody.AddTorque(c_rigidbody.mass*m_dying_spin*100f);
				m_staged_timer -= Time.fixedDeltaTime;
				// Every 0.3 to 0.8 s another piece breaks off with a flame; sparks are a coin
				// flip.
				if (m_staged_timer<0f)
				{
					m_staged_timer = UnityEngine.Random.Range(0.3f,0.8f);				
					DislodgeRandomPiecesAndAddFlames(1,RUtility.RandomBool());
					GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_explode_small, c_transform.position, UnityEngine.Random.Range(0.4f,0.9f), UnityEngine.Random.Range(-0.3f,0.1f));
				}
				break;
			case ExplosionType.REACTOR:
				// Every 0.2 to 0.4 s a small explosion, camera shake and cry play on a random
				// piece.
				m_staged_timer -= Time.fixedDeltaTime;
				if (m_staged_timer<0f)
				{
					m_staged_timer = UnityEngine.Random.Range(0.2f,0.4f);
					ExplosionOnRandomPiece();
					GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_SMALL, UnityEngine.Random.Range(0.1f,0.5f), UnityEngine.Random.Range(0.6f,0.9f));
					GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_die, c_transform.position, UnityEngine.Random.Range(0.6f,1f), UnityEngine.Random.Range(-0.2f,0.2f));
				}
				break;
		}

		if (m_dying_timer<=0f || m_dying_max_timer <=0f)
		{
			ExplodeNow();
		}
	}

	/// <summary>
	/// Glows are zeroed and written with force true, which bypasses UpdateMaterialGlows' distance
	/// check, so even a far robot goes dark.
	/// </summary>
	public void ExplodeNow()
	{
		m_eye_glow = 0f;
		m_thruster_glow = 0f;
		m_headlight_glow = 0f;
		m_under_glow = 0.1f;
		m_damage_flicker = UnityEngine.Random.Range(0.25f,0.35f);
		UpdateMaterialGlows(true);

		GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_explode, c_transform.position, 1f, UnityEngine.Random.Range(-0.1f,0.1f));
		GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_die, c_transform.position, 0.8f, UnityEngine.Random.Range(-0.1f,0.1f));
		ExplosionManager.CreateExplosionEffectFromResources("exp_flash1", transform);
		ExplosionManager.CreateExplosionEffectFromResources("exp_streaks_large", transform);

		GameObject go;
		// FIREY and SPARKY have fixed effect sets. Every other type, including those that went
		// through ExplodeLater, plays the death sound and mixes a 30% simple or core blast with
		// one of two random trail sets.
		switch (m_explosion_type)
		{
			case ExplosionType.FIREY:
	      	ExplosionManager.CreateRandomExplosionCore(c_transform, null);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_spark1", c_transform, UnityEngine.Random.Range(2,5), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_turbulent1", c_transform, UnityEngine.Random.Range(4,7), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", c_transform, UnityEngine.Random.Range(2,5), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(3,6), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(3,6), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform, UnityEngine.Random.Range(30,40), new ExplosionProps(1.1f,1.0f,1.1f,1.3f), true);
				break;

			case ExplosionType.SPARKY:
				go = ExplosionManager.CreateMinorExplosion(c_transform, new ExplosionProps(1.5f,1.3f,1.2f,1.3f));
		      ExplosionManager.AddExplosionLiteData(go, CameraShakeType.EXPLODE_MEDIUM, 1.25f, 1.25f, 20f, 8f);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform, UnityEngine.Random.Range(20,30), null, true);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks_major1", c_transform, UnityEngine.Random.Range(25,35), null, true);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks_minor1", c_transform, UnityEngine.Random.Range(40,50), new ExplosionProps(1.1f,1.0f,1.5f,0.8f), true);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform, UnityEngine.Random.Range(40,50), new ExplosionProps(1.1f,1.0f,1.3f,1.1f), true);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_spark1", c_transform, UnityEngine.Random.Range(5,8), false);
		      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_turbulent1", c_transform, UnityEngine.Random.Range(5,8), false);
		      break;

		   default:
		   	GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, 0.6f, UnityEngine.Random.Range(-0.1f,0.1f));
				if (RUtility.RandomBool(0.3f))
				{
					go = ExplosionManager.CreateSimpleExplosion(c_transform, new ExplosionProps(1.3f,1.2f,1.1f,1.2f));
		      	ExplosionManager.AddExplosionLiteData(go, CameraShakeType.EXPLODE_MEDIUM, 1.25f, 1.25f, 20f, 8f);
				}
				else
				{	ExplosionManager.CreateRandomExplosionCore(c_transform, null); }
				
				if (RUtility.RandomBool())
				{
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire_large1", c_transform, UnityEngine.Random.Range(2,4), false);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_fire1", c_transform, UnityEngine.Random.Range(3,5), false);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform, UnityEngine.Random.Range(20,25), null, true);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform, UnityEngine.Random.Range(30,40), new ExplosionProps(1.1f,1.0f,1.3f,1.1f), true);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_turbulent1", c_transform, UnityEngine.Random.Range(4,8), false);
				}
				else
				{
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks1", c_transform, UnityEngine.Random.Range(20,30), null, true);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_streaks_major1", c_transform, UnityEngine.Random.Range(15,20), null, true);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("exp_sparks1", c_transform, UnityEngine.Random.Range(40,50), new ExplosionProps(1.1f,1.0f,1.3f,1.1f), true);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_spark1", c_transform, UnityEngine.Random.Range(3,6), false);
			      ExplosionManager.CreateExplosionEffectFromResourcesAndEmit("exp_trails_turbulent1", c_transform, UnityEngine.Random.Range(4,8), false);
				}

		      break;
		}

		// The debris list and shatter count are reset before the hierarchy walk. Reparenting to
		// the debris container waits until the walk is done, so the hierarchy isn't changed
		// mid-walk.
		children_to_detach = new List<Transform>();
		shatter_count = 0;
		ExplodeProcessChildren(c_go.transform);
		foreach (Transform t in children_to_detach)
			{ t.parent = GameManager.m_container_debris.transform; }
		children_to_detach = null;

		ExplosionManager.ExploderActivate(c_go.transform, shatter_count, 10f, 5f);


		Vector3 force;
		// With an explicit drop type, each of drop_count tries rolls drop_probability on its own;
		// 3 tries at 0.5 give 1.5 drops on average. Items start 0.1 to 0.15 units out and inherit
		// 1 to 1.5 times the robot's velocity.
		if (drop_type!=null)
		{
			for (int i=0; i<drop_count; i++)
			{
				if (UnityEngine.Random.value <= drop_probability)
				{
					force = UnityEngine.Random.Range(2f,3f)*UnityEngine.Random.onUnitSphere;
					Item.Spew(drop_type, base.transform.position + force*0.05f, force + c_rigidbody.velocity*UnityEngine.Random.Range(1f,1.5f), false);
				}
			}
		}
		else if (type!=EnemyType.REACTOR)
		{
			if (type==EnemyType.DUAL)
			{
				// A drop is certain when player hp is below 80, otherwise it is a 75% roll. It is
				// prefab 0 when a coin flip, hp below 50 or missile ammo above 10 says so, else
				// prefab 3.
				if (RUtility.RandomBool(0.75f) || GameManager.m_player_ship.m_hitpoints < 80f)
				{	
					force = UnityEngine.Random.Range(2f,3f)*UnityEngine.Random.onUnitSphere;
					bool spew_shield = RUtility.RandomBool() || GameManager.m_player_ship.m_hitpoints < 50f || (PlayerShip.m_missile_ammo[0]>10);
					Item.Spew(GameManager.m_item_prefab_static[(spew_shield ? 0 : 3)], base.transform.position + force*0.05f, force + c_rigidbody.velocity*UnityEngine.Random.Range(1f,1.5f), false);
				}
			}
			else if (AI_always_runaway)
			{
				// Always gives two items, each picked from prefab indices 2 to 6.
				for (int i=0; i<2; i++)
				{
					force = UnityEngine.Random.Range(2f,3f)*UnityEngine.Random.onUnitSphere;
					Item.Spew(GameManager.m_item_prefab_static[UnityEngine.Random.Range(2,7)], base.transform.position + force*0.05f, force + c_rigidbody.velocity*UnityEngine.Random.Range(1f,1.5f), false);
				}
			}
			else
			{
				// Need rises as the player weakens. Hp 100 gives 0.3 and hp 40 gives 0.96; energy
				// 100 gives 0.3 and energy 50 gives 0.65.
				float h_prob = 0.3f + 1.1f*Mathf.Clamp01(1f-GameManager.m_player_ship.m_hitpoints/100f);
				float e_prob = 0.3f + 0.7f*Mathf.Clamp01(1f-GameManager.m_player_ship.m_energy/100f);
				// With hp 40, energy 50 and a base of 0.25, the chance is 0.25+0.336+0.2275 =
				// 0.81, plus PITY_DROPPER. Prefab 0 then wins with 0.96/1.61, about 0.6.
				float drop_prob = (StateManager.m_challenge_mode?0.1f:UnityEngine.Random.Range(0.2f,0.3f)) + 0.35f*h_prob + 0.35f*e_prob;

				if (RUtility.RandomBool(drop_prob+PITY_DROPPER))
				{
					float shld_prob = h_prob / ( h_prob + e_prob );
					force = UnityEngine.Random.Range(2f,3f)*UnityEngine.Random.onUnitSphere;
					if (RUtility.RandomBool(shld_prob))
						{ Item.Spew(GameManager.m_item_prefab_static[0], base.transform.position + force*0.05f, force + c_rigidbody.velocity*UnityEngine.Random.Range(1f,1.5f), false); }
					else
						{ Item.Spew(GameManager.m_item_prefab_static[1], base.transform.position + force*0.05f, force + c_rigidbody.velocity*UnityEngine.Random.Range(1f,1.5f), false); }
					// The pity bonus resets on a drop and grows 0.05 with each miss, so four
					// misses in a row add 0.2.
					PITY_DROPPER = 0f;
				}
				else
				{ 	PITY_DROPPER += 0.05f; }
			}
		}

		// Deactivation comes last because every step above still reads the transform and velocity.
		alive = false;
		c_go.SetActive(false);
	}

	/// <summary>
	/// Skips robots more than 50 units away unless forced. The pulse phase wraps at 2π and runs
	/// faster with higher under-glow, and m_glow_out1 stays between 0 and 1.
	/// </summary>
	public void UpdateMaterialGlows(bool force=false)
	{
		if (target_dist > 50f && !force) { return; }

      m_glow_pulse1 = (m_glow_pulse1 + RUtility.FRAMETIME_GAME*m_under_glow*10f)%(Mathf.PI*2f);
      m_glow_out1 = 0.5f*Mathf.Sin(m_glow_pulse1)+0.5f;

		// Flicker decays at 3 per second of game time and is kept in 0 to 3. Below 20% hp it can't
		// drop under 0.25 minus the ratio, so at 10% hp it stays at least 0.15.
		m_damage_flicker = Mathf.Clamp(m_damage_flicker-RUtility.FRAMETIME_GAME*3f,0f,3f);
		float t = hp/hp_starting;
		if (t < 0.2f)
		{
			m_damage_flicker = Mathf.Max(m_damage_flicker,0.25f-t);
		}

		// While dying, DyingAction owns the eye glow; otherwise it eases 2% per call toward its
		// goal.
		if (!m_dying)
			{ m_eye_glow = m_eye_glow*0.98f + m_eye_glow_goal*0.02f; }

		for (int i=0; i<m_headlight_light.Count; i++)
		{
			if (m_headlight_light[i]!=null)
			{
				// The shared fade moves by FRAMETIME_GAME for each non-null headlight each call.
				// m_headlight_flare is indexed in parallel with m_headlight_light.
				if (m_headlight_on && AI_mode!=AIModeType.DYING)
					{ m_headlight_fade = Mathf.Min(1f, m_headlight_fade+RUtility.FRAMETIME_GAME); }
				else
					{ m_headlight_fade = Mathf.Max(0f, m_headlight_fade-RUtility.FRAMETIME_GAME); }
				if (m_headlight_fade > 0f)
				{
					m_headlight_light[i].range = m_headlight_fade*m_headlight_glow*1.2f;
					m_headlight_flare[i].brightness = m_headlight_fade*m_headlight_glow*0.011f;
				}
				else
				{
					m_headlight_light[i].range = 0f;
					m_headlight_flare[i].brightness = 0f;
				}
			}
		}

		for (int i=0; i<m_materials.Count; i++)
		{
			m_materials[i].SetFloat("_edge_noise_mult",m_damage_flicker*0.25f);
			m_materials[i].SetFloat("_internal_brightness",m_glow_out1*(0.05f+m_under_glow)+m_under_glow);
			// Eye brightness can dip by up to flicker times the goal, gains up to 0.4 of noise and
			// never drops below 0.05.
			m_materials[i].SetFloat("_eye_brightness",Mathf.Max(0.05f,m_eye_glow + UnityEngine.Random.Range(m_damage_flicker*-m_eye_glow_goal,0f) + UnityEngine.Random.Range(0f,0.4f)));
			m_materials[i].SetFloat("_headlight_brightness",m_headlight_glow + UnityEngine.Random.Range(0f,0.2f));
			m_materials[i].SetFloat("_thruster_brightness",m_thruster_glow + UnityEngine.Random.Range(0f,0.3f));
		}

		//thruster light
		Vector3 v = Vector3.zero;
		float dot_amt = 0f;
		if (!m_dying)
		{
			for (int i=0; i<m_thruster_trans.Count; i++)
			{
				// The flame grows with how well the thruster points against the motion. At dot 1
				// and speed 16 it adds 1*4*0.3 = 1.2. A thruster facing with the motion gives a
				// negative value, which shrinks the flame toward the zero floor.
				dot_amt = Vector3.Dot(m_thruster_trans[i].forward, -c_rigidbody.velocity.normalized);
				if (dot_amt >= 0f)
					{ dot_amt *= dot_amt; dot_amt = dot_amt*Mathf.Sqrt(c_rigidbody.velocity.magnitude)*0.3f; }
				else
					{ dot_amt = dot_amt*dot_amt*-1f; dot_amt = dot_amt*Mathf.Sqrt(c_rigidbody.velocity.magnitude)*0.15f; }		//a little extra thrust bleeds through
				v = m_thruster_trans[i].localScale;
				v.z = Mathf.Max(0f,UnityEngine.Random.Range(0.1f,0.14f) + dot_amt*UnityEngine.Random.Range(0.9f,1.1f));
				m_thruster_trans[i].localScale = v;
				// Light range follows the flame length: three times the z scale.
				m_thruster_light[i].range = v.z*3f;
			}
		}

	}

	public void ApplyDamage(Overload.DamageInfo di)
	{
		recently_hit = true;

		// Hp damage is scaled by the difficulty table; stun builds up with each hit but never
		// passes m_stun_max.
		hp -= di.damage * GameManager.dl_hp_scale[GameManager.m_difficulty_level];

		m_stun_amt_timer = Mathf.Min(m_stun_amt_timer + di.damage*di.stun_multiplier*m_stun_by_projectiles*m_stun_dmg_multiplier*GameManager.dl_robot_stun[GameManager.m_difficulty_level],m_stun_max);
		if (di.damage > 1f)
		{
			// Hits above 1 damage scar nearby vertices. Under-glow rises 0.002 per damage point up
			// to 0.4, so 50 damage adds 0.1, and flicker rises 0.1 per point.
			DamageSomeVerts(di.pos,di.damage*0.05f,0.75f+di.damage*0.05f);
			m_under_glow = Mathf.Min(m_under_glow + 0.002f*di.damage,0.4f);
			m_damage_flicker += di.damage*0.1f;
		}

		if (hp <= 0f)
		{
			// Hits on a wreck that is already dying add knockback and shorten the countdown by 0.1
			// s per damage point, so 30 damage takes 3 s off.
			if (m_dying)
			{
				c_rigidbody.velocity += (di.push_force/c_rigidbody.mass/100f) * di.push_dir;
				m_dying_timer -= di.damage*0.1f;
			}
			else
			{
				DamageSomeVerts(c_transform.position,20f,5f);

				// ExplodeLater reuses this push to shove a non-reactor wreck.
				last_damage_push_dir = di.push_dir;
				last_damage_push_amt = di.push_force;

				// The velocity change is push/mass/100: push 1000 on mass 5 adds 2 units/s along
				// the push direction.
				c_rigidbody.velocity += (di.push_force/c_rigidbody.mass/100f) * di.push_dir;
				StartExploding();
				MaybeSpawnRobot();
			}
		}
		else
		{
			// A living robot is shoved and twisted by the hit, both scaled by
			// m_push_by_projectiles.
			c_rigidbody.AddForce((di.push_force*m_push_by_projectiles) * di.push_dir);
			ApplyTorqueTowardsPosition(di.pos, di.push_torque*m_push_by_projectiles);

			// Above 60% hp no piece is knocked off; below 20% a piece always comes off once the
			// dislodge timer allows it. The 0.35 to 0.55 s timer set here spaces out the attempts.
			if (m_dislodge_timer <= 0f && (hp/hp_starting < UnityEngine.Random.Range(0.200f, 0.6f)))
			{
				MaybeDislodgePiece(di.pos, false);
				m_dislodge_timer = UnityEngine.Random.Range(0.35f,0.55f);
				GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.robot_damage_explode, c_transform.position, UnityEngine.Random.Range(0.4f,0.7f), UnityEngine.Random.Range(-0.1f,0.2f));

				if (RUtility.RandomBool(0.25f))
					{ GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, UnityEngine.Random.Range(0.2f,0.3f), UnityEngine.Random.Range(0.2f,0.4f)); }
			}
			else if (di.damage > UnityEngine.Random.Range(12f,20f) && RUtility.RandomBool(0.2f))
			{ GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, UnityEngine.Random.Range(0.2f,0.3f), UnityEngine.Random.Range(0.15f,0.2f)); }
		}
	}

	/// <summary>
	/// Builds one color array per damageable mesh, skipping names with "fx_" or "Quad". Every
	/// vertex starts with red 255 and the other channels 0, and the names list stays parallel to
	/// the colors list.
	/// </summary>
	public void InitializeDamageVerts()
	{
		Mesh mesh;
		MeshFilter[] mfs = c_go.GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter mf in mfs)
		{
			// MeshFilter.mesh returns the renderer's own mesh copy, so the stored name is that
			// copy's name and lookups must use it.
			mesh = mf.mesh;
			if (!mesh.name.StartsWith("fx_") && !mesh.name.Contains("Quad"))
			{
				var cols = new Color32[mesh.vertexCount];
		    	for (int i=0; i<cols.Length; i++)
		    		{ cols[i].r = 255; }
		    	m_dmg_vert_colors.Add(cols);
				m_dmg_mesh_names.Add(mesh.name);
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first match, so a duplicate name always maps to its first
	/// index; it returns -1 when nothing matches.
	/// </summary>
	public int FindDamageMeshIndex(string s)
	{
		for (int i=0; i<m_dmg_mesh_names.Count; i++)
		{
			if (m_dmg_mesh_names[i] == s)
				{ return i; }
		}

		return -1;
	}
}
