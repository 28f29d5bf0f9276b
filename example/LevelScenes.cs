// Example host: the level scenes' content as a converted level holds it (placed-entity avatars, walls, segment
// data) and the prefabs the avatars and the GameManager point at (items, robots, doors, props, small effects).
using System;
using System.Collections.Generic;
using System.Linq;
using Overload;
using UnityEngine;

/// <summary>
/// Builds a level scene's content on demand. Build lays out the walls, the segment data and the
/// placed-entity avatars. The prefab methods create each prefab once and cache it by name in
/// s_Prefabs, so the GameManager and every scene share the same objects.
/// </summary>
public static class LevelScenes
{
	/// <summary>
	/// Every position here is derived from S: cube (x, y, z) spans x·S ± S/2, y·S ± S/2, and z·S to
	/// (z+1)·S.
	/// </summary>
	public const float S = 20f; // edge of a segment cube
	/// <summary>
	/// Order matters: place stores an index into this array, and LevelObjectInitializer receives
	/// the same array.
	/// </summary>
	public static readonly string[] Categories = { "DOOR", "ENEMY", "ITEM", "LIGHT", "PROP", "SCRIPT", "SPECIAL", "TRIGGER" };
	// Cubes per level (x, y, z) by scene index; both challenge levels have 240 segments, past the highest one in
	// either of Robot's spawn lists (235): the load-level menu may start either with the other one's list.
	public static readonly int[][] Dims = { null, new[] { 1, 1, 8 }, new[] { 2, 2, 6 }, new[] { 3, 2, 6 }, new[] { 8, 5, 6 }, new[] { 6, 5, 8 } };
	// Descent's side order (SegmentData.SideVertexOrder): left x-, top y+, right x+, bottom y-, back z-, front z+.
	static readonly Vector3[] SideDir = { new Vector3(-1f, 0f, 0f), Vector3.up, Vector3.right, new Vector3(0f, -1f, 0f), new Vector3(0f, 0f, -1f), Vector3.forward };
	/// <summary>
	/// Every robot Animator gets these states; states starting with charge or grind last 0.5 s and
	/// the rest last 1 s.
	/// </summary>
	static readonly string[] AnimStates = { "waking", "active", "sleeping", "charge_in", "charge_loop", "charge_out", "grind_impact", "grind_loop" };
	// Robot prefabs by EnemyType: name, hp, mass, size, guns.
	static readonly (string name, float hp, float mass, float size, int guns)[] Kinds = {
		("Charger", 120f, 8f, 1.6f, 0), ("Drone", 60f, 4f, 1.2f, 2), ("Dual", 150f, 8f, 1.8f, 2), ("Miniboss", 600f, 30f, 3f, 2),
		("Recoil", 100f, 6f, 1.4f, 1), ("Blades", 200f, 10f, 1.8f, 0), ("RecoilRED", 140f, 6f, 1.4f, 1), ("Reactor", 500f, 1000f, 4f, 1) };
	/// <summary>
	/// Keyed by name only, so the first build of a name is what every later caller gets.
	/// </summary>
	static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Centre of cube (x, y, z). The z term adds S/2 because vertices sit on whole multiples of S
	/// along z but half a cube off along x and y. Example: Cell(1, 0, 2) = (20, 0, 50).
	/// </summary>
	public static Vector3 Cell(int x, int y, int z) { return new Vector3(x * S, y * S, z * S + S / 2f); }
	/// <summary>
	/// x varies fastest, then y, then z, the same order Segments uses. Example: in scene 2 (2×2×6),
	/// cube (1, 1, 3) is 1 + 2·(1 + 2·3) = 15.
	/// </summary>
	public static int SegmentIndex(int sceneIndex, int x, int y, int z) { var d = Dims[sceneIndex]; return x + d[0] * (y + d[1] * z); }

