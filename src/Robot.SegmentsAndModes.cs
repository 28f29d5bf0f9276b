/*
 * Finds the level segment that contains a point, tests movement rays against a segment's portals,
 * and runs the robot's AI mode selection, one-time startup and per-frame updates. Segment lookup
 * converts a world position into level space, descends the segment AABB tree depth-first and
 * confirms a leaf with that segment's BSP. When no segment matches, it falls back to a cached
 * last-known segment for the robot or the player; when the tree data is missing it calls
 * FindSegmentContainingWorldPositionByScan. set_AI_mode checks each requested mode against
 * AI_mode_mask, which Update rebuilds every frame from the AI_legal_ flags, and follows
 * successor_mode until it reaches a legal mode. Start runs once and must find the player ship
 * before seeding the player's segment. FSCWP_count and the static RobotModeCounts feed the debug
 * overlay.
 */
using UnityEngine;
using System;

public partial class Robot : MonoBehaviour
{
    /// <summary>
    /// Recursively searches the AABB subtree rooted at curr_aabb_node for the segment whose BSP
    /// contains pos, which must already be in level space. It returns the first match found
    /// depth-first, trying the min child before the max child, or -1 if none matches.
    /// </summary>
    int FindSegmentContainingWorldPositionWorker(LevelMetaData level_data, Vector3 pos, int curr_aabb_node)
    {
        if (IsContainedWithinAABB(pos, level_data.SegmentAABBTree[curr_aabb_node].Bounds) == false)
        {
            // Definitely isn't in this branch of the AABB tree
            return -1;
        }

        // Counts only nodes whose box contains the point, so FSCWP_count also grows with tree
        // depth, not just with the number of lookups.
        FSCWP_count++;

        int iMinChild = level_data.SegmentAABBTree[curr_aabb_node].MinChildIndex;
        int iMaxChild = level_data.SegmentAABBTree[curr_aabb_node].MaxChildIndex;

        // A node with no children on either side is a leaf that refers to exactly one segment, so
        // the box test alone is not enough and the segment's BSP decides.
        if (iMinChild == -1 && iMaxChild == -1)
        {
            // We're at a leaf
            int segment_index = level_data.SegmentAABBTree[curr_aabb_node].SegmentIndex;

            int iNodeRoot = level_data.SegmentRootIndicesIntoPerSegmentBSPData[segment_index];

            // The point is made homogeneous with w = 1, so a plane stored as a Vector4 (normal, D)
            // can be tested with a single 4D dot product during BSP traversal.
            Vector4 vPoint = new Vector4(pos.x, pos.y, pos.z, 1);

            bool bInSeg = TraverseSegmentBSPFromNode(vPoint, iNodeRoot);
            if (bInSeg)
            {
                return segment_index;
            }
            else
            {
                return -1;
            }
        }

        // Boxes can overlap, so a miss in the min child does not rule out the max child; both are
        // searched before giving up.
        if (iMinChild != -1)
        {
            int SegChild = FindSegmentContainingWorldPositionWorker(level_data, pos, iMinChild);
            if (SegChild != -1)
            {
                return SegChild;
            }
        }

        if (iMaxChild != -1)
        {
            int SegChild = FindSegmentContainingWorldPositionWorker(level_data, pos, iMaxChild);
            if (SegChild != -1)
            {
                return SegChild;
            }
        }

        return -1;
    }

    // This function is called often, and is to get the segment from the bots pov
    public int FindSegmentContainingWorldPositionRobot(Vector3 world_pos)
    {
        // This adds one more count to FSCWP_count on top of the per-node counts made by the
        // worker.
        FSCWP_count++;

        LevelMetaData level_data = LevelData;
        if (level_data == null)
        {
            return -1;
        }

        // The tree search needs both the per-segment BSP data and the AABB tree. If either is null
        // or empty, the lookup goes to the scan fallback, which does not use the last-known cache.
        if (level_data.PerSegmentBSPData != null &&
            level_data.PerSegmentBSPData.Length > 0 &&
            level_data.SegmentAABBTree != null &&
            level_data.SegmentAABBTree.Length > 0)
        {
            Vector3 levelpos = ConvertWorldPositionToLevelPosition(world_pos);

            // Node 0 is the root of the segment AABB tree.
            int result_index = FindSegmentContainingWorldPositionWorker(level_data, levelpos, 0);

            // With tree data present this path never returns -1. A miss yields the last segment
            // the robot was found in, or segment 0 if it has never been found in one.
            if (result_index == -1)
            {
                // We can't return -1 because (mostly) if we can't find the segment then it means we have nowhere to follow.
                // so let's just return the last known segment and hope for the best.
                if (m_lastKnownSegmentIndex != -1)
                {
                    result_index = m_lastKnownSegmentIndex;
                }
                else
                {
                    result_index = 0;
                }
            }

            // Stores the result, including a fallback value, so the next miss reuses it.
            if (result_index > -1)
            {
                m_lastKnownSegmentIndex = result_index;
            }

            return result_index;
        }

        return FindSegmentContainingWorldPositionByScan(world_pos);
    }

