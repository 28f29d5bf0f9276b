using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Overload;
using UnityEngine;
using Xunit;
using static Tests.GameHarness;

namespace Tests
{
	/// <summary>
	/// Issue 6: the robots in the example's levels, each level started through the menus and run frame by frame.
	/// </summary>
	public class RobotTests : IDisposable
	{
		public RobotTests() { Facing = Quaternion.identity; Seen = new Dictionary<Robot, List<string>>(); }

		// No script may have thrown (the engine logs what scripts throw and goes on).
		public void Dispose() { Assert.DoesNotContain(Log, l => l.StartsWith("Exception") || l.StartsWith("Error")); }

		// A robot's own state (its mode, timers and path are private to the script).
		static T Get<T>(object obj, string field) { return (T)obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj); }
		static AIModeType Mode(Robot r) { return Get<AIModeType>(r, "AI_mode"); }
		static AISubmodeType Sub(Robot r) { return Get<AISubmodeType>(r, "AI_submode"); }
		static Robot[] Robots() { return UnityEngine.Object.FindObjectsOfType<Robot>(); }
		static Robot R(string kind) { return Robots().First(r => r.name == "entity_enemy_" + kind || r.name.StartsWith("entity_enemy_" + kind + "(")); }
		static List<string> Hud { get { return Rows(UIElementType.HUD) ?? new List<string>(); } }

		static bool Playing(string clip) { return GameHarness.Playing(clip).Length > 0; }

		// What a projectile sends to what it hits, struck a unit before the robot's centre along the shot.
		static void Hit(Robot r, float damage, Vector3 dir, float push = 100f)
		{
			r.SendMessage("ApplyDamage", new DamageInfo { damage = damage, pos = r.transform.position - dir, push_dir = dir, push_force = push, push_torque = 1f, stun_multiplier = 1f });
		}

		// Runs frames with the ship held at a place and heading (no contact response keeps it anywhere otherwise)
		// till the condition holds (false after the limit), noting each robot's modes in turn.
		static Quaternion Facing;
		static Dictionary<Robot, List<string>> Seen;
		static bool Fly(Vector3 pos, int limit, Func<bool> done = null, Action each = null)
		{
			for (int i = 0; i < limit; i++)
			{
				Ship.transform.position = pos;
				Ship.transform.rotation = Facing;
				Ship.c_rigidbody.velocity = Ship.c_rigidbody.angularVelocity = Vector3.zero;
				Frames(1);
				foreach (var r in Robots())
				{
					string m = Mode(r) + (Sub(r) == AISubmodeType.NULL ? "" : "/" + Sub(r));
					if (!Seen.ContainsKey(r) || Seen[r].Last() != m) (Seen.ContainsKey(r) ? Seen[r] : Seen[r] = new List<string>()).Add(m);
				}
				if (each != null) each();
				if (done != null && done()) return true;
			}
			return false;
		}

		static bool Visited(Robot r, params string[] modes) { return Seen.ContainsKey(r) && modes.All(Seen[r].Contains); }

		[Fact]
		public void SetUpTakesTheStartingModeFromTheLevelFlagsAndFindsThePartsAndTheSegment()
		{
			StartLevel(1);
			Assert.Equal(new[] { "entity_enemy_Charger", "entity_enemy_Drone", "entity_enemy_Dual" }, Robots().Select(r => r.name).OrderBy(n => n));
			Robot drone = R("Drone"), charger = R("Charger"), dual = R("Dual");
			Assert.Equal(new object[] { AIModeType.AMBUSH, AISubmodeType.LURKING }, new object[] { Mode(charger), Sub(charger) });
			Assert.Equal(new object[] { AIModeType.ASLEEP, true, true }, new object[] { Mode(dual), dual.AI_robot_station, dual.m_headlight_on });
			Assert.Equal(Resources.Load("entity_item_powerup_shield"), drone.drop_type);
			Assert.Equal(new[] { 2, 5, 6 }, new[] { drone, charger, dual }.Select(r => r.CurrentSegmentIndex));
			Assert.Same(GameObject.FindGameObjectWithTag("Level").GetComponent<LevelMetaDataComponent>().Data, Robot.LevelData);
			var fresh = UnityEngine.Object.Instantiate(GameManager.m_enemy_prefab_static[(int)EnemyType.DUAL]);
			Assert.Equal(fresh.GetComponent<Rigidbody>().inertiaTensor * 55f, dual.c_rigidbody.inertiaTensor);
			UnityEngine.Object.DestroyImmediate(fresh);
			Assert.Equal(2, Get<List<Transform>>(dual, "m_thruster_trans").Count(t => t.Find("fx_robot_thruster(Clone)") != null));
			Assert.Single(Get<List<Light>>(dual, "m_headlight_light"));
			Assert.Equal("ROBOT\nentity_enemy_Dual", dual.GetComponentInChildren<TextMesh>().text);
		}

