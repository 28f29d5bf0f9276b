// The game's scenes as the engine's scene files would hold them: the start-up objects of each scene, the
// GameManager prefab with its inspector data, and the resources the code loads by name (blank placeholders).
using System.Linq;
using Overload;
using UnityEngine;

/// <summary>
/// Register must run once before any scene loads. It registers the sounds, the effects and the
/// GameManager prefab, and it fills s_GameManager, which every scene callback then hands to its
/// GameManagerShell.
/// </summary>
public static class GameScenes
{
	/// <summary>
	/// The position in this array is the scene index passed to BuildScene and LevelScenes.Build.
	/// Index 0 (MainMenu) gets no level, and 1 to 5 pick the matching rows of LevelScenes.Dims.
	/// </summary>
	public static readonly string[] SceneNames = { "MainMenu", "Practice", "Reactor1", "Reactor2", "Caverns", "Foundry" };
	/// <summary>
	/// The one GameManager prefab, built in Register and shared by every scene's shell rather than
	/// rebuilt on each load.
	/// </summary>
	static GameObject s_GameManager;

	public static void Register()
	{
		// The loop starts at enum value 1 and stops before NUM_SOUNDEFFECTS, so neither of those
		// gets a clip; Proj uses NUM_SOUNDEFFECTS as its no-sound value. Each clip is 22050 mono
		// samples at 44100 Hz, half a second, and is registered as "SoundFX/" plus the lower-case
		// enum name.
		for (int i = 1; i < (int)SoundEffect.NUM_SOUNDEFFECTS; i++)
		{
			string name = ((SoundEffect)i).ToString().ToLower();
			EngineHost.RegisterResource("SoundFX/" + name, AudioClip.Create(name, 22050, 1, 44100, false));
		}
		// Gathers every name the ExplosionManager lists hold, plus fixed names the code loads
		// directly; a name may appear in more than one list.
		var effects = ExplosionManager.debris_trail_fire.Concat(ExplosionManager.debris_trail_fire_smoke).Concat(ExplosionManager.debris_trail_fire_smoke_large)
			.Concat(ExplosionManager.debris_trail_smoke).Concat(ExplosionManager.debris_trail_spark).Concat(ExplosionManager.exp_core).Concat(ExplosionManager.exp_simple)
			.Concat(ExplosionManager.exp_minor).Concat(ExplosionManager.exp_trails_fire).Concat(ExplosionManager.exp_trails_fire_large).Concat(ExplosionManager.exp_trails_spark)
			.Concat(ExplosionManager.exp_trails_turbulent)
			.Concat(new[] { "exp_sparks1", "exp_sparks_minor1", "exp_streaks1", "exp_streaks_major1", "exp_streaks_large", "exp_flash1", "spawn_flash1", "blade_sparks_hit1" });
		// Distinct gives each name exactly one prefab, so a name shared by two lists is built and
		// registered only once.
		foreach (string name in effects.Distinct()) Effect(name);
		// The glowing shell gets its renderer while it is still inactive; Asset then registers it
		// under the same name and switches it on.
		var overlay = Prefab("shell_glowing1");
		overlay.AddComponent<MeshFilter>();
		overlay.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("FX/Glow")) { name = "shell_glowing" };
		Asset("shell_glowing1", overlay);

