/*
 * Runs a pickup object: it spins in place, reacts when the player ship's rigidbody touches its
 * trigger, and applies the effect that matches its item type. Awake caches the transform and
 * sphere collider and picks a random starting angle. Start then calls Spew on the object itself
 * unless it was already spewed, so that every item gets a Rigidbody and an enlarged "_trigger"
 * child. On a successful pickup, a respawning item is moved 1000 units down for 90 to 120 seconds,
 * and any other item is destroyed.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
	public Overload.ItemType m_type;
	public GameObject m_death_particle;
	/// <summary>
	/// When true, a collected item hides and comes back later instead of being destroyed.
	/// </summary>
	public bool m_respawning;
	public float m_rotate_speed = 90f;
	public float m_push_multiplier = 1f;
	public int m_amount = 1;
	private float m_rotation;
	private Transform c_transform;
	private SphereCollider c_collider;
	private Rigidbody c_rigidbody;
	private GameObject m_movement_child;
	private GameObject go;
	/// <summary>
	/// Set by Spew so that Start does not run it a second time on the same object.
	/// </summary>
	private bool spewed;
	private float m_reappear_timer;
	private bool m_disappeared;
	
	// Use this for initialization
	void Awake()
	{
		go = this.gameObject;
		c_transform = GetComponent<Transform>();
		c_collider = GetComponent<SphereCollider>();
		if (c_collider == null)
		{
			// Falls back to a child collider; Spew later reads its radius to size the trigger.
			c_collider = GetComponentInChildren<SphereCollider>();
		}
		m_rotation = Random.Range(0f, 360f);
	}

	void Start()
	{
		if (!spewed)
		{
			Spew(go, c_transform.position, Vector3.zero, true);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_disappeared)
		{
			// The countdown uses the fixed RUtility.FRAMETIME_GAME step per frame, not
			// Time.deltaTime.
			m_reappear_timer -= RUtility.FRAMETIME_GAME;
			if (m_reappear_timer <= 0f)
			{
				Reappear();
			}
		}
		else if (m_rotate_speed != 0)
		{
			// Wraps the angle, e.g. 350 + 90 * 0.5 = 395, which becomes 35.
			m_rotation = (m_rotation + m_rotate_speed * Time.deltaTime) % 360;
			// c_rigidbody is only assigned by Spew, so there is no spin before it has run.
			if (c_rigidbody)
			{
				c_rigidbody.rotation = Quaternion.Euler(0, m_rotation, 0);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Only the player ship's own rigidbody counts; robots and loose colliders are ignored.
		if (other.attachedRigidbody == null || other.attachedRigidbody.gameObject != GameManager.m_player_ship.gameObject)
		{
			return;
		}

		SoundEffect sound_index = SoundEffect.powerup_pickup2;
		PlayerShip player = GameManager.m_player_ship;
		bool success = false;
		switch (m_type)
		{
			// Shield and energy amounts come from per-difficulty tables indexed by
			// GameManager.m_difficulty_level.
			case Overload.ItemType.POWERUP_SHIELD:	success = player.AddArmor(GameManager.dl_powerup_shields[GameManager.m_difficulty_level], false); break;
			case Overload.ItemType.POWERUP_ENERGY:	success = player.AddEnergy(GameManager.dl_powerup_energy[GameManager.m_difficulty_level], false); break;
			case Overload.ItemType.POWERUP_AMMO:	success = player.AddAmmo(100, false); break;
			case Overload.ItemType.MISSILE_FALCON:
				// The missile is unlocked even if adding ammo fails; only the ammo result decides
				// success.
				player.UnlockMissile(Overload.MissileType.FALCON);
				success = player.AddMissileAmmo(m_amount, Overload.MissileType.FALCON, false);
				break;
			case Overload.ItemType.MISSILE_HUNTER:
				player.UnlockMissile(Overload.MissileType.HUNTER);
				success = player.AddMissileAmmo(m_amount, Overload.MissileType.HUNTER, false);
				break;
			case Overload.ItemType.MISSILE_DEVASTATOR:
				player.UnlockMissile(Overload.MissileType.DEVASTATOR);
				success = player.AddMissileAmmo(m_amount, Overload.MissileType.DEVASTATOR, false);
				break;
			case Overload.ItemType.MISSILE_CREEPER:
				player.UnlockMissile(Overload.MissileType.CREEPER);
				success = player.AddMissileAmmo(m_amount, Overload.MissileType.CREEPER, false);
				break;
			case Overload.ItemType.WEAPON_DRILLER:		success = player.UnlockWeapon(Overload.WeaponType.DRILLER, false); break;
			case Overload.ItemType.WEAPON_FLAK:			success = player.UnlockWeapon(Overload.WeaponType.FLAK_CANNON, false); break;
			case Overload.ItemType.WEAPON_VORTEX:		success = player.UnlockWeapon(Overload.WeaponType.VORTEX, false); break;
			case Overload.ItemType.WEAPON_THUNDERBOLT:	success = player.UnlockWeapon(Overload.WeaponType.THUNDERBOLT, false); break;
			case Overload.ItemType.KEY_GENERIC: success = player.AddKey(); break;
		}
		// Types with no case leave success false, so the item stays and nothing plays.
		if (success)
		{
			GameManager.m_shake_manager.PlayCameraShake(Overload.CameraShakeType.POWERUP_PICKUP, 1f, 1f);
			GameManager.m_audio_layer.PlayCue2D(78, 1f, 0f);
			GameManager.m_audio_layer.PlayCue2D(56, 0.2f, 0f);

			if (m_death_particle != null)
			{
				ExplosionManager.CreateExplosionEffect(m_death_particle, c_transform);
			}
			if (m_respawning)
			{
				Disappear();
			}
			else
			{
				Destroy(go);
			}
		}
	}

	public void Disappear()
	{
		m_disappeared = true;
		m_reappear_timer = Random.Range(90f, 120f);
		// Hides the item by moving it 1000 units down; Reappear undoes exactly this offset.
		c_transform.position = c_transform.position + Vector3.up * -1000f;
	}
	public void Reappear()
	{
		m_disappeared = false;
		c_transform.position = c_transform.position + Vector3.up * 1000f;
	}

	/// <summary>
	/// With placed false, spawns a copy of the given prefab at pos; with placed true, prepares the
	/// given object itself.
	/// </summary>
	public static void Spew(GameObject type, Vector3 pos, Vector3 vel, bool placed = false)
	{
		GameObject item;
		if (!placed)
		{
			item = (GameObject)Instantiate(type, pos, Quaternion.identity);
		}
		else
		{
			item = type;
		}

		Item item_item = item.GetComponent<Item>();
		Rigidbody rb = item.GetComponent<Rigidbody>();
		if (!rb)
		{
			// A Rigidbody added here floats with no gravity and slows down through drag.
			item_item.c_rigidbody = rb = item.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.mass = 5;
			rb.drag = 0.45f;
			rb.angularDrag = 0.5f;
			rb.detectCollisions = true;
		}
		else
		{
			item_item.c_rigidbody = rb;
		}
		// Scales the launch velocity, e.g. (0,0,10) with a multiplier of 1.5 gives (0,0,15).
		rb.velocity = vel * item_item.m_push_multiplier;

		GameObject _trigger = item.GetChildByName("_trigger");
		if (!_trigger)
		{
			GameObject _collider = new GameObject();
			_collider.name = "_trigger";
			_collider.transform.position = pos;
			_collider.transform.parent = item.transform;
			_collider.tag = "IgEx";
			_collider.layer = (int)Overload.UnityObjectLayers.ITEMS;
			SphereCollider sc = _collider.AddComponent<SphereCollider>();
			// The trigger is 0.25 larger than the solid collider, e.g. radius 0.5 becomes 0.75, so
			// pickup fires before contact.
			sc.radius = item_item.c_collider.radius + 0.25f;
			sc.isTrigger = true;
			item_item.m_movement_child = _collider;
		}

		item_item.spewed = true;
	}
}