	public static void Build(int sceneIndex)
	{
		// Dims row 0 is null, so sceneIndex must be 1 to 5; BuildScene ensures this by skipping
		// index 0.
		int nx = Dims[sceneIndex][0], ny = Dims[sceneIndex][1], nz = Dims[sceneIndex][2];
		var root = new GameObject("Level") { tag = "Level" };
		root.AddComponent<LevelMetaDataComponent>().Data = Segments(nx, ny, nz);
		// mid is the centre of the whole grid. For scene 1 (1×1×8), size is (20, 20, 160) and mid
		// is (0, 0, 80).
		Vector3 size = new Vector3(nx, ny, nz) * S, mid = new Vector3(-S / 2f, -S / 2f, 0f) + size / 2f;
		var geometry = Child(root, "_level_geometry", Vector3.zero);
		for (int side = 0; side < 6; side++)
		{
			// Each wall is the grid's size plus 4 on every axis, flattened to 2 along its own axis
			// a. It is set 1 + half the extent out, so its inner face lies on the grid boundary.
			// Example: scene 1, side 4 gives box (24, 24, 2) at (0, 0, -1), spanning z -2 to 0.
			Vector3 n = SideDir[side], box = size + Vector3.one * 4f;
			int a = n.x != 0f ? 0 : n.y != 0f ? 1 : 2;
			box[a] = 2f;
			var wall = Child(geometry, "wall_" + side, mid + n * (size[a] / 2f + 1f));
			wall.layer = (int)UnityObjectLayers.LEVEL;
			wall.AddComponent<BoxCollider>().size = box;
		}

		var container = Child(root, "_container_placed_entities", Vector3.zero);
		int count = 0;
		// Creates an avatar for one entity and returns its GUID string so that links can refer to
		// it. Each props type needs a public field named m_entity_props_ plus its lower-case type
		// name, which the reflection call fills. Robot props count as ENEMY; any other type maps
		// to its upper-case name in Categories.
		Func<GameObject, string, Vector3, float, EntityProps, bool, string> place = (prefab, name, pos, yaw, props, active) =>
		{
			var go = Child(container, "avatar_" + name, pos);
			go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			var a = go.AddComponent<LevelObjectInitializerAvatar>();
			a.c_prefab_reference = prefab;
			// count rises with each placed entity, which makes GUIDs unique within a scene: scene
			// 2's third entity gets 00000002-0000-0000-0000-000000000003.
			a.m_guid = new EntityGuid(string.Format("{0:x8}-0000-0000-0000-{1:x12}", sceneIndex, ++count));
			a.m_name = name;
			a.m_entity_props_type = props.GetPropsType();
			a.m_category_index = Array.IndexOf(Categories, a.m_entity_props_type == EntityPropsType.Robot ? "ENEMY" : a.m_entity_props_type.ToString().ToUpper());
			typeof(LevelObjectInitializerAvatar).GetField("m_entity_props_" + a.m_entity_props_type.ToString().ToLower()).SetValue(a, props);
			go.SetActive(active);
			return a.m_guid.m_guid;
		};
		// Every robot placed this way faces 180° and starts active, and its prefab comes from the
		// EnemyPrefabs cache.
		Action<EnemyType, Vector3, EntityPropsRobot> robot = (t, pos, props) => place(EnemyPrefabs()[(int)t], "entity_enemy_" + Kinds[(int)t].name, pos, 180f, props, true);

		place(Simple("entity_special_player_start"), "entity_special_player_start", Cell(0, 0, 0), 0f, new EntityPropsSpecial(), true);
		var items = ItemPrefabs();
		// Items fill cube 1 four to a row: column i % 4 sets x from -6 to 6, and row i / 4 lowers
		// y by 4 per row. Item 5 lands at (-2, 0, 30).
		for (int i = 0; i < items.Length; i++)
			place(items[i], items[i].name, Cell(0, 0, 1) + new Vector3(-6f + 4f * (i % 4), 4f - 4f * (i / 4), 0f), 0f, new EntityPropsItem(), true);
		place(LightPrefab(), "entity_light_spot", Cell(0, 0, 1) + Vector3.up * 9f, 0f, new EntityPropsLight { c_hue = 0.1f, c_sat = 0.8f, c_bri = 1f, angle = 60f, range = 25f, intensity = 2f }, true);
		// The three doors sit on the faces between cubes 2 and 3, 3 and 4, and 4 and 5 (z 60, 80
		// and 100). The exit stands on the far end face at nz·S, turned 180°.
		place(Door(false), "entity_door_sliding", new Vector3(0f, 0f, 3 * S), 0f, new EntityPropsDoor(), true);
		// Its GUID is kept for the script's link below.
		string animating = place(Door(true), "entity_door_animating", new Vector3(0f, 0f, 4 * S), 0f, new EntityPropsDoor { robot_access = true }, true);
		place(Door(false), "entity_door_locked", new Vector3(0f, 0f, 5 * S), 0f, new EntityPropsDoor { door_lock = DoorLock.LOW }, true);
		place(Exit(), "entity_door_exit", new Vector3(0f, 0f, nz * S), 180f, new EntityPropsDoor(), true);
		var script = new EntityPropsScript { delay = 0.5f };
		script.entity_link[0] = new EntityGuid(animating);
		var trigger = new EntityPropsTrigger { size = new Vector3(S, S, 2f) };
		// The script is placed before the trigger because the trigger's link needs the script's
		// GUID. The trigger box in cube 2 fires the script, which acts on the animating door after
		// 0.5 s.
		trigger.entity_link[0] = new EntityGuid(place(Simple("entity_script_door", typeof(ScriptBase)), "entity_script_door", Cell(0, 0, 2) + SideDir[3] * 8f, 0f, script, true));
		place(Simple("entity_trigger_box", typeof(TriggerBase)), "entity_trigger_box", Cell(0, 0, 2) + SideDir[4] * 5f, 0f, trigger, true);
		place(Mine(), "entity_prop_mine", Cell(0, 0, 2) + Vector3.right * 6f, 0f, new EntityPropsProp(), true);

		// Every level has this drone in cube 2, which always drops one shield boost.
		robot(EnemyType.DRONE, Cell(0, 0, 2) + Vector3.forward * 5f, new EntityPropsRobot { drop_type = DropTypes.ShieldBoost, drop_count = 1, drop_probability = 1f });
		if (sceneIndex == 1)
		{
			robot(EnemyType.CHARGER, Cell(0, 0, 5), new EntityPropsRobot { ambush = true });
			robot(EnemyType.DUAL, Cell(0, 0, 6), new EntityPropsRobot { station = true, headlight = true });
			// Placed through place rather than robot so that it can start inactive.
			place(EnemyPrefabs()[(int)EnemyType.RECOIL], "entity_enemy_Recoil", Cell(0, 0, 7), 180f, new EntityPropsRobot(), false);
		}
		else if (sceneIndex <= 3)
		{
			robot(EnemyType.DUAL, Cell(0, 0, 4), new EntityPropsRobot { station = true, headlight = true });
			robot(EnemyType.MINIBOSS, Cell(nx - 1, 0, 3), new EntityPropsRobot());
			robot(EnemyType.CHARGER, Cell(nx - 1, ny - 1, 2), new EntityPropsRobot { ambush = true });
			robot(EnemyType.REACTOR, Cell(nx - 1, ny - 1, nz - 1), new EntityPropsRobot());
		}
		else
		{
			robot(EnemyType.CHARGER, Cell(0, 0, 4), new EntityPropsRobot());
			robot(EnemyType.BLADES, Cell(nx - 1, 0, 4), new EntityPropsRobot());
			robot(EnemyType.RECOIL, Cell(0, ny - 1, nz - 2), new EntityPropsRobot());
			robot(EnemyType.RECOIL_RED, Cell(nx - 1, ny - 1, nz - 1), new EntityPropsRobot { headlight = true });
		}

		// As in a loaded scene, LevelObjectInitializer wakes with its data in place and creates the entities.
		var levelObject = Child(root, "LevelObject", Vector3.zero);
		// Kept inactive while the category names are set, so they are in place before the
		// component wakes.
		levelObject.SetActive(false);
		levelObject.AddComponent<LevelObjectInitializer>().m_entity_category_names = Categories;
		levelObject.SetActive(true);
		var ship = GameObject.Find("PlayerShip");
		// Puts the ship BuildScene made onto the start cell, facing +z; if no ship is found,
		// nothing moves.
		if (ship) { ship.transform.position = Cell(0, 0, 0); ship.transform.rotation = Quaternion.identity; }
	}