		// The project's layer collision matrix: each of these layers meets only the layers listed with it.
		int[][] meets = {
			new[] { (int)UnityObjectLayers.PLAYER_PROJ, 0, (int)UnityObjectLayers.ENEMIES, (int)UnityObjectLayers.LEVEL, (int)UnityObjectLayers.DOOR_SOLID, (int)UnityObjectLayers.DOOR_TRANSPARENT },
			new[] { (int)UnityObjectLayers.ENEMY_PROJ, 0, (int)UnityObjectLayers.PLAYER, (int)UnityObjectLayers.LEVEL, (int)UnityObjectLayers.DOOR_SOLID, (int)UnityObjectLayers.DOOR_TRANSPARENT },
			new[] { (int)UnityObjectLayers.PLAYER_PROJ_COL, 0, (int)UnityObjectLayers.LEVEL, (int)UnityObjectLayers.DOOR_SOLID, (int)UnityObjectLayers.DOOR_TRANSPARENT },
			new[] { (int)UnityObjectLayers.ITEMS, 0, (int)UnityObjectLayers.PLAYER, (int)UnityObjectLayers.LEVEL, (int)UnityObjectLayers.DOOR_SOLID, (int)UnityObjectLayers.ITEM_LEVEL },
			new[] { (int)UnityObjectLayers.PLAYER_TRIGGER, (int)UnityObjectLayers.BUILTIN_2 },
			new[] { (int)UnityObjectLayers.PLAYER_LEVEL, (int)UnityObjectLayers.PLAYER },
			new[] { (int)UnityObjectLayers.ENEMY_LEVEL, (int)UnityObjectLayers.ENEMIES },
			new[] { (int)UnityObjectLayers.ITEM_LEVEL, (int)UnityObjectLayers.ITEMS },
		};
		// In each row, m[0] is the layer and the rest are the layers it keeps; every other layer
		// of the 32 is ignored. The call is symmetric, so a pair of two listed layers survives
		// only if both rows name each other, as ITEMS and ITEM_LEVEL do. Example: the
		// PLAYER_TRIGGER row keeps only BUILTIN_2, so it ignores even itself and layer 0.
		foreach (var m in meets)
			for (int l = 0; l < 32; l++)
				if (!m.Skip(1).Contains(l)) Physics.IgnoreLayerCollision(m[0], l);

