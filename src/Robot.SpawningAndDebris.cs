/*
 * Runs challenge-mode robot spawning, readies each robot's visuals for damage, and breaks a dying
 * robot into physics debris. MaybeSpawnRobot leads to SpawnRobot and then SpawnSingleRobot, which
 * picks a spawn segment away from the player and a type from ChooseSpawnType, and may alter the
 * new robot's AI. The static m_spawn_count sets both MaxRobotCount and the red-recoil odds, and
 * InitChallengeMode resets it to zero. PrepareForDamage fills m_total_volume and m_phys_material,
 * which ExplodeProcessChildren later reads for debris size, mass and collider material. The
 * m_explosion_type chosen in StartExploding decides whether debris goes through
 * AssignDebrisPropsInstant or AssignDebrisPropsPierce.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Overload;

public partial class Robot : MonoBehaviour {

	public static void InitializeProjectileTracker(){

		// Allocates the fixed-size tracker and marks every slot as not alive, so later users can
		// treat any slot as free.
		ProjectileList = new ProjectileIndex[MAX_PROJECTILE_LIST];
		for(int k=0; k<MAX_PROJECTILE_LIST; k++){
			ProjectileList[k].alive=false;
		}
	}


	static public void MaybeAwakenRobots(Vector3 impact_pos){
		for(int j = 0; j < GameManager.m_robot_list.Count; j++){
			Robot ro = GameManager.m_robot_list[j];
			if(ro != null){
				Vector3 robot_pos = ro.transform.position;
				
				// Only robots within 10 units of the impact are candidates; each one costs a
				// linecast.
				float dist = (robot_pos - impact_pos).magnitude;
				
				if(dist < 10f){
					
					bool blocked;
					
					int linecast_layers_mask = 147456;
					// Linecast returns true when any collider on the masked layers lies between
					// the impact and the robot, so robots behind such geometry stay unaware.
					blocked = Physics.Linecast(impact_pos, 
					                           robot_pos,
					                           linecast_layers_mask);
					
					if(!blocked){
						ro.recently_hit = true;
						
					}
				}
			}
		}
	}

	// SPAWN ROBOT DEBUG

	public static void TestSpawnRobot(){
	 	// One-shot debug trigger: the flag is cleared at once, so each time it is set spawns
	 	// exactly one robot.
	 	if(Spawn_robot){
			Spawn_robot = false;

			// spawn enemy
			Vector3 pos = new Vector3(8f, 0f, 6f + 2.5f*m_test_spawn_type);
			GameManager.SpawnNewRobotNoParent(pos, m_test_spawn_type);
			++m_test_spawn_type;
			// Cycles through every enemy prefab index and wraps back to 0 after the last one.
			if(m_test_spawn_type >= GameManager.m_enemy_prefab_static.Length) m_test_spawn_type = 0;
		}
	}

	public static void InitChallengeMode() {
		// Restarting the count resets the MaxRobotCount ramp and the ChooseSpawnType red band for
		// the new challenge.
		m_spawn_count = 0;
		Overload.StateManager.m_challenge_mode = true;
		AI_debug_robot_pathfind_force = true;  // so they immediately path towards player (aggressive)
	}

	public static void NotChallengeMode() {
		Overload.StateManager.m_challenge_mode = false;
		AI_debug_robot_pathfind_force = false;
	}

	private static void SpawnRobot() {
		// The returned segment is passed to the second spawn so that both robots avoid using the
		// same spawn point.
		int seg = SpawnSingleRobot(-1);
		int n = GetTotalRobotCount();
		// The challenge maximum keeps the highest live count seen after a first spawn, before any
		// second spawn.
		StateManager.m_challenge_max_robots = Mathf.Max(StateManager.m_challenge_max_robots, n);
		
		// A second robot is added only while the live count is under the current cap, and then
		// only on about half of calls.
		if(n < MaxRobotCount() && UnityEngine.Random.value > 0.5f) {
			print ("Spawning second robot, MaxRobotCount() returns " + MaxRobotCount());
			SpawnSingleRobot(seg);
		}
	}

	private static int MaxRobotCount() {
		
		// The cap rises with the total spawned so far; after 25 spawns at most 4 robots, and from
		// 100 spawns on it is m_robot_count_max.
		if(m_spawn_count < 10) return 2;
		else if(m_spawn_count < 20) return 3;
		else if(m_spawn_count < 30) return 4;
		else if(m_spawn_count < 50) return 5;
		else if(m_spawn_count < 100) return 6;
		else return m_robot_count_max;
	}

	private static int SpawnSingleRobot(int prev_seg) {
		
		int index;
		
		int seg = -1;
		
		Vector3 pos = new Vector3(1f, 1f, 1f);
		
		// The player ship is looked up by name on every spawn, and the spawn distance is measured
		// from its position.
		GameObject player = GameObject.Find("PlayerShip");
		Transform trans = player.GetComponent<Transform>();
		Vector3 player_pos = trans.position;
		int[] m_spawn_segs_to_use;
		// Challenge index 0 uses m_spawn_segs; any other index uses m_spawn_segs2.
		if (Overload.StateManager.m_challenge_index == 0) { m_spawn_segs_to_use = m_spawn_segs;  } else { m_spawn_segs_to_use = m_spawn_segs2; }
		// Up to three tries to find a segment more than 20 units from the player; if all three
		// fail, the last try's position is used anyway.
		for(int i=0; i<3; ++i){
			// The 0.01 offset keeps a roll of 1.0 in range, and the int cast truncates toward
			// zero; with 5 entries, 1.0 gives 4.99, which is index 4, and 0 gives -0.01, which is
			// index 0.
			index = (int) (m_spawn_segs_to_use.Length * UnityEngine.Random.value - 0.01f);
			seg = m_spawn_segs_to_use[index];
			
			if(seg == prev_seg) {
				// A repeat of the previous segment steps to the next table entry, so index 4 of 5
				// wraps to 0.
				index = (index + 1) % m_spawn_segs_to_use.Length;  // 1 more, wrapped to max
				seg = m_spawn_segs_to_use[index];
			}
			
			// Offsets the spawn by a random point on a sphere of radius 0.25 around the segment
			// center, so two robots in one segment do not overlap exactly.
			pos = LevelData.Segments [seg].Center + UnityEngine.Random.onUnitSphere/4;
			if((pos - player_pos).magnitude > 20) {
				break;
			}
		}
		
		int enemy = ChooseSpawnType(); 
		
		// Maps the chosen spawn code to an enemy type: blades to BLADES, recoil to RECOIL, and
		// anything else to RECOIL_RED.
		GameObject go = GameManager.SpawnNewRobotNoParent(pos, (int)(enemy == spawn_blades ? Overload.EnemyType.BLADES : (enemy == spawn_recoil ? Overload.EnemyType.RECOIL : Overload.EnemyType.RECOIL_RED)));

		Robot ro = go.GetComponent<Robot>();
		// Blades keep their default AI, and only the other types get random behaviour tweaks.
		if(enemy != spawn_blades){
			SpawnRobotTweakAI(ro);
		}
		
		// The spawn flash is attached to the new robot's transform, and the spawn counter goes up
		// only after a successful spawn.
		ExplosionManager.CreateExplosionEffectFromResources("spawn_flash1", go.transform);
		++m_spawn_count;
		return seg;
	}

	public static void SpawnRobotTweakAI(Robot ro){
		// One roll splits the outcomes: below 0.2 tries runaway, 0.2 to 0.4 enables backoff, and
		// the other 60% leaves the AI unchanged.
		float p = UnityEngine.Random.value;

		if(p < 0.2f){
			int n = GetRunawayCount();
			int m = GetTotalRobotCount();
			// Runaways are capped below 2 and below half the robot count, using integer division;
			// with 3 robots m/2 is 1, so runaway happens only when none exist yet.
			if(n < 2 && n < m/2) {
				
				ro.ForceRunawayTest();
				
				ro.AI_always_runaway = true;
				
				int[] segs = (StateManager.m_challenge_index == 0) ? m_spawn_segs : m_spawn_segs2;
				// The runaway target is a random spawn segment from the same table the spawner
				// uses, with the same index rounding.
				ro.AI_robot_runaway_segment = 
					segs [(int)(segs.Length * UnityEngine.Random.value - 0.01f)];
			}
		}
		else if(p < 0.4f){
			ro.AI_legal_BACKOFF = true;
			// The mode mask is rebuilt so the new BACKOFF flag takes effect.
			ro.create_AI_mode_mask();
		}
	}

	private static int ChooseSpawnType() {
		
		// The red band widens by 0.1 for every 4 spawns, capped at 3 steps. At 8 spawns n is 2, so
		// p in 0.25 to 0.45 picks red recoil.
		int n = Mathf.Min (3, m_spawn_count/4);
		
		int enemy;
		
		float p = UnityEngine.Random.value;
		// The first quarter of rolls picks blades only while at most one Blades robot exists,
		// otherwise recoil.
		if(p < 0.25f){
			if(GetBladesCount() <= 1)
				enemy = spawn_blades;
			else 
				enemy = spawn_recoil;
		}
		else if(p < 0.25f + n*0.1f){
			// Red recoil is limited to fewer than two alive; at the limit the roll falls back to
			// plain recoil.
			if(GetRedCount() < 2)
				enemy = spawn_recoil_red;
			else 
				enemy = spawn_recoil;
		}
		else{
			// Every roll above the red band, at least 0.55 of them once n reaches 3, spawns plain
			// recoil.
			enemy = spawn_recoil;
		}
		return enemy;
	}
	
	static private void MaybeSpawnRobot(){
		
		// Spawning happens only in challenge mode; elsewhere this call does nothing.
		if(StateManager.m_challenge_mode){
			SpawnRobot();
		}
	}

	private static int GetBladesCount() {
		
		int count = 0;
		for( int i=0; i < GameManager.m_robot_list.Count; i++) {
			
			Robot ro = GameManager.m_robot_list[i];
			if(ro != null) {
				// Blades are counted by the exact instance name Unity gives a clone of that
				// prefab, so a renamed prefab or instance would not be counted.
				if(ro.name == "entity_enemy_Blades(Clone)") {
					++count;
				}
			}
		}
		return count;
	}
	private static int GetRedCount() {
		int count = 0;
		for( int i=0; i < GameManager.m_robot_list.Count; i++) {
			
			Robot ro = GameManager.m_robot_list[i];
			if(ro != null) {
				// Red robots are counted by a case-sensitive "RED" substring in the object name.
				if(ro.name.Contains("RED")) {
					++count;
				}
			}
		}
		return count;
	}
	private static int GetRunawayCount() {
		int count = 0;
		for( int i=0; i < GameManager.m_robot_list.Count; i++) {
			
			Robot ro = GameManager.m_robot_list[i];
			if(ro != null) {
				if(ro.AI_always_runaway) {
					++count;
				}
			}
		}
		return count;
	}
	
	private static int GetTotalRobotCount() {
		int count = 0;
		for(int i=0; i < GameManager.m_robot_list.Count; i++) {
			Robot ro = GameManager.m_robot_list[i];
			if(ro != null) {
				// Null list entries are skipped, so the count covers only robots that still exist.
				count++;
			}
		}
		return count;
	}

	void PrepareForDamage(){
		// The bounding box starts from the first renderer's bounds and grows to enclose every
		// other renderer; with no renderers it stays an empty Bounds.
		m_bounding_box = new Bounds();
		bool min_max_set = false;
		Renderer[] ren_list = c_go.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in ren_list){
			if(!min_max_set){
				m_bounding_box = r.bounds;
				min_max_set = true;
			}
			else{
				m_bounding_box.Encapsulate(r.bounds);
			}
		}
		// Product of the half-extents, one eighth of the box volume; debris pieces compare their
		// own extent product against it to get rel_size.
		m_total_volume = (m_bounding_box.extents.x*m_bounding_box.extents.y*m_bounding_box.extents.z);

		m_phys_material = null;
		MeshCollider mc;
		MeshCollider[] mc_list = c_go.GetComponentsInChildren<MeshCollider>();
		for(int i=0; i<mc_list.Length; ++i){
			mc = mc_list[i];
			// Only the first MeshCollider's physics material is kept, and debris colliders reuse
			// it.
			m_phys_material = mc.material;

			break;
		}

		// copy materials
		foreach(Renderer m_child_rend in c_go.GetComponentsInChildren<Renderer>()){
			// Each distinct material, matched by the first word of its name, is cloned once, so
			// several renderers sharing a material also share one copy.
			foreach(Material mat in m_child_rend.sharedMaterials){
				if(!MaterialInList(mat)){
					Material copy_mat = new Material(mat);
					copy_mat.name += " (List)";
					m_materials.Add(copy_mat);
				}
			}
		}

		// assign copies as originals
		foreach(Renderer m_child_rend in c_go.GetComponentsInChildren<Renderer>()){
			for(int i=0; i<m_child_rend.sharedMaterials.Length; ++i){
				// sharedMaterials returns a copy of the array, so the edited array must be
				// assigned back for the swap to take effect.
				Material[] mats = m_child_rend.sharedMaterials;
				// Renderers are pointed at the per-robot copies, so later glow changes to
				// m_materials affect only this robot and not the shared assets.
				mats[i] = m_materials[GetMaterialIndex(m_child_rend.sharedMaterials[i].name)];
				m_child_rend.sharedMaterials = mats;
			}
		}

		InitializeDamageVerts();

		InitThrustersAndLights();

		c_anim = gameObject.GetComponentInChildren<Animator>();
		if(c_anim != null){
			// Starts the waking state at time 0 with speed 0, which holds the robot on that
			// state's first frame.
			c_anim.Play("waking", -1, 0f);
			c_anim.speed = 0;
		}

		UpdateMaterialGlows(true);
	}
	public void InitThrustersAndLights(){
		foreach(Transform ch in c_go.GetComponentsInChildren<Transform>()){
			if(ch.name.StartsWith("fx_thruster")){
				// Each thruster marker gets a prefab instance that copies its position, rotation
				// and scale and is parented to the marker, so it moves with the robot.
				GameObject thr = GameObject.Instantiate(thruster_prefab);
				thr.transform.position = ch.position;
				thr.transform.rotation = ch.rotation;
				thr.transform.localScale = ch.localScale;
				thr.transform.parent = ch;
				m_thruster_trans.Add(ch);
				// Stores the first Light under the thruster marker, which may be null if it has
				// none.
				m_thruster_light.Add(ch.GetComponentInChildren<Light>());
			}
			else if(ch.name.StartsWith("fx_headlight")){
				m_headlight_light.Add(ch.GetComponent<Light>());
				m_headlight_flare.Add(ch.GetComponentInChildren<LensFlare>());
			}
		}
	}

	public int GetMaterialIndex(string s){
		for(int i=0; i<m_materials.Count; i++){
			// Only the part of the name before the first space is compared, so a " (List)" or "
			// (Instance)" suffix is ignored; the first copy whose name contains it wins, and -1 is
			// returned after an error log.
			s = s.Split(' ')[0];
			if(m_materials[i].name.Contains(s)){
				return i;
			}
		}
		Debug.LogError("Could not find the material to assign in a robot");
		return -1;
	}

	public bool MaterialInList(Material m){
		for(int i=0; i<m_materials.Count; i++){
			// Uses the same first-word substring test as GetMaterialIndex, so a material counts as
			// present when any copy's name contains its first word.
			string s = m.name.Split(' ')[0];
			if(m_materials[i].name.Contains(s)){
				return true;
			}
		}
		return false;
	}

	void ExplodeProcessChildren(Transform root){
		
		foreach(Transform t in root){
			// Recurses before handling the node, so the whole hierarchy is processed from the
			// deepest children up.
			ExplodeProcessChildren(t);
			GameObject go = t.gameObject;
			
			if(go.GetComponent<MeshFilter>() == null){
				
				// Meshless particle objects are handed to ExplosionManager, meshless objects with
				// no collider are hidden, and meshless objects that have a collider are left
				// alone.
				if(go.GetComponent<ParticleSystem>() != null){
					// kill particles
					ExplosionManager.DetachAndKillParticleSystems(go);
				}
				else if(go.GetComponent<Collider>() == null){
					// kill it
					go.SetActive(false);
				}
			}
			else{
				MeshFilter mf = go.GetComponent<MeshFilter>();
				Mesh m = mf.sharedMesh;
				if (m) {
					Vector3 rel_pos = m.bounds.center;
					float v = m.bounds.extents.x*m.bounds.extents.y*m.bounds.extents.z;
					float apprx_size = (m.bounds.extents.x+m.bounds.extents.y+m.bounds.extents.z)/3f;
					// rel_size compares the piece's volume with the whole robot's; a piece with
					// extent product 0.1 in a robot with 0.4 gives sqrt(0.25) = 0.5.
					float rel_size = Mathf.Sqrt(v / m_total_volume);

					// mesh collider
					MeshCollider mc = go.GetComponent<MeshCollider>();
					if(mc == null){
						mc = go.AddComponent<MeshCollider>();
						mc.sharedMesh = m;
						// A generated collider is made convex, because Unity does not simulate
						// non-convex mesh colliders on a non-kinematic Rigidbody.
						mc.convex = true;
					}
					mc.material = m_phys_material;

					// physics
					Rigidbody rb = go.AddComponent<Rigidbody>();
					rb.useGravity = false;
					// Mass is the robot's mass times 0.1 plus rel_size, so a piece with rel_size
					// 0.5 weighs 0.6 times the robot and even tiny pieces keep 10%.
					rb.mass = c_rigidbody.mass * (0.1f + rel_size);
					rb.drag = 0.1f;
					rb.detectCollisions = true;
					rb.inertiaTensor = rb.inertiaTensor * 25f;
					
					// initial velocities
					rb.velocity = rel_pos.normalized * UnityEngine.Random.Range(0.2f, 0.4f); 
					// A second outward push of 0.4 to 0.8 is scaled by distance when the mesh
					// center is under 1 unit away, so pieces near the core move more slowly.
					rb.velocity += (rel_pos.magnitude > 1f ? rel_pos.normalized : rel_pos) * UnityEngine.Random.Range(0.4f, 0.8f); 
					// Pieces keep 60% to 120% of the robot's own velocity, so debris carries the
					// robot's momentum.
					rb.velocity += c_rigidbody.velocity * UnityEngine.Random.Range(0.6f, 1.2f); 
					
					Vector3 ang_vel = rel_pos.normalized;
					ang_vel.y *= UnityEngine.Random.Range(-0.3f, 0.3f);
					ang_vel.x *= UnityEngine.Random.Range(-1.0f, 1.0f);
					ang_vel.z *= UnityEngine.Random.Range(-1.0f, 1.0f);
					ang_vel += UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0f, 0.3f);
					// Dividing by sqrt(rel_size) spins smaller pieces faster; a rel_size of 0.25
					// doubles the angular velocity.
					rb.angularVelocity = ang_vel/Mathf.Sqrt(rel_size);

					
					go.layer = (int)UnityObjectLayers.DEBRIS;

					switch(m_explosion_type){
					default:
						// Styles other than FIREY and SPARKY mix the two debris styles, with
						// Instant used on 35% of pieces.
						if(RUtility.RandomBool(0.35f)){
							AssignDebrisPropsInstant(go, rel_size, apprx_size, rb);
						}
						else{
							AssignDebrisPropsPierce(go, rel_size, apprx_size, rb);
						}
						break;
					case ExplosionType.FIREY:
						AssignDebrisPropsInstant(go, rel_size, apprx_size, rb);
						break;
					case ExplosionType.SPARKY:
						AssignDebrisPropsPierce(go, rel_size, apprx_size, rb);
						break;
					}
					
					// Pieces are only collected here, because changing parents while enumerating
					// root's children would disturb the loop.
					children_to_detach.Add(t);

				}
				else{
					go.SetActive(false);
				}
			}
		}
	}

	public void AssignDebrisPropsPierce(GameObject go, float rel_size, float apprx_size, Rigidbody rb){
		DebrisType dt = DebrisType.INSTANT_DISAPPEAR;
		

		
		// Bigger pieces roll higher; with rel_size 0.5 at ×0.6 and apprx_size 0.2 at ×1.2, the
		// value is 0.3 + 0.24 = 0.54, which falls in the third band.
		float rnd_shrapnel = rel_size*UnityEngine.Random.Range(0.5f,0.7f) + apprx_size*UnityEngine.Random.Range(1.0f,1.5f);
		int rnd_type = UnityEngine.Random.Range(0, 4);
		// Below 0.25, pieces vanish, persist, shatter or shrink in smoke, each with a 1-in-4
		// chance from rnd_type.
		if(rnd_shrapnel < 0.25f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.INSTANT_DISAPPEAR;
				break;
			case 1:
				dt = DebrisType.NEVERDIE;
				break;
			case 2:
				dt = DebrisType.INSTANT_SHATTER;
				break;
			case 3:
				dt = DebrisType.SMOKE_SHRINK;
				break;
			}
		}
		else if(rnd_shrapnel < 0.45f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.INSTANT_DISAPPEAR;
				break;
			case 1:
				dt = DebrisType.SMOKE_SHATTER;
				break;
			case 2:
				dt = DebrisType.NEVERDIE;
				break;
			case 3:
				dt = DebrisType.NOTHING_SHRINK;
				break;
			}
		}
		else if(rnd_shrapnel < 0.7f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.FIRE_EXPLODE;
				break;
			case 1:
				dt = DebrisType.SPARK_EXPLODE_MINOR;
				break;
			case 2:
				dt = DebrisType.SMOKEFIRE_EXPLODE2;
				break;
			case 3:
				dt = DebrisType.SMOKE_SHATTER;
				break;
			}
		}
		else{
			// Large pieces in this style always blow up almost at once.
			dt = DebrisType.INSTANT_EXPLODE;
		}
		
		AssignDebrisProps(dt, go, apprx_size, rel_size, rb);
		
		// Halving runs after AssignDebrisProps, so it also scales any velocity boost that type
		// applied.
		rb.velocity *= 0.5f;
		rb.angularVelocity *= 0.5f;
	}

	public void AssignDebrisPropsInstant(GameObject go, float rel_size, float apprx_size, Rigidbody rb){
		DebrisType dt = DebrisType.INSTANT_DISAPPEAR;
		
		// Uses the same size roll and bands as the pierce variant, but the 0.25 to 0.45 band can
		// give FIRE_SHATTER, and the top band gives larger explosions.
		float rnd_shrapnel = rel_size*UnityEngine.Random.Range(0.5f,0.7f) + apprx_size*UnityEngine.Random.Range(1.0f,1.5f);
		int rnd_type = UnityEngine.Random.Range(0, 4);
		if(rnd_shrapnel < 0.25f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.INSTANT_DISAPPEAR;
				break;
			case 1:
				dt = DebrisType.NEVERDIE;
				break;
			case 2:
				dt = DebrisType.INSTANT_SHATTER;
				break;
			case 3:
				dt = DebrisType.SMOKE_SHRINK;
				break;
			}
		}
		else if(rnd_shrapnel < 0.45f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.INSTANT_DISAPPEAR;
				break;
			case 1:
				dt = DebrisType.SMOKE_SHATTER;
				break;
			case 2:
				dt = DebrisType.NEVERDIE;
				break;
			case 3:
				dt = DebrisType.FIRE_SHATTER;
				break;
			}
		}
		else if(rnd_shrapnel < 0.7f){
			switch(rnd_type){
			case 0:
				dt = DebrisType.FIRE_EXPLODE;
				break;
			case 1:
				dt = DebrisType.SPARK_EXPLODE_MINOR;
				break;
			case 2:
				dt = DebrisType.SMOKEFIRE_EXPLODE2;
				break;
			case 3:
				dt = DebrisType.SMOKE_SHATTER;
				break;
			}
		}
		else{
			switch(rnd_type){
			case 0:
				dt = DebrisType.SPARK_EXPLODE;
				break;
			case 1:
			case 2:
				// rnd_type values 1 and 2 both land here, so SMOKEFIRE_EXPLODE comes up twice as
				// often as the other top-band types.
				dt = DebrisType.SMOKEFIRE_EXPLODE;
				break;
			case 3:
				dt = DebrisType.QUICK_EXPLODE;
				break;
			}
		}
		
		AssignDebrisProps(dt, go, apprx_size, rel_size, rb);
	}

	public void AssignDebrisProps(DebrisType dt, GameObject go, float apprx_size, float rel_size, Rigidbody rb){
		RobotDebris rd = go.AddComponent<RobotDebris>();
		// With apprx_size 0.2 the scale is 0.15 + 0.5 + 0.04 = 0.69, the emit value is (0.69 + 1)
		// / 2 = 0.845, and the speed is (0.69 + 0.845) / 2 ≈ 0.77.
		rd.m_part_scale = ParticleScale(apprx_size);
		rd.m_part_emit = (rd.m_part_scale + 1)*0.5f;
		rd.m_part_speed = (rd.m_part_scale + rd.m_part_emit)*0.5f;
		switch(dt){
		default:
			Debug.Log("WARNING: You created a debris element with no effect");
			break;
		case Robot.DebrisType.INSTANT_DISAPPEAR:
			// The RobotDebris component is destroyed along with the object, so nothing from this
			// piece lives on.
			Destroy(rd);
			Destroy(go);
			break;
		case Robot.DebrisType.INSTANT_SHATTER:
			go.tag = "Exploder";
			// The piece is tagged for shattering and adds 2 to 10 to shatter_count, depending on
			// size; its RobotDebris component is then removed.
			shatter_count += Mathf.Clamp((int) (apprx_size * UnityEngine.Random.Range(5f, 10f)), 2, 10);
			Destroy(rd);
			break;
		case Robot.DebrisType.INSTANT_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.NONE;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_NORMAL;
			rd.m_lifetime = UnityEngine.Random.Range(0.03f, 0.12f);
			// Debris hit points scale with the robot's starting hp and the piece's relative size.
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		case Robot.DebrisType.FIRE_SHATTER:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.FIRE;
			rd.m_death_effect = RobotDebris.DeathEffect.SHATTER;
			rd.m_lifetime = UnityEngine.Random.Range(1.0f, 3.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		case Robot.DebrisType.FIRE_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.FIRE;
			if(RUtility.RandomBool(0.5f)){
				rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MINOR;
			}
			else{
				rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_NORMAL;
			}
			if(RUtility.RandomBool(0.5f)){
				rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			}
			rd.m_lifetime = UnityEngine.Random.Range(2.0f, 5.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		case Robot.DebrisType.SMOKEFIRE_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.FIRE_SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MAJOR;
			rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			rd.m_lifetime = UnityEngine.Random.Range(1.0f, 4.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			// Small pieces speed up more: apprx_size 1 gives ×2, 3 gives ×1.33, and 4 or larger
			// gives no boost.
			rb.velocity *= Mathf.Clamp(4.0f / apprx_size, 1f, 2f);
			break;
		case Robot.DebrisType.SMOKEFIRE_EXPLODE2:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.FIRE_SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_NORMAL;
			if(RUtility.RandomBool(0.5f)){
				rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			}
			rd.m_lifetime = UnityEngine.Random.Range(2.0f, 5.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			// Same scaling as SMOKEFIRE_EXPLODE, except large pieces can slow to ×0.75 once
			// apprx_size reaches 5.33.
			rb.velocity *= Mathf.Clamp(4.0f / apprx_size, 0.75f, 2f);
			break;
		case Robot.DebrisType.QUICK_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.FIRE_SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MAJOR;
			rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			rd.m_lifetime = UnityEngine.Random.Range(0.2f, 0.5f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			rb.velocity *= 1.5f;
			break;
		case Robot.DebrisType.NEVERDIE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.NONE;
			rd.m_death_effect = RobotDebris.DeathEffect.NEVER_DIE;
			rd.m_hp = hp_starting*0.5f*rel_size;
			// Lives 30 to 90 seconds with half the robot's starting hp per unit of rel_size.
			rd.m_lifetime = UnityEngine.Random.Range(30.0f, 90.0f);
			break;
		case Robot.DebrisType.NOTHING_SHRINK:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.NONE;
			rd.m_death_effect = RobotDebris.DeathEffect.SHRINK;
			rd.m_lifetime = UnityEngine.Random.Range(3.0f, 5.0f);
			rd.m_hp = hp_starting*0.35f*rel_size;
			break;
		case Robot.DebrisType.SMOKE_SHRINK:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.SHRINK;
			rd.m_lifetime = UnityEngine.Random.Range(2.0f, 4.0f);
			rd.m_hp = hp_starting*0.35f*rel_size;
			break;
		case Robot.DebrisType.SMOKE_SHATTER:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.SHATTER;
			rd.m_lifetime = UnityEngine.Random.Range(3.0f, 5.0f);
			rd.m_hp = hp_starting*0.35f*rel_size;
			break;
		case Robot.DebrisType.SMOKE_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.SMOKE;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MINOR;
			rd.m_lifetime = UnityEngine.Random.Range(1.0f, 4.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		case Robot.DebrisType.SPARK_EXPLODE_MINOR:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.SPARK;
			if(RUtility.RandomBool(0.5f)){
				rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MINOR;
			}
			else{
				rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_NORMAL;
			}
			if(RUtility.RandomBool(0.5f)){
				rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			}
			rd.m_lifetime = UnityEngine.Random.Range(2.0f, 5.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		case Robot.DebrisType.SPARK_EXPLODE:
			rd.m_birth_effect = RobotDebris.BirthEffect.NONE;
			rd.m_trail_effect = RobotDebris.TrailEffect.SPARK;
			rd.m_death_effect = RobotDebris.DeathEffect.EXPLODE_MAJOR;
			rd.m_scorch_effect = RobotDebris.ScorchEffect.SCORCH1;
			rd.m_lifetime = UnityEngine.Random.Range(1.0f, 4.0f);
			rd.m_hp = hp_starting*0.25f*rel_size;
			break;
		}
	}

	public float ParticleScale(float sz){
		// The squared term is capped at 0.25, so beyond size 0.5 the scale grows only linearly at
		// 0.75 per unit.
		return sz*0.75f + 0.5f + Mathf.Clamp(sz*sz, 0f, 0.25f);
	}

	public void KillThrusters(){
		for(int i=0; i<m_thruster_trans.Count; i++){
			Destroy(m_thruster_trans[i].gameObject);
			// Destroy takes effect at the end of the frame, so the children are still reachable
			// here after their parent is queued for destruction.
			foreach(Transform ch in m_thruster_trans[i].gameObject.GetComponentsInChildren<Transform>()){
				Destroy(ch.gameObject);
			}
		}
	}
	
	void StartExploding(){
		m_is_dying = true;
		KillThrusters();
		if(gen_parent){
			// The parent's child count is decremented without going below zero.
			gen_parent.gen_children = Mathf.Max(0, gen_parent.gen_children - 1);
		}
		
		// Odds out of 8: FIREY 2, SPARKY 1, SPIN 2, STAGED 2, DRIFT 1.
		int rnd_type = UnityEngine.Random.Range(0, 8);
		switch(rnd_type){
		case 0:
		case 1:
			m_explosion_type = ExplosionType.FIREY;
			break;
		case 2:
			m_explosion_type = ExplosionType.SPARKY;
			break;
		case 3:
		case 4:
			m_explosion_type = ExplosionType.SPIN;
			break;
		case 5:
		case 6:
			m_explosion_type = ExplosionType.STAGED;
			break;
		case 7:
			m_explosion_type = ExplosionType.DRIFT;
			break;
		}
		
		// no two explode the same way
		if(m_explosion_type == m_last_explosion_type){
			// A repeat of the previous style moves to the next enum value, wrapping modulo 5.
			m_explosion_type = (ExplosionType)((((int)(m_explosion_type)) + 1) % 5);
		}
		m_last_explosion_type = m_explosion_type;
		
		// Reactors always use the REACTOR style and explode later, and they are not counted as
		// challenge kills.
		if(type == Overload.EnemyType.REACTOR){
			m_explosion_type = ExplosionType.REACTOR;
			ExplodeLater();
		}
		else{
			StateManager.m_challenge_robots_destroyed++;
		}
		
		// FIREY and SPARKY play their death sounds and break apart immediately; DRIFT, SPIN and
		// STAGED defer the break-up to ExplodeLater.
		switch(m_explosion_type){
		case ExplosionType.FIREY:
			GameManager.m_audio_layer.PlayCuePos((int)m_sound_death_loop, c_transform.position, 1.0f, UnityEngine.Random.Range(-0.3f,-0.1f));
			GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, 0.8f, UnityEngine.Random.Range(-0.1f,0.1f));
			ExplodeNow();
			break;
		case ExplosionType.SPARKY:
			GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, 1.0f, UnityEngine.Random.Range(-0.4f,-0.3f));
			GameManager.m_audio_layer.PlayCuePos((int)m_sound_death, c_transform.position, 0.7f, UnityEngine.Random.Range(0.1f,0.3f));
			ExplodeNow();
			break;
		case ExplosionType.DRIFT:
			ExplodeLater();
			break;
		case ExplosionType.SPIN:
			ExplodeLater();
			break;
		case ExplosionType.STAGED:
			ExplodeLater();
			break;
		}
	}
}
