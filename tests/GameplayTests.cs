using System;
using System.Collections.Generic;
using System.Linq;
using Overload;
using UnityEngine;
using Xunit;
using static Tests.GameHarness;

namespace Tests
{
	// Issue 5: the example's levels played from the start with the keys (and pad) a player uses.
	public class GameplayTests
	{
		static T Find<T>(string name) where T : Component { return EngineHost.AllGameObjects.First(g => g.name == name).GetComponent<T>(); }
		static IEnumerable<Projectile> Alive(ProjType t) { return GameManager.m_proj_manager[(int)t].m_proj.Where(p => p.m_alive); }
		static IEnumerable<GameObject> Effects(string prefix) { return EngineHost.AllGameObjects.Where(g => g.transform.parent == GameManager.m_container_effects.transform && g.name.StartsWith(prefix)); }
		static int Shaking { get { return GameManager.m_shake_manager.m_active_shakes.Count(s => !s.m_done_playing); } }
		static string[] Playing() { return GameHarness.Playing().Select(a => a.clip.name).ToArray(); }
		static float Delta(float from, float to) { return ((to - from) % 360f + 540f) % 360f - 180f; }
		static void NoExceptions() { Assert.DoesNotContain(Log, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

		static void Hold(int frames, params KeyCode[] keys) { EngineHost.SetKeys(keys); Frames(frames); EngineHost.SetKeys(); }
		// What a player types, a character a frame.
		static void Type(string s) { foreach (char c in s) { EngineHost.SetInputString(c.ToString()); Frames(1); } }
		// The pad's fire trigger (axis 5) held for some frames.
		static void Trigger(int frames) { Pad.SetAxis(5, 1f); Frames(frames); Pad.SetAxis(5, 0f); Frames(2); }

		// Flies with the movement keys to a point and stops there (or until something happens): each frame the keys
		// push toward the point less the drift (drag 2 stops the ship within half its speed).
		static void FlyTo(float x, float y, float z, Func<bool> until = null, int frames = 600)
		{
			Transform t = Ship.transform;
			Vector3 target = new Vector3(x, y, z);
			for (int i = 0; i < frames && (until != null ? !until() : (target - t.position).magnitude > 0.5f || Ship.c_rigidbody.velocity.magnitude > 1f); i++)
			{
				Vector3 d = target - t.position - Ship.c_rigidbody.velocity * 0.5f;
				var keys = new List<KeyCode>();
				foreach (var (axis, neg, pos) in new[] { (t.right, KeyCode.A, KeyCode.D), (t.up, KeyCode.LeftShift, KeyCode.Space), (t.forward, KeyCode.S, KeyCode.W) })
					if (Mathf.Abs(Vector3.Dot(d, axis)) > 0.2f) keys.Add(Vector3.Dot(d, axis) > 0f ? pos : neg);
				Hold(1, keys.ToArray());
			}
		}

		// Flies to where the nose points at a target from some distance (the nose may drift as the ship is hit).
		static void FlyToAim(Vector3 target, float distance)
		{
			for (int i = 0; i < 3; i++)
				FlyTo(target.x - Ship.transform.forward.x * distance, target.y - Ship.transform.forward.y * distance, target.z - Ship.transform.forward.z * distance);
		}

		// At the main menu: options, controls; keys bound on the keyboard page, then the main page's options
		// clicked (7 mouse control, 6 vibration); back to the main menu.
		static void SetControls(int[] options, params (CCInput input, KeyCode key)[] binds)
		{
			foreach (int id in new[] { 2, 0 }) { Mouse(id); Frames(35); }
			if (binds.Length > 0)
			{
				Mouse(1);
				foreach (var (input, key) in binds) { Mouse((int)input); Press(key); }
				Mouse(StateManager.BACK_INDEX);
			}
			foreach (int id in options) Mouse(id);
			for (int i = 0; i < 2; i++) { Mouse(StateManager.BACK_INDEX); Frames(35); }
		}

		[Fact]
		public void LevelStartCreatesThePlacedEntitiesWithTheirPropsRemovesTheAvatarsAndFindsThePlayer()
		{
			StartLevel();
			var placed = EngineHost.AllGameObjects.First(g => g.name == "_container_placed_entities");
			Assert.Equal(LevelScenes.Categories, placed.transform.Cast<Transform>().Select(t => t.name));
			Assert.Equal(new[] { 4, 3, 12, 1, 1, 1, 1, 1 }, placed.transform.Cast<Transform>().Select(t => t.childCount));
			Assert.DoesNotContain(EngineHost.AllGameObjects, g => g.GetComponent<LevelObjectInitializerAvatar>() != null);
			var drone = Find<Robot>("entity_enemy_Drone");
			Assert.Equal(new object[] { "entity_item_powerup_shield", 1, 1f }, new object[] { drone.drop_type.name, drone.drop_count, drone.drop_probability });
			Assert.True(Find<Robot>("entity_enemy_Charger").AI_robot_ambush && Find<Robot>("entity_enemy_Dual").AI_robot_station && Find<Robot>("entity_enemy_Dual").m_headlight_on);
			Assert.Equal(new[] { DoorLock.NONE, DoorLock.NONE, DoorLock.LOW }, new[] { "entity_door_sliding", "entity_door_animating", "entity_door_locked" }.Select(n => Find<DoorBase>(n).m_lock_type));
			var light = Find<Light>("entity_light_spot");
			Assert.Equal(new object[] { 60f, 25f, 2f, 1f, 0.68f, 0.2f }, new object[] { light.spotAngle, light.range, light.intensity, light.color.r, (float)Math.Round(light.color.g, 2), (float)Math.Round(light.color.b, 2) });
			var script = Find<ScriptBase>("entity_script_door");
			Assert.Equal(new object[] { 0.5f, "entity_door_animating" }, new object[] { script.delay, script.c_go_link.Single().name });
			Assert.Same(script.gameObject, Find<TriggerBase>("entity_trigger_box").c_go_link.Single());
			Assert.Same(Find<PlayerShip>("PlayerShip"), Ship);
			Assert.True((Ship.transform.position - new Vector3(0f, 0f, 10f)).magnitude < 0.2f);
			Assert.NotNull(ExplosionManager.m_exploder_object);
			Assert.NotNull(GameManager.m_container_debris.GetComponent<DebrisCleanup>());
			NoExceptions();
		}

		[Fact]
		public void FlyingThrustsStrafesTurnsRollsBoostsZoomsLevelsAssistsAndAimsByMouse()
		{
			StartLevel(setup: () => SetControls(new[] { 7 }, (CCInput.ROLL90_LEFT, KeyCode.Z), (CCInput.ROLL90_RIGHT, KeyCode.X), (CCInput.TOGGLE_ZOOM, KeyCode.F)));
			Transform t = Ship.transform;
			Rigidbody rb = Ship.c_rigidbody;
			// Aim assist: a target just right of the nose turns the ship toward it while it moves; then back.
			new GameObject("target") { tag = "AimAssist" }.transform.position = new Vector3(1.5f, 0f, 20f);
			Hold(30, KeyCode.W);
			Assert.True(rb.velocity.z > 8f && t.eulerAngles.y > 0.1f && t.eulerAngles.y < 20f, rb.velocity + " " + t.eulerAngles);
			EngineHost.AllGameObjects.First(g => g.name == "target").tag = "Untagged";
			Hold(30, KeyCode.S);
			Assert.True(rb.velocity.z < -4f, rb.velocity.ToString());
			// Rolls while the drone is still far: 90° ones, which auto-leveling holds, and a held one it undoes.
			foreach (var (key, roll90) in new[] { (KeyCode.Z, 90f), (KeyCode.X, 0f) })
			{
				Press(key);
				Frames(75);
				Assert.InRange(Delta(roll90, t.eulerAngles.z), -15f, 15f);
			}
			Hold(20, KeyCode.E);
			float roll = Delta(0f, t.eulerAngles.z);
			Frames(150);
			Assert.True(roll < -5f && Mathf.Abs(Delta(0f, t.eulerAngles.z)) < -roll / 2f, roll + " " + t.eulerAngles);
			Vector3 v = rb.velocity;
			Hold(30, KeyCode.D, KeyCode.Space);
			Assert.True(Vector3.Dot(rb.velocity - v, t.right) > 5f && Vector3.Dot(rb.velocity - v, t.up) > 5f, rb.velocity.ToString());
			float yaw = t.eulerAngles.y;
			Hold(20, KeyCode.RightArrow);
			Assert.InRange(Delta(yaw, t.eulerAngles.y), 5f, 90f);
			yaw = t.eulerAngles.y;
			EngineHost.SetAxis("Mouse X", 1f);   // the mouse, switched on at the menu
			Frames(20);
			EngineHost.SetAxis("Mouse X", 0f);
			Assert.InRange(Delta(yaw, t.eulerAngles.y), 5f, 90f);
			float energy = Ship.m_energy;
			EngineHost.SetMouse(0f, 0f, 4);   // boost (middle button)
			Frames(10);
			Assert.True(Shaking > 0);
			Frames(50);
			Assert.Contains("BOOST", Rows(UIElementType.HUD));
			Assert.Contains("xpl_bstr_loop", Playing());
			Assert.True(Ship.m_energy < energy && rb.velocity.magnitude > 20f && Ship.c_camera.fieldOfView > PlayerShip.SCREEN_FOV, rb.velocity + " " + Ship.c_camera.fieldOfView);
			EngineHost.SetMouse(0f, 0f, 0);
			Frames(3);
			Assert.Contains("xpl_bstr_stop", Playing());
			// A paused sound keeps its source while other sounds play, and resumes there.
			var audio = GameManager.m_audio_layer;
			int paused = audio.PlayCue2DLoop((int)SoundEffect.XPL_THUNDER_CHARGE);
			audio.PauseSound(paused);
			Frames(1);
			for (int i = 0; i < 3; i++) audio.PlayCue2D((int)SoundEffect.XPL_FLARE);
			audio.UnPauseSound(paused);
			Assert.Contains("xpl_thunder_charge", Playing());
			// A sound attached to an object goes with it; the next sound plays on a new source in its place.
			var charger = new GameObject("charger");
			audio.StopSound(audio.PlayCueTransform((int)SoundEffect.charger_charge, charger.transform));
			UnityEngine.Object.Destroy(charger);
			Frames(1);
			audio.PlayCue2D((int)SoundEffect.XPL_SEEK_WEAP);
			Assert.Contains("xpl_seek_weap", Playing());
			Frames(40);
			Press(KeyCode.F);
			Frames(30);
			Assert.Equal(PlayerShip.SCREEN_FOV * 0.55f, Ship.c_camera.fieldOfView, 3);
			NoExceptions();
		}

		[Fact]
		public void PrimaryWeaponsFireFromTheirMuzzlesAtTheirRateAndCostCycleSkippingLockedOnesAndTheThunderboltCharges()
		{
			StartLevel(pad: true);
			Type("bombcats");
			var cycle = new List<WeaponType>();
			for (int i = 0; i < 3; i++) { PressButton(1); cycle.Add(PlayerShip.m_weapon_type); }
			Assert.Equal(new[] { WeaponType.DRILLER, WeaponType.REFLEX, WeaponType.THUNDERBOLT }, cycle);   // flak and vortex are locked
			// The thunderbolt charges while held and fires two shots on release, bigger and dearer the longer the charge
			// (capped at 1.8 s); past twice that it hurts the ship (first, while the drone is still out of range).
			foreach (var (frames, cost, scale, hurt) in new[] { (240, 4.5f, 2f, true), (60, 3.17f, 1.56f, false) })
			{
				float energy = Ship.m_energy, hp = Ship.m_hitpoints;
				Pad.SetAxis(5, 1f);
				Frames(frames);
				Assert.Empty(Alive(ProjType.THUNDERBOLT));
				Pad.SetAxis(5, 0f);
				Frames(2);
				Assert.Equal(2, Alive(ProjType.THUNDERBOLT).Count());
				Assert.Equal(new object[] { cost, scale, hurt }, new object[] { (float)Math.Round(energy - Ship.m_energy, 2), (float)Math.Round(Alive(ProjType.THUNDERBOLT).First().transform.localScale.x, 2), Ship.m_hitpoints < hp });
				if (hurt) Type("inferno");   // from now on the drone's shots do no harm
				Frames(130);   // the shots' 2 s
			}
			PressButton(1);
			Assert.Equal(WeaponType.IMPULSE, PlayerShip.m_weapon_type);
			FlyTo(-2f, 0f, 30f);   // the flak and vortex pickups
			FlyTo(2f, 0f, 30f);
			Assert.Equal(WeaponType.VORTEX, PlayerShip.m_weapon_type);
			FlyTo(0f, 0f, 20f);
			// Each weapon's trigger held one second: shots, energy and ammo spent, the muzzles the shots leave from.
			var table = new List<string>();
			var muzzles = Ship.c_trans_ship.Cast<Transform>().Where(m => m.name.StartsWith("Muzzle")).ToArray();
			for (var w = WeaponType.IMPULSE; w < WeaponType.THUNDERBOLT; w++)
			{
				while (PlayerShip.m_weapon_type != w) PressButton(1);
				Frames(30);
				var pool = GameManager.m_proj_manager[(int)Enum.Parse<ProjType>(w.ToString())];
				float energy = Ship.m_energy;
				int ammo = PlayerShip.m_ammo, shots = 0, next = pool.m_next_proj;
				var from = new SortedSet<string>();
				Pad.SetAxis(5, 1f);
				for (int f = 0; f < 60; f++)
					for (Frames(1); next != pool.m_next_proj; next = (next + 1) % pool.m_proj.Length, shots++)
						from.Add(muzzles.OrderBy(m => (m.position - pool.m_proj[next].transform.position).magnitude).First().name);
				Pad.SetAxis(5, 0f);
				Frames(2);
				table.Add(string.Format("{0}: {1} shots, {2:0.##} energy, {3} ammo, {4}", w, shots, energy - Ship.m_energy, ammo - PlayerShip.m_ammo, string.Join(" ", from)));
			}
			Assert.Equal(new[] { "IMPULSE: 8 shots, 2 energy, 0 ammo, MuzzleLeft MuzzleRight", "DRILLER: 4 shots, 0 energy, 8 ammo, MuzzleCenter",
				"REFLEX: 8 shots, 6 energy, 0 ammo, MuzzleLeft MuzzleRight", "FLAK_CANNON: 17 shots, 0 energy, 17 ammo, MuzzleLeft MuzzleRight",
				"VORTEX: 18 shots, 2.4 energy, 0 ammo, MuzzleCenter" }, table);
			NoExceptions();
		}

		[Fact]
		public void SecondaryWeaponsSpendAmmoCycleTheDevastatorDetonatesOnASecondPressAndFlaresAndTheHeadlightWork()
		{
			StartLevel(pad: true, setup: () => SetControls(new int[0], (CCInput.HEADLIGHT, KeyCode.H)));
			Type("inferno");
			// A charge sticks to the wall it hits; when its pool slot comes round again, it flies off as a new shot.
			var charges = GameManager.m_proj_manager[(int)ProjType.CHARGES];
			for (int i = 0; i <= charges.m_proj.Length; i++) { charges.FireProjectile(Ship.m_muzzle_left2.position, Quaternion.LookRotation(-Vector3.right), Ship.c_go); Frames(20); }
			Frames(20);
			Assert.Equal("wall_0", charges.m_proj[0].transform.parent.name);
			PressButton(5);   // one of a new game's 8 falcons
			Assert.Equal(new object[] { 7, 1 }, new object[] { PlayerShip.m_missile_ammo[(int)MissileType.FALCON], Alive(ProjType.FALCON).Count() });
			Type("bombcats");
			var table = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				PressButton(2);
				Frames(30);
				var type = PlayerShip.m_missile_type;
				var proj = type == MissileType.DEVASTATOR ? ProjType.DETONATOR : Enum.Parse<ProjType>(type.ToString());
				int ammo = PlayerShip.m_missile_ammo[(int)type];
				PressButton(5);
				table.Add(string.Format("{0}: {1} spent, {2} fired", type, ammo - PlayerShip.m_missile_ammo[(int)type], Alive(proj).Count()));
			}
			Assert.Equal(new[] { "HUNTER: 2 spent, 2 fired", "CREEPER: 1 spent, 1 fired", "DEVASTATOR: 1 spent, 1 fired" }, table);
			PressButton(5);   // a second press blows the devastator up into flak, and missiles fire again
			Assert.Equal(new object[] { 0, 20, 9 }, new object[] { Alive(ProjType.DETONATOR).Count(), Alive(ProjType.FLAK_MINI).Count(), PlayerShip.m_missile_ammo[(int)MissileType.DEVASTATOR] });
			Frames(30);
			PressButton(2);
			PressButton(5);
			Assert.Equal(new object[] { MissileType.FALCON, 19 }, new object[] { PlayerShip.m_missile_type, PlayerShip.m_missile_ammo[(int)MissileType.FALCON] });
			float energy = Ship.m_energy;
			PressButton(9);
			Assert.Equal(new object[] { 1, 0.125f }, new object[] { Alive(ProjType.FLARE).Count(), energy - Ship.m_energy });
			foreach (bool on in new[] { false, true })
			{
				Press(KeyCode.H);
				Assert.All(Ship.c_lights.Take(2), l => Assert.Equal(on, l.enabled));
			}
			NoExceptions();
		}

		[Fact]
		public void ProjectilesArePooledLaunchedAtSpeedBounceWhereTheyBounceHomeHitAndExplodeAndExpire()
		{
			StartLevel(2, pad: true);
			Type("bombcats");
			Type("inferno");
			Assert.Equal(GameManager.m_proj_manager.Sum(m => m.m_proj.Length), EngineHost.AllGameObjects.Count(g => g.GetComponent<Projectile>() != null));
			// Beside the reactor a creeper fired straight ahead curves toward the robots (without homing nothing turns it).
			FlyTo(15f, 10f, 60f);
			FlyTo(27f, 20f, 95f);
			PressButton(2);
			PressButton(2);
			PressButton(5);
			var creeper = Alive(ProjType.CREEPER).Single();
			Frames(10);
			Vector3 v0 = creeper.c_rigidbody.velocity;
			Frames(70);
			Vector3 turn = creeper.c_rigidbody.velocity - v0;
			Assert.True(creeper.m_alive && Vector3.Angle(v0, creeper.c_rigidbody.velocity) > 12f, v0 + " " + creeper.c_rigidbody.velocity + " " + Ship.transform.forward);
			Assert.Contains(GameManager.m_robot_list, r => r && Vector3.Dot(turn, r.transform.position - creeper.transform.position) > 0f);
			// An impulse pair blows up at the first wall or door in its way, with its effect; a reflex shot bounces off it
			// and flies on.
			FlyTo(15f, 10f, 45f);
			FlyToAim(new Vector3(5f, 0f, 60f), 10f);
			foreach (var (weapon, speed, bounces) in new[] { (ProjType.IMPULSE, 55f, false), (ProjType.REFLEX, 40f, true) })
			{
				while (PlayerShip.m_weapon_type.ToString() != weapon.ToString()) PressButton(1);
				Trigger(1);
				var shot = Alive(weapon).First();
				Vector3 way = shot.c_rigidbody.velocity - Ship.c_rigidbody.velocity;
				Assert.InRange(Vector3.Dot(way, Ship.transform.forward), speed - 3f, speed + 3f);   // its speed on the ship's
				RaycastHit wall;
				Assert.True(Physics.Raycast(shot.transform.position, way.normalized, out wall, 100f, 1 << (int)UnityObjectLayers.LEVEL | 1 << (int)UnityObjectLayers.DOOR_SOLID));
				Frames((int)(wall.distance / speed * 60f) + 10);
				Assert.Equal(bounces, shot.m_alive && Vector3.Dot(shot.transform.position - wall.point, way) > 0f);
			}
			Assert.NotEmpty(Effects("exp_minor"));
			// A flare drifts and burns out after its 8 s.
			PressButton(9);
			var flare = Alive(ProjType.FLARE).Single();
			Frames(470);
			Assert.True(flare.m_alive);
			Frames(20);
			Assert.False(flare.m_alive);
			NoExceptions();
		}

		[Fact]
		public void ItemsSpinArePickedUpWithTheirEffectsAndTheEnergyComesBack()
		{
			StartLevel();
			Type("inferno");
			var energy = Find<Item>("entity_item_powerup_energy");
			float angle = energy.transform.eulerAngles.y;
			Frames(30);
			Assert.Equal(45f, Delta(angle, energy.transform.eulerAngles.y), 0);
			FlyTo(-6f, 4f, 30f);   // along the top row: key, shield, energy, ammo
			FlyTo(6f, 4f, 30f);
			Assert.Equal(new object[] { DoorLock.LOW, 118f, 118f, 100 }, new object[] { Ship.m_unlock_level, Ship.m_hitpoints, Ship.m_energy, PlayerShip.m_ammo });
			Assert.Equal(new[] { "AMMO INCREASED TO 100", "ENERGY INCREASED TO 118", "ARMOR INCREASED TO 118" }, Rows(UIElementType.HUD).Skip(5).Take(3));
			FlyTo(6f, 4f, 24f);
			FlyTo(-6f, 0f, 24f);
			FlyTo(-6f, 0f, 30f);   // the driller
			FlyTo(-6f, -4f, 30f, () => PlayerShip.m_missile_ammo[0] > 8);   // four falcons
			Frames(2);
			Assert.Equal(new object[] { WeaponType.DRILLER, 300, 12 }, new object[] { PlayerShip.m_weapon_type, PlayerShip.m_ammo, PlayerShip.m_missile_ammo[(int)MissileType.FALCON] });
			Assert.Equal(new[] { "MISSILE AMMO! PICKED UP 4 [FALCONS]", "NEW WEAPON! PICKED UP [DRILLER]" }, Rows(UIElementType.HUD).Skip(5).Take(2));
			Assert.Contains("powerup_pickup2", Playing());
			Assert.True(Shaking > 0 && Effects("fx_pickup").Any() && Rows(UIElementType.HUD_DAMAGE).Any(r => r.StartsWith("PICKUP FLASH")));
			Assert.DoesNotContain(EngineHost.AllGameObjects, g => new[] { "entity_item_key_generic", "entity_item_powerup_shield", "entity_item_powerup_ammo", "entity_item_weapon_driller", "entity_item_missile_falcon" }.Contains(g.name));
			// The energy item hides (far below) and comes back after 90 to 120 s; the HUD messages are gone by then.
			Assert.Equal(-996f, energy.transform.position.y, 1);
			Frames(250, 0.5f);
			Assert.Equal(new Vector3(2f, 4f, 30f), energy.transform.position);
			Assert.Equal(5, Rows(UIElementType.HUD).Count);
			NoExceptions();
		}

		[Fact]
		public void HitsCostHitpointsByDifficultyPushAndFlashAndDeathLeadsToARetryWithANewGame()
		{
			StartLevel(1, 2);
			Type("bombcats");
			float hp = Ship.m_hitpoints;
			Vector3 v = Vector3.zero;
			FlyTo(0f, 0f, 36f, () => { if (Ship.m_hitpoints < hp) return true; v = Ship.c_rigidbody.velocity; return false; }, 2000);   // in front of the drone until it hits
			Assert.Equal(0.0, Math.IEEERemainder(hp - Ship.m_hitpoints, 8f * GameManager.dl_player_damage[2]), 3);
			Frames(2);
			Assert.True((Ship.c_rigidbody.velocity - v).magnitude > 4f, v + " " + Ship.c_rigidbody.velocity);   // pushed
			Assert.StartsWith("DAMAGE FLASH", Rows(UIElementType.HUD_DAMAGE)[0]);
			Assert.Contains("xpl_small_hit", Playing());
			FlyTo(0f, 0f, 100f, () => Ship.m_dying, 3000);   // up to the charger and the dual
			Frames(60);
			// Explosions go off round the dying ship, their particle props applied once.
			Assert.Contains(EngineHost.AllGameObjects, g => g.name.StartsWith("exp_") && g.GetComponent<ParticleSystem>() && g.GetComponent<ParticleSystem>().startSize == 0.8f);
			while (!Ship.m_dead) Frames(10);
			Frames(70);
			Assert.Equal(new[] { "YOUR SHIP WAS DESTROYED", "DIFFICULTY: HARD", "> RETRY", "  OPTIONS", "  QUIT TO MAIN MENU" }, Rows(UIElementType.DEATH_MENU));
			Assert.Equal(0f, Time.timeScale);
			var oldShip = Ship;
			Press(KeyCode.Return);   // retry
			Frames(40);
			Assert.Equal(new object[] { GameState.GAMEPLAY, 1, 1f, 100f, WeaponType.IMPULSE, Unlock.LOCKED, 8 }, new object[] { State, Application.loadedLevel, Time.timeScale,
				Ship.m_hitpoints, PlayerShip.m_weapon_type, PlayerShip.m_weapon_level[(int)WeaponType.DRILLER], PlayerShip.m_missile_ammo[0] });
			Assert.NotSame(oldShip, Ship);
			Assert.Equal(60f, Find<Robot>("entity_enemy_Drone").hp);
			NoExceptions();
		}

		[Fact]
		public void DoorsOpenNearTheShipStayOpenAndCloseTheLockedOneWantsItsKeyAndTheExitLeavesThePracticeLevel()
		{
			StartLevel();
			Type("inferno");
			var sliding = Find<DoorSliding>("entity_door_sliding");
			var animating = Find<Animator>("entity_door_animating");
			var locked = Find<DoorSliding>("entity_door_locked");
			FlyTo(0f, 0f, 94f);   // past the sliding and animating doors, which open as the ship comes near
			Assert.Equal(new object[] { 1f, true, 0f }, new object[] { sliding.m_openness, animating.GetCurrentAnimatorStateInfo(0).IsName(DoorAnimating.ANIM_OPEN), locked.m_openness });
			Frames(60);
			Assert.Equal(0f, locked.m_openness);   // no key yet
			FlyTo(-6f, 4f, 30f);
			Assert.Equal(DoorLock.LOW, Ship.m_unlock_level);
			FlyTo(0f, 0f, 94f, () => locked.m_openness > 0f);
			Assert.Contains("door_open", Playing());
			FlyTo(0f, 0f, 94f);
			Frames(60);
			Assert.Equal(1f, locked.m_openness);
			// The sliding door behind closes once its time is up (shots hitting a closing door open it again).
			float least = 1f;
			FlyTo(0f, 0f, 94f, () => { least = Mathf.Min(least, sliding.m_openness); return false; }, 400);
			FlyTo(0f, 0f, 159f, () => { least = Mathf.Min(least, sliding.m_openness); return Log.Contains("Exit the level!"); });
			Assert.True(least < 0.5f);
			Assert.True(GameManager.m_proj_manager.All(m => m.m_proj.All(p => !p.m_alive)) && Shaking == 0, string.Join(",", Playing()));
			Assert.Equal(GameState.LEVEL_SELECT, State);
			NoExceptions();
		}

		[Fact]
		public void MinesAreDamagedByShotsAndBumpsAndExplodeAtZero()
		{
			StartLevel(pad: true);
			Type("inferno");
			var mine = Find<DestroyableMine>("entity_prop_mine");
			FlyTo(0f, 0f, 38f);   // between the item row's weapons
			for (int i = 0; i < 3 && mine.m_hp == 100f; i++)   // an impulse pair, 12 each (the drone may get in the way)
			{
				FlyToAim(mine.transform.position, 10f);
				Trigger(1);
				Frames(30);
			}
			Assert.Contains(mine.m_hp, new[] { 88f, 76f });   // one or both
			for (int i = 0; i < 3 && mine.m_hp > 0f; i++)   // falcons (the drone may take one): 50 for a hit, then the blast
			{                                               // shoves the mine, which hurts it much more
				FlyToAim(mine.transform.position, 10f);
				PressButton(5);
				Frames(30);
			}
			Assert.True(mine.m_hp < 0f && !mine.gameObject.activeSelf, mine.m_hp.ToString());
			Assert.Contains(Log, l => l.StartsWith("Bumped base damage: "));
			Assert.Single(Effects("fx_mine_explode"));
			NoExceptions();
		}

		[Fact]
		public void ExplosionsPushAndShakeByDistanceFadeTheirLightGoAwayAndTheSmallEffectScriptsRun()
		{
			StartLevel(pad: true);
			Type("inferno");
			var spot = Find<Light>("entity_light_spot");
			float yaw = spot.transform.eulerAngles.y;
			Frames(30);
			Assert.Equal(15f, Delta(yaw, spot.transform.eulerAngles.y), 1);   // the rotating light, 30° a second
			FlyTo(0f, 0f, 38f);
			FlyToAim(Find<DestroyableMine>("entity_prop_mine").transform.position, 5f);
			PressButton(5);   // a falcon into the mine 5 m ahead
			for (int i = 0; i < 30 && !Effects("exp_core").Any(); i++) Frames(1);
			var blast = Effects("exp_core").Single();
			Frames(3);
			var light = blast.GetComponent<Light>();
			Assert.True(Vector3.Dot(Ship.c_rigidbody.velocity, (Ship.transform.position - blast.transform.position).normalized) > 5f, Ship.c_rigidbody.velocity.ToString());   // pushed away
			// The medium shake comes scaled down by the distance (noise yaw 2 at the blast's centre).
			Assert.Contains(GameManager.m_shake_manager.m_active_shakes, s => !s.m_done_playing && s.m_csp.m_noise_props.yaw > 0.4f && s.m_csp.m_noise_props.yaw < 1.8f);
			var mine = Effects("fx_mine_explode").Single();
			var sparkle = mine.GetComponent<Light>();
			var sub = mine.GetComponentsInChildren<ParticleSystem>().Last();
			// Blade sparks that a dying charger leaves to run out go after their 2 s.
			var sparks = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/fx_blade_sparks"));
			ExplosionManager.DetachAndKillParticleSystems(sparks);
			var flicker = new HashSet<float>();
			for (int i = 0; i < 30; i++) { Frames(1); flicker.Add(sparkle.intensity); }
			Assert.True(light.intensity > 0f && light.intensity < 2f, light.intensity.ToString());   // fading over its second
			Assert.True(flicker.Count > 20 && flicker.All(f => f >= 0.5f && f <= 2f));   // the mine's sparkling light
			Assert.InRange(sub.startColor.a, 0.72f, 0.75f);   // its sub-emitter fading, by 0.99 a frame
			Frames(30);
			Assert.Equal(0f, light.intensity);
			Frames(70);
			Assert.False(blast || mine || sparks);
			NoExceptions();
		}

		[Fact]
		public void CameraShakesAddAndEndRotateTheCameraNudgeTheShipAndRumbleThePadWhileVibrationIsOn()
		{
			StartLevel(pad: true);
			Assert.Equal(new object[] { 0, 0f }, new object[] { Shaking, Ship.c_rigidbody.angularVelocity.magnitude });
			Pad.SetAxis(5, 1f);   // an impulse pair and a falcon at once
			PressButton(5);
			Pad.SetAxis(5, 0f);
			Assert.Equal(2, Shaking);
			Assert.True(Quaternion.Angle(Ship.c_cam_controller.rotation, Ship.c_trans_ship.rotation) > 0.01f);
			Assert.True(Ship.c_rigidbody.angularVelocity.magnitude > 0.01f);   // the falcon's kick
			Assert.True(Pad.vibrationLeftMotor > 0f && Pad.vibrationRightMotor > 0f);
			Frames(30);
			Assert.Equal(new object[] { 0, 0f, 0f, 0f }, new object[] { Shaking, Quaternion.Angle(Ship.c_cam_controller.rotation, Ship.c_trans_ship.rotation), Pad.vibrationLeftMotor, Pad.vibrationRightMotor });
			Press(KeyCode.Escape);   // pause, options, controls: vibration off, back to the game
			foreach (int id in new[] { 1, 0, 6, StateManager.BACK_INDEX, StateManager.BACK_INDEX, 0 }) { Mouse(id); Frames(id == 6 ? 0 : 35); }
			PressButton(5);
			Assert.True(Shaking > 0 && Pad.vibrationLeftMotor == 0f);
			NoExceptions();
		}

		[Fact]
		public void CheatsTypedInGameplayMakeTheShipInvulnerableUnlockTheWeaponsAndSlowTimeDown()
		{
			StartLevel(pad: true);
			Type("infxerno");   // a wrong letter starts the code over
			Assert.False(Ship.m_invulnerable);
			Type("inferno");
			Type("bombcats");
			Assert.True(Ship.m_invulnerable);
			Assert.Equal(new[] { Unlock.UNLOCKED, Unlock.UNLOCKED, Unlock.UNLOCKED, Unlock.LOCKED, Unlock.LOCKED, Unlock.UNLOCKED }, PlayerShip.m_weapon_level);
			Assert.Equal(new object[] { 200f, 400, 20, 100, 24, 48, 100, 10 }, new object[] { Ship.m_energy, PlayerShip.m_ammo }.Concat(PlayerShip.m_missile_ammo.Cast<object>()));
			foreach (float scale in new[] { 0.5f, 1f })
			{
				Type("gigatron");
				Assert.Equal(scale, Time.timeScale);
			}
			Assert.Equal(new[] { "SLOW-MO DISENGAGED", "CHEATER! SLOW-MO ENGAGED", "CHEATER! ALL WEAPONS UNLOCKED AND FULL AMMO", "CHEATER! INVULNERABILITY ENGAGED" }, Rows(UIElementType.HUD).Skip(5));
			while (PlayerShip.m_weapon_type != WeaponType.THUNDERBOLT) PressButton(1);
			Pad.SetAxis(5, 1f);   // overcharged, the thunderbolt would hurt the ship
			Frames(240);
			Pad.SetAxis(5, 0f);
			Assert.Equal(100f, Ship.m_hitpoints);
			NoExceptions();
		}

		[Fact]
		public void AWeaponFiresWhileItsOwnSupplyLastsTheReflexOnEnergyAndAnEmptyOneSwitchesToTheNextUnlocked()
		{
			StartLevel(pad: true);
			Type("bombcats");
			foreach (var (weapon, energy, ammo, fires, then) in new[] { (WeaponType.REFLEX, 10f, 0, true, WeaponType.REFLEX), (WeaponType.REFLEX, 0f, 400, false, WeaponType.THUNDERBOLT),
				(WeaponType.DRILLER, 0f, 10, true, WeaponType.DRILLER), (WeaponType.DRILLER, 200f, 0, false, WeaponType.REFLEX), (WeaponType.IMPULSE, 0f, 400, false, WeaponType.DRILLER) })
			{
				PlayerShip.m_weapon_type = weapon;
				Ship.m_energy = energy;
				PlayerShip.m_ammo = ammo;
				var pool = GameManager.m_proj_manager[(int)Enum.Parse<ProjType>(weapon.ToString())];
				int next = pool.m_next_proj;
				Frames(40);
				Trigger(1);
				Assert.Equal((weapon, fires, then), (weapon, pool.m_next_proj != next, PlayerShip.m_weapon_type));
			}
			NoExceptions();
		}

		[Fact]
		public void ADoorStaysOpenItsFullTimeReopensMidCloseFromWhereItWasAndALockedOneWaitsForItsKey()
		{
			StartLevel();
			var sliding = Find<DoorSliding>("entity_door_sliding");
			sliding.OpenDoor();   // once, as its trigger does when the ship passes
			Frames(290);
			Assert.Equal(1f, sliding.m_openness);
			Frames(20);
			Assert.True(sliding.m_openness < 1f);
			var door = Find<DoorAnimating>("entity_door_animating");
			var clips = door.GetComponent<Animator>();
			clips.stateLengths[DoorAnimating.ANIM_CLOSE] = 2f;
			door.OpenDoor();
			Frames(300 + 30);   // open for its 5 s, then half a second into the 2 s close
			Assert.Equal(0.25f, clips.GetCurrentAnimatorStateInfo(0).normalizedTime, 2);
			door.OpenDoor();
			Assert.True(clips.GetCurrentAnimatorStateInfo(0).IsName(DoorAnimating.ANIM_CLOSE_REV));
			Assert.Equal(0.75f, clips.GetCurrentAnimatorStateInfo(0).normalizedTime, 2);
			var locked = Find<DoorSliding>("entity_door_locked");
			foreach (float open in new[] { 0f, 1f })
			{
				if (open > 0f) Assert.True(Ship.AddKey());
				locked.OpenDoor();
				Frames(70);
				Assert.Equal(open, locked.m_openness);
			}
			NoExceptions();
		}

		[Fact]
		public void ExplosionPropsMultiplyEachParticleSystemOnceAndEmitAllEmitsOnceFromEach()
		{
			StartLevel();
			var fx = ExplosionManager.CreateExplosionEffectFromResourcesAndEmitWithProps("Prefabs/fx_mine_explode", Ship.transform, 7, new ExplosionProps(2f, 3f, 4f, 5f), true);
			var root = fx.GetComponent<ParticleSystem>();
			var sub = fx.GetComponentsInChildren<ParticleSystem>().Last();
			Assert.Equal(new object[] { 2f, 30f, 6f, 25f, 7 }, new object[] { root.startSize, root.emissionRate, root.startLifetime, root.startSpeed, root.emitCount });
			Assert.Equal(new object[] { 2f, 30f, 20f, 25f, 7 }, new object[] { sub.startSize, sub.emissionRate, sub.startLifetime, sub.startSpeed, sub.emitCount });
			NoExceptions();
		}

		[Fact]
		public void PickupsThatWouldAddNothingAreLeftInPlace()
		{
			StartLevel();
			Type("inferno");
			Type("bombcats");   // full energy and ammo
			FlyTo(-6f, 4f, 30f);
			FlyTo(6f, 4f, 30f);
			Assert.Equal(new object[] { DoorLock.LOW, 118f, 200f, 400 }, new object[] { Ship.m_unlock_level, Ship.m_hitpoints, Ship.m_energy, PlayerShip.m_ammo });
			Assert.Equal(new Vector3(2f, 4f, 30f), Find<Item>("entity_item_powerup_energy").transform.position);
			Assert.Equal(new Vector3(6f, 4f, 30f), Find<Item>("entity_item_powerup_ammo").transform.position);
			Assert.Equal("ARMOR INCREASED TO 118", Rows(UIElementType.HUD)[5]);
			NoExceptions();
		}

		[Fact]
		public void TheExitLeadsToTheNextReactorLevelAndFromTheLastToTheTeaserEnd()
		{
			StartLevel(2, pad: true);
			PressButton(5);   // one of the 8 falcons: the 7 left go on to the next level
			foreach (var (state, level) in new[] { (GameState.GAMEPLAY, 3), (GameState.TEASER_COMPLETE_SCREEN, 3) })
			{
				Type("inferno");
				int exits = Log.Count(l => l == "Exit the level!");
				FlyTo(15f, 10f, 60f);   // beside the doors
				FlyTo(15f, 10f, 110f);
				FlyTo(0f, 0f, 119f, () => Log.Count(l => l == "Exit the level!") > exits);
				Frames(2);
				Assert.Equal((state, level, 7), (State, Application.loadedLevel, PlayerShip.m_missile_ammo[(int)MissileType.FALCON]));
			}
			NoExceptions();
		}

		[Fact]
		public void TheLevelLoaderDropsInactiveAvatarsAndLogsAvatarsWithoutAPrefabOrWithUnknownLinks()
		{
			Start();
			var prefab = new GameObject("script");
			EngineHost.RegisterResource("Prefabs/test_script", prefab);
			prefab.AddComponent<ScriptBase>();
			var root = new GameObject("Level");
			var container = new GameObject("_container_placed_entities");
			container.transform.SetParent(root.transform);
			foreach (var (name, active) in new[] { ("hidden", false), ("lost", true), ("linked", true) })
			{
				var go = new GameObject("avatar_" + name);
				go.transform.SetParent(container.transform);
				var a = go.AddComponent<LevelObjectInitializerAvatar>();
				a.c_prefab_reference = name == "lost" ? null : prefab;
				a.m_guid = new EntityGuid(Guid.NewGuid());
				a.m_name = name;
				a.m_entity_props_type = EntityPropsType.Script;
				a.m_category_index = Array.IndexOf(LevelScenes.Categories, "SCRIPT");
				a.m_entity_props_script = new EntityPropsScript();
				a.m_entity_props_script.entity_link[0] = new EntityGuid("ffffffff-0000-0000-0000-000000000000");
				go.SetActive(active);
			}
			// A level object with its level, one without a parent, one without category names.
			foreach (var (parent, names) in new[] { (root, LevelScenes.Categories), (null, LevelScenes.Categories), (root, new string[0]) })
			{
				var level = new GameObject("LevelObject");
				level.SetActive(false);
				if (parent) level.transform.SetParent(parent.transform);
				level.AddComponent<LevelObjectInitializer>().m_entity_category_names = names;
				level.SetActive(true);
			}
			Assert.DoesNotContain(EngineHost.AllGameObjects, g => g.GetComponent<LevelObjectInitializerAvatar>() != null || g.name == "hidden" || g.name == "lost");
			Assert.Empty(Find<ScriptBase>("linked").c_go_link);
			Assert.Equal(new[] { "Error: Placed entity is missing its prefab, unable to instantiate lost", "Error: Unable to resolve GUID: ffffffff-0000-0000-0000-000000000000",
				"Error: LevelObject expects to have a parent level instance container object", "Error: Please re-convert your level" }, Log.Where(l => l.StartsWith("Error")));
		}
	}
}