		// Must follow the effect registration above, because BuildGameManager loads
		// exp_sparks_minor1 and the other death effects by name.
		s_GameManager = BuildGameManager();
		for (int i = 0; i < SceneNames.Length; i++)
		{
			// A copy made on each pass: the lambda captures this variable. Capturing i instead
			// would make every callback see its final value, 6.
			int scene = i;
			EngineHost.RegisterScene(SceneNames[i], () => BuildScene(scene));
		}
	}

	/// <summary>
	/// Runs each time a scene loads and creates a fresh shell and ship that point at the shared
	/// prefab. The ship is built before the level because LevelScenes.Build finds it by name to
	/// move it onto the start cell; the menu (index 0) gets no level.
	/// </summary>
	static void BuildScene(int index)
	{
		new GameObject("GameManagerShell").AddComponent<GameManagerShell>().m_game_manager = s_GameManager;
		BuildPlayerShip();
		if (index > 0) LevelScenes.Build(index);
	}

	// A prefab is built inactive (no Awake), then registered as an asset and switched back on.
	static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		// Callers finish the object through Asset, which switches it on; until then, components
		// added to it stay asleep.
		go.SetActive(false);
		return go;
	}

	static GameObject Asset(string path, GameObject go)
	{
		// Registered while still inactive, so the object becomes active only once its setup is
		// complete; the same object is returned so calls can be chained.
		EngineHost.RegisterResource(path, go);
		go.SetActive(true);
		return go;
	}

	static GameObject Child(GameObject parent, string name, Vector3 pos)
	{
		var go = new GameObject(name);
		// Passing false keeps the local transform, so pos is taken relative to the parent.
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = pos;
		return go;
	}

	// Effects self-destruct through ExplosionLite (the big ones push and shake); trails live with what carries them.
	static GameObject Effect(string name)
	{
		var go = Prefab(name);
		go.AddComponent<ParticleSystem>();
		// Names starting with debris_trail get a particle system only, with no light and no
		// ExplosionLite.
		if (!name.StartsWith("debris_trail"))
		{
			go.AddComponent<Light>().intensity = 2f;
			var lite = go.AddComponent<ExplosionLite>();
			// These are prefix matches, so every exp_core and exp_simple variant gets these
			// settings; all other effects keep ExplosionLite's defaults.
			if (name.StartsWith("exp_core")) { lite.m_exp_radius = 8f; lite.m_exp_force = 3f; lite.m_camera_shake = CameraShakeType.EXPLODE_MEDIUM; lite.m_cam_shake_intensity = 1f; }
			else if (name.StartsWith("exp_simple")) { lite.m_exp_radius = 5f; lite.m_exp_force = 1.5f; lite.m_camera_shake = CameraShakeType.EXPLODE_SMALL; lite.m_cam_shake_intensity = 1f; }
		}
		return Asset(name, go);
	}

	/// <summary>
	/// Builds the GameManager prefab inactive, fills its UI, projectile, enemy and item fields,
	/// registers the projectile, enemy and item prefabs, and activates it last through Asset.
	/// </summary>
	static GameObject BuildGameManager()
	{
		var go = Prefab("GameManager");
		var gm = go.AddComponent<GameManager>();
		var audio = go.AddComponent<UnityAudioLayer>();
		// Each track is 44100 × 120 stereo samples at 44100 Hz, two minutes long, created with
		// streaming on.
		audio.m_music_clips = new[] { AudioClip.Create("music_gameplay", 44100 * 120, 2, 44100, true), AudioClip.Create("music_menu", 44100 * 120, 2, 44100, true) };

		// The UI sits far from the level so its collider never meets anything there.
		var ui = new Vector3(0f, 10000f, 0f);
		// A camera faces +z by default, so placed 100 units back along -z it looks straight at the
		// UI point.
		var cam = Child(go, "UICamera", ui + new Vector3(0f, 0f, -100f));
		gm.m_ui_camera = cam.AddComponent<Camera>();
		var box = Child(go, "UIBox", ui);
		box.layer = (int)UnityObjectLayers.BUILTIN_5;
		gm.m_ui_box = box.AddComponent<BoxCollider>();
		// The box is 1280 by 720 and one unit deep, on layer BUILTIN_5 like the render layers
		// below.
		gm.m_ui_box.size = new Vector3(1280f, 720f, 1f);
		gm.m_ui_render_layer = new GameObject[(int)UIRenderLayer.NUM];
		for (int i = 0; i < gm.m_ui_render_layer.Length; i++)
		{
			// Layer i sits i units nearer the camera, so higher layers are drawn in front: layer 0
			// is 100 units from the camera and layer 2 is 98.
			var layer = gm.m_ui_render_layer[i] = Child(go, "UIRenderLayer" + (UIRenderLayer)i, ui + new Vector3(0f, 0f, -i));
			layer.layer = (int)UnityObjectLayers.BUILTIN_5;
			layer.AddComponent<UnityRenderLayer>();
			layer.AddComponent<MeshFilter>();
			var mat = new Material(Shader.Find("UI/Layer")) { name = "ui_" + (UIRenderLayer)i };
			// Only the BASE layer's material gets a texture, the 16×16 ui_atlas0.
			if (i == (int)UIRenderLayer.BASE) mat.mainTexture = new Texture2D(16, 16) { name = "ui_atlas0" };
			layer.AddComponent<MeshRenderer>().sharedMaterial = mat;
		}
		// One 16×9 texture per BackgroundImages value, in enum order, named bg_ plus the
		// lower-case name.
		gm.m_ui_bg_texture = Enumerable.Range(0, (int)BackgroundImages.NUM).Select(i => (Texture)new Texture2D(16, 9) { name = "bg_" + ((BackgroundImages)i).ToString().ToLower() }).ToArray();

		// Both arrays are indexed by ProjType, and each Proj call below fills its own slot.
		gm.m_proj_prefab = new GameObject[(int)ProjType.NUM];
		gm.m_proj_max_alive = new int[(int)ProjType.NUM];
		// Loaded by the names Effect registered earlier in Register.
		var hit = (GameObject)Resources.Load("exp_minor1");
		var hitDamage = (GameObject)Resources.Load("exp_sparks_minor1");
		var blast = (GameObject)Resources.Load("exp_simple1");
		var bigBlast = (GameObject)Resources.Load("exp_core1");
		// type, max alive, damage, speed min, max, lifetime min, max, acceleration, homing strength; then the death effect
		Proj(gm, ProjType.IMPULSE, 40, 12f, 55f, -1f, 1.5f, -1f, 0f, 0f, hit, hitDamage);
		Proj(gm, ProjType.REFLEX, 30, 7f, 40f, -1f, 3f, -1f, 0f, 0f, hit, hitDamage);
		Proj(gm, ProjType.FLAK_CANNON, 60, 4f, 45f, 55f, 0.4f, 0.6f, 0f, 0f, hit, hitDamage);
		Proj(gm, ProjType.DRILLER, 20, 18f, 80f, -1f, 1.2f, -1f, 0f, 0f, hit, hitDamage);
		Proj(gm, ProjType.VORTEX, 45, 6f, 50f, -1f, 1f, -1f, 0f, 0f, hit, hitDamage);
		// Kept so the thunderbolt can be given its extra children below; blast serves as both of
		// its death effects.
		var thunder = Proj(gm, ProjType.THUNDERBOLT, 10, 20f, 35f, -1f, 2f, -1f, 0f, 0f, blast, blast);
		Proj(gm, ProjType.FALCON, 10, 50f, 30f, -1f, 4f, -1f, 20f, 0f, bigBlast, bigBlast);
		Proj(gm, ProjType.CHARGES, 10, 5f, 20f, -1f, 6f, -1f, 0f, 0f, blast, blast);
		Proj(gm, ProjType.HUNTER, 12, 35f, 20f, -1f, 5f, -1f, 15f, 0.5f, bigBlast, bigBlast);
		Proj(gm, ProjType.CREEPER, 30, 20f, 12f, -1f, 6f, -1f, 0f, 8f, blast, blast);
		Proj(gm, ProjType.SMART_MAYBE, 10, 25f, 25f, -1f, 4f, -1f, 0f, 3f, blast, blast);
		Proj(gm, ProjType.DETONATOR, 2, 60f, 15f, -1f, 20f, -1f, 0f, 0f, bigBlast, bigBlast);
		Proj(gm, ProjType.FLAK_MINI, 60, 8f, 35f, 45f, 0.5f, 0.8f, 0f, 0f, hit, hitDamage);
		// Melee has no plain death effect, only the one used on damage.
		Proj(gm, ProjType.MELEE, 2, 30f, 0f, -1f, 0.1f, -1f, 0f, 0f, null, hitDamage);
		Proj(gm, ProjType.ENEMY_CORE1, 40, 8f, 25f, -1f, 4f, -1f, 0f, 0f, hit, hitDamage);
		Proj(gm, ProjType.ENEMY_MISSILE1, 10, 20f, 18f, -1f, 5f, -1f, 10f, 0f, blast, blast);
		Proj(gm, ProjType.CORE3, 40, 12f, 30f, -1f, 4f, -1f, 0f, 0f, hit, hitDamage);
		// The flare has no death effects at all and carries a light of range 8.
		var flare = Proj(gm, ProjType.FLARE, 6, 1f, 15f, -1f, 8f, -1f, 0f, 0f, null, null);
		flare.AddComponent<Light>().range = 8f;
		// The thunderbolt's body meets only walls; its trigger passes through robots, hurting each once.
		thunder.layer = (int)UnityObjectLayers.PLAYER_PROJ_COL;
		Child(thunder, "_particles", Vector3.zero).AddComponent<ParticleSystem>();
		var sensor = Child(thunder, "_trigger", Vector3.zero);
		// In the matrix, PLAYER_PROJ also keeps ENEMIES, so this 0.5-radius trigger is what
		// touches robots. The body on PLAYER_PROJ_COL keeps only layer 0, LEVEL and the doors.
		sensor.layer = (int)UnityObjectLayers.PLAYER_PROJ;
		var trigger = sensor.AddComponent<SphereCollider>();
		trigger.radius = 0.5f;
		trigger.isTrigger = true;
		// Runs after the thunderbolt's children are in place. Each prefab is registered as
		// "Prefabs/" plus its name, for example "Prefabs/proj_flak_cannon", and then switched on.
		foreach (var p in gm.m_proj_prefab) Asset("Prefabs/" + p.name, p);

		gm.m_enemy_prefab = LevelScenes.EnemyPrefabs();
		// In the order the robots' drops read them: shield, energy, then the five that runaways drop.
		var items = LevelScenes.ItemPrefabs();
		// items is indexed by ItemType, so each listed type picks its own prefab.
		gm.m_item_prefab = new[] { ItemType.POWERUP_SHIELD, ItemType.POWERUP_ENERGY, ItemType.POWERUP_AMMO, ItemType.MISSILE_FALCON,
			ItemType.MISSILE_HUNTER, ItemType.MISSILE_CREEPER, ItemType.MISSILE_DEVASTATOR }.Select(t => items[(int)t]).ToArray();
		// Null entries are skipped; each prefab is registered under "Prefabs/" plus its name.
		foreach (var p in gm.m_enemy_prefab.Concat(items).Where(p => p != null)) EngineHost.RegisterResource("Prefabs/" + p.name, p);
		// Item prefabs LevelObjectInitializer loads by name for robot drops (entity_item_key_generic, ...).
		foreach (var drop in new[] { ItemType.KEY_GENERIC, ItemType.POWERUP_SHIELD, ItemType.WEAPON_DRILLER })
			if (Resources.Load("entity_item_" + drop.ToString().ToLower()) == null && items.ElementAtOrDefault((int)drop) != null)
				EngineHost.RegisterResource("entity_item_" + drop.ToString().ToLower(), items[(int)drop]);
		// Activated last, so components on it wake only once every field above is set.
		return Asset("Prefabs/GameManager", go);
	}

	static GameObject Proj(GameManager gm, ProjType type, int maxAlive, float damage, float speed, float speedMax, float life, float lifeMax, float accel, float homing, GameObject death, GameObject deathDamage)
	{
		// The name comes from the type: ProjType.FLAK_CANNON gives proj_flak_cannon. A type passed
		// twice would overwrite its slot.
		var go = gm.m_proj_prefab[(int)type] = Prefab("proj_" + type.ToString().ToLower());
		gm.m_proj_max_alive[(int)type] = maxAlive;
		// Exactly these three types count as enemy shots. They go on ENEMY_PROJ, which meets
		// PLAYER rather than ENEMIES, and like FLAK_MINI they get m_player_vel_inherit 0.
		bool enemy = type == ProjType.ENEMY_CORE1 || type == ProjType.ENEMY_MISSILE1 || type == ProjType.CORE3;
		go.layer = (int)(enemy ? UnityObjectLayers.ENEMY_PROJ : UnityObjectLayers.PLAYER_PROJ);
		var rb = go.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.mass = 0.1f;
		go.AddComponent<SphereCollider>().radius = 0.15f;
		Child(go, "_mesh", Vector3.zero).AddComponent<MeshFilter>();
		var p = go.AddComponent<Projectile>();
		p.m_damage = damage;
		p.m_init_speed_min = speed;
		p.m_init_speed_max = speedMax;
		p.m_lifetime_min = life;
		p.m_lifetime_max = lifeMax;
		p.m_acceleration = accel;
		p.m_homing_strength = homing;
		p.m_homing_max_dist = 30f;
		// Direction tracking is on only where homing is set: HUNTER 0.5, CREEPER 8 and SMART_MAYBE
		// 3.
		p.m_track_direction = homing > 0f;
		// Push scales with damage: IMPULSE's 12 gives 0.6, and DETONATOR's 60 gives 3.
		p.m_push_force = damage / 20f;
		p.m_push_torque = damage / 20f;
		p.m_player_vel_inherit = enemy || type == ProjType.FLAK_MINI ? 0f : 1f;
		p.m_death_particle = death;
		p.m_death_damage_particle = deathDamage;
		// Damage of 20 or more gives XPL_XPLODE (THUNDERBOLT, 20), damage from 4 up to 20 gives
		// XPL_SMALL_HIT (FLAK_CANNON, 4), and below 4 gives NUM_SOUNDEFFECTS, which has no
		// registered clip (FLARE, 1).
		p.m_death_sound_effect = damage >= 20f ? SoundEffect.XPL_XPLODE : damage >= 4f ? SoundEffect.XPL_SMALL_HIT : SoundEffect.NUM_SOUNDEFFECTS;
		return go;
	}

	/// <summary>
	/// Built inactive and switched on only at the end, so the PlayerShip component wakes with its
	/// transforms and lights already assigned.
	/// </summary>
	public static GameObject BuildPlayerShip()
	{
		var go = new GameObject("PlayerShip");
		go.SetActive(false);
		go.layer = (int)UnityObjectLayers.PLAYER;
		var rb = go.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.drag = 2f;
		rb.angularDrag = 6f;
		rb.inertiaTensor = Vector3.one * 0.7f;   // the hull's (not the bump sphere's): the code's turn and 90° roll forces are tuned to it
		// A bump sphere of radius 1 on PLAYER; the trigger below reaches out to 2.
		go.AddComponent<SphereCollider>().radius = 1f;
		// What opens doors: the doors' trigger spheres wait for this layer.
		var trigger = Child(go, "PlayerTrigger", Vector3.zero);
		trigger.layer = (int)UnityObjectLayers.PLAYER_TRIGGER;
		var triggerSphere = trigger.AddComponent<SphereCollider>();
		triggerSphere.radius = 2f;
		triggerSphere.isTrigger = true;
		var ps = go.AddComponent<PlayerShip>();
		var ship = Child(go, "Ship", Vector3.zero);
		ps.c_trans_ship = ship.transform;
		ps.m_muzzle_right = Child(ship, "MuzzleRight", new Vector3(0.6f, -0.1f, 0.9f)).transform;
		ps.m_muzzle_left = Child(ship, "MuzzleLeft", new Vector3(-0.6f, -0.1f, 0.9f)).transform;
		ps.m_muzzle_center = Child(ship, "MuzzleCenter", new Vector3(0f, -0.2f, 1f)).transform;
		ps.m_muzzle_right2 = Child(ship, "MuzzleRight2", new Vector3(0.4f, -0.3f, 0.8f)).transform;
		ps.m_muzzle_left2 = Child(ship, "MuzzleLeft2", new Vector3(-0.4f, -0.3f, 0.8f)).transform;
		ps.m_muzzle_center2 = Child(ship, "MuzzleCenter2", new Vector3(0f, -0.4f, 0.8f)).transform;
		ps.c_lights = new Light[(int)PlayerShip.PSLights.NUM];
		for (int i = 0; i < ps.c_lights.Length; i++)
		{
			var light = ps.c_lights[i] = Child(ship, "Light" + (PlayerShip.PSLights)i, new Vector3(0f, 0f, 1f)).AddComponent<Light>();
			// Lights up to HEADLIGHT2 in enum order start on at intensity 1.5 with range 40; the
			// rest start dark with range 8.
			light.intensity = i <= (int)PlayerShip.PSLights.HEADLIGHT2 ? 1.5f : 0f;
			light.range = i <= (int)PlayerShip.PSLights.HEADLIGHT2 ? 40f : 8f;
		}
		var controller = Child(go, "CameraController", Vector3.zero);
		var cam = Child(controller, "MainCamera", Vector3.zero);
		// The MainCamera tag is what Unity's Camera.main looks for.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<SSAOPro>();
		cam.AddComponent<Smaa.SMAA>();
		cam.AddComponent<ScionEngine.ScionPostProcess>();
		ps.c_cockpit = Child(controller, "Cockpit", Vector3.zero);
		go.SetActive(true);
		return go;
	}
}