		[Fact]
		public void RobotsWakeOnSightWithinTheirDistanceOnContactOnAHitAndOnAShotLandingNearUnlessADoorIsBetween()
		{
			StartLevel(2);
			Robot drone = R("Drone"), miniboss = R("Miniboss"), dual = R("Dual"), reactor = R("Reactor"), charger = R("Charger");
			GameManager.UpdateRobotList();
			Robot.MaybeAwakenRobots(new Vector3(0f, 0f, 61f));   // beyond the sliding door from the drone
			Assert.False(drone.recently_hit);
			Robot.MaybeAwakenRobots(new Vector3(0f, 0f, 58f));
			Assert.True(drone.recently_hit);
			Frames(20);
			// In plain view the drone (45 away) and the ambusher woke with the alert; the miniboss (63, past its 60) sleeps on.
			Assert.Equal(new object[] { AIModeType.APPROACH, AISubmodeType.INITIAL_ATTACK, AIModeType.ASLEEP, true },
				new object[] { Mode(drone), Sub(charger), Mode(miniboss), Get<bool>(miniboss, "target_visible") });
			Assert.True(Playing("sfx_33"));
			Hit(miniboss, 5f, Vector3.forward);
			Frames(3);
			Assert.Equal(AIModeType.APPROACH, Mode(miniboss));
			Assert.Equal(AIModeType.ASLEEP, Mode(reactor));
			Robot.MaybeAwakenRobots(reactor.transform.position + Vector3.forward * -6f);
			Frames(3);
			Assert.Equal(AIModeType.STILL, Mode(reactor));   // it does not move
			Assert.Equal(AIModeType.ASLEEP, Mode(dual));
			Fly(dual.transform.position + Vector3.forward * 1.6f, 3);   // touching it from behind, out of its view
			Assert.Equal(new object[] { AIModeType.SEARCHING, false }, new object[] { Mode(dual), Get<bool>(dual, "target_visible") });
		}

		[Fact]
		public void ModesAreReachedAndLeftAsTheCodeSays()
		{
			StartLevel(1);
			UnityEngine.Random.InitState(4);
			Robot drone = R("Drone"), charger = R("Charger"), dual = R("Dual");
			// The drone alone with the ship: approach, circle, back off, zigzag to free points inside the walls.
			dual.gameObject.SetActive(false);
			charger.gameObject.SetActive(false);
			Ship.m_invulnerable = true;
			var zigzag = new List<Vector3>();
			Assert.True(Fly(new Vector3(0f, 0f, 35f), 3000, () => Visited(drone, "APPROACH", "CIRCLE", "BACKOFF", "ZIGZAG") && Mode(drone) != AIModeType.ZIGZAG,
				() => { if (Mode(drone) == AIModeType.ZIGZAG && Get<bool>(drone, "AI_zigzag_goal_valid")) zigzag.Add(Get<Vector3>(drone, "AI_zigzag_goal_pos")); }));
			Assert.NotEmpty(zigzag);
			Assert.All(zigzag, g => Assert.True(Mathf.Abs(g.x) < 10f && Mathf.Abs(g.y) < 10f));

			// The ambusher lurks till it sees the ship, attacks, winds up (still) and charges; its blades hurt.
			drone.gameObject.SetActive(false);
			charger.gameObject.SetActive(true);
			Ship.m_invulnerable = false;
			Assert.True(Fly(new Vector3(0f, 0f, 103f), 3000, () => Ship.m_hitpoints < 100f));
			Assert.Equal(new[] { "AMBUSH/LURKING", "AMBUSH/INITIAL_ATTACK", "AMBUSH/ATTACK", "APPROACH/ATTACK" }, Seen[charger].Take(4));
			Assert.True(Visited(charger, "STILL/ATTACK", "CHARGE/ATTACK") && Mode(charger) == AIModeType.CHARGE);

			// The station keeper follows the ship, loses it behind the doors, goes back to its station and sleeps.
			charger.gameObject.SetActive(false);
			dual.gameObject.SetActive(true);
			Ship.m_invulnerable = true;
			Assert.True(Fly(new Vector3(0f, 0f, 115f), 600, () => Mode(dual) == AIModeType.APPROACH));
			for (float z = 115f; z > 95f; z -= 0.5f) Fly(new Vector3(0f, 0f, z), 1);
			Fly(new Vector3(0f, 0f, 95f), 16);
			Assert.True(Fly(new Vector3(0f, 0f, 45f), 1500, () => Mode(dual) == AIModeType.ASLEEP));
			Assert.Equal(new[] { "STATION", "ASLEEP" }, Seen[dual].Skip(Seen[dual].Count - 2));
			Assert.True((dual.transform.position - new Vector3(0f, 0f, 130f)).magnitude < 12f);
		}

