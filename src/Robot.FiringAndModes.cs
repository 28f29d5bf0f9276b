/*
 * Runs a robot's AI each physics tick and handles its weapon fire. FixedUpdate decrements the
 * shared timers (move, sub-move, dodge and sound), refreshes visibility and the player's segment,
 * then calls one DoMode handler chosen by AI_mode. Each handler steers with the aim and move
 * helpers and switches behaviour through set_AI_mode once move_timer runs out or a distance,
 * visibility or collision test passes. Collision and hit flags are cleared at the end of each
 * completed tick, so a handler normally sees each such event for one tick. MaybeFire keeps its own
 * refire_time countdown on Time.deltaTime, and the zoom-past mode zeroes it to force an immediate
 * shot.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using Overload;

public partial class Robot : MonoBehaviour
{
	//***********************
	// FIRING ROUTINES
	//***********************

	public void MaybeFire()
	{
		// Ambush and sniper robots hold fire while lurking, and refire_time is not counted down
		// during that time.
		if (AI_mode == AIModeType.AMBUSH) { if (AI_submode == AISubmodeType.LURKING) return; }
		else if (AI_mode == AIModeType.SNIPER) { if (AI_submode == AISubmodeType.LURKING) return; }

		// refire_time only counts down here and is reset only when a shot or spawn happens, so it
		// can stay negative; the robot then fires on the first frame its range, angle and
		// visibility checks pass.
		refire_time -= Time.deltaTime;
		if (refire_time <= 0f)
		{
			switch (type)
			{
				case EnemyType.REACTOR:
					// The reactor spawns instead of shooting. It resets refire_time whenever the
					// player is in spawn range, even after gen_max_children is reached, so it
					// keeps its spawn rhythm without spawning more.
					if (target_dist < AI_spawn_dist)
					{
						if (gen_children < gen_max_children)
						{
							GameManager.SpawnNewRobot(fire_pos[0], gen_type, this);
							gen_children++;
						}
						refire_time = AI_refire_time;
					}
					break;
				// Chargers never fire; they deal damage by ramming in DoModeCharge.
				case EnemyType.CHARGER:
					break;
				case EnemyType.DRONE:
					if (target_dist < AI_fire_dist && target_angle_diff < AI_fire_angle && target_visible)
					{
						// Each pass fires from the current muzzle and moves round-robin to the
						// next one, then stops with 80% chance. So one shot is most likely, two
						// has 16% chance, and fire_pos.Length caps the volley.
						for (int i=0; i<fire_pos.Length; i++)
						{
							Quaternion q = RUtility.AngleRandomize( fire_pos[fire_pos_index].rotation, 7f);
							GameManager.m_proj_manager[(int)ProjType.ENEMY_CORE1].FireProjectile(fire_pos[fire_pos_index].position, q, c_go, 0f);
							GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.fire_drone, c_transform.position, 1f, 0f);

							fire_pos_index = (fire_pos_index+1) % fire_pos.Length;
							if (UnityEngine.Random.value < 0.8f) break;
						}

						// fire_pattern is 0 only on the first volley of a pattern, so this gives
						// at most one angry-sound chance per pattern.
						if ((fire_pattern == 0) && (UnityEngine.Random.Range (0f, 1f) < 0.5f))
						{
							MaybePlayAngrySound ();
						}

						fire_pattern++;
						// fire_pattern counts volleys. In ZOOMPAST the pattern never ends, so
						// every volley uses the short refire delay below.
						if ((fire_pattern >= fire_pattern_next) && AI_mode != AIModeType.ZOOMPAST)
						{
							// During an ambush's first attack fire_pattern is not reset, so once
							// the threshold is reached every later volley also waits only 0.25 to
							// 0.3 seconds.
							if (AI_mode == AIModeType.AMBUSH && AI_submode == AISubmodeType.INITIAL_ATTACK)
							{
								refire_time = UnityEngine.Random.Range (0.25f, 0.3f);
							}
							else
							{
								fire_pattern = 0;
								// The next pattern length is drawn between the difficulty's
								// minimum and twice that minimum.
								fire_pattern_next = UnityEngine.Random.Range (GameManager.dl_drone_fire_pattern_next_min [GameManager.m_difficulty_level],
									GameManager.dl_drone_fire_pattern_next_min [GameManager.m_difficulty_level] * 2);
								// The pause between patterns uses its own difficulty average,
								// jittered by ±20%.
								refire_time = UnityEngine.Random.Range (0.8f, 1.2f) * GameManager.dl_drone_refire_pattern_average[GameManager.m_difficulty_level];
							}
						}
						else
						{
							refire_time = UnityEngine.Random.Range (0.8f, 1.2f) * GameManager.dl_drone_refire_average [GameManager.m_difficulty_level];
						}
					}
					break;
				case EnemyType.DUAL:
					if (target_dist < AI_fire_dist && target_angle_diff < AI_fire_angle && target_visible)
					{
						fire_pattern++;

						// Both shots take their direction from fire_pos[0], with separate 3-degree
						// jitter. Only their start points come from the current pair of muzzles.
						Quaternion q1 = RUtility.AngleRandomize (fire_pos [0].rotation, 3f);
						Vector3 p1 = fire_pos [fire_pos_index].position;
						GameManager.m_proj_manager [(int)ProjType.CORE3].FireProjectile (p1, q1, null, 0f);
						Quaternion q2 = RUtility.AngleRandomize (fire_pos [0].rotation, 3f);
						Vector3 p2 = fire_pos [(fire_pos_index + 1) % fire_pos.Length].position;
						GameManager.m_proj_manager [(int)ProjType.CORE3].FireProjectile (p2, q2, null, 0f);

						refire_time = UnityEngine.Random.Range (0.8f, 1.2f) * GameManager.dl_dual_refire_average[GameManager.m_difficulty_level];

						GameManager.m_audio_layer.PlayCuePos ((int)SoundEffect.fire_dual_left, c_transform.position, 0.4f, -0.2f);
						GameManager.m_audio_layer.PlayCuePos ((int)SoundEffect.fire_dual_right, c_transform.position, 0.5f, -0.2f);

						// The test is strictly greater, so a pattern runs one volley more than
						// fire_pattern_next. Ending a pattern replaces the normal refire set above
						// with the longer pause, and moves to the next pair of muzzles.
						if (fire_pattern > fire_pattern_next)
						{
							fire_pattern = 0;
							fire_pattern_next = UnityEngine.Random.Range (GameManager.dl_dual_fire_pattern_next_min [GameManager.m_difficulty_level],
								GameManager.dl_dual_fire_pattern_next_min [GameManager.m_difficulty_level] * 2);
							refire_time = UnityEngine.Random.Range (0.8f, 1.2f) * GameManager.dl_dual_refire_pattern_average[GameManager.m_difficulty_level];
							fire_pos_index = (fire_pos_index + 2) % fire_pos.Length;
						}
					}
					break;
				case EnemyType.MINIBOSS:
					if (target_dist < AI_fire_dist && target_angle_diff < AI_fire_angle && target_visible)
					{
						// The miniboss always fires from the first two muzzles together, with
						// tighter 2-degree jitter.
						Quaternion q1 = RUtility.AngleRandomize (fire_pos[0].rotation, 2f);
						GameManager.m_proj_manager[(int)ProjType.CORE3].FireProjectile(fire_pos[0].position, q1, null, 0f);
						Quaternion q2 = RUtility.AngleRandomize (fire_pos[1].rotation, 2f);
						GameManager.m_proj_manager[(int)ProjType.CORE3].FireProjectile(fire_pos[1].position, q2, null, 0f);
						GameManager.m_audio_layer.PlayCuePos ((int)SoundEffect.fire_miniboss, c_transform.position, 1f, 0f);

						fire_pattern++;
						// Example: with fire_pattern_next = 3, volleys 1 and 2 wait 0.4 to 0.5
						// seconds, and volley 3 resets the count and waits 1.6 to 2 seconds. The
						// integer Range(3, 5) gives 3 or 4 volleys per burst.
						if (fire_pattern < fire_pattern_next)
						{
							refire_time = UnityEngine.Random.Range (0.4f, 0.5f);
						}
						else
						{
							fire_pattern = 0;
							fire_pattern_next = UnityEngine.Random.Range (3, 5);
							refire_time = UnityEngine.Random.Range (1.6f, 2f);
						}
					}
					break;
			}
		}
	}


	//***********************
	public bool PlayerAimingAndClose()
	{
		// Only a player within 20 units can count as aiming at this robot.
		if (target_dist < 20f)
		{
			// Compares the target's facing with the reverse of target_diff. Under 30 degrees the
			// robot is treated as inside the player's aim cone.
			float v = Vector3.Angle(target_transform.forward, -target_diff.normalized);
			if (v < 30f)
			{
				player_aim_angle = v;
				return true;
			}
		}
		// -1 marks that the player is not aiming, so readers of player_aim_angle must check for
		// it.
		player_aim_angle = -1f;
		return false;
	}


	//***********************
	// AI MOVEMENT - PATHFIND
	//***********************
	private void DoPathfindMovement()
	{
		Vector3 robot_to_dest_pos = destinationPos - transform.position;
		Vector3 robot_to_dest_norm = robot_to_dest_pos.normalized;

		Vector3 v;
		// Within 15 units the robot faces the player while still flying along the path; farther
		// away it faces where it is going.
		if (target_dist < 15f) v = target_transform.position;
		else v = destinationPos;
		AimTowardsPoint(v, AI_path_rotation_speed);

		Vector3 robotpos_to_destinationpos = destinationPos - base.transform.position;
		// This is the squared distance, so the 0.01 limit means within 0.1 units.
		float dist_to_destination = robotpos_to_destinationpos.sqrMagnitude;

		Vector3 unit_amt;
		// Close to the point the raw offset is used instead of a unit vector, so the push fades
		// toward zero rather than staying full strength and overshooting.
		if (dist_to_destination < 0.01f)
			unit_amt = robotpos_to_destinationpos;
		else
			unit_amt = robotpos_to_destinationpos.normalized;

		float move_speed = AI_path_move_speed * GameManager.dl_path_speed_scale[GameManager.m_difficulty_level];
		if (AI_mode == AIModeType.SNIPER && AI_submode == AISubmodeType.BACKUP) move_speed *= 2f;
		// The force is scaled by mass, so every robot gets the same acceleration from a given
		// speed setting, whatever its mass.
		c_rigidbody.AddForce(unit_amt * move_speed * c_rigidbody.mass);

		// The wall-hit flag is used up here and counted in charger_collided_count. The charger
		// modes reset that count when they start a new approach.
		if (Collided_with_wall)
		{
			Collided_with_wall = false;
			charger_collided_count += 1;
		}
	}


	//***********************
	// MODE PROCESSING
	//***********************


	private bool ProcessVisibility()
	{
		if (!target_visible)
		{
			// Only level-1 robots report the player as not visible; higher levels always get true.
			if (AI_robot_level == 1) return false;
		}
		return true;
	}

	private void AIModeMaybePlaySound()
	{
		switch (AI_mode)
		{
			case AIModeType.SEARCHING:
			case AIModeType.APPROACH:
			case AIModeType.CIRCLE:
			case AIModeType.PATHFIND:
			case AIModeType.ZIGZAG:
				// The alert plays only on the tick the player becomes visible, not on every tick
				// while visible.
				if (target_visible && !prior_target_visible)
				{
					MaybePlayAlertSound();
				}
				break;
		}
	}


	//***********************
	// TEST ROUTINES
	//***********************


	private void ForceRunawayTest()
	{
		if (AI_mode != AIModeType.DYING)
		{
			// A 100-second mode timer keeps the robot fleeing. Setting drag to 5 damps the strong
			// path force.
			set_AI_mode(AIModeType.RUNAWAY, 100f);
			// DoPathfindMovement multiplies AI_path_move_speed by the same difficulty scale again,
			// so this speed is scaled twice.
			AI_path_move_speed = 60f * GameManager.dl_path_speed_scale[GameManager.m_difficulty_level];
			c_rigidbody.drag = 5f;
		}
	}

	private void ForceStationTest()
	{
		AI_robot_station = true;
	}

	void ChargerAnimationTest()
	{
		// Steps through the charger's animation states in a loop of seven, holding each for 2
		// seconds (1 second for grind_impact).
		animation_timer -= Time.fixedDeltaTime;
		if (animation_timer < 0f)
		{
			animation_timer = 2f;

			switch (charger_animation_state)
			{
				case 0:
					c_anim.Play ("waking");
					c_anim.speed = 1f;
					break;
				case 1:
					c_anim.Play ("active");
					c_anim.speed = 1f;
					break;
				case 2:
					print (Time.frameCount + ": Playing charge in");
					c_anim.Play ("charge_in");
					c_anim.speed = 1f;
					break;
				case 3:
					print (Time.frameCount + ": Playing charge loop");
					c_anim.Play ("charge_loop");
					c_anim.speed = 1f;
					break;
				case 4:
					print (Time.frameCount + ": Playing grind IMPACT");
					animation_timer = 1f;
					c_anim.Play ("grind_impact");
					c_anim.speed = 1f;
					break;
				case 5:
					print (Time.frameCount + ": Playing grind loop");
					c_anim.Play ("grind_loop");
					c_anim.speed = 1f;
					break;
				case 6:
					print (Time.frameCount + ": Playing sleeping");
					c_anim.Play ("sleeping");
					c_anim.speed = 1f;
					break;
			}
			charger_animation_state = (charger_animation_state+1)%7;
		}
	}

	private void ForceAmbushTest()
	{
		AI_robot_ambush = true;
	}

	private void ForceSniperTest()
	{
		AI_robot_sniper = true;
	}

	private void UpdatePlayerLastSeg()
	{
		// The segment search runs at most once until m_playerSegUpdated is cleared. A search
		// result of -1 (player in no segment) keeps the last known segment.
		if (!m_playerSegUpdated)
		{
			m_playerSegUpdated = true;
			int seg = FindSegmentContainingWorldPositionPlayer(target_go.transform.position);
			if (seg != -1) m_playerLastKnownSegment = seg;
		}
	}


	//***********************
	// FIXED UPDATE
	//***********************

	void FixedUpdate()
	{
		if (AI_always_runaway)
		{
			// Runs before the stun check, so a robot flagged to always run away is forced back
			// into RUNAWAY even while stunned.
			ForceRunawayTest();
		}

		// Stun decays at one second per second. While it stays at or above m_stun_tol the whole
		// tick is skipped, including the timers and the flag resets at the end.
		m_stun_amt_timer = Mathf.Max(0f, m_stun_amt_timer - Time.fixedDeltaTime);
		if ((m_stun_amt_timer >= m_stun_tol) && type != EnemyType.BLADES &&   //blades are invulnerable
		    AI_mode != AIModeType.DYING)   //we've already destroyed this robot
		{
			return;
		}

		if (AI_debug_paused) return;
		// Must run before the visibility block below, which prefers m_playerLastKnownSegment over
		// a new search.
		UpdatePlayerLastSeg();

		angry_sound_timer -= Time.fixedDeltaTime;
		alert_sound_timer -= Time.fixedDeltaTime;

		// These timers count down only here. The mode handlers compare them with zero to time
		// their changes, so a stunned or paused robot's timers freeze.
		move_timer -= Time.fixedDeltaTime;
		sub_move_timer -= Time.fixedDeltaTime;
		dodge_timer -= Time.fixedDeltaTime;

		MaybeBumpStuckObject();
		MaybeSpinBlades(AI_mode == AIModeType.CHARGE && AI_submode == AISubmodeType.ATTACK);

		if (AI_mode != AIModeType.DYING)
		{
			target_visible = UpdateVisibility();

			MaybeDodge();

			if (target_visible)
			{
				int seg;
				// If no segment has ever been found, the player is searched for directly. Segment
				// 0 is stored as a fallback so later ticks skip the search.
				if (m_playerLastKnownSegment != -1) seg = m_playerLastKnownSegment;
				else
				{
					seg = FindSegmentContainingWorldPositionPlayer(target_go.transform.position);
					if (seg == -1)
					{
						seg = 0;
						m_playerLastKnownSegment = 0;
					}
				}
				AI_last_visible_player_segment = seg;

				AI_last_visible_player_location = target_transform.position;
			}

			if (AI_debug_zigzag && AI_mode != AIModeType.ZIGZAG)
			{
			  	set_AI_mode(AIModeType.ZIGZAG, 3f);
			}

			AIModeMaybePlaySound();
		}
	
		// Handlers run even for a dying robot; the DYING case does the death action. STAYBACK has
		// no handler and the robot just drifts.
		switch (AI_mode)
		{
			//=============================================
			case AIModeType.ASLEEP:
				DoModeAsleep();
				break;
			//=============================================
			case AIModeType.SEARCHING:
				DoModeSearching();
				break;
			
			//=============================================
			case AIModeType.APPROACH:
				DoModeApproach();
				break;

			//=============================================
			case AIModeType.CIRCLE:
				DoModeCircle();
				break;
	
			//=============================================
			case AIModeType.BACKOFF:
				DoModeBackoff();
				break;

			//=============================================
			case AIModeType.PATHFIND:
				DoModePathfind();
				break;

			//=============================================
			case AIModeType.STATION:
				DoModeStation();
				break;

			//=============================================
			case AIModeType.ZIGZAG:
				DoModeZigzag ();
				break;

			//=============================================
			case AIModeType.GETBEHIND:
				DoModeGetBehind ();
				break;

			//=============================================
			case AIModeType.AVOIDFRONT:
				DoModeAvoidFront ();
				break;

			//=============================================
			case AIModeType.DRIFT:
				DoModeDrift();
				break;
			
			//=============================================
			case AIModeType.STAYBACK:
				break;
			
			//=============================================
			case AIModeType.STILL:
				DoModeStill();
				break;

			//=============================================
			case AIModeType.CHARGE:
				DoModeCharge();
				break;
			
			//=============================================
			case AIModeType.ZOOMPAST:
				DoModeZoomPast();
				break;
			
			//=============================================
			case AIModeType.ZOOMAWAY:
				DoModeZoomAway();
				break;

			//=============================================
			case AIModeType.RUNAWAY:
				DoModeRunaway();
				break;
			
			//=============================================
			case AIModeType.DYING:
				DyingAction();
				break;

			//=============================================
			case AIModeType.GRIND:
				DoModeGrind();
				break;

			//=============================================
			case AIModeType.AMBUSH:
				DoModeAmbush();
				break;

			//=============================================
			case AIModeType.SNIPER:
				DoModeSniper();
				break;
		}

		// Clearing these here means a collision or hit registered during physics is seen by only
		// the next completed tick.
		Collided_with_player = false;
		Collided_with_wall = false;
		recently_hit = false;
	}

	private void DoModeGrind()
	{
		GrindAction();
		ChargerGrindLoopAnimation();

		//give up grinding if we've gone on too long
		if (move_timer < 0f)
		{
			set_AI_mode(AIModeType.BACKOFF, 3f);
			Collided_with_player = false;
			ChargerDoneChargingAnimation();
		}
	}

	private void DoModeRunaway()
	{
		// -1 means no flee goal yet. A new random segment is picked on entry and again each time
		// the robot reaches the current one.
		if (AI_robot_runaway_segment == -1)
		{
			int seg;
			if (StateManager.m_challenge_mode)
			{
				// Scaling Random.value by the length and subtracting 0.01 keeps the index below
				// Length even when value returns exactly 1. For example, 4 spawn segs gives at
				// most (int)3.99 = 3. If segs is empty, this gives -1 and the index
				// throws.
				int[] segs = (StateManager.m_challenge_index == 0) ? m_spawn_segs : m_spawn_segs2;
				int spawnseg = (int)(segs.Length * UnityEngine.Random.value - 0.01f);
				seg = segs[spawnseg];
			}
			else
			{
				// The float range is cast down to an int, so with 10 segments the largest value is
				// 9.99, giving index 9.
				seg = (int)UnityEngine.Random.Range (0f, LevelData.Segments.Length - 0.01f);
			}
			AI_robot_runaway_segment = seg;
		}
		else
		{
			if (AI_robot_runaway_segment == FindSegmentContainingWorldPositionRobot (transform.position))
			{
				int seg;
				if (StateManager.m_challenge_mode)
				{
					int[] segs = (StateManager.m_challenge_index == 0) ? m_spawn_segs : m_spawn_segs2;
					int spawnseg = (int)(segs.Length * UnityEngine.Random.value - 0.01f);
					seg = segs[spawnseg];
				}
				else
				{
					seg = (int)UnityEngine.Random.Range (0f, LevelData.Segments.Length - 0.01f);
				}
				AI_robot_runaway_segment = seg;
				// Reaching a goal renews the mode for another 30 seconds, so the robot keeps
				// fleeing from segment to segment.
				move_timer = 30f;
			}
		}
		DoPathfindMovement();
	}

	private void DoModeZoomAway()
	{
		if (move_timer > 2f)
		{
			// 2·pos − target is the player's position mirrored through the robot: a point straight
			// away from the player, as far off as the player is.
			Debug_turn_towards_point = 2f * transform.position - target_transform.position;
			AimTowardsPoint (2f * transform.position - target_transform.position, 5f);
			MoveTowardsPoint (2f * transform.position - target_transform.position, 8f);
		}
		else
		{
			// In the last 2 seconds the robot turns back toward the player and coasts forward
			// slowly, so it is facing the player when ZOOMPAST starts.
			AimTowardsTarget (3f);
			MoveTowardsPoint (transform.position + 2f * transform.forward, 6f);
			Debug_turn_towards_point = transform.position + 2f * transform.forward;

			if (move_timer < 0f)
			{
				set_AI_mode (AIModeType.ZOOMPAST, 4f);
			}
		}
	}

	private void DoModeZoomPast()
	{
		if (!AI_zoom_goal_valid)
		{
			if (target_dist > 0f)
			{
				// A zero distance blocks goal creation, so the mode waits until the player is
				// apart from the robot.
				CreateZoomGoal ();

				// Zeroing refire_time makes MaybeFire shoot as soon as its range, angle and
				// visibility checks pass.
				refire_time = 0f;
			}
		}
		else
		{
			// A new goal is made when the player is farther than the goal distance minus 5, so the
			// goal always lies beyond the player.
			if (target_dist > (AI_zoom_goal_pos-transform.position).magnitude - 5f)
			{
				CreateZoomGoal ();
				refire_time = 0f;   //fire right before we're almost to our goal
				move_timer += 1;   //extend to give full effect of new goal
			}
			else if (RaycastCollidesWithPlayer (transform.position, AI_zoom_goal_pos))
			{
				CreateZoomGoal ();
				refire_time = 0f;   //fire right before we're almost to our goal
			}

			// Under 90 degrees the player is still on the goal's side of the robot; once the robot
			// has passed the player it switches to zooming away.
			float angle = Vector3.Angle (target_transform.position - transform.position, AI_zoom_goal_pos - transform.position);
			if (angle < 90f)
			{
				MoveTowardsPoint (AI_zoom_goal_pos, 30f);
				AimTowardsTarget (6f);
			}
			else
			{
				set_AI_mode (AIModeType.ZOOMAWAY, 4f);
			}

			// Checked after the angle test, so on a tick where both apply, this 5-second ZOOMAWAY
			// overrides the 4-second one.
			if (move_timer < 0f)
			{
				set_AI_mode (AIModeType.ZOOMAWAY, 5f);
			}
		}
	}

	private void DoModeCharge()
	{
		charger_damage_timer -= Time.fixedDeltaTime;

		switch (AI_submode)
		{
			case AISubmodeType.ATTACK:
				if (Collided_with_player)
				{
					ApplyChargerImpulse ();
				}

				float dot = DotTowardsTarget ();

				AimTowardsTarget2 (target_visible, AI_approach_aim_rate * GameManager.dl_charger_turn_speed[GameManager.m_difficulty_level]);
				// Speed rises with facing: with dot 1 it is 1 + 1·3 = 4 times the base, and with
				// dot 0.5 it is 1 + 0.125·3 = 1.375 times. Facing away gives the base speed.
				float speed = AI_approach_max_speed * (1f + Mathf.Pow (Mathf.Clamp01 (dot), 3f) * 3f) * GameManager.dl_charger_approach_speed_scale [GameManager.m_difficulty_level];
				MoveForward (speed);

				if (Collided_with_wall)
				{
					// Each wall hit cuts 0.3 seconds from the charge, so repeated hits end it
					// early.
					move_timer -= 0.3f;	//end charge if we've hit a wall a few times
				}

				// The charge also stops when the player is almost beside or behind it (dot under
				// 0.1), or off to the side (dot under 0.4) and more than 8 units away.
				if (move_timer < 0f || dot < 0.1f || (dot < 0.4f && target_dist > 8f))
				{
					AI_submode = AISubmodeType.WAIT;
					move_timer = UnityEngine.Random.Range (0.6f, 0.8f);
					ChargerDoneChargingAnimation ();
				}
				break;

			//=============================================
			case AISubmodeType.WAIT:
				AimTowardsTarget2 (target_visible, AI_approach_aim_rate * 1.5f);

				// The quick re-attack circle has a 35% chance, or 70% within 15 units. Otherwise
				// the robot circles for 1.5 to 2.5 seconds.
				float decider = UnityEngine.Random.value;
				if (decider < 0.35f || (target_dist < 15f && decider < 0.7f))
				{
					set_AI_mode (AIModeType.CIRCLE, GameManager.dl_charger_quick_attack_time[GameManager.m_difficulty_level] + UnityEngine.Random.Range (0f, 0.2f));
				}
				else
				{
					set_AI_mode (AIModeType.CIRCLE, UnityEngine.Random.Range (1.5f, 2.5f));
				}
				break;

		}
	}

	private void DoModeStill()
	{
		// Chargers turn twice as fast while winding up for a charge.
		AimTowardsTarget2 (target_visible, AI_approach_aim_rate * (type == EnemyType.CHARGER ? 2f : 1f));

		if (move_timer < 0f)
		{
			if (type == EnemyType.CHARGER)
			{
				if (target_visible == false)
				{
					set_AI_mode (AIModeType.APPROACH, UnityEngine.Random.Range (1f, 1.5f));
					ChargerDoneChargingAnimation ();
				}
				else
				{

					// A visible player turns the wind-up into a 3 to 4 second ATTACK charge with a
					// fresh wall-hit count.
					set_AI_mode (AIModeType.CHARGE, UnityEngine.Random.Range (3f, 4f));
					AI_submode = AISubmodeType.ATTACK;
					charger_collided_count = 0;
					GameManager.m_audio_layer.PlayCueTransform ((int)SoundEffect.charger_charge, c_transform, UnityEngine.Random.Range (0.4f, 0.5f), UnityEngine.Random.Range (0f, 0.1f));
				}
			}
			else
			{
				if (target_visible == false || target_dist >= AI_awaken_dist)
				{
					// The same 10 seconds serve for both the sleep and the re-check timer.
					set_AI_mode (AIModeType.ASLEEP, 10f);
				}
				else
				{
					// The player is still close and visible, so the robot stays still and checks
					// again after another 10 seconds.
					move_timer = 10f;
				}
			}
		}
	}

	private void DoModeDrift()
	{
		if (AI_robot_level == 1 && target_visible == false)
		{
			set_AI_mode (AIModeType.ASLEEP, 20f);
			return;
		}
			
		if (move_timer < 0f)
		{
			// A new random unit direction is picked every 5 to 10 seconds. Moving toward a point
			// one unit away keeps the drift slow.
			move_timer = UnityEngine.Random.Range (5f, 10f);
			AI_drift_vec = UnityEngine.Random.onUnitSphere;
		}

		MoveTowardsPoint (transform.position + AI_drift_vec, 1f);
		AimTowardsTarget2 (target_visible, 1f);
	}

	private void DoModeAvoidFront()
	{
		if (AI_robot_level == 1 && target_visible == false)
		{
			set_AI_mode (AIModeType.ASLEEP, 20f);
			return;
		}

		// This is an angle in degrees, not a dot product. Under 40 means the robot is inside a
		// cone in front of the player, so it moves round behind.
		float dot_dir = Vector3.Angle (transform.position - target_transform.position, target_transform.forward);
		AimTowardsTarget2 (target_visible, AI_approach_aim_rate);

		if (dot_dir < 40f)
		{
			CircleTowardsBack (AI_approach_max_speed * 0.5f);
		}
	}

	private void DoModeGetBehind()
	{
		if (AI_robot_level == 1 && target_visible == false)
		{
			set_AI_mode (AIModeType.ASLEEP, 20f);
			return;
		}

		AimTowardsTarget2 (target_visible, AI_approach_aim_rate);
		CircleTowardsBack (AI_approach_max_speed * 0.5f);

		if (move_timer < 0f)
		{
			set_AI_mode (AIModeType.APPROACH, 3f);
		}
	}

	private void DoModeZigzag()
	{
		Vector3 directionToAvoid;
		// Beyond 20 units the random ray avoids the direction of the player. Close in, the zero
		// vector leaves every direction open.
		if (target_dist > 20f) directionToAvoid = -target_diff_norm;
		else directionToAvoid = new Vector3 (0, 0, 0);
		if (!AI_zigzag_goal_valid)
		{
			// If no ray is found the goal stays invalid and the pick is retried next tick.
			if (ChooseRandomRay (directionToAvoid, out AI_zigzag_goal_pos))
			{
				AI_zigzag_goal_valid = true;
			}
		}
		else
		{
			if (move_timer < 0f)
			{
				// Each time the timer runs out, there is a 10% chance the zigzag ends in an
				// approach.
				if (UnityEngine.Random.value < 0.1f)
				{
					set_AI_mode (AIModeType.APPROACH, 5f);
				}
				else if (ChooseRandomRay (directionToAvoid, out AI_zigzag_goal_pos))
				{
					move_timer = 2.5f;
					AI_zigzag_goal_valid = true;
				}
				else
				{
					AI_zigzag_goal_valid = false;
				}
			}
			else
			{
				float speed;

				float m = (AI_zigzag_goal_pos - transform.position).magnitude;
				// Example: the remaining timer is cubed, capped at 8, so t = 2.5 gives 6 + 16 =
				// 22, t = 1 gives 8, and t = 0.5 gives 6.25. The robot slows as each leg ends and
				// stops within 2 units of the goal.
				if (m < 2f) speed = 0f;
				else
					speed = 6f + 2f * Mathf.Min (8f, move_timer * move_timer * move_timer);

				MoveTowardsPoint (AI_zigzag_goal_pos, speed);
			}

			AimTowardsTarget2 (target_visible, AI_approach_aim_rate);
				 
		}

		// Losing sight of the player or falling over 50 units behind overrides any choice above
		// with an approach.
		if (target_visible == false || target_dist > 50f)
		{
			set_AI_mode (AIModeType.APPROACH, 5f);
		}
	}

	private void DoModeStation()
	{
		if (target_dist < AI_pathfind_to_approach_dist && target_visible)
		{
			set_AI_mode (AIModeType.APPROACH, type == EnemyType.CHARGER ? 2f : 5f);
			charger_collided_count = 0;
		}
		else
		{
			DoPathfindMovement();

			// sqrMagnitude under 1 means within one unit of the station point, so arrival and
			// timeout both put the robot to sleep.
			if (move_timer < 0f || (transform.position - AI_robot_station_pos).sqrMagnitude < 1f)
			{
				set_AI_mode (AIModeType.ASLEEP, 5f);
				printd (AI_print_debug_enabled, Time.frameCount + ": going to sleep in line #1063");
			}
		}
	}

	private void DoModePathfind()
	{
		// A queued next mode is used only on timeout. Level 1 and 2 robots that cannot see the
		// player sleep instead.
		if ((move_timer < 0f) && AI_next_mode != AIModeType.NULL)
		{
			if (AI_robot_level <= 2 && target_visible == false)
			{
				set_AI_mode (AIModeType.ASLEEP, 20f);
				return;
			}

			set_AI_mode (AI_next_mode, 2f);
			printd (AI_print_debug_enabled, Time.frameCount + ": setting to mode " + AI_next_mode + " line #1032");
			AI_next_mode = AIModeType.NULL;
		}
		else 
		{
			if (target_dist < AI_pathfind_to_approach_dist && target_visible)
			{
				MaybePlayAngrySound ();
				set_AI_mode (AIModeType.APPROACH, type == EnemyType.CHARGER ? UnityEngine.Random.Range(0.8f, 1.2f) : 5f);
				charger_collided_count = 0;
			}
			else
			{
				DoPathfindMovement ();

				if ((m_target_position - transform.position).magnitude < 1f)
				{
					printd (AI_print_debug_enabled, Time.frameCount + ": near final target of " + m_target_position);
					set_AI_mode (AIModeType.PATHFIND, 2f);

					// After reaching the path's end, pathfinding restarts toward the player with
					// the cheat flag set, and the last seen segment is cleared to -1.
					AI_cheat_pathfind_to_player = true;
					AI_last_visible_player_segment = -1;
				}
				else
				{
					if (move_timer < 0f)
					{
						// A timeout with no queued mode sends station robots back to their station
						// for up to 30 seconds; others sleep.
						if (AI_robot_station)
						{
							set_AI_mode (AIModeType.STATION, 30f);
						}
						else
						{
							set_AI_mode (AIModeType.ASLEEP, 5f);
							printd (AI_print_debug_enabled, Time.frameCount + ": going to sleep, line #1046, AI_next_mode =" + AI_next_mode);
						}
					}
				}
			}
		}
	}

	private void DoModeBackoff()
	{
		if (AI_robot_level == 1 && target_visible == false)
		{
			set_AI_mode (AIModeType.ASLEEP, 20f);
			return;
		}

		AimTowardsTarget2 (target_visible, AI_approach_aim_rate);
		// Backing off ends on timeout or once the robot is past AI_max_backoff_dist.
		if (move_timer < 0f || target_dist > AI_max_backoff_dist)
		{
			set_AI_mode (AIModeType.APPROACH, type == EnemyType.CHARGER ? 2f : 5f);
			charger_collided_count = 0;
		}
		else
		{
			MoveTowardsTarget2 (target_visible, AI_backoff_speed);
		}
	}

	private void DoModeCircle()
	{
		if (AI_robot_level == 1 && target_visible == false)
		{
			set_AI_mode(AIModeType.ASLEEP, 20f);
			return;
		}
		//=============================================
		if (type == EnemyType.CHARGER)
		{
			float f = FOVPlayerToRobot ();
			if (Mathf.Abs (f) < 20f)
			{
				// Adding to the normal countdown in FixedUpdate makes the circle timers run three
				// times as fast while the player faces the charger (within 20 degrees).
				move_timer -= 2f * Time.fixedDeltaTime;
				sub_move_timer -= 2f * Time.fixedDeltaTime;
			}

			if (move_timer < 0f)
			{
				if (target_dist > 20f)
				{
					// Example: a visible player gives 40% wind-up, 20% approach and 40% direction
					// reversal. An unseen player gives 60% approach and 40% reversal.
					float decider = UnityEngine.Random.value;
					if (target_visible == true && decider < 0.4f)
					{
						set_AI_mode (AIModeType.STILL, 0.8f);
						ChargerPrepareToChargeAnimation ();
					}
					else if (decider < 0.6f)
					{
						set_AI_mode (AIModeType.APPROACH, UnityEngine.Random.Range (0.5f, 0.7f));
					}
					else
					{
						circle_speed = -circle_speed;
					}
					charger_collided_count = 0;
				}
				else
				{
					// Within 20 units the charger always winds up a charge when the timer runs
					// out.
					set_AI_mode (AIModeType.STILL, 0.8f);
					ChargerPrepareToChargeAnimation ();
				}
			}
			else
			{
				// A wall hit gives 25% chance of a charge wind-up if the player is visible,
				// otherwise reversal up to 60%. It also shortens the timer by 0.1 seconds, and the
				// robot keeps circling this tick.
				if (Collided_with_wall)
				{
					float decider = UnityEngine.Random.value;
					if (decider < 0.25f && target_visible == true)
					{
						set_AI_mode (AIModeType.STILL, 0.8f);
						ChargerPrepareToChargeAnimation();
					}
					else if (decider < 0.6f)
					{
						circle_speed = -circle_speed;
					}
					move_timer -= 0.1f;
				}

				CircleTargetRight(circle_speed);
				AimTowardsTarget2 (target_visible, AI_approach_aim_rate);
			}
		}

		//=============================================
		else
		{
			if (Collided_with_wall)
			{
				float decider = UnityEngine.Random.value;

				// Non-chargers clear the flag at once. Split: 50% reverse direction with a fresh 3
				// seconds, 20% back off, 30% approach.
				Collided_with_wall = false;
				if (decider < 0.5f)
				{
					circle_speed = -circle_speed;
					move_timer = 3f;
				}
				else if (decider < 0.7f)
				{
					set_AI_mode (AIModeType.BACKOFF, 3f);
				}
				else
				{
					set_AI_mode (AIModeType.APPROACH, 5f);
				}
			}
			else
			{
				CircleTargetRight(circle_speed);
				AimTowardsTarget2 (target_visible, AI_approach_aim_rate);

				if (move_timer < 0f)
				{
					// A visible player gives 30% zigzag. Otherwise 20% reverse, 20% rescale speed
					// by 0.8 to 1.25, and 30% back off; an unseen player's zigzag share goes to
					// reversal.
					float decider = UnityEngine.Random.value;

					if (target_visible == true && decider < 0.3f)
					{
						set_AI_mode (AIModeType.ZIGZAG, 2f);
					}
					else if (decider < 0.5f)
					{
						move_timer = UnityEngine.Random.Range (2f, 3f);
						circle_speed = -circle_speed;
					}
					else if (decider < 0.7f)
					{
						move_timer = UnityEngine.Random.Range (2f, 3f);
						// This is a multiplication, so circle_speed wanders over repeated draws
						// instead of returning to a base value.
						circle_speed *= UnityEngine.Random.Range (0.8f, 1.25f);
					}
					else
					{
						set_AI_mode (AIModeType.BACKOFF, 4f);
					}
				}
			}
		}
	} 
}