    /// <summary>
    /// Does the same lookup as the robot version but keeps its own cache, m_playerLastKnownSegment.
    /// A robot miss therefore never feeds a player lookup, and a player miss never feeds a robot
    /// lookup. Returns -1 only when LevelData is null; otherwise it returns the tree result or the
    /// scan result.
    /// </summary>
    public int FindSegmentContainingWorldPositionPlayer(Vector3 world_pos)
    {
        FSCWP_count++;

        LevelMetaData level_data = LevelData;
        if (level_data == null)
        {
            return -1;
        }

        if (level_data.PerSegmentBSPData != null &&
            level_data.PerSegmentBSPData.Length > 0 &&
            level_data.SegmentAABBTree != null &&
            level_data.SegmentAABBTree.Length > 0)
        {
            Vector3 levelpos = ConvertWorldPositionToLevelPosition(world_pos);

            int result_index = FindSegmentContainingWorldPositionWorker(level_data, levelpos, 0);

            if (result_index == -1)
            {
                // If the position is in no segment, then use the last known one
                if (m_playerLastKnownSegment != -1)
                {
                    result_index = m_playerLastKnownSegment;
                }
                else
                {
                    result_index = 0;
                }
            }

            // never return -1, so I can rely on getting a goodtarget position
            m_playerLastKnownSegment = result_index;
            return result_index;
        }

        return FindSegmentContainingWorldPositionByScan(world_pos);
    }

    /// <summary>
    /// Returns the barycentric weights of f relative to triangle p1, p2, p3 as (weight of p1,
    /// weight of p2, weight of p3). Each weight is the area of the sub-triangle opposite that
    /// vertex divided by the full area, signed negative when the sub-triangle winds against the
    /// full normal. Example: p1=(0,0,0), p2=(1,0,0), p3=(0,1,0), f=(0.25,0.25,0) gives
    /// poly_normal=(0,0,1) and results 0.5, 0.25 and 0.25, which sum to 1. All three weights are
    /// non-negative only when f lies inside the triangle or on its edge, assuming f is on the
    /// triangle's plane.
    /// </summary>
    public static Vector3 CalculateBarycentric(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 f)
    {
        Vector3 fp1 = p1 - f;
        Vector3 fp2 = p2 - f;
        Vector3 fp3 = p3 - f;

        // The cross product's length is twice the triangle area, and the cross products on the
        // next lines are also doubled areas, so the factor of two cancels in each ratio.
        Vector3 poly_normal = Vector3.Cross(p1 - p2, p1 - p3);
        Vector3 bary_x = Vector3.Cross(fp2, fp3);
        Vector3 bary_y = Vector3.Cross(fp3, fp1);
        Vector3 bary_z = Vector3.Cross(fp1, fp2);

        // magnitude * cos(theta) where theta is angle between the two vectors --> This gives us the relative signed area of the two triangles
        float poly_normal_magnitude = poly_normal.magnitude;

        float relative_x = (bary_x.magnitude / poly_normal_magnitude) * Mathf.Sign(Vector3.Dot(poly_normal, bary_x));
        float relative_y = (bary_y.magnitude / poly_normal_magnitude) * Mathf.Sign(Vector3.Dot(poly_normal, bary_y));
        float relative_z = (bary_z.magnitude / poly_normal_magnitude) * Mathf.Sign(Vector3.Dot(poly_normal, bary_z));

        return new Vector3(relative_x, relative_y, relative_z);
    }