		static int[] Neighbours(int seg)
		{
			var d = Robot.LevelData;
			return d.Segments[seg].Portals.Where(p => p >= 0).Select(p => d.Portals[p].MasterSegmentIndex == seg ? d.Portals[p].SlaveSegmentIndex : d.Portals[p].MasterSegmentIndex).ToArray();
		}

		// Steps from each segment to this one over the portals, not through the avoided one.
		static int[] Steps(int to, int avoid = -1)
		{
			var steps = Enumerable.Repeat(-1, Robot.LevelData.Segments.Length).ToArray();
			var queue = new Queue<int>(new[] { to });
			steps[to] = 0;
			while (queue.Count > 0)
			{
				int u = queue.Dequeue();
				foreach (int v in Neighbours(u).Where(v => steps[v] < 0 && v != avoid)) { steps[v] = steps[u] + 1; queue.Enqueue(v); }
			}
			return steps;
		}

		static void Track(List<int> route, int seg) { if (seg >= 0 && (route.Count == 0 || seg != route.Last())) route.Add(seg); }

		[Fact]
		public void PathFollowingStepsThroughPortalsSegmentBySegmentAndTheSniperBacksUpAlongAShortestPath()
		{
			StartLevel(4);
			Ship.m_invulnerable = true;
			Robot blades = R("Blades"), sniper = R("Recoil");
			Assert.Equal(new object[] { AIModeType.SNIPER, AISubmodeType.LURKING }, new object[] { Mode(sniper), Sub(sniper) });
			// The sniper sees the ship, attacks, then backs up along a shortest path that keeps out of the ship's segment.
			Vector3 spot = sniper.transform.position + Vector3.forward * -35f;
			int shipSeg = sniper.FindSegmentContainingWorldPositionRobot(spot), from = -1;
			Assert.True(Fly(spot, 900, () => Sub(sniper) == AISubmodeType.BACKUP, () => from = sniper.FindSegmentContainingWorldPositionRobot(sniper.transform.position)));
			var path = Get<int[]>(sniper, "Global_path").Take(Get<int>(sniper, "Global_path_length")).ToArray();
			int goal = Get<int>(sniper, "AI_robot_runaway_segment");
			Assert.Equal(new[] { from, goal }, new[] { path[0], path.Last() });
			Assert.Equal(Steps(goal, shipSeg)[from] + 1, path.Length);
			Assert.DoesNotContain(shipSeg, path);
			for (int i = 1; i < path.Length; i++) Assert.Contains(path[i], Neighbours(path[i - 1]));
			var backup = new List<int>();
			Assert.True(Fly(spot, 900, () => Sub(sniper) != AISubmodeType.BACKUP, () => Track(backup, sniper.CurrentSegmentIndex)));
			Assert.Equal(path, backup);

			// Challenge robots head for the ship at once: the blades step toward the ship's segment 0 through a portal at a
			// time, each step one nearer, till they see it.
			var route = new List<int>();
			Assert.True(Fly(new Vector3(0f, 0f, 10f), 1500, () => Mode(blades) == AIModeType.APPROACH, () => { if (Mode(blades) == AIModeType.PATHFIND) Track(route, blades.CurrentSegmentIndex); }));
			var steps = Steps(0);
			Assert.True(route.Count > 5);
			for (int i = 1; i < route.Count; i++) Assert.Equal(steps[route[i - 1]] - 1, steps[route[i]]);

			// In a level without the box tree a sniper outside every segment gives up its search for a goal after ten draws.
			Assert.True(Fly(spot, 1800, () => Sub(sniper) == AISubmodeType.ATTACK));
			Robot.LevelData.SegmentAABBTree = null;
			Assert.True(Fly(spot, 900, () => Sub(sniper) == AISubmodeType.BACKUP, () => sniper.transform.position = new Vector3(-100f, 0f, 0f)));
			// Where the ship's segment cuts the level in two (the practice level is a row of segments), no search for a goal
			// runs on into the cut-off part.
			StartLevel(1);
			Ship.m_invulnerable = true;
			foreach (var r in Robots()) r.gameObject.SetActive(false);
			UnityEngine.Random.InitState(3);
			sniper = GameManager.SpawnNewRobotNoParent(LevelScenes.Cell(0, 0, 5), (int)EnemyType.RECOIL).GetComponent<Robot>();
			Assert.True(Fly(LevelScenes.Cell(0, 0, 6), 900, () => Sub(sniper) == AISubmodeType.BACKUP, () => sniper.transform.position = LevelScenes.Cell(0, 0, 5)));
			Assert.DoesNotContain("Bogus path in StorePath.", Log);
		}

		// A robot's volleys at the held ship: when, its distance, aim and fire positions then, the shots and where they start.
		class Volley { public float time, dist, aim; public Vector3[] guns, at; public List<Projectile> shots = new List<Projectile>(); }