	// Cubes on a grid, each joined to its neighbours by a portal; planes face into the segments.
	public static LevelMetaData Segments(int nx, int ny, int nz)
	{
		int n = nx * ny * nz;
		// Index into the vertex grid of (nx+1)(ny+1)(nz+1) corners, x fastest. With nx = ny = 1,
		// vert(1, 1, 2) = 1 + 2·(1 + 2·2) = 11.
		Func<int, int, int, int> vert = (x, y, z) => x + (nx + 1) * (y + (ny + 1) * z);
		// There are six BSP nodes per segment, one per side, and segment s's nodes start at 6·s.
		var d = new LevelMetaData { Segments = new SegmentData[n], SegmentVerts = new Vector3[(nx + 1) * (ny + 1) * (nz + 1)], PerSegmentBSPData = new SegmentBSPNode[6 * n], SegmentRootIndicesIntoPerSegmentBSPData = new int[n] };
		for (int z = 0; z <= nz; z++) for (int y = 0; y <= ny; y++) for (int x = 0; x <= nx; x++)
			d.SegmentVerts[vert(x, y, z)] = new Vector3((x - 0.5f) * S, (y - 0.5f) * S, z * S);
		for (int s = 0; s < n; s++)
		{
			// The inverse of SegmentIndex: with nx = 2 and ny = 2, s = 15 gives x 1, y 1, z 3.
			int x = s % nx, y = s / nx % ny, z = s / (nx * ny);
			var seg = d.Segments[s] = new SegmentData { Center = Cell(x, y, z), Portals = Enumerable.Repeat(-1, 6).ToArray(), ApproxSidePlaneEquations = new Vector4[6] };
			seg.MinCornerPos = seg.Center - Vector3.one * (S / 2f);
			seg.MaxCornerPos = seg.Center + Vector3.one * (S / 2f);
			// Corners 0 to 3 lie on the front (z + 1) and corners 4 to 7 on the back. A c % 4 of 0
			// or 1 takes x + 1, and a c % 4 of 0 or 3 takes y + 1. So corner 0 is (x+1, y+1, z+1)
			// and corner 6 is (x, y, z). The portal polygons read these corners through
			// SegmentData.SideVertexOrder.
			seg.VertIndices = Enumerable.Range(0, 8).Select(c => vert(c % 4 < 2 ? x + 1 : x, c % 4 == 0 || c % 4 == 3 ? y + 1 : y, c < 4 ? z + 1 : z)).ToArray();
			d.SegmentRootIndicesIntoPerSegmentBSPData[s] = 6 * s;
			for (int k = 0; k < 6; k++)
			{
				Vector3 inward = -SideDir[k];
				// The normal points inward, and d is minus the normal's dot product with the
				// side's middle. Example: centre (0, 0, 10), side 2 gives normal (-1, 0, 0) and
				// point (10, 0, 10), so d = 10 and -x + 10 is positive inside.
				seg.ApproxSidePlaneEquations[k] = new Vector4(inward.x, inward.y, inward.z, -Vector3.Dot(inward, seg.Center + SideDir[k] * (S / 2f)));
				// Chains the six planes: each node's front child is the next side's node, the
				// sixth node's front child is -1, and no node has a back child.
				d.PerSegmentBSPData[6 * s + k] = new SegmentBSPNode { PlaneEq = seg.ApproxSidePlaneEquations[k], FrontNodeIndex = k < 5 ? 6 * s + k + 1 : -1, BackNodeIndex = -1 };
			}
		}
		var portals = new List<PortalData>();
		// Only the +y, +x and +z sides are walked, so each shared face is made once, with the
		// lower-index segment as master. No lower-bound check is needed because these steps never
		// go negative.
		for (int s = 0; s < n; s++)
			foreach (int k in new[] { 1, 2, 5 })
			{
				int x = s % nx + (int)SideDir[k].x, y = s / nx % ny + (int)SideDir[k].y, z = s / (nx * ny) + (int)SideDir[k].z;
				if (x >= nx || y >= ny || z >= nz) continue;
				var seg = d.Segments[s];
				Vector4 plane = seg.ApproxSidePlaneEquations[k];
				// Both sides share one portal index: with nx = 2, segment 0's side 2 and segment
				// 1's side 0 get the same entry.
				d.Segments[x + nx * (y + ny * z)].Portals[Opposite(k)] = seg.Portals[k] = portals.Count;
				portals.Add(new PortalData { MasterSegmentIndex = s, SlaveSegmentIndex = x + nx * (y + ny * z), Polygons = new[] { new PortalPolygon {
					// The polygon uses the master's inward plane, so it faces into the master
					// segment.
					Normal = new Vector3(plane.x, plane.y, plane.z), PlaneEqD = plane.w, VertIndices = SegmentData.SideVertexOrder[k].Select(c => seg.VertIndices[c]).ToArray() } } });
			}
		d.Portals = portals.ToArray();

		// Next side toward each destination, from a breadth-first search out of the destination.
		d.SegmentToSegmentSideLookup = Enumerable.Repeat(-1, n * n).ToArray();
		// One breadth-first search per destination: reaching v from u through u's side k means v
		// steps toward dest through Opposite(k). In scene 1, dest 7 reaches segment 6 through side
		// 4, so entry 7·8 + 6 is 5. The destination's own entry and any unreachable segments stay
		// -1.
		for (int dest = 0; dest < n; dest++)
		{
			var queue = new Queue<int>(new[] { dest });
			var seen = new bool[n];
			seen[dest] = true;
			while (queue.Count > 0)
			{
				int u = queue.Dequeue();
				for (int k = 0; k < 6; k++)
				{
					int p = d.Segments[u].Portals[k];
					if (p < 0) continue;
					// The portal's far end, whichever role u plays in it.
					int v = d.Portals[p].MasterSegmentIndex == u ? d.Portals[p].SlaveSegmentIndex : d.Portals[p].MasterSegmentIndex;
					if (seen[v]) continue;
					seen[v] = true;
					d.SegmentToSegmentSideLookup[dest * n + v] = Opposite(k);
					queue.Enqueue(v);
				}
			}
		}

		var nodes = new List<SegmentAABBNode>();
		Func<List<int>, int> tree = null;
		// Splits at the median along the bounding box's longest axis, with x winning ties, down to
		// one segment per leaf. The node's slot is reserved before recursing, so a parent's index
		// is below its children's and the root is node 0. With 3 segments, the two halves hold 1
		// and 2.
		tree = segs =>
		{
			int index = nodes.Count;
			nodes.Add(default(SegmentAABBNode));
			var box = new AABB { MinXYZ = segs.Select(s => d.Segments[s].MinCornerPos).Aggregate(Vector3.Min), MaxXYZ = segs.Select(s => d.Segments[s].MaxCornerPos).Aggregate(Vector3.Max) };
			if (segs.Count == 1) { nodes[index] = new SegmentAABBNode { Bounds = box, MinChildIndex = -1, MaxChildIndex = -1, SegmentIndex = segs[0] }; return index; }
			Vector3 extent = box.MaxXYZ - box.MinXYZ;
			int axis = extent.x >= extent.y && extent.x >= extent.z ? 0 : extent.y >= extent.z ? 1 : 2;
			var sorted = segs.OrderBy(s => d.Segments[s].Center[axis]).ToList();
			int lo = tree(sorted.Take(sorted.Count / 2).ToList()), hi = tree(sorted.Skip(sorted.Count / 2).ToList());
			nodes[index] = new SegmentAABBNode { Bounds = box, MinChildIndex = lo, MaxChildIndex = hi, SegmentIndex = -1 };
			return index;
		};
		tree(Enumerable.Range(0, n).ToList());
		d.SegmentAABBTree = nodes.ToArray();
		return d;
	}