    // World space is how the navigation works.
    public bool TestWorldspaceRayAgainstPortals(int startSegmentIndex, Vector3 startWorldPos, Vector3 movementVector, out int hitPortalIndex, out Vector3 hitPortalPos)
    {
        hitPortalIndex = -1;
        hitPortalPos = Vector3.zero;

        LevelMetaData level_data = LevelData;
        if (level_data == null || startSegmentIndex == -1)
        {
            return false;
        }

        Vector3 starting_pos = ConvertWorldPositionToLevelPosition(startWorldPos);
        // The vector is converted with the vector conversion rather than the position conversion,
        // so only direction and length are mapped and no offset is added.
        movementVector = ConvertWorldVectorToLevelVector(movementVector);
        Vector3 ending_pos = starting_pos + movementVector; // this is the full movement vector (not a unit vector)

        SegmentData current_seg = level_data.Segments[startSegmentIndex];

        // Each segment has six sides, and each side's Portals entry is either -1 or an index into
        // level_data.Portals.
        for (int i = 0; i < 6; i++)
        {
            int portal_id = current_seg.Portals[i];

            if (portal_id == -1)
            {
                // No covering for this side
                continue;
            }

            PortalData portalData = level_data.Portals[portal_id];

            // A portal is shared by two segments and its plane faces one of them. Negating the
            // signed distances when starting on the slave side puts both segments in the same
            // frame, where positive means the side the ray starts from.
            bool from_slave_side = (portalData.SlaveSegmentIndex == startSegmentIndex);

            int polyCount = portalData.Polygons.Length;
            for (int j = 0; j < polyCount; j++)
            {
                float start_dot = (Vector3.Dot(portalData.Polygons[j].Normal, starting_pos)); // This is same value calculated below
                float start_pos_D = start_dot + portalData.Polygons[j].PlaneEqD;   // This is same value calculated below
                float end_pos_D = Vector3.Dot(portalData.Polygons[j].Normal, ending_pos) + portalData.Polygons[j].PlaneEqD;

                if (from_slave_side)
                {
                    start_pos_D = -start_pos_D;
                    end_pos_D = -end_pos_D;
                }

                // Only a move from the plane's inner side to or behind it counts as a crossing.
                if (end_pos_D > 0 || start_pos_D < 0)
                {
                    // We are still in the portal, so no need to check.
                    continue;
                }

                float vel_Dot = Vector3.Dot(movementVector, portalData.Polygons[j].Normal);
                // A near-zero dot means the move is almost parallel to the plane, and the division
                // that follows would blow up, so such polygons are skipped.
                if (Mathf.Abs(vel_Dot) < 0.0001f)
                {
                    // Extremely extreeeeemely unlikely to be anywhere close to the plane.
                    continue;
                }

                // We actually crossed the portal quad's plane, and started in the right direction
                // --> Now check if we passed through the triangle.
                float t = (-portalData.Polygons[j].PlaneEqD - start_dot) / vel_Dot;

                Vector3 collision_point = starting_pos + (t * movementVector);

                bool successful_collision = false;

                // Treats the polygon as a fan around vertex 0: triangles (0,1,2), (0,2,3) and so
                // on, so a quad gives 2 triangles. The point counts as a hit if it falls inside
                // any one of them.
                int triCount = portalData.Polygons[j].VertIndices.Length - 2;
                for (int k = 0; k < triCount; k++)
                {
                    Vector3 bary = CalculateBarycentric(level_data.SegmentVerts[portalData.Polygons[j].VertIndices[0]],
                                                                    level_data.SegmentVerts[portalData.Polygons[j].VertIndices[k + 1]],
                                                                    level_data.SegmentVerts[portalData.Polygons[j].VertIndices[k + 2]], collision_point);

                    if (bary.x < 0)
                    {
                        continue;
                    }
                    if (bary.y < 0)
                    {
                        continue;
                    }
                    if (bary.z < 0)
                    {
                        continue;
                    }

                    successful_collision = true;
                    break;
                }

                if (successful_collision == false)
                {
                    continue;
                }

                hitPortalIndex = portal_id;

                // The hit point was computed in level space and is converted back so callers
                // receive a world position, matching the input they passed.
                hitPortalPos = ConvertLevelPositionToWorldPosition(collision_point);

                return true;
            }
        }

        return false;
    }

    void display_scene_info()
    {
    }

    /// <summary>
    /// Sends the text to the robot's child Debug3DText if Start found one; otherwise it does
    /// nothing.
    /// </summary>
    public void UpdateDebugText(string s)
    {
        if (debug_text != null)
        {
            debug_text.UpdateText(s);
        }
    }

    static void SceneDrawString(string text, Vector3 worldPos, Color? colour = null)
    {
    }

    static void SceneDrawString2d(string text, Vector2 screenPos, Color? colour = null)
    {
    }

    void ShowZigzagVector()
    {
    }

    void ShowPath()
    {
    }
    public void OnDrawGizmos()
    {
    }

    public static void DisplaySegmentNumberSceneView()
    {
    }

    /// <summary>
    /// Writes -1 into the first path entry, the same value InitPathBuffers writes, and then asks
    /// for a fresh path to the player.
    /// </summary>
    private void TestCreatePathToPlayer()
    {
        Global_seg_list[0] = -1;
        CreatePathToPlayer();
    }