		static List<Volley> Volleys(Robot r, ProjType type, int count, Vector3 ship)
		{
			var pool = GameManager.m_proj_manager[(int)type];
			int next = pool.m_next_proj;
			var volleys = new List<Volley>();
			Fly(ship, 900, () => volleys.Count >= count, () =>
			{
				var v = new Volley { time = Time.time, dist = (r.transform.position - ship).magnitude, aim = Vector3.Angle(r.transform.forward, ship - r.transform.position), guns = r.fire_pos.Select(f => f.position).ToArray() };
				for (; next != pool.m_next_proj; next = (next + 1) % pool.m_proj.Length) v.shots.Add(pool.m_proj[next]);
				v.at = v.shots.Select(p => p.c_transform.position).ToArray();
				if (v.shots.Count > 0) volleys.Add(v);
			});
			return volleys;
		}

		[Fact]
		public void DronesDualsAndTheMinibossFireAtTheShipInRangeAngleAndViewInTheirRhythm()
		{
			StartLevel(1);
			Robot drone = R("Drone");
			Vector3 ship = new Vector3(0f, 0f, 35f);
			var volleys = Volleys(drone, ProjType.ENEMY_CORE1, 10, ship);
			Assert.True(Playing("fire_drone") && Ship.m_hitpoints < 100f);
			foreach (var v in volleys)
			{
				Assert.True(v.dist < drone.AI_fire_dist && v.aim < drone.AI_fire_angle);
				Assert.All(v.shots, p => Assert.Same(drone.gameObject, p.m_owner));
				Assert.All(v.at, p => Assert.Contains(p, v.guns));
			}
			// Normal difficulty: a volley each 0.275 s (±20%), a 1.3 s (±20%) pause after 3 to 5.
			var gaps = volleys.Skip(1).Select((v, i) => v.time - volleys[i].time).ToArray();
			Assert.True(gaps.Min() > 0.8f * GameManager.dl_drone_refire_average[1] - 0.02f);
			int pause = Array.FindIndex(gaps, g => g > 0.5f);
			Assert.InRange(pause + 1, 3, 5);
			Assert.InRange(gaps[pause], 0.8f * GameManager.dl_drone_refire_pattern_average[1] - 0.02f, 1.2f * GameManager.dl_drone_refire_pattern_average[1] + 0.02f);

			// A dual and the miniboss, spawned as the game spawns robots: both guns at once, with their own sounds.
			drone.gameObject.SetActive(false);
			foreach (var type in new[] { EnemyType.DUAL, EnemyType.MINIBOSS })
			{
				var r = GameManager.SpawnNewRobotNoParent(ship + Vector3.forward * 25f, (int)type).GetComponent<Robot>();
				var v = Volleys(r, ProjType.CORE3, 1, ship)[0];
				Assert.Equal(v.guns.OrderBy(g => g.x), v.at.OrderBy(g => g.x));
				Assert.True(type == EnemyType.DUAL ? Playing("fire_dual_left") && Playing("fire_dual_right") : Playing("fire_miniboss"));
				r.gameObject.SetActive(false);
			}
		}

		[Fact]
		public void RobotsDodgePlayerShotsHeadedAtThem()
		{
			StartLevel(1, pad: true);
			Robot drone = R("Drone");
			Vector3 ship = new Vector3(0f, 0f, 10f);
			Assert.True(Fly(ship, 300, () => Mode(drone) == AIModeType.APPROACH && drone.transform.position.z < 45f));
			Func<float> sideways = () => new Vector2(drone.c_rigidbody.velocity.x, drone.c_rigidbody.velocity.y).magnitude;
			Action fire = () => { Pad.SetAxis(5, 1f); Fly(ship, 2); Pad.SetAxis(5, 0f); };
			// A shot that passes by: no dodge.
			Facing = Quaternion.Euler(0f, 30f, 0f);
			fire();
			Fly(ship, 30);
			Assert.True(Get<float>(drone, "dodge_timer") <= 0f && sideways() < 0.5f);
			// One headed at it: a sideways impulse (4.5 m/s ±20% on normal), then no dodge for 0.9 s.
			Facing = Quaternion.LookRotation(drone.transform.position - ship);
			fire();
			Assert.True(Fly(ship, 10, () => Get<float>(drone, "dodge_timer") > 0f));
			Assert.Equal(GameManager.dl_dodge_timer_reset[1], Get<float>(drone, "dodge_timer"), 2);
			Assert.InRange(sideways(), 0.8f * drone.dodge_speed - 0.3f, 1.2f * drone.dodge_speed);
		}