	/// <summary>
	/// Sides 0 to 3 pair across a ring (0↔2, 1↔3), and sides 4 and 5 swap through 9 - side.
	/// </summary>
	static int Opposite(int side) { return side < 4 ? (side + 2) % 4 : 9 - side; }

	// Indexed by ItemType.
	public static GameObject[] ItemPrefabs()
	{
		// One prefab per ItemType, named entity_item_ plus the lower-case name. Get builds each
		// prefab once, so later calls return the same objects.
		return Enumerable.Range(0, (int)ItemType.NUM).Select(i => Get("entity_item_" + ((ItemType)i).ToString().ToLower(), p =>
		{
			p.layer = (int)UnityObjectLayers.ITEMS;
			p.AddComponent<SphereCollider>().radius = 0.6f;
			var item = p.AddComponent<Item>();
			item.m_type = (ItemType)i;
			// FALCON gives 4, HUNTER 2, CREEPER 6, and every other type 1.
			item.m_amount = item.m_type == ItemType.MISSILE_FALCON ? 4 : item.m_type == ItemType.MISSILE_HUNTER ? 2 : item.m_type == ItemType.MISSILE_CREEPER ? 6 : 1;
			// Only POWERUP_ENERGY respawns.
			item.m_respawning = item.m_type == ItemType.POWERUP_ENERGY;
			item.m_death_particle = Fx("fx_pickup", false);
		})).ToArray();
	}