    /// <summary>
    /// Builds the two debug text blocks from every robot's mode and the global counters. It returns
    /// immediately when GameManager has no robots.
    /// </summary>
    public static void DisplaySceneDebugInfo()
    {
        if (GameManager.m_robot_list.Count == 0)
        {
            return;
        }

        string str;
        Vector2 pos;
        pos.x = 10;
        pos.y = 10;

        str = string.Empty;

        // RobotModeCounts only ever accumulates, so it is filled here and zeroed after drawing;
        // otherwise each call would add onto the previous totals.
        UpdateRobotModeCounts();

        // engaged sums only APPROACH, BACKOFF, CIRCLE, ZIGZAG, GETBEHIND, AVOIDFRONT, STILL and
        // ZOOMPAST. Other modes are listed but not added in.
        int engaged = 0;

        str += "ASLEEP:    " + RobotModeCounts[(int)Overload.AIModeType.ASLEEP] + "\n";
        str += "SEARCHING: " + RobotModeCounts[(int)Overload.AIModeType.SEARCHING] + "\n";
        str += "APPROACH:  " + RobotModeCounts[(int)Overload.AIModeType.APPROACH] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.APPROACH];
        str += "BACKOFF:   " + RobotModeCounts[(int)Overload.AIModeType.BACKOFF] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.BACKOFF];
        str += "CIRCLE:    " + RobotModeCounts[(int)Overload.AIModeType.CIRCLE] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.CIRCLE];
        str += "PATHFIND:  " + RobotModeCounts[(int)Overload.AIModeType.PATHFIND] + "\n";
        str += "STATION:   " + RobotModeCounts[(int)Overload.AIModeType.STATION] + "\n";
        str += "ZIGZAG:    " + RobotModeCounts[(int)Overload.AIModeType.ZIGZAG] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.ZIGZAG];
        str += "GETBEHIND: " + RobotModeCounts[(int)Overload.AIModeType.GETBEHIND] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.GETBEHIND];
        str += "AVOIDFRONT: " + RobotModeCounts[(int)Overload.AIModeType.AVOIDFRONT] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.AVOIDFRONT];
        str += "DRIFT:     " + RobotModeCounts[(int)Overload.AIModeType.DRIFT] + "\n";
        str += "STAYBACK:  " + RobotModeCounts[(int)Overload.AIModeType.STAYBACK] + "\n";
        str += "STILL:     " + RobotModeCounts[(int)Overload.AIModeType.STILL] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.STILL];
        str += "ZOOMPAST:  " + RobotModeCounts[(int)Overload.AIModeType.ZOOMPAST] + "\n"; engaged += RobotModeCounts[(int)Overload.AIModeType.ZOOMPAST];
        str += "ZOOMAWAY:  " + RobotModeCounts[(int)Overload.AIModeType.ZOOMAWAY] + "\n";
        str += "RUNAWAY:   " + RobotModeCounts[(int)Overload.AIModeType.RUNAWAY] + "\n";
        str += "DYING:     " + RobotModeCounts[(int)Overload.AIModeType.DYING] + "\n";

        str += "(engaged): " + engaged + "\n";

        // The ratio is truncated to two decimals by scaling by 100, casting to int and dividing
        // back. Example: 1234 lookups over 500 frames gives 2.468, then 246, then 2.46.
        str += "\n" + "FindSegs/Framecount: " + FSCWP_count + " / " + Time.frameCount + " = " + (int)((float)FSCWP_count / (float)Time.frameCount * 100) / 100f;

        str += "\n" + "Success/Rays cast: " + AI_debug_success_raycast_count + " " + AI_debug_raycast_count + "\n";

        SceneDrawString2d(str, pos);

        for (int i = 0; i < RobotModeCounts.Length; i++)
        {
            RobotModeCounts[i] = 0;
        }

        pos.x = 100;
        pos.y = 10;

        str = string.Empty;

        str += "AI_debug_paused: " + AI_debug_paused + "  [Shift-P]\n";
        str += "AI_debug_robot_pathfind_force: " + AI_debug_robot_pathfind_force + "  [Shift-O]\n";
        str += "AI_debug_robot_collisions_disabled: " + AI_debug_robot_collisions_disabled + "  [Shift-C]\n";
        str += "AI_debug_text_enabled: " + AI_debug_text_enabled + " [Shift-D]\n";
        str += "AI_debug_display_segnums: " + AI_debug_display_segnums + " [Shift-S]\n";
        str += "AI_debug_zigzag: " + AI_debug_zigzag + " [Shift-Z]\n";
        str += "AI_dodge_enabled: " + AI_dodge_enabled + " [Shift-E]\n";

        SceneDrawString2d(str, pos);

        if (AI_debug_display_segnums)
        {
            DisplaySegmentNumberSceneView();
        }
    }

    /// <summary>
    /// Maps a mode to the mode tried next when it is not allowed, and returns whether one exists.
    /// ASLEEP, PATHFIND and any mode not listed leave outmode as NULL, and NULL maps to SEARCHING.
    /// Some chains loop, such as ZIGZAG to GETBEHIND and back, and set_AI_mode detects that loop.
    /// </summary>
    private bool successor_mode(Overload.AIModeType mode, out Overload.AIModeType outmode)
    {
        outmode = Overload.AIModeType.NULL;
        switch (mode)
        {
            case Overload.AIModeType.ASLEEP:							// used to "sleep" and wait for player to enter area
                break;
            case Overload.AIModeType.SEARCHING:
                outmode = Overload.AIModeType.APPROACH;
                break;
            case Overload.AIModeType.CHARGE:
                outmode = Overload.AIModeType.APPROACH;
                break;
            case Overload.AIModeType.APPROACH:
                outmode = Overload.AIModeType.CIRCLE;
                break;
            case Overload.AIModeType.BACKOFF:
                outmode = Overload.AIModeType.CIRCLE;
                break;
            case Overload.AIModeType.CIRCLE:
                outmode = Overload.AIModeType.ZIGZAG;
                break;
            case Overload.AIModeType.PATHFIND:
                break;
            case Overload.AIModeType.STATION:
                outmode = Overload.AIModeType.ASLEEP;
                break;
            case Overload.AIModeType.ZIGZAG:
                outmode = Overload.AIModeType.GETBEHIND;
                break;
            case Overload.AIModeType.GETBEHIND:
                outmode = Overload.AIModeType.ZIGZAG;
                break;
            case Overload.AIModeType.AVOIDFRONT:
                outmode = Overload.AIModeType.GETBEHIND;
                break;
            case Overload.AIModeType.DRIFT:
                outmode = Overload.AIModeType.SEARCHING;
                break;
            case Overload.AIModeType.STAYBACK:
                outmode = Overload.AIModeType.GETBEHIND;
                break;
            case Overload.AIModeType.STILL:
                outmode = Overload.AIModeType.DRIFT;
                break;
            case Overload.AIModeType.NULL:
                outmode = Overload.AIModeType.SEARCHING;
                break;
        }
        return (outmode != Overload.AIModeType.NULL);
    }

    /// <summary>
    /// Rebuilds the bitmask of allowed modes from scratch from the AI_legal_ flags, one bit per
    /// mode. Update calls it every frame, so flag changes take effect on the next frame.
    /// </summary>
    private void create_AI_mode_mask()
    {
        AI_mode_mask = 0;
        if (AI_legal_ASLEEP)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ASLEEP);
        if (AI_legal_SEARCHING)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.SEARCHING);
        if (AI_legal_APPROACH)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.APPROACH);
        if (AI_legal_CHARGER)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.CHARGE);
        if (AI_legal_BACKOFF)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.BACKOFF);
        if (AI_legal_CIRCLE)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.CIRCLE);
        if (AI_legal_PATHFIND)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.PATHFIND);
        if (AI_legal_STATION)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.STATION);
        if (AI_legal_ZIGZAG)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZIGZAG);
        if (AI_legal_GETBEHIND)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.GETBEHIND);
        if (AI_legal_AVOIDFRONT)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.AVOIDFRONT);
        if (AI_legal_DRIFT)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.DRIFT);
        if (AI_legal_STAYBACK)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.STAYBACK);
        if (AI_legal_STILL)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.STILL);
        if (AI_legal_ZOOMPAST)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMPAST);
        if (AI_legal_ZOOMAWAY)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.ZOOMAWAY);
        if (AI_legal_RUNAWAY)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.RUNAWAY);
        if (AI_legal_DYING)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.DYING);
        if (AI_legal_GRIND)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.GRIND);
        if (AI_legal_AMBUSH)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.AMBUSH);
        if (AI_legal_SNIPER)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.SNIPER);
        if (AI_legal_NULL)
            AI_mode_mask |= mode_to_bit(Overload.AIModeType.NULL);
    }

    /// <summary>
    /// Gives each mode its own bit only while every enum value is below 32, because C# masks an int
    /// shift count to five bits.
    /// </summary>
    private int mode_to_bit(Overload.AIModeType mode)
    {
        return (1 << (int)(mode));
    }

    /// <summary>
    /// Only "waking" is handled; any other name does nothing. The eye-glow goal is raised even when
    /// the robot has no animator.
    /// </summary>
    private void StartAnimation(string s)
    {
        switch (s)
        {
            case "waking":
                if (c_anim != null)
                {
                    c_anim.Play("waking");
                    c_anim.speed = 1f;
                }
                m_eye_glow_goal = 15f;
                break;
        }
    }

    /// <summary>
    /// Clears the current segment for STATION, PATHFIND and RUNAWAY, so those modes start with
    /// m_currSegmentIndex at -1.
    /// </summary>
    private void MaybeResetCurrSeg(Overload.AIModeType mode)
    {
        if (mode == Overload.AIModeType.STATION || mode == Overload.AIModeType.PATHFIND || mode == Overload.AIModeType.RUNAWAY)
        {
            m_currSegmentIndex = -1;
        }
    }

    /// <summary>
    /// Switches to the requested mode, or to a legal replacement, and runs that mode's setup. It
    /// returns true only when the requested mode was allowed as given. It resets
    /// AI_cheat_pathfind_to_player on every call, so callers that want that flag must set it
    /// afterwards.
    /// </summary>
    private bool set_AI_mode(Overload.AIModeType mode, float timer)
    {
        bool mode_set = true;

        if (mode == Overload.AIModeType.APPROACH)
        {
            mode = Overload.AIModeType.APPROACH;
        }

        //	For now, default is no cheat.  Scripted event may change.
        AI_cheat_pathfind_to_player = false;

        // Make sure the mode is legal.  If not, find a new one
        if ((AI_mode_mask & mode_to_bit(mode)) == 0)
        {
            mode_set = false;

            // The array has one slot per enum name, so it marks each mode visited while following
            // successor_mode and can be indexed by any mode's int value.
            bool[] modes_tried = new bool[System.Enum.GetNames(typeof(Overload.AIModeType)).Length];

            for (int i = 0; i < modes_tried.Length; i++) modes_tried[i] = false;

            Overload.AIModeType orig_mode = mode;
            int debug_count = 0;
            // Follows successors until one is allowed. Example: if CIRCLE, ZIGZAG and GETBEHIND
            // are all banned, the walk goes CIRCLE, ZIGZAG, GETBEHIND and then reaches ZIGZAG
            // again, hits the already-tried check and ends in APPROACH.
            while ((AI_mode_mask & mode_to_bit(mode)) == 0)
            {
                debug_count++;
                // Each pass either marks a new mode or stops on a repeat, so the walk stays within
                // the number of modes. This counter is a second bound that forces ASLEEP with a 5
                // second timer.
                if (debug_count > modes_tried.Length + 2)
                {
                    printd(AI_print_debug_enabled, Time.frameCount + ": " + "ILLEGAL ILLEGAL debug_count = " + debug_count);
                    AI_mode = Overload.AIModeType.ASLEEP;
                    move_timer = 5f;
                    return false;
                }

                Overload.AIModeType suc;
                successor_mode(mode, out suc);

                // Reaching a mode already visited means the chain loops. AI_mode is then set to
                // APPROACH directly with a 5 second timer, without the mask check or the setup
                // steps below.
                if (modes_tried[(int)suc])
                {
                    printd(AI_print_debug_enabled, Time.frameCount + ": " + "Could not find a legal mode, setting to APPROACH");
                    AI_mode = Overload.AIModeType.APPROACH;
                    move_timer = 5f;
                    return false;
                }
                mode = suc;
                modes_tried[(int)suc] = true;
            }
            printd(AI_print_debug_enabled, Time.frameCount + ": " + "Desired mode illegal.  Switching from " + orig_mode + " to " + mode);
        }

        // The waking animation plays only on the change from ASLEEP to some other mode, so it
        // depends on AI_mode still holding the previous mode at this point.
        if (AI_mode == Overload.AIModeType.ASLEEP && mode != Overload.AIModeType.ASLEEP)
        {
            printd(AI_print_debug_enabled, Time.frameCount + ": " + "Animation: start 'waking'");
            StartAnimation("waking");
        }

        AI_mode = mode;
        move_timer = timer;
        if (mode == Overload.AIModeType.ZIGZAG)
        {
            AI_zigzag_goal_valid = false;
        }

        MaybeResetCurrSeg(mode);

        // A station segment of -1 is looked up once from AI_robot_station_pos, and the result is
        // kept for later STATION entries.
        if (mode == Overload.AIModeType.STATION && (AI_robot_station_segment == -1))
        {
            AI_robot_station_segment = FindSegmentContainingWorldPositionRobot(AI_robot_station_pos);
        }

        if (mode == Overload.AIModeType.CIRCLE)
        {
            // Picks a random direction sign and a speed within 1 of AI_circle_speed_avg, then
            // scales it by the difficulty setting. Example: an average of 10 gives a magnitude
            // between 9 and 11 before scaling.
            circle_speed = (UnityEngine.Random.value > 0.5f ? 1f : -1f) * UnityEngine.Random.Range(AI_circle_speed_avg - 1f, AI_circle_speed_avg + 1f) * GameManager.dl_circle_speed_scale[GameManager.m_difficulty_level];
        }

        if (mode == Overload.AIModeType.ASLEEP)
        {
            AI_last_visible_player_segment = -1;
        }

        if (mode == Overload.AIModeType.ZOOMPAST)
        {
            AI_zoom_goal_valid = false;
        }

        // AMBUSH and SNIPER both start in the LURKING submode but use different submode timers: 10
        // seconds for AMBUSH and 1 second for SNIPER.
        if (mode == Overload.AIModeType.AMBUSH)
        {
            AI_submode = Overload.AISubmodeType.LURKING;
            sub_move_timer = 10f;
        }

        if (mode == Overload.AIModeType.SNIPER)
        {
            AI_submode = Overload.AISubmodeType.LURKING;
            sub_move_timer = 1f;
        }

        return mode_set;
    }

    void SetRobotLevel()
    {
        AI_robot_level = 3;
    }

    /// <summary>
    /// Prefers a collider on the robot's own object and looks in its children only when there is
    /// none.
    /// </summary>
    void SetDodgeCollider()
    {
        DodgeCollider = GetComponent<Collider>();

        if (DodgeCollider == null)
        {
            DodgeCollider = GetComponentInChildren<Collider>();
        }
    }

    private void InitInspectorVariables()
    {

        AI_awaken_dist = 60f;
        AI_approach_aim_rate = 3f;
        AI_approach_max_speed = 10f;
        AI_charger_attack_dist = 12f;
        AI_charger_attack_speed = 15F;
        AI_charger_zigzag_dist = 30f;
        AI_circle_speed_avg = 10f;
        AI_max_backoff_dist = 15f;
        AI_backoff_speed = -10f;
        AI_pathfind_to_approach_dist = 60f;
        AI_path_rotation_speed = 4f;
        AI_path_move_speed = 30;
        AI_fire_dist = 20f;
        AI_refire_time = 5f;
        AI_fire_angle = 30f;
        AI_spawn_dist = 30F;

        AI_robot_station = false;
        AI_robot_ambush = false;
        AI_robot_sniper = false;
        AI_robot_no_move = false;
        AI_robot_zoom = false;
        AI_fov = 90f;
    }

    /// <summary>
    /// Path node storage holds six entries per segment, one for each side, while the segment list
    /// and the per-segment flags hold one entry each.
    /// </summary>
    private void InitPathBuffers()
    {
        Global_seg_list = new int[MAX_GLOBAL_SEGS];
        m_SegmentBuffer = new bool[MAX_GLOBAL_SEGS];
        m_PathNodes = new PathNode[6 * MAX_GLOBAL_SEGS];
        Global_seg_list[0] = -1;
    }

    // Use this for initialization
    public void Start()
    {
        // The started flag makes every later Start call a no-op, so this setup runs once per
        // robot.
        if (started)
        {
            return;
        }
        started = true;
        
        // This count array is static and shared by all robots, and each robot's Start allocates it
        // again with one slot per mode.
        RobotModeCounts = new int[System.Enum.GetNames(typeof(Overload.AIModeType)).Length];

        // The mode mask must exist before set_AI_mode below, or every initial mode would be
        // treated as illegal.
        create_AI_mode_mask();

        SetRobotLevel();
        SetDodgeCollider();
        InitPathBuffers();

        AI_path_rotation_speed = 4f;

        m_dying = false;

        alive = true;
        recently_hit = false;

        AI_cheat_pathfind_to_player = false;

        target_visible = false;
        prior_target_visible = false;

        angry_sound_timer = 0f;
        alert_sound_timer = 0f;

        hp_starting = hp;
        c_transform = GetComponent<Transform>();
        c_rigidbody = GetComponent<Rigidbody>();
        c_go = gameObject;
        AI_path_move_speed = 12;

        Collided_with_wall = false;
        Collided_with_player = false;

        // Ambush outranks sniper, and a robot with neither flag starts asleep for 10 seconds.
        if (AI_robot_ambush)
        {
            set_AI_mode(Overload.AIModeType.AMBUSH, 100f);
        }
        else if (AI_robot_sniper)
        {
            set_AI_mode(Overload.AIModeType.SNIPER, 100f);
        }
        else
        {
            set_AI_mode(Overload.AIModeType.ASLEEP, 10f);
        }

        AI_next_mode = Overload.AIModeType.NULL;
        AI_robot_station_pos = transform.position;

        if (c_rigidbody != null)
        {
            // A near-zero inertia tensor is replaced with 1 on each axis before scaling, so the 55
            // times multiplier always produces a usable value.
            if (c_rigidbody.inertiaTensor.magnitude < .01f)
            {
                c_rigidbody.inertiaTensor = new Vector3(1f, 1f, 1f);
            }
            c_rigidbody.inertiaTensor *= 55f;
        }

        debug_text = GetComponentInChildren<Debug3DText>();
        UpdateDebugText("ROBOT\n" + name);

        // Finds the player by the object name "PlayerShip". The player segment is seeded from it,
        // and target_transform is then read from it.
        target_go = GameObject.Find("PlayerShip");
        SetInitialPlayerSegment();

        target_transform = target_go.GetComponent<Transform>();
        target_rigidbody = target_go.GetComponent<Rigidbody>();

        redodge_time = UnityEngine.Random.Range(3f, 5f);

        PrepareForDamage();

        InitSegmentTracking();
    }

    void SetInitialPlayerSegment()
    {
        // If the player lookup returns -1 and there is no cached player segment, segment 0 is
        // used, so the cache starts at a valid index.
        int index = FindSegmentContainingWorldPositionPlayer(target_go.transform.position);
        if (index == -1 && m_playerLastKnownSegment == -1)
        {
            index = 0;
        }
        m_playerLastKnownSegment = index;
    }

    /// <summary>
    /// Applies 1000 damage with no owner at the robot's position, at most once because of
    /// robot_killed.
    /// </summary>
    void KillRobotID18()
    {
        if (!robot_killed)
        {
            robot_killed = true;
            Overload.DamageInfo d = new Overload.DamageInfo();
            d.damage = 1000f;
            d.owner = null;
            d.pos = transform.position;

            ApplyDamage(d);
        }
    }

    /// <summary>
    /// Moves the robot to the centre of segment 157, makes that its current segment, and aims the
    /// run-away destination at segment 155.
    /// </summary>
    void SetupBug()
    {
        transform.position = LevelData.Segments[157].Center;
        m_currSegmentIndex = 157;

        destinationPos = LevelData.Segments[155].Center;
        AI_robot_runaway_segment = 155;
    }

    // This is the brains of the bot.
    void Update()
    {
        // Rebuilding the mask every frame lets the AI_legal_ flags be toggled at runtime.
        create_AI_mode_mask();
        if (AI_mode != Overload.AIModeType.DYING && AI_debug_paused == false)
        {
            // Target info must be current before firing and path following read target_dist,
            // target_diff and the other values.
            UpdateTargetInfo();

            // While forced pathfinding is on, the player's segment is treated as always visible; a
            // -1 lookup keeps the previous segment.
            if (AI_debug_robot_pathfind_force && target_transform)
            {
                int index = FindSegmentContainingWorldPositionPlayer(target_transform.position);
                if (index == -1)
                {
                    index = AI_last_visible_player_segment;
                }
                AI_last_visible_player_segment = index;
                AI_last_visible_player_location = target_transform.position;
            }

            // The robot fires only while its stun timer is within tolerance; otherwise its refire
            // countdown still runs at half speed.
            if (m_stun_amt_timer <= m_stun_tol)
            {
                MaybeFire();
            }
            else
            {
                refire_time -= Time.deltaTime * .5f;
            }

            DoPathFollow(target_visible);
        }

        if (debug_text != null)
        {
            float d = target_dist;
            // When the game's debug text is off, a distance of 1000 is passed so the label is
            // faded as if the player were far away.
            if (game_debug_text_enabled == false) d = 1000f;
            debug_text.UpdateFade(d, target_transform == null ? 0f : -1f);
        }

        // This timer counts down by a fixed frame time every frame, even when the robot is dying
        // or AI is paused.
        m_dislodge_timer -= RUtility.FRAMETIME_GAME;
    }

    void LateUpdate()
    {
        if (m_update_colors)
        {
            UpdateVertColors();
        }
        UpdateMaterialGlows(false);

        if (AI_debug_paused == false)
        {
            // Segment tracking is frozen while AI is paused, matching Update.
            UpdateSegmentTracking();
        }
    }

    // This function should be called before any AI_mode stuff happens.  It is always called from generic Update() function.
    // It updates all the references between bots and player.
    public void UpdateTargetInfo()
    {
        if (target_transform != null)
        {
            // The difference points from the robot to the target, and the angle is between that
            // direction and the robot's forward, from 0 to 180 degrees.
            target_diff = target_transform.position - c_transform.position;
            target_dist = target_diff.magnitude;
            target_diff_norm = target_diff.normalized;
            target_angle_diff = Vector3.Angle(target_diff_norm, c_transform.forward);
        }
        else
        {
            // When the transform is missing, the previous frame's target values stay as they are,
            // and the transform is fetched again from target_go for the next frame.
            target_transform = target_go.GetComponent<Transform>();
        }
    }

    /// <summary>
    /// Adds each robot's current mode to the shared counts without clearing them first, and sets
    /// each robot's robot_id to its index in the list. Null entries are skipped but still take up
    /// an index.
    /// </summary>
    public static void UpdateRobotModeCounts()
    {
        for (int i = 0; i < GameManager.m_robot_list.Count; i++)
        {
            Robot bot = GameManager.m_robot_list[i];
            if (bot != null)
            {
                RobotModeCounts[(int)bot.AI_mode]++;
                bot.robot_id = i;
            }
        }
    }
}