		[Fact]
		public void HitsTakeHitPointsByDifficultyStunDarkenThePiecesKnockThemLooseAndPush()
		{
			StartLevel(1, 2);
			Robot dual = R("Dual");
			var body = dual.transform.Find("dual_body").GetComponent<MeshFilter>();
			Hit(dual, 20f, Vector3.right);
			// Hard: 0.85 of the damage; stun 20 x 0.02 x 0.7 = 0.28 s, above the 0.2 s that freezes its thinking.
			Assert.Equal(150f - 20f * 0.85f, dual.hp, 3);
			Assert.Equal(0.28f, Get<float>(dual, "m_stun_amt_timer"), 3);
			Frames(2);
			Assert.True(Mode(dual) == AIModeType.ASLEEP && dual.recently_hit);
			Frames(6);
			Assert.NotEqual(AIModeType.ASLEEP, Mode(dual));
			// Pushed along the shot and turned toward where it struck; the body darkened by (1.75 - 1) x 1 x 70 plus 0 to 9.
			Assert.True(dual.c_rigidbody.velocity.x > 0f && dual.c_rigidbody.angularVelocity.magnitude > 0f);
			Assert.InRange(body.mesh.colors32[0].r, 255 - 52 - 9, 255 - 52);
			int pieces = dual.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("d_"));
			Hit(dual, 120f, Vector3.right);
			Assert.Equal(0.65f, Get<float>(dual, "m_stun_amt_timer"));   // capped
			Frames(1);
			// At a fifth of its hit points a plate comes loose (and shatters) with sparks and a bang.
			Assert.Equal(pieces - 1, dual.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("d_")));
			Assert.Subset(new HashSet<string>(GameManager.m_container_effects.GetComponentsInChildren<Transform>().Select(t => t.name)), new HashSet<string> { "exp_sparks1(Clone)", "exp_streaks1(Clone)" });
			Assert.True(Playing("robot_damage_explode"));
		}

		static GameObject[] Drops() { return EngineHost.AllGameObjects.Where(g => g.name.EndsWith("(Clone)") && g.GetComponent<Item>() != null).ToArray(); }

		[Fact]
		public void DyingRobotsExplodeIntoDebrisThatDiesItsOwnWayAndDropTheirItemsOrAPityDrop()
		{
			StartLevel(1);
			UnityEngine.Random.InitState(3);
			// The level's drone drops its one shield where it blows up; no two robots in a row blow up the same way.
			Robot drone = R("Drone");
			var types = new List<Robot.ExplosionType>();
			Hit(drone, 1000f, Vector3.forward);
			types.Add(Robot.m_last_explosion_type);
			Vector3 at = drone.transform.position;
			for (int i = 0; i < 300 && drone.alive; i++) { at = drone.transform.position; Frames(1); }
			Assert.False(drone.alive || drone.gameObject.activeSelf);
			var shield = Assert.Single(Drops());
			Assert.Equal("entity_item_powerup_shield(Clone)", shield.name);
			Assert.True((shield.transform.position - at).magnitude < 2f && shield.GetComponent<Rigidbody>().velocity.magnitude > 1f);
			var body = Assert.Single(GameManager.m_container_debris.GetComponentsInChildren<RobotDebris>());
			Assert.Equal(new object[] { "drone_body", 8, true }, new object[] { body.name, body.gameObject.layer, body.GetComponent<Rigidbody>() != null });
			Assert.True((body.transform.position - at).magnitude < 2f);
			Frames(1);
			var parts = body.GetComponentsInChildren<Transform>().Select(t => t.name).ToArray();
			Assert.Equal(new[] { body.m_trail_effect != RobotDebris.TrailEffect.NONE, body.m_scorch_effect == RobotDebris.ScorchEffect.SCORCH1 },
				new[] { parts.Any(n => n.StartsWith("debris_trail")), parts.Contains("shell_glowing1(Clone)") });

			// Robots without a drop of their own, the ship unhurt: a shield or energy half the time or so; each kill
			// without one makes the next likelier by 0.05, a drop starts that over.
			Ship.m_invulnerable = true;
			var debris = new Dictionary<RobotDebris, KeyValuePair<RobotDebris.DeathEffect, float>>();
			Action<float> watch = dt =>
			{
				foreach (var d in GameManager.m_container_debris.GetComponentsInChildren<RobotDebris>()) debris[d] = new KeyValuePair<RobotDebris.DeathEffect, float>(d.m_death_effect, d.transform.localScale.x);
				Frames(1, dt);
			};
			var pities = new List<float>();
			for (int kill = 0; kill < 8; kill++)
			{
				var r = GameManager.SpawnNewRobotNoParent(new Vector3(0f, 0f, 20f + 4f * kill), (int)EnemyType.DRONE).GetComponent<Robot>();
				float pity = Robot.PITY_DROPPER;
				int drops = Drops().Length;
				Hit(r, 1000f, Vector3.forward);
				types.Add(Robot.m_last_explosion_type);
				for (int i = 0; i < 300 && r.alive; i++) watch(1f / 60f);
				var dropped = Drops().Skip(drops).Select(g => g.name).ToArray();
				Assert.Equal(dropped.Length == 0 ? pity + 0.05f : 0f, Robot.PITY_DROPPER, 4);
				Assert.Subset(new HashSet<string> { "entity_item_powerup_shield(Clone)", "entity_item_powerup_energy(Clone)" }, new HashSet<string>(dropped));
				pities.Add((float)Math.Round(Robot.PITY_DROPPER, 2));
			}
			Assert.True(pities.Contains(0f) && pities.Contains(0.05f));
			// Debris that blows up, shatters (through the Exploder) or shrinks away; what drifts on for long (30 to 90 s)
			// ends shrinking or shattering too.
			Func<RobotDebris.DeathEffect, bool> gone = e => debris.Any(d => d.Key == null && d.Value.Key == e && (e != RobotDebris.DeathEffect.SHRINK || d.Value.Value < 0.1f));
			Assert.Contains(debris, d => d.Value.Key == RobotDebris.DeathEffect.NEVER_DIE);
			for (int i = 0; i < 10 * 95 && debris.Keys.Any(d => d != null); i++) watch(0.1f);
			Assert.True(gone(RobotDebris.DeathEffect.SHATTER) && gone(RobotDebris.DeathEffect.SHRINK) && (gone(RobotDebris.DeathEffect.EXPLODE_NORMAL) || gone(RobotDebris.DeathEffect.EXPLODE_MAJOR)));
			Assert.DoesNotContain(debris.Keys, d => d != null);
			Assert.All(types.Skip(1).Select((t, i) => t != types[i]), Assert.True);
		}

		[Fact]
		public void TheReactorsDeathSetsTheSelfDestructThatKillsTheShipAtZeroUnlessItLeavesByTheExit()
		{
			StartLevel(2);
			Ship.m_invulnerable = true;
			Robot reactor = R("Reactor");
			int kills = StateManager.m_challenge_robots_destroyed;
			Hit(reactor, 1000f, Vector3.forward);
			Frames(2);
			Assert.True(Mode(reactor) == AIModeType.DYING && reactor.transform.Find("core") == null);
			Assert.Equal(kills, StateManager.m_challenge_robots_destroyed);   // not a challenge kill
			Assert.True(StateManager.m_must_escape && Playing("self_destruct_on"));
			Assert.Contains("SELF DESTRUCT SEQUENCE ACTIVATED!", Hud);
			Assert.Contains("SELF DESTRUCT: 45", Hud);
			// The last ten seconds are counted aloud and on the HUD, with the alarm.
			var counts = new List<string>();
			while (StateManager.m_escape_timer > 3.5f)
			{
				Frames(1, 0.05f);
				bool first = counts.Count == 0;
				counts.AddRange(Hud.Where(r => r.EndsWith("!") && char.IsDigit(r[0]) && !counts.Contains(r)));
				if (first && counts.Count == 1) Assert.True(Playing("count_10") && Playing("alarm"));
			}
			Assert.Equal(new[] { "10!", "9!", "8!", "7!", "6!", "5!", "4!" }, counts);
			Assert.Contains("SELF DESTRUCT: 4", Hud);

			// Out by the exit door: the next level, no countdown.
			Ship.transform.position = new Vector3(0f, 0f, 119f);
			for (int i = 0; i < 10 && Application.loadedLevel == 2; i++) Frames(1);
			Frames(2);
			Assert.Equal(new object[] { 3, GameState.GAMEPLAY, false }, new object[] { Application.loadedLevel, State, StateManager.m_must_escape });

			// Here the countdown runs out: the ship dies with the final blast (the reactor with it), and the game ends.
			Ship.m_invulnerable = true;
			reactor = R("Reactor");
			Hit(reactor, 1000f, Vector3.forward);
			for (int i = 0; i < 20 * 47 && !Ship.m_dying; i++) Frames(1, 0.05f);
			Assert.True(Ship.m_dying && Playing("final_blast") && !reactor.alive);
			for (int i = 0; i < 600 && Rows(UIElementType.TEASER_COMPLETE_MENU) == null; i++) Frames(1);
			Assert.Equal("TEASER COMPLETE", Rows(UIElementType.TEASER_COMPLETE_MENU)[0]);
		}

		[Fact]
		public void TheReactorSpawnsChildrenToItsLimitAndChallengeModeSpawnsAsRobotsDieAndKeepsTheBestScore()
		{
			StartLevel(2);
			Ship.m_invulnerable = true;
			Robot reactor = R("Reactor");
			Func<Robot[]> children = () => Robots().Where(r => r.gen_parent == reactor && r.alive).ToArray();
			Vector3 ship = reactor.transform.position + Vector3.forward * -30f;   // within its 40
			var spawned = new List<float>();
			bool flash = true;
			Action<int> watch = frames => Fly(ship, frames, null, () =>
			{
				if (children().Length <= spawned.Count(t => t >= 0f) - spawned.Count(t => t < 0f)) return;
				spawned.Add(Time.time);
				flash &= EngineHost.AllGameObjects.Any(g => g.name == "fx_robot_spawn(Clone)");
			});
			watch(60 * 20);
			var kids = children();
			Assert.Equal(new[] { 3, 3 }, new[] { kids.Length, reactor.gen_children });
			Assert.All(kids, k => Assert.Equal(EnemyType.DRONE, k.type));
			Assert.InRange(spawned[2] - spawned[1], reactor.AI_refire_time - 0.05f, reactor.AI_refire_time + 0.05f);   // (waking cut the first wait)
			Assert.True(flash);
			Hit(kids[0], 1000f, Vector3.forward);
			spawned.Add(-1f);
			Assert.Equal(2, reactor.gen_children);
			watch(60 * 7);
			Assert.Equal(3, children().Length);

			// Challenge mode: each kill brings one or two new Blades, Recoil or red Recoil robots at the level's spawn segments;
			// a few of them run away, to spawn segments of the same level. The most robots counted at a spawn is kept.
			Func<int[], int, int> challenge = (segs, kills) =>
			{
				int runaways = 0, most = StateManager.m_challenge_max_robots;
				for (int kill = 0; kill < kills; kill++)
				{
					var before = Robots();
					Hit(before.First(r => r.alive && Mode(r) != AIModeType.DYING), 1000f, Vector3.forward);
					most = Math.Max(most, GameManager.m_robot_list.Count(r => r != null));
					Assert.Equal(most, StateManager.m_challenge_max_robots);
					var fresh = Robots().Except(before).ToArray();
					Assert.InRange(fresh.Length, 1, 2);
					Assert.All(fresh, r => Assert.Contains(r.FindSegmentContainingWorldPositionRobot(r.transform.position), segs));
					Assert.All(fresh, r => Assert.Contains(r.type, new[] { EnemyType.BLADES, EnemyType.RECOIL, EnemyType.RECOIL_RED }));
					Fly(new Vector3(0f, 0f, 10f), 40, null, () =>
					{
						var away = Robots().Where(r => r.alive && Mode(r) == AIModeType.RUNAWAY).ToArray();
						Assert.All(away, r => Assert.True(Get<bool>(r, "AI_always_runaway")));   // only those
						Assert.All(away, r => Assert.Contains(Get<int>(r, "AI_robot_runaway_segment"), segs));
						runaways = Math.Max(runaways, away.Length);
					});
				}
				return runaways;
			};
			StartLevel(4);
			Ship.m_invulnerable = true;
			UnityEngine.Random.InitState(1);
			Assert.InRange(challenge(new[] { 152, 158, 142, 136, 126, 206, 201, 187, 160, 104, 168, 120, 124, 181, 94 }, 20), 1, 2);   // Caverns' list
			Assert.Contains("ROBOTS DESTROYED: 20", Hud);
			// Twenty kills on normal unlock the vortex.
			Assert.True(StateManager.m_bonus_vortex && PlayerShip.m_weapon_level[(int)WeaponType.VORTEX] == Unlock.UNLOCKED);
			Assert.Equal(new[] { "20 ROBOTS DESTROYED!", "A SECRET WEAPON! VORTEX UNLOCKED!" }, Rows(UIElementType.SIMPLE_POPUP));
			// Pausing keeps the best score of this difficulty; quitting saves it for the next start.
			Press(KeyCode.Escape);
			Frames(35);
			Assert.Equal(new[] { 20, 0 }, new[] { StateManager.m_challenge_best[0], StateManager.m_challenge_best_hard[0] });
			foreach (var key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return }) Press(key);
			Frames(35);
			Start(keepPreferences: true);
			Frames(65);
			foreach (var key in new[] { KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return }) { Press(key); Frames(key == KeyCode.DownArrow ? 0 : 35); }
			Assert.Contains("  CHALLENGE CAVERNS: BEST 20 NORMAL, 0 HARD", Rows(UIElementType.LEVEL_SELECT_MENU));
			StartLevel(5);
			Ship.m_invulnerable = true;
			Assert.InRange(challenge(new[] { 210, 203, 62, 63, 191, 193, 218, 227, 123, 118, 57, 155, 158, 235, 108, 175, 57, 98, 181, 180, 42, 52, 21, 11 }, 20), 1, 2);   // Foundry's
		}

		[Fact]
		public void TheRobotListFollowsTheLevelEveryThirtyFramesAndPlayerShotsFillTheProjectileTracker()
		{
			StartLevel(1, pad: true);
			while (Time.frameCount % 30 != 0) Frames(1);
			Assert.Equal(Robots().OrderBy(r => r.name), GameManager.m_robot_list.OrderBy(r => r.name));
			Robot dual = R("Dual");
			Hit(dual, 1000f, Vector3.forward);
			while (dual.alive) Frames(1);
			var spawned = GameManager.SpawnNewRobotNoParent(new Vector3(0f, 0f, 100f), (int)EnemyType.DRONE).GetComponent<Robot>();
			while (Time.frameCount % 30 != 29) Frames(1);
			Assert.Contains(dual, GameManager.m_robot_list);
			Frames(1);
			Assert.DoesNotContain(dual, GameManager.m_robot_list);
			Assert.Contains(spawned, GameManager.m_robot_list);
			Assert.Equal(3, GameManager.m_robot_list.Count);

			// Each player shot is noted (its type and pool slot) in a ring of 50; robots' shots are not.
			var pool = GameManager.m_proj_manager[(int)ProjType.IMPULSE];
			var enemy = GameManager.m_proj_manager[(int)ProjType.ENEMY_CORE1];
			int shots = 0, enemyShots = 0;
			Ship.m_invulnerable = true;
			Pad.SetAxis(5, 1f);
			for (int i = 0; i < 600 && shots < 52; i++)
			{
				int next = pool.m_next_proj, enemyNext = enemy.m_next_proj;
				Frames(1);
				shots += (pool.m_next_proj - next + pool.m_proj.Length) % pool.m_proj.Length;
				enemyShots += (enemy.m_next_proj - enemyNext + enemy.m_proj.Length) % enemy.m_proj.Length;
			}
			Pad.SetAxis(5, 0f);
			Assert.True(enemyShots > 0);
			Assert.Equal(shots % Robot.MAX_PROJECTILE_LIST, Robot.m_next_proj);
			var last = Robot.ProjectileList[(Robot.m_next_proj + Robot.MAX_PROJECTILE_LIST - 1) % Robot.MAX_PROJECTILE_LIST];
			Assert.Equal(new object[] { true, (int)ProjType.IMPULSE, (pool.m_next_proj + pool.m_proj.Length - 1) % pool.m_proj.Length }, new object[] { last.alive, last.type, last.slot });
		}

		[Fact]
		public void ARobotCountsAPlayerInPlainViewAsSeenOnTheFramesAfterATestNotOneInEight()
		{
			StartLevel(1);
			Ship.m_invulnerable = true;
			Robot drone = R("Drone"), dual = R("Dual");
			Vector3 ship = new Vector3(0f, 0f, 10f);
			Assert.True(Fly(ship, 16, () => Get<bool>(drone, "target_visible")));
			Fly(ship, 48, null, () => Assert.True(Get<bool>(drone, "target_visible") && Get<bool>(drone, "prior_target_visible")));
			// Behind a closed door the ship is not seen, though straight ahead and near (35); on the robot's side it is.
			Fly(new Vector3(0f, 0f, 95f), 48, null, () => Assert.False(Get<bool>(dual, "target_visible")));
			Assert.True(Fly(new Vector3(0f, 0f, 110f), 16, () => Get<bool>(dual, "target_visible")));
			// Past 80 no ray is cast: what the last one saw stands, doors or not; nearer, the doors hide the ship again.
			Fly(new Vector3(0f, 0f, 20f), 48, null, () => Assert.True(Get<bool>(dual, "target_visible")));
			Assert.True(Fly(new Vector3(0f, 0f, 55f), 16, () => !Get<bool>(dual, "target_visible")));
		}

		[Fact]
		public void OnlyTheFirstLethalHitStartsTheDeathLaterHitsShoveTheWreckAndHastenTheBlast()
		{
			StartLevel(2);
			UnityEngine.Random.InitState(4);
			Robot reactor = R("Reactor");
			Fly(reactor.transform.position + Vector3.forward * -30f, 120, () => reactor.gen_children == 2);
			Robot child = Robots().First(r => r.gen_parent == reactor);
			int kills = StateManager.m_challenge_robots_destroyed;
			Hit(child, 1000f, Vector3.forward);
			var dying = new object[] { AIModeType.DYING, Robot.ExplosionType.STAGED, 1, kills + 1 };
			Assert.Equal(dying, new object[] { Mode(child), Robot.m_last_explosion_type, reactor.gen_children, StateManager.m_challenge_robots_destroyed });
			float timer = Get<float>(child, "m_dying_timer"), vx = child.c_rigidbody.velocity.x;
			Hit(child, 30f, Vector3.right, 500f);
			Assert.Equal(timer - 3f, Get<float>(child, "m_dying_timer"), 4);
			Assert.Equal(vx + 500f / child.c_rigidbody.mass / 100f, child.c_rigidbody.velocity.x, 4);
			Assert.Equal(dying, new object[] { Mode(child), Robot.m_last_explosion_type, reactor.gen_children, StateManager.m_challenge_robots_destroyed });

			// A robot that explodes at once is inactive after the first lethal hit: a second one in the same step misses it.
			Robot other = Robots().First(r => r.gen_parent == reactor && r != child);
			UnityEngine.Random.InitState(1);
			Hit(other, 1000f, Vector3.forward);
			Hit(other, 1000f, Vector3.forward);
			Assert.Equal(new object[] { Robot.ExplosionType.FIREY, false, kills + 2 }, new object[] { Robot.m_last_explosion_type, other.gameObject.activeSelf, StateManager.m_challenge_robots_destroyed });
		}
	}
}