	// Indexed by EnemyType.
	public static GameObject[] EnemyPrefabs()
	{
		// Kinds is indexed by EnemyType value, so its order must follow the enum.
		return Enumerable.Range(0, (int)EnemyType.NUM).Select(t => Get("entity_enemy_" + Kinds[t].name, p =>
		{
			var k = Kinds[t];
			var type = (EnemyType)t;
			p.layer = (int)UnityObjectLayers.ENEMIES;
			p.tag = "AimAssist";
			var rb = p.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.mass = k.mass;
			rb.drag = 1f;
			rb.angularDrag = 2f;
			// The collider radius is 0.6 of size: a Drone's 1.2 gives 0.72.
			p.AddComponent<SphereCollider>().radius = k.size * 0.6f;
			var anim = p.AddComponent<Animator>();
			foreach (string state in AnimStates) anim.stateLengths[state] = state.StartsWith("grind") || state.StartsWith("charge") ? 0.5f : 1f;
			var mat = new Material(Shader.Find("Robot/Standard")) { name = "robot_" + k.name.ToLower() };
			Piece(p, k.name.ToLower() + "_body", Vector3.zero, Vector3.one * k.size, mat);
			for (int i = 0; i < (type == EnemyType.REACTOR ? 4 : 2); i++)
				Piece(p, "d_plate_" + i, Quaternion.Euler(0f, 90f * i, 0f) * SideDir[0] * (k.size * 0.6f), Vector3.one * (k.size * 0.3f), mat);
			var text = Child(p, "Debug3DText", Vector3.up * k.size);
			text.AddComponent<TextMesh>();
			text.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/3D Text")) { name = "debug_text", color = Color.white };
			var fade = text.AddComponent<Debug3DText>();
			fade.m_fade_start = 10f;
			fade.m_fade_end = 30f;

			var r = p.AddComponent<Robot>();
			r.type = type;
			r.hp = r.hp_starting = k.hp;
			r.AI_awaken_dist = 60f; r.AI_approach_aim_rate = 3f; r.AI_approach_max_speed = 10f; r.AI_charger_attack_dist = 12f;
			r.AI_charger_attack_speed = 15f; r.AI_charger_zigzag_dist = 30f; r.AI_circle_speed_avg = 10f; r.AI_max_backoff_dist = 15f;
			r.AI_backoff_speed = -10f; r.AI_pathfind_to_approach_dist = 60f; r.AI_path_rotation_speed = 4f; r.AI_path_move_speed = 30f;
			r.AI_fire_dist = type == EnemyType.MINIBOSS ? 40f : type == EnemyType.DUAL ? 30f : 20f;
			r.AI_refire_time = 5f; r.AI_fire_angle = 30f; r.AI_spawn_dist = 40f; r.AI_fov = 90f;
			r.AI_robot_sniper = type == EnemyType.RECOIL;
			r.AI_robot_zoom = type == EnemyType.RECOIL_RED;
			r.AI_robot_no_move = type == EnemyType.REACTOR;
			r.m_sound_alert = SoundEffect.sfx_33;
			r.m_sound_angry = SoundEffect.sfx_34;
			r.m_sound_death = SoundEffect.sfx_35;
			r.m_sound_death_loop = SoundEffect.sfx_36;
			// One gun sits centred, and two guns sit at ±size/2: Dual (size 1.8) fires from (±0.9,
			// 0, 1.08). Charger and Blades have no guns and get an empty array.
			r.fire_pos = Enumerable.Range(0, k.guns).Select(i => Child(p, "fire_pos_" + i, new Vector3(k.guns == 1 ? 0f : (i - 0.5f) * k.size, 0f, k.size * (type == EnemyType.REACTOR ? 1.5f : 0.6f))).transform).ToArray();
			// The reactor returns early: it spawns drones, up to 3 at a time, and gets no
			// thrusters, headlight or blades.
			if (type == EnemyType.REACTOR)
			{
				r.gen_type = EnemyType.DRONE;
				r.gen_max_children = 3;
				r.AI_refire_time = 6f;
				r.spawn_particle = Fx("fx_robot_spawn", false);
				Piece(p, "core", Vector3.zero, Vector3.one * (k.size * 0.4f), mat);
				Child(p, "_lights", Vector3.zero).AddComponent<Light>().range = 15f;
				return;
			}
			r.thruster_prefab = Simple("fx_robot_thruster", typeof(Light));
			// Two rear thruster points, turned 180° to face backward. The prefab sits at the
			// origin, so setting world rotation here is the same as setting local rotation.
			for (int i = 0; i < 2; i++) Child(p, "fx_thruster_" + i, new Vector3((i - 0.5f) * k.size, 0f, -k.size * 0.6f)).transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			var head = Child(p, "fx_headlight", Vector3.forward * (k.size * 0.55f));
			head.AddComponent<Light>().range = 20f;
			head.AddComponent<LensFlare>();
			// Only the two gunless kinds carry blades, and all of them share one fx_blade_sparks
			// prefab.
			if (type == EnemyType.CHARGER || type == EnemyType.BLADES)
			{
				r.has_blades = true;
				r.m_left_blade_transform = Child(p, "blade_l", new Vector3(-k.size * 0.7f, 0f, k.size * 0.3f)).transform;
				r.m_right_blade_transform = Child(p, "blade_r", new Vector3(k.size * 0.7f, 0f, k.size * 0.3f)).transform;
				r.m_spark_effect_prefab = Get("fx_blade_sparks", fx => { fx.AddComponent<ParticleSystem>(); fx.AddComponent<Light>().intensity = 0f; fx.AddComponent<RotateEffect2>(); });
			}
		})).ToArray();
	}

