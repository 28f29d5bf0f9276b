/*
 * Runs the robot's per-mode AI and the movement, aiming, perception and collision helpers those
 * modes use. Each mode handler reads shared state such as target_visible, target_dist, move_timer,
 * recently_hit and Collided_with_player, and calls set_AI_mode with a duration to move on.
 * Movement helpers push c_rigidbody with forces scaled by mass. Aim helpers turn c_transform
 * toward the target in capped steps. The collision callbacks set flags and counters that the
 * handlers later read and clear. A negative move_timer or sub_move_timer marks the end of the
 * current plan; handlers then re-arm it or pick a new mode, and the charger helpers drive its
 * animation, knockback and damage to the player ship.
 */
using System;
using System.Runtime.CompilerServices;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Rewired;
using UnityEngine;

public partial class Robot : MonoBehaviour
{
    /// <summary>
    /// Per-tick APPROACH handler. A level-1 robot that loses sight goes to sleep, and zoom robots
    /// switch to zooming. Every other robot aims, moves with its speed capped at half the remaining
    /// distance, and picks a follow-up mode when it gets close or move_timer runs out. Example:
    /// target_dist 30 and AI_approach_max_speed 20 give min(15, 20) = 15.
    /// </summary>
    private void DoModeApproach()
    {
        if (AI_robot_level == 1 && !target_visible)
        {
            set_AI_mode(Overload.AIModeType.ASLEEP, 20f);
        }
        else if (AI_robot_zoom)
        {
            // Both zoom modes' bits are added to AI_mode_mask before the switch, so ZOOMPAST can
            // later hand over to ZOOMAWAY.
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMPAST);
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMAWAY);
            set_AI_mode(Overload.AIModeType.ZOOMPAST, 4f);
        }
        else
        {
            AimTowardsTarget2(target_visible, AI_approach_aim_rate);
            // AI_collided_stay_count grows on each OnCollisionStay contact with level or layer-0
            // geometry, and OnCollisionEnter resets it. Over 50 means the robot is pinned, so it
            // pathfinds for 2 s and then returns to APPROACH. The count is zeroed so the escape
            // doesn't fire again at once.
            if (AI_collided_stay_count > 50)
            {
                set_AI_mode(Overload.AIModeType.PATHFIND, 2f);
                AI_collided_stay_count = 0;
                AI_next_mode = Overload.AIModeType.APPROACH;
            }
            if (type == Overload.EnemyType.CHARGER)
            {
                // The charger's speed cap is also scaled by a per-difficulty table indexed by
                // m_difficulty_level. Example: target_dist 20 and max speed 30 give 10, and a
                // scale of 1.2 makes 12.
                float max_speed = Mathf.Min(target_dist / 2f, AI_approach_max_speed) * GameManager.dl_charger_approach_speed_scale[GameManager.m_difficulty_level];
                // MoveTowardsTarget2 returns false only when the target is unseen and no last-seen
                // segment is remembered. The charger then pathfinds toward the player with the
                // cheat flag set, and falls asleep afterwards.
                if (!MoveTowardsTarget2(target_visible, max_speed))
                {
                    set_AI_mode(Overload.AIModeType.PATHFIND, 2f);
                    AI_cheat_pathfind_to_player = true;
                    AI_last_visible_player_segment = -1;
                    AI_next_mode = Overload.AIModeType.ASLEEP;
                }
                if (target_visible)
                {
                    // An angle under 20 degrees means the player's nose points at the charger. An
                    // extra fixedDeltaTime is then taken off both timers each tick, so a watched
                    // charger commits sooner.
                    float player_view_angle = FOVPlayerToRobot();
                    if (Mathf.Abs(player_view_angle) < 20f)
                    {
                        move_timer -= Time.fixedDeltaTime;
                        sub_move_timer -= Time.fixedDeltaTime;
                    }
                    // Inside 15 units a decision is made every tick, and between 15 and 25 only
                    // once move_timer has expired. 40% of the time the charger goes STILL and
                    // plays its charge-in animation; otherwise it circles for 1.5 to 3 s.
                    if (target_dist < 15f || (target_dist < 25f && move_timer < 0f))
                    {
                        if (UnityEngine.Random.value < 0.4f)
                        {
                            printd(AI_print_debug_enabled, Time.frameCount + ": Going to STILL in line #1835");
                            set_AI_mode(Overload.AIModeType.STILL, 0.8f);
                            ChargerPrepareToChargeAnimation();
                        }
                        else
                        {
                            printd(AI_print_debug_enabled, Time.frameCount + ": Going to CIRCLE in line #1839");
                            set_AI_mode(Overload.AIModeType.CIRCLE, UnityEngine.Random.Range(1.5f, 3f));
                        }
                    }
                    else if (move_timer < 0f)
                    {
                        printd(AI_print_debug_enabled, Time.frameCount + ": Setting move_timer to 0.1f in line #1843");
                        // Farther than 25 units, an expired timer always leads to the STILL
                        // wind-up.
                        set_AI_mode(Overload.AIModeType.STILL, 0.8f);
                        ChargerPrepareToChargeAnimation();
                    }
                }
                else if (move_timer < 0f)
                {
                    // The target is out of sight and the timer has expired. With 30% chance the
                    // charger keeps approaching for 1 to 2 more seconds; otherwise it pathfinds
                    // for 3 to 5 s.
                    float roll = UnityEngine.Random.value;
                    if (roll < 0.3f)
                    {
                        move_timer = UnityEngine.Random.Range(1f, 2f);
                    }
                    else
                    {
                        set_AI_mode(Overload.AIModeType.PATHFIND, UnityEngine.Random.Range(3f, 5f));
                    }
                }
            }
            else
            {
                // Same half-distance cap as the charger, without the difficulty scale.
                float max_speed2 = Mathf.Min(target_dist / 2f, AI_approach_max_speed);
                if (!MoveTowardsTarget2(target_visible, max_speed2))
                {
                    // Station robots that lose the trail return to STATION for 30 s instead of
                    // chasing by pathfinding.
                    if (AI_robot_station)
                    {
                        set_AI_mode(Overload.AIModeType.STATION, 30f);
                    }
                    else
                    {
                        set_AI_mode(Overload.AIModeType.PATHFIND, 2f);
                        AI_cheat_pathfind_to_player = true;
                        AI_last_visible_player_segment = -1;
                        AI_next_mode = Overload.AIModeType.ASLEEP;
                        printd(AI_print_debug_enabled, Time.frameCount + ": From APPROACH to PATHFIND next = ASLEEP in line #1352");
                    }
                }
                if (target_visible)
                {
                    // Visible-target choices in priority order. First, a 30% zigzag chance once
                    // the timer expires within 50 units. Next, if closer than half of
                    // AI_max_backoff_dist, an even split between BACKOFF and CIRCLE. Last, within
                    // 32 units and after expiry, a roll weighted by distance.
                    if (move_timer < 0f && target_dist < 50f && UnityEngine.Random.value < 0.3f)
                    {
                        set_AI_mode(Overload.AIModeType.ZIGZAG, 2f);
                    }
                    else if (target_dist < AI_max_backoff_dist / 2f)
                    {
                        if (UnityEngine.Random.value < 0.5f)
                        {
                            set_AI_mode(Overload.AIModeType.BACKOFF, UnityEngine.Random.Range(2f, 4f));
                        }
                        else
                        {
                            set_AI_mode(Overload.AIModeType.CIRCLE, UnityEngine.Random.Range(3f, 5f));
                        }
                    }
                    else if (target_dist < 32f && move_timer < 0f)
                    {
                        float roll2 = UnityEngine.Random.value;
                        // The chance to stay in APPROACH rises linearly from 0 at 6 units to 1 at
                        // 32. Example at 10 units: the threshold is 4/26 ≈ 0.154, so rolls below
                        // that approach, rolls from 0.154 to 0.3 circle, and the rest zigzag. At
                        // 19 units the threshold is 0.5, and every roll below 0.5 approaches, so
                        // CIRCLE cannot come up.
                        if (roll2 < (target_dist - 6f) / 26f)
                        {
                            // Calling set_AI_mode with APPROACH again restarts this mode with a
                            // fresh 3 to 5 s timer.
                            set_AI_mode(Overload.AIModeType.APPROACH, UnityEngine.Random.Range(3f, 5f));
                        }
                        else if (roll2 < 0.3f)
                        {
                            set_AI_mode(Overload.AIModeType.CIRCLE, UnityEngine.Random.Range(3f, 5f));
                        }
                        else
                        {
                            set_AI_mode(Overload.AIModeType.ZIGZAG, 2f);
                        }
                    }
                }
                else if (move_timer < 0f)
                {
                    // Out of sight after expiry: 30% of rolls keep approaching for another 2 s,
                    // and every other roll leads to PATHFIND for 10 s.
                    float roll3 = UnityEngine.Random.value;
                    if (roll3 < 0.3f)
                    {
                        move_timer = 2f;
                    }
                    else if (roll3 < 0.3f)
                    {
                        set_AI_mode(Overload.AIModeType.CIRCLE, UnityEngine.Random.Range(2f, 3f));
                        circle_speed = (UnityEngine.Random.value < 0.5f ? 1f : (-1f)) * UnityEngine.Random.Range(AI_circle_speed_avg - 1f, AI_circle_speed_avg + 1f);
                    }
                    else
                    {
                        set_AI_mode(Overload.AIModeType.PATHFIND, 10f);
                        printd(AI_print_debug_enabled, Time.frameCount + ": Pathfinding, line #956");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns toward the target and returns to APPROACH for 2 s when move_timer expires or the
    /// target lies within half of AI_fov of the robot's forward. FOVToObject returns degrees, so
    /// with AI_fov 60 the target must be within 30 degrees.
    /// </summary>
    private void DoModeSearching()
    {
        AimTowardsTarget(AI_approach_aim_rate);
        if (move_timer < 0f || FOVToObject(base.transform.forward, target_diff) < AI_fov / 2f)
        {
            set_AI_mode(Overload.AIModeType.APPROACH, 2f);
        }
    }

    /// <summary>
    /// Wake-up checks in priority order, shared by ASLEEP and the sniper's LURKING submode. Each
    /// branch clears the flag it acts on, so one hit or bump wakes the robot only once. A sniper
    /// reacts only while LURKING, and only to a bump or hit, by heading for the player's segment.
    /// </summary>
    private void MaybeExitAsleep()
    {
        if (AI_mode == Overload.AIModeType.SNIPER)
        {
            if (AI_submode == Overload.AISubmodeType.LURKING && (Collided_with_player || recently_hit))
            {
                Collided_with_player = false;
                recently_hit = false;
                SetSubmodeSniperPathfind();
            }
        }
        else if (Collided_with_player)
        {
            Collided_with_player = false;
            set_AI_mode(Overload.AIModeType.SEARCHING, 5f);
            PrepareToFight();
        }
        else if (!target_visible && recently_hit)
        {
            set_AI_mode(Overload.AIModeType.SEARCHING, 3f);
            recently_hit = false;
            charger_collided_count = 0;
            PrepareToFight();
        }
        else if ((target_dist < AI_awaken_dist && target_visible) || recently_hit)
        {
            recently_hit = false;
            // Chargers get a 2 second approach; other types get 10.
            set_AI_mode(Overload.AIModeType.APPROACH, (type == Overload.EnemyType.CHARGER) ? 2f : 10f);
            charger_collided_count = 0;
            PrepareToFight();
        }
        else if (AI_debug_robot_pathfind_force)
        {
            // Debug flag that forces a sleeping robot straight into PATHFIND.
            set_AI_mode(Overload.AIModeType.PATHFIND, 20f);
        }
        else if (move_timer < 0f)
        {
            // Nothing triggered, so the idle timer is simply re-armed for another 20 s.
            move_timer = 20f;
        }
    }

    /// <summary>
    /// ASLEEP handler with three wake-up variants. No-move robots wake into STILL for 10 s, and
    /// zoom robots into ZOOMPAST. All other robots go through MaybeExitAsleep. The four-part
    /// condition amounts to a bump, any hit, or a visible target inside AI_awaken_dist.
    /// </summary>
    private void DoModeAsleep()
    {
        if (AI_robot_no_move)
        {
            if (Collided_with_player || (!target_visible && recently_hit) || (target_dist < AI_awaken_dist && target_visible) || recently_hit)
            {
                set_AI_mode(Overload.AIModeType.STILL, 10f);
                recently_hit = false;
                Collided_with_player = false;
                PrepareToFight();
            }
        }
        else if (AI_robot_zoom)
        {
            if (Collided_with_player || (!target_visible && recently_hit) || (target_dist < AI_awaken_dist && target_visible) || recently_hit)
            {
                AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMPAST);
                AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMAWAY);
                set_AI_mode(Overload.AIModeType.ZOOMPAST, 4f);
                recently_hit = false;
                Collided_with_player = false;
                PrepareToFight();
            }
        }
        else
        {
            MaybeExitAsleep();
        }
    }

    /// <summary>
    /// Targets the segment holding the player's current position and clears m_currSegmentIndex to
    /// -1. BACKUP entry clears it the same way. The sniper gets 10 s of pathfinding.
    /// </summary>
    private void SetSubmodeSniperPathfind()
    {
        m_destinationSegmentIdx = FindSegmentContainingWorldPositionRobot(target_transform.position);
        m_currSegmentIndex = -1;
        AI_submode = Overload.AISubmodeType.PATHFIND;
        sub_move_timer = 10f;
    }

    /// <summary>
    /// Sniper submode machine. LURKING goes to ATTACK for 5 s when the target is seen, or to
    /// PATHFIND when the timer runs out. PATHFIND chases the player's segment until the target is
    /// seen. ATTACK holds range for 5 s and then retreats in BACKUP. BACKUP ends at the runaway
    /// segment or after 15 s, going to ATTACK for 2 s if the target is visible, else to LURKING for
    /// 10 s.
    /// </summary>
    private void DoModeSniper()
    {
        switch (AI_submode)
        {
            case Overload.AISubmodeType.LURKING:
                if (target_visible)
                {
                    AI_submode = Overload.AISubmodeType.ATTACK;
                    sub_move_timer = 5f;
                }
                else if (sub_move_timer < 0f)
                {
                    SetSubmodeSniperPathfind();
                }
                else
                {
                    MaybeExitAsleep();
                }
                break;
            case Overload.AISubmodeType.ATTACK:
                if (target_dist > 10f)
                {
                    // Beyond 10 units the sniper closes in at full approach speed.
                    MoveTowardsTarget(AI_approach_max_speed);
                }
                else
                {
                    // A negative strength pushes away from the target at half speed. Example: max
                    // speed 20 gives -10.
                    MoveTowardsTarget((0f - AI_approach_max_speed) / 2f);
                }
                AimTowardsTarget(AI_approach_aim_rate);
                if (sub_move_timer < 0f)
                {
                    // The destination is cleared and Global_path_index zeroed before BACKUP
                    // starts. BACKUP then runs until the robot stands in AI_robot_runaway_segment
                    // or 15 s pass.
                    m_destinationSegmentIdx = -1;
                    m_currSegmentIndex = -1;
                    Global_path_index = 0;
                    AI_robot_runaway_segment = SniperFindBackupSegment();
                    AI_submode = Overload.AISubmodeType.BACKUP;
                    sub_move_timer = 15f;
                }
                break;
            case Overload.AISubmodeType.PATHFIND:
                // The destination is recomputed every tick, so the chase follows the player across
                // segments.
                m_destinationSegmentIdx = FindSegmentContainingWorldPositionRobot(target_transform.position);
                DoPathfindMovement();
                if (target_visible)
                {
                    AI_submode = Overload.AISubmodeType.ATTACK;
                    sub_move_timer = 5f;
                }
                break;
            case Overload.AISubmodeType.BACKUP:
                // The robot's own segment is looked up each tick and compared with the chosen
                // runaway segment.
                if (sub_move_timer < 0f || AI_robot_runaway_segment == FindSegmentContainingWorldPositionRobot(base.transform.position))
                {
                    if (target_visible)
                    {
                        AI_submode = Overload.AISubmodeType.ATTACK;
                        sub_move_timer = 2f;
                    }
                    else
                    {
                        AI_submode = Overload.AISubmodeType.LURKING;
                        sub_move_timer = 10f;
                    }
                }
                else
                {
                    DoPathfindMovement();
                }
                break;
        }
    }

    /// <summary>
    /// Ambush handler. While LURKING, sight or a bump always springs the ambush, and a hit does so
    /// only 33% of the time. INITIAL_ATTACK lunges with doubled speed and aim rate for 3 s. ATTACK
    /// then hands off at once to a normal APPROACH of 4 s.
    /// </summary>
    private void DoModeAmbush()
    {
        bool should_attack = false;
        switch (AI_submode)
        {
            case Overload.AISubmodeType.LURKING:
                if (target_visible)
                {
                    should_attack = true;
                }
                else if (Collided_with_player)
                {
                    should_attack = true;
                    Collided_with_player = false;
                }
                else if (recently_hit)
                {
                    recently_hit = false;
                    // The hit flag is cleared whether or not the roll succeeds, so each later hit
                    // gets its own roll.
                    if (UnityEngine.Random.value < 0.33f)
                    {
                        should_attack = true;
                    }
                }
                if (should_attack)
                {
                    AI_submode = Overload.AISubmodeType.INITIAL_ATTACK;
                    sub_move_timer = 3f;
                    StartAnimation("waking");
                    // AI_mode is still AMBUSH here, so PrepareToFight sets refire_time to 0 and
                    // the ambusher can fire at once.
                    PrepareToFight();
                }
                break;
            case Overload.AISubmodeType.INITIAL_ATTACK:
                if (sub_move_timer < 0f)
                {
                    AI_submode = Overload.AISubmodeType.ATTACK;
                    sub_move_timer = 3f;
                }
                else
                {
                    MoveTowardsTarget(AI_approach_max_speed * 2f);
                    AimTowardsTarget(AI_approach_aim_rate * 2f);
                }
                break;
            case Overload.AISubmodeType.ATTACK:
                set_AI_mode(Overload.AIModeType.APPROACH, 4f);
                break;
            default:
                // An unexpected submode is logged and the robot falls back to APPROACH, so it
                // never stays stuck.
                print("Illegal submode in AMBUSH.  submode value = " + AI_submode);
                set_AI_mode(Overload.AIModeType.APPROACH, 4f);
                break;
        }
    }

    /// <summary>
    /// Cosine of the angle between the robot's forward and the direction to the target: 1 when
    /// facing it, 0 when side-on, -1 when facing away.
    /// </summary>
    private float DotTowardsTarget()
    {
        return Vector3.Dot((target_transform.position - c_transform.position).normalized, c_transform.forward);
    }

    private void GrindEffect()
    {
    }

    private void GrindAction()
    {
        Vector3 pos;
        // -target_diff_norm points from the target to the robot. Under 30 degrees means the robot
        // sits in front of the player's nose, so it aims for 1 unit ahead of the player instead of
        // 3.
        if (FOVToObject(target_transform.forward, -target_diff_norm) < 30f)
        {
            pos = target_transform.position + target_transform.forward * 1f;
        }
        else
        {
            pos = target_transform.position + target_transform.forward * 3f;
        }
        AimTowardsTarget(AI_approach_aim_rate);
        // Drives at twice the charger attack speed toward the chosen point.
        MoveTowardsPoint(pos, AI_charger_attack_speed * 2f);
        if (target_dist < 5f)
        {
            GrindEffect();
        }
    }

    private bool CreateZoomGoal()
    {
        // Goal lies 10 units past the target along the robot-to-target line. Example: robot at the
        // origin and target 20 units ahead put the point 30 units ahead.
        Vector3 ahead_pos = c_transform.position + target_diff_norm * (target_dist + 10f);
        // The cross product with the robot's up gives a direction perpendicular to the line; the
        // goal is offset 6 units along it, to a random side.
        Vector3 side_offset = Vector3.Cross(target_diff_norm, c_transform.up) * 6f;
        if (UnityEngine.Random.value < 0.5f)
        {
            side_offset *= -1f;
        }
        AI_zoom_goal_pos = ahead_pos + side_offset;
        AI_zoom_goal_valid = true;
        // Always succeeds; AI_zoom_goal_valid marks AI_zoom_goal_pos as ready for use.
        return true;
    }

    /// <summary>
    /// A zigzag leg of 8 to 15 units in a random direction, on the side away from directionToAvoid
    /// when that is non-zero, kept only if a ray along it (plus 2 units) meets no level geometry.
    /// Gives up after five blocked tries.
    /// </summary>
    private bool ChooseRandomRay(Vector3 directionToAvoid, out Vector3 goal)
    {
        // Only the LEVEL layer blocks a leg.
        int layerMask = 1 << (int)Overload.UnityObjectLayers.LEVEL;
        for (int i = 0; i < 5; i++)
        {
            Vector3 dir = UnityEngine.Random.onUnitSphere;
            // Flips the direction onto the hemisphere away from directionToAvoid. A zero vector
            // gives a dot of 0, so no flip happens.
            if (Vector3.Dot(dir, directionToAvoid) > 0f)
            {
                dir = -dir;
            }
            float dist = UnityEngine.Random.Range(8f, 15f);
            RaycastHit hitInfo;
            AI_debug_raycast_count++;
            // Checking 2 units beyond the leg keeps the goal from landing flush against a wall.
            // The debug counters record attempts and successes.
            if (!Physics.Raycast(c_transform.position, dir, out hitInfo, dist + 2f, layerMask))
            {
                AI_debug_success_raycast_count++;
                goal = c_transform.position + dir * dist;
                return true;
            }
        }
        // On failure the goal is the robot's current position.
        goal = c_transform.position;
        return false;
    }

    private bool UpdateVisibility()
    {
        // Only one frame in eight (staggered by robot_id) does a raycast; other frames return the
        // last test's result, cached in target_visible. prior_target_visible is last frame's value.
        prior_target_visible = target_visible;
        // Example: robot_id 3 tests only on frames where frameCount mod 8 is 5, so robots spread
        // their raycasts across frames.
        if ((robot_id + Time.frameCount) % 8 != 0)
        {
            return target_visible;
        }
        // Beyond 80 units no new test is made and the previous answer stands.
        if (target_dist > 80f)
        {
            return target_visible;
        }
        bool result = false;
        int layerMask = 147968;
        RaycastHit hitInfo = default(RaycastHit);
        Vector3 normalized = target_diff.normalized;
        // Only the first collider along the ray counts. The target is seen only when that collider
        // is target_go itself and lies within AI_fov of the robot's forward. SEARCHING and dodging
        // use half of AI_fov instead.
        bool hit_something = Physics.Raycast(c_transform.position, normalized, out hitInfo, 999f, layerMask);
        float view_angle = FOVToObject(base.transform.forward, normalized);
        Global_debug_angle = view_angle;
        if (hit_something && hitInfo.collider != null && hitInfo.collider.gameObject != null)
        {
            if (hitInfo.collider.gameObject == target_go)
            {
                if (view_angle <= AI_fov)
                {
                    return true;
                }
                return false;
            }
            return result;
        }
        // A ray that hits nothing, or hits another object first, reports the target as not
        // visible.
        return result;
    }

    private float FOVToObject(Vector3 look_vec, Vector3 target_vec)
    {
        // Unsigned angle in degrees, from 0 to 180.
        return Vector3.Angle(look_vec, target_vec);
    }

    private float FOVPlayerToRobot()
    {
        // 0 when the player's forward points straight at the robot.
        return FOVToObject(target_transform.forward, (base.transform.position - target_transform.position).normalized);
    }

    /// <summary>
    /// True when no collider on the masked layers lies between the two points. The ray length is
    /// exactly their distance, so objects beyond pos2 don't count.
    /// </summary>
    private bool CanSeePoint(Vector3 pos1, Vector3 pos2)
    {
        bool result = false;
        int layerMask = 16385;
        RaycastHit hitInfo = default(RaycastHit);
        Vector3 normalized = (pos2 - pos1).normalized;
        result = Physics.Raycast(pos1, normalized, out hitInfo, (pos2 - pos1).magnitude, layerMask);
        return !result;
    }

    /// <summary>
    /// True when a collider on the masked layers lies between the two points, the opposite sense to
    /// CanSeePoint.
    /// </summary>
    private bool RaycastCollidesWithPlayer(Vector3 pos1, Vector3 pos2)
    {
        bool result = false;
        int layerMask = 512;
        RaycastHit hitInfo = default(RaycastHit);
        Vector3 normalized = (pos2 - pos1).normalized;
        result = Physics.Raycast(pos1, normalized, out hitInfo, (pos2 - pos1).magnitude, layerMask);
        return result;
    }

    private void MoveTowardsTarget(float move_str)
    {
        Vector3 normalized = target_diff.normalized;
        // Scaling by mass makes move_str act as an acceleration, so light and heavy robots respond
        // alike.
        c_rigidbody.AddForce(normalized * move_str * c_rigidbody.mass);
    }

    private void MoveTowardsPoint(Vector3 pos, float move_str)
    {
        Vector3 normalized = (pos - base.transform.position).normalized;
        c_rigidbody.AddForce(normalized * move_str * c_rigidbody.mass);
    }

    /// <summary>
    /// Moves toward the target if it is visible, else toward AI_last_visible_player_location. On
    /// arriving within about 0.45 units (squared distance 0.2), the remembered segment is cleared
    /// and later calls return false. That false result makes APPROACH switch to pathfinding.
    /// </summary>
    private bool MoveTowardsTarget2(bool visible, float move_str)
    {
        if (visible)
        {
            MoveTowardsTarget(move_str);
            return true;
        }
        if (AI_last_visible_player_segment != -1)
        {
            MoveTowardsPoint(AI_last_visible_player_location, move_str);
            if ((AI_last_visible_player_location - base.transform.position).sqrMagnitude < 0.2f)
            {
                AI_last_visible_player_segment = -1;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Strafes along the robot's right; a negative move_str, as with the random sign of
    /// circle_speed, strafes left. The bank cross product tilts the strafe.
    /// </summary>
    private void CircleTargetRight(float move_str)
    {
        Vector3 move_dir = c_transform.right;
        Vector3 bank_cross = new Vector3(0f, 0f, 0f);
        bank_cross = Vector3.Cross(side_bank_vector, c_transform.forward);
        // The tilted direction is normalized first; the backward component added next can make the
        // force exceed move_str.
        move_dir = (move_dir - bank_cross * 0.75f).normalized;
        if (target_dist < AI_max_backoff_dist / 2f)
        {
            // By evaluation order this is 1 - target_dist / (2 * AI_max_backoff_dist). Example:
            // max 20 and distance 8 give 1 - 0.2 = 0.8 of forward taken away.
            float backoff_scale = 1f - target_dist / AI_max_backoff_dist / 2f;
            move_dir -= backoff_scale * c_transform.forward;
        }
        c_rigidbody.AddForce(move_dir * move_str * c_rigidbody.mass);
    }

    private void CircleTowardsBack(float move_str)
    {
        // Goal is a point 6 units behind the player.
        Vector3 back_pos = target_transform.position - target_transform.forward * 6f;
        Global_back_pos = back_pos;
        float angle = Vector3.Angle(back_pos - base.transform.position, target_transform.position - back_pos);
        // The angle compares robot-to-goal with goal-to-player. Over 120 degrees means the robot
        // is on the player's front side, so it strafes around instead of flying through the
        // player.
        if (angle > 120f)
        {
            // Samples 10 units to each side and strafes toward whichever lands nearer the back
            // point.
            float dist_right = (base.transform.position + 10f * c_transform.right - back_pos).magnitude;
            float dist_left = (base.transform.position - 10f * c_transform.right - back_pos).magnitude;
            if (dist_right > dist_left)
            {
                move_str = 0f - move_str;
            }
            Vector3 forward_push;
            // Forward push by distance: (d-6)/6, capped at 4, beyond 12 units (18 gives 2; 30 and
            // more give 4). From 6 to 12 units it is exactly 1. Inside 6 units the robot backs
            // away.
            if (target_dist > 12f)
            {
                forward_push = c_transform.forward * Mathf.Min(4f, (target_dist - 6f) / 6f);
            }
            else if (target_dist > 6f)
            {
                forward_push = c_transform.forward;
            }
            else
            {
                forward_push = -c_transform.forward;
            }
            // The forward part uses the absolute strength, so flipping the strafe side doesn't
            // reverse it.
            c_rigidbody.AddForce((c_transform.right * move_str + forward_push * Mathf.Abs(move_str)) * c_rigidbody.mass);
        }
        else
        {
            MoveTowardsPoint(back_pos, move_str);
        }
    }

    private void MoveForward(float move_str)
    {
        c_rigidbody.AddForce(c_transform.forward * move_str * c_rigidbody.mass);
    }

    private void MoveForwardAltered(float move_str, int direction)
    {
        // Mostly sideways: forward/3 plus right times direction, about 72 degrees off forward.
        // direction ±1 picks the side; 0 gives straight forward.
        Vector3 normalized = (c_transform.forward / 3f + direction * 1f * c_transform.right).normalized;
        c_rigidbody.AddForce(normalized * move_str * c_rigidbody.mass);
    }

    private float GetSideBankScale()
    {
        Vector3 velocity = c_rigidbody.velocity;
        // Negated sideways speed divided by 5, clamped to [-1, 1]. Example: 2.5 units/s to the
        // right gives -0.5, and 10 or more gives -1.
        float bank_scale = 0f - Vector3.Dot(velocity, base.transform.right) / 5f;
        bank_scale = Mathf.Max(-1f, bank_scale);
        return Mathf.Min(1f, bank_scale);
    }

    /// <summary>
    /// Turns toward a look-rotation at the target whose up vector leans by the bank amount. The
    /// step is min(angle*0.01*(1+2|bank|), 0.3) degrees times aim_str. Example: a 20-degree error
    /// with bank 0.5 gives 0.4, capped at 0.3, and aim_str 3 turns 0.9 degrees this tick. Below 0.1
    /// units the robot doesn't turn.
    /// </summary>
    private void AimTowardsTarget(float aim_str)
    {
        if (target_diff.magnitude > 0.1f)
        {
            Vector3 normalized = target_diff.normalized;
            Vector3 upwards = target_transform.up;
            float sideBankScale = GetSideBankScale();
            // side_bank_vector is also read by CircleTargetRight to tilt the strafe, and
            // AimTowardsPoint sets it to zero.
            side_bank_vector = sideBankScale * target_transform.right / 3f;
            upwards = (target_transform.up + side_bank_vector).normalized;
            Quaternion target_rotation = Quaternion.LookRotation(normalized, upwards);
            Quaternion rotation = c_transform.rotation;
            float angle = Quaternion.Angle(target_rotation, rotation);
            float step = Mathf.Min(angle * 0.01f * (1f + 2f * Mathf.Abs(sideBankScale)), 0.3f) * aim_str;
            c_transform.rotation = Quaternion.RotateTowards(rotation, target_rotation, step);
        }
    }

    /// <summary>
    /// Keeps the robot's current up and clears the bank. The turn step is derived from the
    /// target_angle_diff field, not from this point's angle.
    /// </summary>
    public void AimTowardsPoint(Vector3 pos, float aim_str)
    {
        Vector3 to_point = pos - base.transform.position;
        side_bank_vector = new Vector3(0f, 0f, 0f);
        if (!(to_point.magnitude <= 0.1f))
        {
            to_point = to_point.normalized;
            Quaternion target_rotation = Quaternion.LookRotation(to_point, c_transform.up);
            Quaternion rotation = c_transform.rotation;
            float step = Mathf.Min(target_angle_diff * 0.01f, 0.3f) * aim_str;
            c_transform.rotation = Quaternion.RotateTowards(rotation, target_rotation, step);
        }
    }

    /// <summary>
    /// Same fallback as MoveTowardsTarget2, but it never clears the remembered segment. With
    /// neither a visible target nor a remembered segment, it does nothing.
    /// </summary>
    public void AimTowardsTarget2(bool visible, float aim_str)
    {
        if (visible)
        {
            AimTowardsTarget(aim_str);
        }
        else if (AI_last_visible_player_segment != -1)
        {
            AimTowardsPoint(AI_last_visible_player_location, aim_str);
        }
    }

    public void AimInstantTarget()
    {
        Vector3 normalized = target_diff.normalized;
        // Snaps instantly, using the player's up as the robot's up.
        Quaternion look_rotation = Quaternion.LookRotation(normalized, target_transform.up);
        c_transform.rotation = look_rotation;
    }

    public void MoveAwayParent()
    {
        if (gen_parent != null)
        {
            Vector3 away = c_transform.position - gen_parent.c_transform.position;
            // Pushes away from gen_parent with a fixed force of 5, not scaled by mass like the
            // other movement helpers.
            c_rigidbody.AddForce(away.normalized * 5f);
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        // Runs for each contact per physics step. Contact with level or layer-0 geometry feeds the
        // stuck check in APPROACH; contact with other robots feeds MaybeBumpStuckObject.
        if (collision.gameObject.layer == 0 || collision.gameObject.layer == (int)Overload.UnityObjectLayers.LEVEL)
        {
            AI_collided_stay_count++;
        }
        else if (collision.gameObject.layer == (int)Overload.UnityObjectLayers.ENEMIES)
        {
            AI_collided_robot_stay_count++;
        }
    }

    private void MaybeBumpStuckObject()
    {
        // More than 5 robot-contact ticks trigger the check, and the counter resets in every mode.
        // The escape kick happens only in PATHFIND, STATION or RUNAWAY.
        if (AI_collided_robot_stay_count > 5)
        {
            AI_collided_robot_stay_count = 0;
            if (AI_mode == Overload.AIModeType.PATHFIND || AI_mode == Overload.AIModeType.STATION || AI_mode == Overload.AIModeType.RUNAWAY)
            {
                Vector3 bump = base.transform.forward * UnityEngine.Random.Range(-1.5f, -1.3f);
                bump += base.transform.right * UnityEngine.Random.Range(0.4f, 0.6f) * ((UnityEngine.Random.value < 0.5f) ? (-1f) : 1f) * 3f;
                bump += base.transform.up * UnityEngine.Random.Range(0.4f, 0.6f) * ((UnityEngine.Random.value < 0.5f) ? (-1f) : 1f) * 3f;
                bump *= 3f;
                // An impulse times mass changes velocity by the bump itself. Typical values are
                // about 4.2 backward and 4.5 each along random side and up directions.
                c_rigidbody.AddForce(bump * c_rigidbody.mass, ForceMode.Impulse);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contact-less collisions are skipped, so contacts[0] can be indexed safely.
        if (collision.contacts.Length == 0)
        {
            return;
        }
        last_contact_pos = collision.contacts[0].point;
        if (collision.gameObject.layer == 0 || collision.gameObject.layer == (int)Overload.UnityObjectLayers.LEVEL)
        {
            // Sets Collided_with_wall, which ChargerApproachBehavior clears and counts, and stores
            // the contact-to-robot direction. It resets the stuck counter and adds a mass-scaled
            // impulse along the robot-to-contact vector.
            Vector3 to_contact = last_contact_pos - c_transform.position;
            Collided_with_wall = true;
            Collision_direction = -to_contact;
            AI_collided_stay_count = 0;
            c_rigidbody.AddForce(to_contact * (c_rigidbody.mass * UnityEngine.Random.Range(0.9f, 1.2f)), ForceMode.Impulse);
        }
        else if (collision.gameObject.layer == (int)Overload.UnityObjectLayers.PLAYER)
        {
            // Cleared again by the wake-up and ambush checks.
            Collided_with_player = true;
        }
        else if (collision.gameObject.layer == (int)Overload.UnityObjectLayers.ENEMIES)
        {
            // A robot contact counts once on entry as well as on each stay tick.
            AI_collided_robot_stay_count++;
        }
    }

    private void ChargerPrepareToChargeAnimation()
    {
        // Play restarts the state; speed is forced back to 1 in case another state changed it.
        c_anim.Play("charge_in");
        c_anim.speed = 1f;
    }

    private void ChargerGrindImpactAnimation()
    {
        // Switches only after the current state has played through once and isn't blending, so a
        // running cycle isn't cut short.
        if (c_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f && !c_anim.IsInTransition(0))
        {
            c_anim.Play("grind_impact");
            c_anim.speed = 1f;
        }
    }

    private void ChargerDoneChargingAnimation()
    {
        c_anim.Play("charge_out");
        c_anim.speed = 1f;
    }

    private void ChargerGrindLoopAnimation()
    {
        if (c_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f && !c_anim.IsInTransition(0))
        {
            c_anim.Play("grind_loop");
            c_anim.speed = 1f;
        }
    }

    /// <summary>
    /// Rotates the player's ship toward pos. The axis is the cross of the ship's forward with the
    /// direction to pos, so its length is the sine of the error. Mapping the axis through the
    /// inertia tensor makes the impulse change angular velocity by axis*spd, whatever the ship's
    /// mass distribution.
    /// </summary>
    public void ApplyTorqueTowardsPlayerPosition(Vector3 pos, float spd)
    {
        Vector3 to_pos = pos - target_transform.position;
        if (to_pos.magnitude > 0.1f)
        {
            Vector3 axis = Vector3.Cross(target_transform.forward, to_pos.normalized);
            Quaternion lhs = target_transform.rotation * target_rigidbody.inertiaTensorRotation;
            Vector3 torque = lhs * Vector3.Scale(target_rigidbody.inertiaTensor, (Quaternion.Inverse(lhs) * axis));
            target_rigidbody.AddTorque(torque * spd, ForceMode.Impulse);
        }
    }

    private void ApplyChargerImpulse()
    {
        // charger_damage_timer limits blade hits to one every 0.18 to 0.22 s, about five per
        // second.
        if (charger_damage_timer < 0f)
        {
            charger_damage_timer = UnityEngine.Random.Range(0.18f, 0.22f);
            // Knocks the player along the robot-to-player direction, with strength set by the
            // charger's mass.
            target_rigidbody.AddForce(target_diff_norm * c_rigidbody.mass * UnityEngine.Random.Range(4f, 5f), ForceMode.Impulse);
            Vector3 torque = new Vector3(UnityEngine.Random.Range(0.5f, 0.7f) * RUtility.RandomSign(), UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.2f, 0.2f));
            target_rigidbody.AddTorque(torque * c_rigidbody.mass * UnityEngine.Random.Range(1f, 1.5f), ForceMode.Impulse);
            GameManager.m_audio_layer.PlayCuePos(68, c_transform.position, 1.5f, UnityEngine.Random.Range(-0.1f, 0.1f));
            m_blade_hit_sound = UnityEngine.Random.Range(0.8f, 1f);
            GameObject sparks = ExplosionManager.CreateExplosionEffectFromResources("blade_sparks_hit1", m_left_blade_transform);
            ExplosionManager.MakeParticleMove(sparks, (c_rigidbody.velocity + UnityEngine.Random.onUnitSphere) * 0.5f);
            Overload.DamageInfo damage_info = new Overload.DamageInfo();
            // Damage is 7 to 9 plus 0.4 to 0.5 times the charger's speed. Example: at speed 20, a
            // hit deals 15 to 19.
            damage_info.damage = UnityEngine.Random.Range(7f, 9f) + c_rigidbody.velocity.magnitude * UnityEngine.Random.Range(0.4f, 0.5f);
            damage_info.push_dir = c_transform.forward;
            damage_info.push_force = 1f;
            damage_info.push_torque = 1f;
            damage_info.owner = base.gameObject;
            GameManager.m_player_ship.ApplyDamage(damage_info);
        }
    }

    /// <summary>
    /// Charger attack tick. It counts wall bumps and flips charger_dir every 0.8 to 1.5 s for its
    /// weaving. Inside zigzag range and the firing angle, or inside attack range, it commits if it
    /// has at least two wall bumps or is within attack range. Committing means barely turning (5%
    /// aim) and driving at triple attack speed; otherwise it weaves sideways.
    /// </summary>
    private void ChargerApproachBehavior()
    {
        if (Collided_with_wall)
        {
            Collided_with_wall = false;
            charger_collided_count++;
        }
        charger_timer -= Time.fixedDeltaTime;
        if (charger_timer < 0f)
        {
            charger_timer = UnityEngine.Random.Range(0.8f, 1.5f);
            charger_dir = -charger_dir;
        }
        // Drag is set to 3 every tick while this behaviour runs.
        c_rigidbody.drag = 3f;
        if (target_visible)
        {
            if ((target_dist < AI_charger_zigzag_dist && target_angle_diff < AI_fire_angle) || target_dist < AI_charger_attack_dist)
            {
                if (charger_collided_count >= 2 || target_dist < AI_charger_attack_dist)
                {
                    ChargerPrepareToChargeAnimation();
                    AimTowardsTarget2(target_visible, AI_approach_aim_rate * 0.05f);
                    MoveTowardsTarget2(target_visible, 3f * AI_charger_attack_speed);
                }
                else
                {
                    AimTowardsTarget2(target_visible, AI_approach_aim_rate * 0.5f);
                    MoveForwardAltered(1.8f * AI_charger_attack_speed, charger_dir);
                }
            }
            else
            {
                AimTowardsTarget2(target_visible, AI_approach_aim_rate);
                MoveTowardsTarget2(target_visible, 0.9f * AI_charger_attack_speed);
            }
        }
        else
        {
            // Out of sight, a fixed aim rate of 3 steers toward the last-seen location.
            AimTowardsTarget2(target_visible, 3f);
            MoveTowardsTarget2(target_visible, 0.9f * AI_charger_attack_speed);
        }
        // Expiry picks the next mode by distance: BACKOFF inside 15, CIRCLE inside 25, STATION for
        // station robots with a segment, otherwise ASLEEP for 5 s.
        if (move_timer < 0f)
        {
            if (target_dist < 15f)
            {
                set_AI_mode(Overload.AIModeType.BACKOFF, 2f);
            }
            else if (target_dist < 25f)
            {
                set_AI_mode(Overload.AIModeType.CIRCLE, UnityEngine.Random.Range(1.5f, 2.5f));
            }
            else if (AI_robot_station && AI_robot_station_segment != -1)
            {
                set_AI_mode(Overload.AIModeType.STATION, 20f);
            }
            else
            {
                set_AI_mode(Overload.AIModeType.ASLEEP, 5f);
            }
        }
    }

    public void PrepareToFight()
    {
        MaybePlayAlertSound();
        if (AI_mode == Overload.AIModeType.AMBUSH)
        {
            // Integer Random.Range excludes its upper bound, so the pattern is 3, 4 or 5. An
            // ambusher gets refire_time 0 and can fire at once; other modes wait 0.8 to 1 s.
            fire_pattern_next = UnityEngine.Random.Range(3, 6);
            refire_time = 0f;
        }
        else
        {
            fire_pattern_next = UnityEngine.Random.Range(3, 6);
            refire_time = UnityEngine.Random.Range(0.8f, 1f);
        }
    }

    public void MaybePlayAlertSound()
    {
        // Plays at most once per timer period and re-arms the timer for 8 to 12 s.
        if (!(alert_sound_timer > 0f))
        {
            alert_sound_timer = UnityEngine.Random.Range(8f, 12f);
            GameManager.m_audio_layer.PlayCuePos((int)m_sound_alert, c_transform.position, 1.5f, UnityEngine.Random.Range(0f, 0.1f));
        }
    }

    public void MaybePlayAngrySound()
    {
        if (!(angry_sound_timer > 0f))
        {
            // Chargers growl every 3 to 4 seconds; other types every 8 to 12.
            angry_sound_timer = ((type == Overload.EnemyType.CHARGER) ? UnityEngine.Random.Range(3f, 4f) : UnityEngine.Random.Range(8f, 12f));
            GameManager.m_audio_layer.PlayCuePos((int)m_sound_angry, c_transform.position, 1.5f, UnityEngine.Random.Range(0f, 0.1f));
        }
    }

    public static void printd(bool debug_on, object s)
    {
        // The caller builds the string even when debug output is off; only the Debug.Log is
        // skipped.
        if (debug_on)
        {
            Debug.Log(s);
        }
    }

    private void Dodge(Vector3 impact_point, Vector3 projectile_dir)
    {
        Vector3 away_from_impact = base.transform.position - impact_point;
        // side_axis is perpendicular to the projectile path and to the robot's offset from the
        // impact point.
        Vector3 side_axis = Vector3.Cross(projectile_dir, away_from_impact).normalized;
        // Crossing back with the path gives the part of the offset perpendicular to the path, so
        // the robot sidesteps away from the shot's line. A robot exactly on the line gets a zero
        // vector and no push.
        Vector3 dodge_dir = Vector3.Cross(side_axis, projectile_dir).normalized;
        // The mass-scaled impulse changes speed by 0.8 to 1.2 × dodge_speed × the difficulty
        // scale. dodge_timer then blocks further dodges for a per-difficulty time.
        c_rigidbody.AddForce(dodge_dir * c_rigidbody.mass * UnityEngine.Random.Range(0.8f, 1.2f) * dodge_speed * GameManager.dl_dodge_speed_scale[GameManager.m_difficulty_level], ForceMode.Impulse);
        dodge_timer = GameManager.dl_dodge_timer_reset[GameManager.m_difficulty_level];
        printd(AI_print_debug_enabled, Time.frameCount + "Dodged!");
    }

    private void MaybeDodge()
    {
        // No dodging in GRIND, CHARGE or ASLEEP, or while dodge_timer is positive.
        if (AI_dodge_enabled && AI_mode != Overload.AIModeType.GRIND && AI_mode != Overload.AIModeType.CHARGE && AI_mode != Overload.AIModeType.ASLEEP && !(dodge_timer > 0f) && GameManager.m_proj_manager != null)
        {
            int manager_count = GameManager.m_proj_manager.Length;
            for (int i = 0; i < manager_count; i++)
            {
                int proj_count = GameManager.m_proj_manager[i].m_proj.Length;
                for (int j = 0; j < proj_count; j++)
                {
                    // Only live projectiles owned by target_go, the player's shots, are
                    // considered.
                    if (GameManager.m_proj_manager[i].m_proj[j].m_alive && !(GameManager.m_proj_manager[i].m_proj[j].m_owner != target_go))
                    {
                        Transform proj_transform = GameManager.m_proj_manager[i].m_proj[j].c_transform;
                        Rigidbody proj_rigidbody = GameManager.m_proj_manager[i].m_proj[j].c_rigidbody;
                        Ray ray = new Ray(proj_transform.position, proj_transform.forward);
                        // Only projectiles whose forward ray hits this robot's DodgeCollider
                        // within 100 units are candidates.
                        if (DodgeCollider.Raycast(ray, out RaycastHit hit, 100f))
                        {
                            float dist = (proj_transform.position - base.transform.position).magnitude;
                            float time_to_impact;
                            // A charge that stuck to something has lost its rigidbody and counts as still.
                            float speed = proj_rigidbody ? proj_rigidbody.velocity.magnitude : 0f;
                            // Below 0.01 speed the time is 100, which puts it out of range. Within
                            // 2 units it is 0; otherwise (dist - 2) / speed. Example: 22 units
                            // away at speed 40 gives 0.5 s. The robot dodges only inside the
                            // min–max window with the shot within half of AI_fov ahead, and at
                            // most once per call.
                            time_to_impact = ((!(speed > 0.01f)) ? 100f : ((!(dist > 2f)) ? 0f : ((dist - 2f) / proj_rigidbody.velocity.magnitude)));
                            if (time_to_impact > dodge_time_to_impact_min && time_to_impact < dodge_time_to_impact_max && FOVToObject(base.transform.forward, proj_transform.position - base.transform.position) < AI_fov / 2f)
                            {
                                Dodge(hit.point, proj_transform.forward);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    public static void TrackProjectile(int m_type, int slot)
    {
        // Ring buffer: each call fills the next slot and marks it alive.
        ProjectileList[m_next_proj].type = m_type;
        ProjectileList[m_next_proj].slot = slot;
        ProjectileList[m_next_proj].alive = true;
        // The index wraps to 0, so once MAX_PROJECTILE_LIST entries are used the oldest is
        // overwritten. Example: with a size of 4, slot 3 is followed by slot 0.
        m_next_proj = (m_next_proj + 1) % MAX_PROJECTILE_LIST;
    }
}
