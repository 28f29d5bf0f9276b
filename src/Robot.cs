/*
 * Tracks which level segment each robot occupies and steers it through the level's graph of
 * segments and portals. InitSegmentTracking stores the level metadata in a static field that all
 * robots share, then HandleWarp sets the starting segment. After that, ProcessMovement finds the
 * segment again only when the transform has moved. SetPathSegmentInfo picks a destination segment
 * and point for the current AI mode. DoPathFollow then either walks the stored Global_path or
 * reads the precomputed segment-to-segment side table, and writes the next segment center into
 * destinationPos. FindShortestPath runs a breadth-first search over portals, and StorePath copies
 * the result into Global_path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Overload;

public partial class Robot : MonoBehaviour {
	public GameObject LevelObject {
		get {
			return this.m_levelObject;
		}
	}
	/// <summary>
	/// Static, so every robot reads the same metadata; the most recent InitSegmentTracking call
	/// decides its value.
	/// </summary>
	public static LevelMetaData LevelData {
		get {
			return Robot.m_levelData;
		}
	}
	public int CurrentSegmentIndex {
		get {
			return this.m_currSegmentIndex;
		}
	}
	/// <summary>
	/// Leaves LevelData null when no object is tagged Level or that object has no
	/// LevelMetaDataComponent; the segment scan then returns -1. HandleWarp runs last because it
	/// needs LevelData already assigned to find the starting segment.
	/// </summary>
	private void InitSegmentTracking() {
		this.m_levelObject = GameObject.FindGameObjectWithTag("Level");
		LevelMetaDataComponent component =  null;
		if(this.m_levelObject != null) {
			component = this.m_levelObject.GetComponent<LevelMetaDataComponent>();
		}
		if(component != null) {
			Robot.m_levelData = component.Data;
		} else {
			Robot.m_levelData = null;
		}
		this.HandleWarp();
	}
	/// <summary>
	/// Segment tracking runs only in the modes that follow segment paths, which are the same mode
	/// and submode pairs DoPathFollow sends to a follower.
	/// </summary>
	private void UpdateSegmentTracking() {
		if(this.AI_mode == AIModeType.PATHFIND || this.AI_mode == AIModeType.STATION || this.AI_mode == AIModeType.RUNAWAY || (this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.PATHFIND) || (this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.BACKUP)) {
			this.ProcessMovement();
		}
	}
	/// <summary>
	/// Sets m_destinationSegmentIdx and m_target_position for the current mode, then makes sure
	/// m_currSegmentIndex is not -1. PATHFIND chases the live player when it is visible or the
	/// cheat flag is set, otherwise the last place the player was seen. STATION and RUNAWAY aim at
	/// the center of a fixed segment. Two early returns skip the current-segment fallback at the
	/// end.
	/// </summary>
	private void SetPathSegmentInfo(bool visible) {
		if(this.AI_mode == AIModeType.PATHFIND) {
			if(this.AI_cheat_pathfind_to_player || visible) {
				this.m_target_position = this.target_transform.position;
			} else {
				if(this.AI_last_visible_player_segment != -1) {
					this.m_target_position = this.AI_last_visible_player_location;
				} else {
					// The player has never been seen, so there is nothing to path toward; halving
					// move_timer (for example 4 becomes 2) shortens the current movement period
					// instead.
					this.move_timer /= 2.0f;
					return;
				}
			}
			this.m_destinationSegmentIdx = this.FindSegmentContainingWorldPositionRobot(this.m_target_position);
		} else if(this.AI_mode == AIModeType.STATION) {
			this.m_destinationSegmentIdx = this.AI_robot_station_segment;
			this.m_target_position = LevelData.Segments[this.m_destinationSegmentIdx].Center;
		} else if(this.AI_mode == AIModeType.RUNAWAY || (this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.BACKUP)) {
			// -1 means no runaway segment is set; HackFixPosition also clears it to -1.
			if(this.AI_robot_runaway_segment == -1) {
				return;
			}
			this.m_destinationSegmentIdx = this.AI_robot_runaway_segment;
			this.m_target_position = LevelData.Segments[this.m_destinationSegmentIdx].Center;
		} else if(this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.PATHFIND) {
			this.m_destinationSegmentIdx = this.FindSegmentContainingWorldPositionRobot(this.target_transform.position);
			this.m_target_position = this.target_transform.position;
		} else if(this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.BACKUP && this.Global_path_length > 0) {
			this.m_destinationSegmentIdx = this.Global_path[this.Global_path_length - 1];
			this.m_target_position = LevelData.Segments[this.m_destinationSegmentIdx].Center;
		}
		// Fallback order for an unresolved current segment: the segment found at the robot's
		// position, then the last known segment, then segment 0. Only a successful lookup updates
		// m_lastKnownSegmentIndex, except on the first miss, when it is seeded with 0.
		if(this.m_currSegmentIndex == -1) {
			int currSegmentIndex = this.FindSegmentContainingWorldPositionRobot(this.transform.position);
			if(currSegmentIndex != -1) {
				this.m_currSegmentIndex = currSegmentIndex;
				this.m_lastKnownSegmentIndex = currSegmentIndex;
			} else {
				if(this.m_lastKnownSegmentIndex == -1) {
					this.m_lastKnownSegmentIndex = 0;
					this.m_currSegmentIndex = this.m_lastKnownSegmentIndex;
				} else {
					this.m_currSegmentIndex = this.m_lastKnownSegmentIndex;
				}
			}
		}
	}
	/// <summary>
	/// Sends SNIPER/BACKUP to the stored-path follower. The other path modes recompute the next
	/// step from the lookup table on every call.
	/// </summary>
	private void DoPathFollow(bool visible) {
		if(this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.BACKUP) {
			this.DoPathFollowPreDefined(visible);
		} else if(this.AI_mode == AIModeType.PATHFIND || this.AI_mode == AIModeType.STATION || this.AI_mode == AIModeType.RUNAWAY || (this.AI_mode == AIModeType.SNIPER && this.AI_submode == AISubmodeType.PATHFIND)) {
			this.DoPathFollowCompute(visible);
		}
	}
	/// <summary>
	/// Follows the Global_path array filled by StorePath. When the robot enters the segment at
	/// Global_path_index, the index moves forward and destinationPos becomes the center of the next
	/// listed segment.
	/// </summary>
	private void DoPathFollowPreDefined(bool visible) {
		this.SetPathSegmentInfo(visible);
		if(this.m_currSegmentIndex == this.m_destinationSegmentIdx) {
			this.destinationPos = this.m_target_position;
		} else {
			if(this.m_currSegmentIndex == this.Global_path[this.Global_path_index]) {
				this.Global_path_index += 1;
				this.destinationPos = LevelData.Segments[this.Global_path[this.Global_path_index]].Center;
			}
			// Keeps the index on the last path entry, so it never rests at Global_path_length.
			if(this.Global_path_index == this.Global_path_length) {
				this.Global_path_index -= 1;
			}
		}
	}
	/// <summary>
	/// Teleports the robot to the center of destseg. The 0.1 x offset in m_lastWorldPos makes the
	/// next ProcessMovement see a nonzero move, so it looks up the segment again instead of
	/// returning early. Clearing the runaway segment stops SetPathSegmentInfo from targeting it.
	/// </summary>
	private void HackFixPosition(int destseg) {
		Vector3 center = LevelData.Segments[destseg].Center;
		this.transform.position = center;
		this.m_lastWorldPos = center;
		this.m_lastWorldPos.x += 0.1f;
		MonoBehaviour.print(string.Concat(new object[]
		{
			"Moving robot to center of segment ",
			destseg,
			" at position ",
			center.ToString()
		}));
		this.AI_robot_runaway_segment = -1;
	}
	/// <summary>
	/// Moves one portal per call. The table gives the side of the current segment that leads toward
	/// the destination, and destinationPos becomes the center of the segment across that side's
	/// portal.
	/// </summary>
	private void DoPathFollowCompute(bool visible) {
		if(this.m_currSegmentIndex == -1) {
			int seg = this.FindSegmentContainingWorldPositionRobot(this.transform.position);
			if(seg == -1) {
				if(this.m_lastKnownSegmentIndex == -1) {
					this.m_lastKnownSegmentIndex = 0;
				}
				this.m_currSegmentIndex = this.m_lastKnownSegmentIndex;
			} else {
				this.m_currSegmentIndex = seg;
			}
		}
		this.SetPathSegmentInfo(visible);
		if(this.m_currSegmentIndex == this.m_destinationSegmentIdx) {
			this.destinationPos = this.m_target_position;
		} else {
			LevelMetaData levelData = LevelData;
			int seg_count = levelData.Segments.Length;
			// The table is laid out as destination row by current column. For example, with 50
			// segments, destination 3 and current 7 give index 3*50+7 = 157.
			int lookup_index = this.m_destinationSegmentIdx * seg_count + this.m_currSegmentIndex;
			// Valid indices run from 0 to seg_count squared minus 1. Anything else means one of
			// the two indices is out of range, so no step is taken.
			if(lookup_index < 0 || lookup_index > seg_count * seg_count - 1) {
				MonoBehaviour.print(string.Concat(new object[]
				{
					"Array exception: ",
					this.m_destinationSegmentIdx,
					"  ",
					this.m_currSegmentIndex,
					"  ",
					seg_count,
					this.m_target_position.ToString()
				}));
				return;
			}
			int exit_side = levelData.SegmentToSegmentSideLookup[lookup_index];
			// -1 in the table means the destination cannot be reached from this segment. In
			// challenge mode the robot is moved straight to the destination.
			if(exit_side == -1) {
				MonoBehaviour.print(string.Concat(new object[]
				{
					"Line #169.  I can't get to my destination.  curseg = ",
					this.m_currSegmentIndex,
					" destseg = ",
					this.m_destinationSegmentIdx
				}));
				if(StateManager.m_challenge_mode) {
					this.HackFixPosition(this.m_destinationSegmentIdx);
				}
				return;
			}
			SegmentData segmentData = levelData.Segments[this.m_currSegmentIndex];
			int portal_index = segmentData.Portals[exit_side];
			// A side whose portal index is -1 is solid wall and has no neighbour to step into.
			if(portal_index == -1) {
				MonoBehaviour.print("Hey! I can't move in this direction, there is a wall here.  curseg = " + this.m_currSegmentIndex + " side = " + exit_side);
				return;
			}
			PortalData portalData = levelData.Portals[portal_index];
			// A portal joins a master and a slave segment. Whichever of the two is not the current
			// segment is the neighbour.
			int index = (portalData.MasterSegmentIndex != this.m_currSegmentIndex) ? portalData.MasterSegmentIndex : portalData.SlaveSegmentIndex;
			this.destinationPos = LevelData.Segments[index].Center;
		}
	}
	/// <summary>
	/// Builds Global_seg_list from the robot's segment to the player's. Nothing is done when either
	/// position is outside all segments.
	/// </summary>
	private void CreatePathToPlayer() {
		int start_seg = this.FindSegmentContainingWorldPositionRobot(this.transform.position);
		int end_seg = this.FindSegmentContainingWorldPositionRobot(this.target_transform.position);
		if(start_seg == -1 || end_seg == -1) {
			return;
		}
		this.CreatePath(start_seg, end_seg);
	}
	/// <summary>
	/// Chooses a random segment the robot can reach without passing through the player's segment,
	/// aiming for a path of at least 10 segments.
	/// </summary>
	private int SniperFindBackupSegment() {
		int player_seg = this.FindSegmentContainingWorldPositionRobot(this.target_transform.position);
		int desired_path_length = 10;
		int result;
		return this.SniperFindBackupSegmentWorker(desired_path_length, player_seg, out result);
	}
	/// <summary>
	/// Draws random segments, tests each with FindShortestPath and returns the last one drawn. The
	/// tries counter is shared by both loops, so there are at most 10 draws in total.
	/// </summary>
	private int SniperFindBackupSegmentWorker(int desired_path_length, int avoid_seg, out int actual_path_length) {
		int tries = 0;
		int start_seg = this.FindSegmentContainingWorldPositionRobot(this.transform.position);
		// When the robot is already inside the segment it should avoid, the avoidance is dropped,
		// since the path has to leave from there.
		if(start_seg == avoid_seg) {
			avoid_seg = -1;
		}
		int seg;
		bool found;
		actual_path_length = -1;
		// The inner loop keeps drawing random segments until one can be reached. The outer loop
		// keeps trying for a path of at least desired_path_length. Both stop after 10 draws.
		do {
			do {
				tries++;
				// Range(0, Length - 0.1) cast to int covers every index. For example, 50 segments
				// give at most 49.9, which truncates to 49.
				seg = (int)UnityEngine.Random.Range(0f, LevelData.Segments.Length - 0.1f);
				found = this.FindShortestPath(start_seg, seg, avoid_seg, out actual_path_length);
			}
			while(!found && tries < 10);
		}
		while(actual_path_length < desired_path_length && tries < 10);
		actual_path_length = desired_path_length;
		return seg;
	}
	/// <summary>
	/// Repeats the table walk of DoPathFollowCompute from start_seg until it reaches end_seg,
	/// recording each visited segment, start included. It stops at MAX_GLOBAL_SEGS entries or at an
	/// unreachable or walled side.
	/// </summary>
	private void CreatePath(int start_seg, int end_seg) {
		LevelMetaData levelData = LevelData;
		int length = levelData.Segments.Length;
		int seg = start_seg;
		int count = 0;
		this.Global_seg_list[count++] = seg;
		while(count < this.MAX_GLOBAL_SEGS && seg != end_seg) {
			int lookup_index = end_seg * length + seg;
			int exit_side = levelData.SegmentToSegmentSideLookup[lookup_index];
			if(exit_side == -1) {
				MonoBehaviour.print(string.Concat(new object[]
				{
					"Line #276.  I can't get to my destination.  curseg = ",
					this.m_currSegmentIndex,
					" destseg = ",
					this.m_destinationSegmentIdx
				}));
				return;
			}
			SegmentData segmentData = levelData.Segments[seg];
			int portal_index = segmentData.Portals[exit_side];
			if(portal_index == -1) {
				MonoBehaviour.print("Hey! I can't move in this direction, there is a wall here.  curseg = " + this.m_currSegmentIndex + " side = " + exit_side);
				return;
			}
			PortalData portalData = levelData.Portals[portal_index];
			seg = ((portalData.MasterSegmentIndex != seg) ? portalData.MasterSegmentIndex : portalData.SlaveSegmentIndex);
			this.Global_seg_list[count++] = seg;
		}
		// A -1 ends a list shorter than the buffer; a full buffer gets no end marker.
		if(count < this.MAX_GLOBAL_SEGS) {
			this.Global_seg_list[count] = -1;
		}
	}
	/// <summary>
	/// Clears the visited flag of every segment before a search. Only the first Segments.Length
	/// entries of the buffer are touched.
	/// </summary>
	private void MarkAllSegments() {
		for(int i = 0; i < LevelData.Segments.Length; i++) {
			this.m_SegmentBuffer[i] = false;
		}
	}
	/// <summary>
	/// Succeeds only when both the robot and the player are inside a segment. On success,
	/// Global_path holds the route.
	/// </summary>
	private bool FindShortestPathToPlayer() {
		int start_seg = this.FindSegmentContainingWorldPositionRobot(this.transform.position);
		int end_seg = this.FindSegmentContainingWorldPositionRobot(this.target_transform.position);
		if(start_seg == -1 || end_seg == -1) {
			return false;
		}
		int path_length;
		return this.FindShortestPath(start_seg, end_seg, -1, out path_length);
	}
	/// <summary>
	/// Breadth-first search that starts at end_seg and stops when start_seg shows up as a
	/// neighbour. Because of that, following parent links from the start node leads to end_seg, and
	/// StorePath can list the route in travel order. Nodes are ordered by how many portals they are
	/// from end_seg. The distance field adds up distances between segment centers, but nothing here
	/// reads it to choose a path.
	/// </summary>
	private bool FindShortestPath(int start_seg, int end_seg, int avoid_seg, out int path_length) {
		int free_slot = 0;
		int queue_end = 1;
		int seg = end_seg;
		int end_index = -1;
		Vector3 center = LevelData.Segments[seg].Center;
		float distance = 0f;
		// Flags must be cleared first because m_SegmentBuffer is shared between searches. Marking
		// avoid_seg as visited keeps it out of the queue, so no path is built through it.
		this.MarkAllSegments();
		if(avoid_seg != -1) {
			this.m_SegmentBuffer[avoid_seg] = true;
		}
		this.m_PathNodes[0].segnum = seg;
		this.m_PathNodes[0].distance = 0f;
		this.m_PathNodes[0].parent = -1;
		this.m_SegmentBuffer[seg] = true;
		free_slot = 1;
		bool found = false;
		int i;
		i = 0;
		// The queue is the region of m_PathNodes from 0 to queue_end - 1, and free_slot is the next
		// free slot. A slot whose segnum is -1 is skipped.
		while(i < queue_end) {
			if(this.m_PathNodes[i].segnum != -1) {
				center = LevelData.Segments[this.m_PathNodes[i].segnum].Center;
				seg = this.m_PathNodes[i].segnum;
				distance = this.m_PathNodes[i].distance;
				int child_count = 0;
				// Each segment has six sides, each with a portal index or -1.
				for(int j = 0; j < 6; j++) {
					SegmentData segmentData = LevelData.Segments[seg];
					int portal_index = segmentData.Portals[j];
					if(portal_index != -1) {
						PortalData portalData = LevelData.Portals[portal_index];
						int neighbour = (portalData.MasterSegmentIndex != seg) ? portalData.MasterSegmentIndex : portalData.SlaveSegmentIndex;
						if(!this.m_SegmentBuffer[neighbour]) {
							this.m_PathNodes[free_slot + child_count].segnum = neighbour;
							this.m_PathNodes[free_slot + child_count].distance = this.m_PathNodes[i].distance + (LevelData.Segments[neighbour].Center - center).magnitude;
							this.m_PathNodes[free_slot + child_count].parent = i;
							// Marking the neighbour when it is queued, not when it is expanded,
							// stops it from being added twice by different parents.
							this.m_SegmentBuffer[neighbour] = true;
							child_count++;
							queue_end = free_slot + child_count;
						}
						if(neighbour == start_seg) {
							end_index = free_slot + child_count - 1;
							found = true;
							break;
						}
					}
				}
				if(found) {
					break;
				}
				// Children are written in a block starting at free_slot, so the next node's
				// children go after this node's.
				free_slot += child_count;
			}
			i++;
		}
		// Getting here with i at queue_end means the queue ran out without reaching start_seg.
		if(i >= queue_end) {
			MonoBehaviour.print("Could not create path from " + start_seg + " to " + end_seg);
			path_length = -1;
			return false;
		}
		path_length = this.StorePath(end_index, end_seg);
		return true;
	}
	/// <summary>
	/// Walks parent links from the node that matched start_seg back to node 0, writing each segment
	/// into Global_path, then appends end_seg. For example, a chain 12 -&gt; 8 with root 3 gives
	/// Global_path [12, 8, 3] and returns 3. The 1000 limit matches the size of Global_path.
	/// </summary>
	private int StorePath(int end_index, int end_seg) {
		int length = 0;
		int node = end_index;
		if(end_index == -1) {
			return -1;
		}
		string text = "Path: ";
		while(node != 0) {
			int seg = this.m_PathNodes[node].segnum;
			text = text + seg + " ";
			this.Global_path[length++] = seg;
			node = this.m_PathNodes[node].parent;
			if(length >= 1000) {
				MonoBehaviour.print("Bogus path in StorePath.");
				return -1;
			}
		}
		text += end_seg;
		MonoBehaviour.print(text);
		this.Global_path[length++] = end_seg;
		this.Global_path_length = length;
		return length;
	}
	/// <summary>
	/// Looks up the segment again only when the transform has moved since the last call. A lookup
	/// that fails keeps the last known segment, or uses 0 if none was ever found.
	/// </summary>
	public void ProcessMovement() {
		Vector3 position = base.transform.position;
		Vector3 vector = position - this.m_lastWorldPos;
		// An exact zero means no movement, so the cached segment is still valid.
		if(vector.sqrMagnitude == 0.0) {
			return;
		}
		int seg = this.FindSegmentContainingWorldPositionRobot(base.transform.position);
		if(seg == -1) {
			if(this.m_lastKnownSegmentIndex != -1) {
				this.m_currSegmentIndex = this.m_lastKnownSegmentIndex;
			} else {
				this.m_lastKnownSegmentIndex = 0;
				this.m_currSegmentIndex = 0;
			}
		} else {
			this.m_currSegmentIndex = seg;
			this.m_lastKnownSegmentIndex = seg;
		}
		this.m_lastWorldPos = base.transform.position;
	}
	/// <summary>
	/// Resets tracking after a teleport. The segment may become -1 here; SetPathSegmentInfo and
	/// DoPathFollowCompute resolve it later.
	/// </summary>
	public void HandleWarp() {
		this.m_lastWorldPos = base.transform.position;
		this.m_currSegmentIndex = this.FindSegmentContainingWorldPositionRobot(this.m_lastWorldPos);
	}
	/// <summary>
	/// Level space and world space are the same here, so these conversions return their input
	/// unchanged.
	/// </summary>
	public Vector3 ConvertWorldPositionToLevelPosition(Vector3 worldPos) {
		return worldPos;
	}
	public Vector3 ConvertLevelPositionToWorldPosition(Vector3 levelPos) {
		return levelPos;
	}
	public Vector3 ConvertWorldVectorToLevelVector(Vector3 worldVec) {
		return worldVec;
	}
	/// <summary>
	/// Linear search over all segments that returns the first match. The box test comes first
	/// because it is cheap. A point passes the plane test when its dot product with each of the six
	/// side planes is at least 0, using w = 1 so the plane constant is included.
	/// </summary>
	public int FindSegmentContainingWorldPositionByScan(Vector3 worldPos) {
		LevelMetaData levelData = LevelData;
		if(levelData == null) {
			return -1;
		}
		Vector3 vector = this.ConvertWorldPositionToLevelPosition(worldPos);
		Vector4 v = new Vector4(vector.x, vector.y, vector.z, 1f);
		int i = 0;
		int seg_count = levelData.Segments.Length;
		while(i < seg_count) {
			SegmentData segmentData = levelData.Segments[i];
			if(vector.x >= segmentData.MinCornerPos.x && vector.x <= segmentData.MaxCornerPos.x && vector.y >= segmentData.MinCornerPos.y && vector.y <= segmentData.MaxCornerPos.y && vector.z >= segmentData.MinCornerPos.z && vector.z <= segmentData.MaxCornerPos.z) {
				bool inside = true;
				for(int j = 0; j < 6; j++) {
					float dist = Vector4.Dot(segmentData.ApproxSidePlaneEquations[j], v);
					if(dist < 0f) {
						inside = false;
						break;
					}
				}
				if(inside) {
					return i;
				}
			}
			i++;
		}
		MonoBehaviour.print("Cannot find containing segment in FindSegmentContainingWorldPosition");
		return -1;
	}
	/// <summary>
	/// Descends the BSP from root_node by which side of each node's plane the point lies on.
	/// Running out of front nodes means inside (true); running out of back nodes means outside
	/// (false).
	/// </summary>
	public bool TraverseSegmentBSPFromNode(Vector4 pos, int root_node) {
		LevelMetaData levelData = LevelData;
		int node = root_node;
		while(node != -1) {
			float dist = Vector4.Dot(pos,levelData.PerSegmentBSPData[node].PlaneEq);
			// A point within 0.0001 of the plane counts as on it, so both subtrees are tried. The
			// front side is tried first.
			if(dist >= -0.0001f && dist <= 0.0001f) {
				if(levelData.PerSegmentBSPData[node].FrontNodeIndex == -1 || this.TraverseSegmentBSPFromNode(pos, levelData.PerSegmentBSPData[node].FrontNodeIndex)) {
					return true;
				}
				return this.TraverseSegmentBSPFromNode(pos, levelData.PerSegmentBSPData[node].BackNodeIndex);
			} else if(dist > 0f) {
				int frontNodeIndex = levelData.PerSegmentBSPData[node].FrontNodeIndex;
				if(frontNodeIndex == -1) {
					return true;
				}
				node = frontNodeIndex;
			} else {
				int backNodeIndex = levelData.PerSegmentBSPData[node].BackNodeIndex;
				if(backNodeIndex == -1) {
					return false;
				}
				node = backNodeIndex;
			}
		}
		return false;
	}
	/// <summary>
	/// Bounds are inclusive on all three axes, so a point exactly on a face counts as inside.
	/// </summary>
	private static bool IsContainedWithinAABB(Vector3 pos, AABB aabb) {
		for(int i = 0; i < 3; i++) {
			if(pos[i] < aabb.MinXYZ[i] || pos[i] > aabb.MaxXYZ[i]) {
				return false;
			}
		}
		return true;
	}
	public const float MAX_PITCH_DIFF = 5f;
	public const float MAX_YAW_DIFF = 10f;
	private const int m_robot_count_max = 7;
	private const int spawn_blades = 0;
	private const int spawn_recoil = 1;
	private const int spawn_recoil_red = 2;
	private GameObject m_levelObject;
	private static LevelMetaData m_levelData;
	/// <summary>
	/// -1 means not resolved yet; SetPathSegmentInfo, DoPathFollowCompute and ProcessMovement
	/// replace it before indexing.
	/// </summary>
	private int m_currSegmentIndex = -1;
	/// <summary>
	/// Last segment actually found at the robot's position, used when a lookup fails.
	/// </summary>
	private int m_lastKnownSegmentIndex = -1;
	private int m_destinationSegmentIdx;
	private Vector3 m_target_position;
	private Vector3 m_lastWorldPos;
	/// <summary>
	/// Node pool for FindShortestPath. Each node holds a segment, an accumulated distance and the
	/// index of its parent node.
	/// </summary>
	private Robot.PathNode[] m_PathNodes;
	/// <summary>
	/// Visited flags indexed by segment number, shared by every search this robot runs.
	/// </summary>
	private bool[] m_SegmentBuffer;
	/// <summary>
	/// Route written by StorePath in travel order and read by DoPathFollowPreDefined. Its size is
	/// the 1000-entry limit that StorePath checks.
	/// </summary>
	private int[] Global_path = new int[1000];
	private int Global_path_length = -1;
	/// <summary>
	/// Position in Global_path of the segment the stored-path follower is heading for.
	/// </summary>
	private int Global_path_index = -1;
	private static int FSCWP_count;
	[HideInInspector]
	public GameObject c_go;
	[HideInInspector]
	public Rigidbody c_rigidbody;
	[HideInInspector]
	public Transform c_transform;
	[HideInInspector]
	public GameObject target_go;
	[HideInInspector]
	public Transform target_transform;
	private Rigidbody target_rigidbody;
	public EnemyType type;
	public float hp = 250f;
	[HideInInspector]
	public float hp_starting = 250f;
	public float damage_spin_multiplier = 1f;
	public float collide_dmg_multiplier = 5f;
	public GameObject death_particle;
	public GameObject spawn_particle;
	[HideInInspector]
	public GameObject drop_type;
	[HideInInspector]
	public int drop_count;
	[HideInInspector]
	public float drop_probability;
	public EnemyType gen_type;
	[HideInInspector]
	public int gen_children;
	public int gen_max_children = 10;
	[HideInInspector]
	public Robot gen_parent;
	public Transform[] fire_pos;
	private Debug3DText debug_text;
	[HideInInspector]
	public bool alive = true;
	[HideInInspector]
	public bool recently_hit;
	private AIModeType AI_mode;
	private AISubmodeType AI_submode;
	private AIModeType AI_next_mode;
	[HideInInspector]
	public bool Collided_with_wall;
	[HideInInspector]
	public bool Collided_with_player;
	[HideInInspector]
	public Vector3 Collision_direction;
	private Vector3 destinationPos;
	private int robot_id;
	public bool ShowDebugInfo = true;
	public float AI_awaken_dist;
	public float AI_approach_aim_rate;
	public float AI_approach_max_speed;
	public float AI_charger_attack_dist;
	public float AI_charger_attack_speed;
	public float AI_charger_zigzag_dist;
	public float AI_circle_speed_avg;
	public float AI_max_backoff_dist;
	public float AI_backoff_speed;
	public float AI_pathfind_to_approach_dist;
	public float AI_path_rotation_speed;
	public float AI_path_move_speed;
	public float AI_fire_dist;
	public float AI_refire_time;
	public float AI_fire_angle;
	public float AI_spawn_dist;
	public float dodge_speed = 4.5f;
	public float dodge_time_to_impact_min = 0.1f;
	public float dodge_time_to_impact_max = 1f;
	public bool AI_robot_station;
	public bool AI_robot_no_move;
	public bool AI_robot_zoom;
	public bool AI_robot_ambush;
	public bool AI_robot_sniper;
	public float AI_fov;
	public bool AI_legal_ASLEEP = true;
	public bool AI_legal_SEARCHING = true;
	public bool AI_legal_APPROACH = true;
	public bool AI_legal_CHARGER = true;
	public bool AI_legal_BACKOFF = true;
	public bool AI_legal_CIRCLE = true;
	public bool AI_legal_PATHFIND = true;
	public bool AI_legal_STATION = true;
	public bool AI_legal_ZIGZAG = true;
	public bool AI_legal_GETBEHIND = true;
	public bool AI_legal_AVOIDFRONT = true;
	public bool AI_legal_DRIFT = true;
	public bool AI_legal_STAYBACK = true;
	public bool AI_legal_STILL = true;
	public bool AI_legal_ZOOMPAST = true;
	public bool AI_legal_ZOOMAWAY = true;
	public bool AI_legal_RUNAWAY = true;
	public bool AI_legal_DYING = true;
	public bool AI_legal_GRIND = true;
	public bool AI_legal_AMBUSH = true;
	public bool AI_legal_SNIPER = true;
	public bool AI_legal_NULL = true;
	/// <summary>
	/// -1 means no station segment has been assigned.
	/// </summary>
	private int AI_robot_station_segment = -1;
	private Vector3 AI_robot_station_pos;
	private int AI_robot_runaway_segment = -1;
	private int AI_sniper_backup_segment = -1;
	private int AI_last_visible_player_segment = -1;
	private Vector3 AI_last_visible_player_location;
	private int AI_collided_stay_count;
	private Vector3 AI_zigzag_goal_pos;
	private bool AI_zigzag_goal_valid;
	private Vector3 AI_zoom_goal_pos;
	private bool AI_zoom_goal_valid;
	private Vector3 AI_drift_vec;
	private bool AI_cheat_pathfind_to_player;
	private int AI_robot_level;
	private Vector3 side_bank_vector;
	public static int[] RobotModeCounts;
	public static int AI_debug_success_raycast_count;
	public static int AI_debug_raycast_count;
	public static bool AI_debug_paused;
	public static bool AI_debug_robot_pathfind_force;
	public static bool AI_debug_robot_collisions_disabled;
	public static bool AI_debug_text_enabled;
	public static bool AI_debug_display_segnums;
	public static bool AI_debug_zigzag;
	public static bool AI_print_debug_enabled;
	public static bool AI_dodge_enabled;
	public static bool Robot_headlight_enabled;
	public static bool Spawn_robot;
	private int AI_mode_mask;
	private Collider DodgeCollider;
	/// <summary>
	/// Upper bound on the entries CreatePath writes into Global_seg_list.
	/// </summary>
	private int MAX_GLOBAL_SEGS = 1000;
	private bool started;
	private Vector3 target_diff;
	private Vector3 target_diff_norm;
	private float target_dist;
	private float target_angle_diff;
	private float refire_time;
	private float redodge_time;
	private int fire_pattern;
	private int fire_pattern_next;
	private int fire_pos_index;
	private Vector3 last_contact_pos;
	private float move_timer;
	private float sub_move_timer;
	private float angry_sound_timer;
	private float alert_sound_timer;
	private float charger_timer;
	private int charger_dir = 1;
	private float circle_speed;
	private float player_aim_angle;
	private Vector3 Global_back_pos;
	private int[] Global_seg_list;
	public bool m_update_colors;
	private bool target_visible;
	private bool prior_target_visible;
	private int charger_collided_count;
	private int charger_animation_state;
	private float animation_timer;
	private Vector3 Debug_turn_towards_point;
	private static int m_playerLastKnownSegment;
	private float Global_debug_angle;
	public static bool game_debug_text_enabled;
	private static bool robot_killed;
	private int AI_collided_robot_stay_count;
	private float charger_damage_timer;
	private float dodge_timer;
	public static bool m_playerSegUpdated;
	public static int MAX_PROJECTILE_LIST;
	public static Robot.ProjectileIndex[] ProjectileList;
	public static int m_next_proj;
	private bool AI_always_runaway;
	private ExplosionType m_explosion_type = ExplosionType.SPARKY;
	public float m_explosion_size = 1f;
	private Animator c_anim;
	private Bounds m_bounding_box;
	private float m_total_volume;
	private PhysicMaterial m_phys_material;
	private List<Material> m_materials = new List<Material>();
	private float m_eye_glow = 5f;
	private float m_eye_glow_goal = 5f;
	private float m_thruster_glow = 15f;
	private float m_headlight_glow = 25f;
	private float m_under_glow = 0.1f;
	private float m_damage_flicker;
	private float m_stun_amt_timer;
	private float m_stun_max = 0.65f;
	private float m_stun_tol = 0.2f;
	private float m_stun_dmg_multiplier = 0.02f;
	public bool m_headlight_on;
	public float m_headlight_fade;
	public GameObject thruster_prefab;
	private List<Transform> m_thruster_trans = new List<Transform>();
	private List<Light> m_thruster_light = new List<Light>();
	private List<Light> m_headlight_light = new List<Light>();
	private List<LensFlare> m_headlight_flare = new List<LensFlare>();
	private List<Transform> children_to_detach;
	private int shatter_count;
	private bool m_is_dying;
	private bool m_dying;
	private float m_dying_timer;
	private float m_dying_max_timer;
	private float m_staged_timer;
	private float m_death_sound_timer;
	private int m_death_sound_count;
	private Vector3 m_dying_spin = Vector3.zero;
	private float m_drift_speed = 2f;
	private List<Transform> m_sparks_trans = new List<Transform>();
	private List<Transform> m_sparks_mesh_trans = new List<Transform>();
	private List<Mesh> m_sparks_mesh = new List<Mesh>();
	private List<GameObject> m_flames_go = new List<GameObject>();
	private Vector3 m_prev_velocity;
	public static float PITY_DROPPER;
	private float m_glow_pulse1;
	private float m_glow_pulse2;
	private float m_glow_out1;
	private float m_glow_out2;
	private float m_dislodge_timer;
	private Vector3 last_damage_push_dir = Vector3.zero;
	private float last_damage_push_amt;
	public float m_push_by_projectiles = 1f;
	public float m_stun_by_projectiles = 1f;
	private List<Color32[]> m_dmg_vert_colors = new List<Color32[]>();
	private List<string> m_dmg_mesh_names = new List<string>();
	public SoundEffect m_sound_alert;
	public SoundEffect m_sound_angry;
	public SoundEffect m_sound_death;
	public SoundEffect m_sound_death_loop;
	public bool has_blades;
	public GameObject m_spark_effect_prefab;
	private GameObject m_spark_effect_go;
	private RotateEffect2 m_spark_script;
	private GameObject m_spark_effect_go2;
	private RotateEffect2 m_spark_script2;
	public Transform m_left_blade_transform;
	public Transform m_right_blade_transform;
	private int m_sound_blade1 = -1;
	private int m_sound_blade2 = -1;
	private float m_blade_spin_speed;
	private float m_blade_spin_sound;
	private float m_blade_grind_sound;
	private float m_blade_hit_sound;
	private static int m_test_spawn_type;
	private static int[] m_spawn_segs;
	private static int[] m_spawn_segs2;
	private static int m_spawn_count;
	public static ExplosionType m_last_explosion_type;
	private static Dictionary<string, int> eg;
	/// <summary>
	/// Sets every debug flag, counter and spawn list once, before any robot uses them.
	/// </summary>
	static Robot() { 
		Robot.AI_debug_success_raycast_count = 0;
		Robot.AI_debug_raycast_count = 0;
		Robot.AI_debug_paused = false;
		Robot.AI_debug_robot_pathfind_force = false;
		Robot.AI_debug_robot_collisions_disabled = false;
		Robot.AI_debug_text_enabled = true;
		Robot.AI_debug_display_segnums = false;
		Robot.AI_debug_zigzag = false;
		Robot.AI_print_debug_enabled = false;
		Robot.AI_dodge_enabled = true;
		Robot.Robot_headlight_enabled = false;
		Robot.Spawn_robot = false;
		Robot.m_playerLastKnownSegment = -1;
		Robot.game_debug_text_enabled = false;
		Robot.robot_killed = false;
		Robot.m_playerSegUpdated = false;
		Robot.MAX_PROJECTILE_LIST = 50;
		Robot.m_next_proj = 0;
		Robot.m_test_spawn_type = 0;
		Robot.m_spawn_segs = new int[]
{
152,
158,
142,
136,
126,
206,
201,
187,
160,
104,
168,
120,
124,
181,
94};
		Robot.m_spawn_segs2 = new int[]
{
210,
203,
62,
63,
191,
193,
218,
227,
123,
118,
57,
155,
158,
235,
108,
175,
57,
98,
181,
180,
42,
52,
21,
11};
		Robot.m_spawn_count = 0;
		Robot.m_last_explosion_type = ExplosionType.NUM;
	}
}