	static GameObject Get(string name, Action<GameObject> build)
	{
		GameObject p;
		// A destroyed cached object tests false in Unity, so it gets rebuilt under the same name.
		if (s_Prefabs.TryGetValue(name, out p) && p) return p;
		p = s_Prefabs[name] = new GameObject(name);
		// Registered under "Prefabs/" plus the name before build runs.
		EngineHost.RegisterResource("Prefabs/" + name, p);
		build(p);
		return p;
	}

	/// <summary>
	/// Components are added only on the first call for a name; later calls naming other types get
	/// the cached object unchanged.
	/// </summary>
	static GameObject Simple(string name, params Type[] components) { return Get(name, p => { foreach (var c in components) p.AddComponent(c); }); }

	static GameObject Child(GameObject parent, string name, Vector3 localPos)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPos;
		return go;
	}

	// A piece's box mesh sits at its offset in the robot's space (the piece's transform is at the robot's origin).
	static GameObject Piece(GameObject robot, string name, Vector3 center, Vector3 size, Material mat)
	{
		var go = Child(robot, name, Vector3.zero);
		var mesh = new Mesh { name = robot.name + "_" + name };
		// Bits 0, 1 and 2 of i choose the -0.5 or +0.5 side on x, y and z, scaled by size: vertex
		// 5 (binary 101) is center + (0.5, -0.5, 0.5)·size.
		mesh.vertices = Enumerable.Range(0, 8).Select(i => center + Vector3.Scale(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f), size)).ToArray();
		mesh.colors = Enumerable.Repeat(Color.white, 8).ToArray();
		// Twelve triangles, two per box face.
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = mat;
		return go;
	}

	// A short effect that fades its light and removes itself (ExplosionLite); a big one pushes and shakes.
	static GameObject Fx(string name, bool big)
	{
		// Cached by name, so big matters only on the first call for a name; fx_mine_explode is the
		// only name requested as big. Small effects return right after adding ExplosionLite and
		// keep its defaults.
		return Get(name, p =>
		{
			p.AddComponent<ParticleSystem>().startLifetime = 1.5f;
			p.AddComponent<Light>().intensity = 3f;
			var lite = p.AddComponent<ExplosionLite>();
			if (!big) return;
			p.AddComponent<SparkleLight>();
			p.AddComponent<ExplosionSubEmitterScale>().sub_emitters = new[] { Child(p, "_sub_emitter", Vector3.zero).AddComponent<ParticleSystem>() };
			lite.m_exp_radius = 6f;
			lite.m_exp_force = 2f;
			lite.m_camera_shake = CameraShakeType.EXPLODE_SMALL;
			lite.m_cam_shake_intensity = 1f;
		});
	}

	// Doors span one portal face (S x S) in their local x/y plane; their parts are on DOOR_SOLID.
	static GameObject Door(bool animating)
	{
		// Sliding halves are S/2 wide and side by side, centred at x ±S/4; animating halves are
		// S/2 tall, centred at y ±S/4. With S = 20, the left half is 10×20×1 centred at (-5, 0,
		// 0), and m_open_distance is 10, half the width. The two panels are the first children,
		// which DoorClips relies on.
		return Get(animating ? "entity_door_animating" : "entity_door_sliding", p =>
		{
			p.layer = (int)UnityObjectLayers.DOOR_SOLID;
			var parts = new Transform[2];
			for (int i = 0; i < 2; i++)
			{
				var part = Child(p, animating ? "door_panel_" + i : i == 0 ? "door_left" : "door_right", Vector3.zero);
				part.layer = (int)UnityObjectLayers.DOOR_SOLID;
				var box = part.AddComponent<BoxCollider>();
				box.size = animating ? new Vector3(S, S / 2f, 1f) : new Vector3(S / 2f, S, 1f);
				box.center = animating ? new Vector3(0f, (i - 0.5f) * S / 2f, 0f) : new Vector3((i - 0.5f) * S / 2f, 0f, 0f);
				parts[i] = part.transform;
			}
			if (animating)
			{
				var anim = p.AddComponent<Animator>();
				// Each of the three door states lasts 1 s, and DoorClips moves the panels by the
				// state's progress.
				foreach (string state in new[] { DoorAnimating.ANIM_OPEN, DoorAnimating.ANIM_CLOSE, DoorAnimating.ANIM_CLOSE_REV }) anim.stateLengths[state] = 1f;
				p.AddComponent<DoorAnimating>();
				p.AddComponent<DoorClips>();
				return;
			}
			var door = p.AddComponent<DoorSliding>();
			door.door_left = parts[0];
			door.door_right = parts[1];
			door.m_open_distance = S / 2f;
		});
	}

	static GameObject Exit()
	{
		return Get("entity_door_exit", p =>
		{
			p.layer = (int)UnityObjectLayers.DOOR_SOLID;
			// A single S × S slab the size of a cube face, with no moving parts.
			p.AddComponent<BoxCollider>().size = new Vector3(S, S, 1f);
			p.AddComponent<DoorExit>();
		});
	}

	static GameObject LightPrefab()
	{
		return Get("entity_light_spot", p => { p.AddComponent<Light>(); p.AddComponent<LightRotating>(); });
	}

	static GameObject Mine()
	{
		return Get("entity_prop_mine", p =>
		{
			var rb = p.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.mass = 5f;
			rb.drag = 1f;
			rb.angularDrag = 0.5f;
			p.AddComponent<SphereCollider>().radius = 1f;
			// The mine's death effect is the big variant, which pushes and shakes.
			p.AddComponent<DestroyableMine>().m_death_particle = Fx("fx_mine_explode", true);
		});
	}
}

// Stands in for the animating door's clips (the engine stand-in's Animator plays states, not clips): the panels slide
// apart, up and down, as the open clip plays, back as the close clip plays, and apart again from where they were as the
// reversed close plays.
public class DoorClips : MonoBehaviour
{
	/// <summary>
	/// Each frame, progress t clamped to 0–1 sets how open the door is: 1 - t while closing, t
	/// while opening or during the reversed close, and 0 in any other state. Panel 0 moves down and
	/// panel 1 up by S/2 · open. At t = 0.5 while opening, each moves 5; fully open, panel 0's box
	/// spans y -20 to -10, clear of the face.
	/// </summary>
	void Update()
	{
		AnimatorStateInfo info = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		float t = Mathf.Clamp01(info.normalizedTime), open = info.IsName(DoorAnimating.ANIM_CLOSE) ? 1f - t : info.IsName(DoorAnimating.ANIM_OPEN) || info.IsName(DoorAnimating.ANIM_CLOSE_REV) ? t : 0f;
		for (int i = 0; i < 2; i++) transform.GetChild(i).localPosition = Vector3.up * ((i - 0.5f) * LevelScenes.S * open);
	}
}
