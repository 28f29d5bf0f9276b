/*
 * Turns player input into rigidbody forces for one ship, and handles its weapons, missiles,
 * pickups, damage and death. Update runs once per frame: it handles pause, damage flashes, camera
 * shake and FOV, weapon and missile firing, zoom, 90-degree roll presses, target search, cheats
 * and editor debug keys. FixedUpdate then applies thrust, boost, bobbing, turning, aim assist,
 * queued rolls and auto-leveling as physics forces. The loadout, bullet ammo and missile ammo are
 * static and are rebuilt by InitializeForNewGame. ApplyDamage sets m_dying once hitpoints reach
 * zero, after which Update runs only DyingUpdate and then DeadUpdate, which pauses the game. Start
 * must run before the static AngleSpread helpers are used, because they read the static
 * c_transform.
 */
using UnityEngine;
using Overload;

public class PlayerShip : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into c_lights. HEADLIGHT1 and HEADLIGHT2 must stay adjacent, because
    /// the headlight key loops over the range between them; NUM equals the count of real entries.
    /// </summary>
    public enum PSLights
    {
        HEADLIGHT1      = 0,
        HEADLIGHT2,
        BOOST,
        THUNDERBOLT,

        NUM
    }

    /// <summary>
    /// Matches a typed word one character at a time, keeping its progress in m_index between calls
    /// and frames.
    /// </summary>
    private class Cheat
    {

        private string m_string;
        private System.Action m_action;
        private int m_index;


        public Cheat(string s, System.Action a)
        {
            m_string = s;
            m_action = a;
            m_index = 0;
        }


        /// <summary>
        /// Returns the stored action when c completes the word, and otherwise null. m_string must
        /// be non-empty, because indexing an empty string at zero throws.
        /// </summary>
        public System.Action CheckChar(char c)
        {
            // A matching character advances the index. Any mismatch sends progress back to zero,
            // and the mismatching character is not tested again as a first letter, so the word has
            // to arrive as one unbroken run.
            if (m_string[m_index] == c)
            {
                m_index++;
                if (m_index == m_string.Length)
                {
                    // Rewinding after a full match lets the same word fire again the next time it
                    // is typed.
                    m_index = 0;
                    return m_action;
                }
            }
            else
            {
                m_index = 0;
            }

            return null;
        }
    }


    /// <summary>
    /// The two-argument Add overload lets InitializeCheats write its collection initializer as a
    /// list of word and action pairs.
    /// </summary>
    private class CheatList : System.Collections.Generic.List<Cheat>
    {

        public CheatList() { }

        public void Add(string s, System.Action a)
        {
            this.Add(new Cheat(s, a));
        }
    }



    /// <summary>
    /// The ceiling for AddArmor. ApplyDamage has no floor, so hitpoints can go below zero.
    /// </summary>
    public const float MAX_HITPOINTS = 200f;
    public const float DEFAULT_HITPOINTS = 100f;
    /// <summary>
    /// The ceiling AddEnergy and UnlockAllWeapons fill to. Boosting, firing and flares drain toward
    /// a floor of zero.
    /// </summary>
    public const float MAX_ENERGY = 200f;
    public const float DEFAULT_ENERGY = 100f;
    /// <summary>
    /// The shared cap for the static m_ammo pool, which feeds every weapon that WeaponUsesAmmo
    /// reports true for.
    /// </summary>
    public const int MAX_AMMO = 400;
    /// <summary>
    /// In degrees: DoAutoAim clamps its pitch error to plus or minus this value before turning it
    /// into torque.
    /// </summary>
    public const float MAX_PITCH_DIFF = 5f;
    /// <summary>
    /// In degrees: the yaw counterpart of MAX_PITCH_DIFF, so aim assist never pushes harder than a
    /// 6-degree error would.
    /// </summary>
    public const float MAX_YAW_DIFF = 6f;
    /// <summary>
    /// Targets must be closer than this to be picked, and DoAutoAim scales its pull by (MAX_AA_DIST
    /// - distance) / MAX_AA_DIST. For example, a target 9 units away gets half strength.
    /// </summary>
    public const float MAX_AA_DIST = 18f;
    /// <summary>
    /// The minimum cosine between the ship's forward axis and the direction to a target. A cosine
    /// of 0.94 is roughly a 20-degree half-angle cone.
    /// </summary>
    public const float MIN_AA_DOT = 0.94f;
    /// <summary>
    /// The number of seconds of held fire it takes ThunderCharge to bring m_thunder_power to 1.
    /// Holding for twice this long, 3.6 seconds, pushes power past 2 and starts self-damage.
    /// </summary>
    public const float THUNDER_MAX_TIME = 1.8f;

    /// <summary>
    /// Static, so the current selection is kept when a new ship component replaces the old one.
    /// InitializeForNewGame resets it to IMPULSE and FALCON.
    /// </summary>
    public static WeaponType m_weapon_type;
    public static MissileType m_missile_type;

    /// <summary>
    /// These are indexed by the int cast of WeaponType and MissileType. NextWeapon and the missile
    /// cycling step modulo 6, which matches the length of 6.
    /// </summary>
    public static Unlock[] m_weapon_level = new Unlock[6];
    public static Unlock[] m_missile_level = new Unlock[6];
    /// <summary>
    /// This array is only reset to LOCKED here; no shown code reads it.
    /// </summary>
    public static Unlock[] m_upgrade_level = new Unlock[3];

    ////////Ship Parameters
    public float m_hitpoints = DEFAULT_HITPOINTS;
    public float m_energy = DEFAULT_ENERGY;
    /// <summary>
    /// A single pool shared by every ammo-using weapon. UseAmmo floors it at zero, and AddAmmo caps
    /// it at MAX_AMMO.
    /// </summary>
    public static int m_ammo = 0;
    /// <summary>
    /// The missile count for each type, indexed the same way as MAX_MISSILE_AMMO. AddMissileAmmo
    /// clamps each count to the cap at the same index.
    /// </summary>
    public static int[] m_missile_ammo = new int[6];
    public int[] MAX_MISSILE_AMMO = { 20, 100, 24, 48, 100, 10 };
    /// <summary>
    /// AddKey raises this by one step at a time, stopping once its int value reaches 3.
    /// </summary>
    public DoorLock m_unlock_level;

    [HideInInspector]
    public GameManager gm;

    /// <summary>
    /// Raised by ApplyDamage and by dying. Update lowers it by one unit of RUtility.FRAMETIME_GAME
    /// per frame, with a floor of zero.
    /// </summary>
    [HideInInspector]
    public float m_damage_flash_slow;
    /// <summary>
    /// Each hit adds up to 0.9. Update drains it three times faster than the slow flash and clamps
    /// it to the range 0 to 1.5.
    /// </summary>
    [HideInInspector]
    public float m_damage_flash_fast;
    /// <summary>
    /// Each pickup adds between 0.6 and 1.0. Update drains it at twice the frame time and clamps it
    /// to the range 0 to 1.
    /// </summary>
    [HideInInspector]
    public float m_pickup_flash;

    //Variables to control ship movement
    float m_gamepad_chord_mod = 1.2f;
    /// <summary>
    /// The force per unit of mass per unit of m_move_dir, so acceleration does not depend on the
    /// rigidbody's mass.
    /// </summary>
    float m_slide_force = 30.0f;
    float m_turn_force = 5.2f;
    float m_pitch_multiplier = 0.6f;
    float m_roll_multiplier = 1.3f;
    /// <summary>
    /// Forward thrust is multiplied by this when not boosting. It is also the magnitude above which
    /// the soft speed cap in FixedUpdate starts compressing movement.
    /// </summary>
    float m_forward_boost = 1.07f;
    /// <summary>
    /// While boosting, forward thrust is set to this value whatever the stick reads. It also serves
    /// as the start of the soft cap during a boost.
    /// </summary>
    float m_boost_speed = 1.75f;
    /// <summary>
    /// Scales sideways and vertical thrust while boosting, so the ship steers less at boost speed.
    /// </summary>
    float m_boost_slide = 0.75f;
    bool m_boosting = false;
    /// <summary>
    /// m_boost_shake, m_boost_zoom and m_boost_ui_fade each run from 0 to 1. Update raises them
    /// while boosting and lowers them afterwards.
    /// </summary>
    float m_boost_shake = 0f;
    float m_boost_zoom = 0f;
    public float m_boost_ui_fade = 0f;
    float m_boost_loop_volume = 0f;
    float m_boost_loop_base_vol = 0f;
    /// <summary>
    /// An audio handle index, where -1 means no boost loop is playing. Update stops the sound and
    /// writes -1 back once the fade-out reaches zero volume.
    /// </summary>
    int m_boost_loop_index = -1;
    int m_boost_start_index = -1;

    //Variables to control 90 degree rolling
    float m_roll90_amount_per_press = 10f; //Based on 35 increments at 8% of remaining each, up to 322.9 degrees per second
    /// <summary>
    /// A left press adds to this and a right press subtracts from it. FixedUpdate applies it as
    /// roll torque and then shrinks it by 8 percent each physics step, never letting it cross zero.
    /// </summary>
    float m_roll90_remaining = 0f;
    float m_roll90_force = 3f;

    //Variables to control auto-leveling of the ship
    float m_autolevel_speed = 4f;
    /// <summary>
    /// Indexed by StateManager.opt_auto_leveling. Index 0 is never read for torque, because
    /// leveling only runs when the option is above zero.
    /// </summary>
    float[] m_autolevel_roll_speeds = { 0f, 0.5f, 1.4f, 2.6f };
    /// <summary>
    /// Rises by 0.01 per physics step, so leveling torque reaches full strength after 100 steps. It
    /// drops back to zero in the dead band between the two pitch ranges.
    /// </summary>
    float m_autolevel_fade_in = 0f;

    //Variables to control mouse inputs
    float m_mouse_y_multiplier = 0.8f; //Having this on with hard limits on mouse movement effectively gives us per-axis mouse sens for y/x
    /// <summary>
    /// A low-pass measure of how much the player is moving or turning. It scales aim assist so that
    /// the pull only appears while the ship is being flown.
    /// </summary>
    float m_moving_or_aiming = 0f;
    /// <summary>
    /// The smoothing factor for each StateManager.opt_mouse_smooth setting. A factor of 0 passes
    /// raw mouse input through, and 0.85 keeps 85 percent of the previous value each step.
    /// </summary>
    float[] m_mouse_smoothing = { 0.0f, 0.6f, 0.75f, 0.85f };
    /// <summary>
    /// How much mouse yaw feeds the visual bank for each StateManager.opt_mouse_roll setting. A
    /// value of 0 gives no bank while using the mouse.
    /// </summary>
    float[] m_mouse_rolling = { 0.0f, 0.15f, 0.3f, 0.5f };
    /// <summary>
    /// The soft and hard limits for each StateManager.opt_mouse_limit setting, used by
    /// LimitValueSoftHard. The third entries are wide enough to effectively switch limiting off.
    /// </summary>
    float[] m_mouse_limit_soft = { 1.5f, 3f, 20f };
    float[] m_mouse_limit_hard = { 3f, 7f, 100f };
    Vector2 m_prev_mouse_aim = Vector2.zero; //We do very little smoothing here, only remove single-frame jitters

    //Vars used for bobbing the ship up and down and adding banks
    float m_turning_bank = 0.0f;
    /// <summary>
    /// A sine phase in radians, wrapped to the range 0 to 2π. It drives a gentle up-and-down force
    /// along the ship's up axis.
    /// </summary>
    float m_bobbing = 0.0f;
    /// <summary>
    /// Low-pass filtered random noise added as a drifting force on top of the sine bob.
    /// </summary>
    Vector3 m_random_bob = Vector3.zero;
    /// <summary>
    /// A fixed 90-degree turn about x. The steep-pitch leveling branch applies it so that roll can
    /// be read from a frame that is not near gimbal lock.
    /// </summary>
    static Quaternion AXIS_QUAT = Quaternion.Euler(90f, 0f, 0f);

    public static Vector2 debug_right_stick = Vector2.zero;

    /// <summary>
    /// Set every physics step. It holds the final thrust vector after boost, the caps, zoom and
    /// half speed have all been applied.
    /// </summary>
    Vector3 m_move_dir;

    //Variables to control aim assist
    float m_aim_assist_speed = -0.07f;
    /// <summary>
    /// This is negative so that torque works against the angle error measured in DoAutoAim. The
    /// multiplier below weakens the pitch part relative to yaw.
    /// </summary>
    float m_aim_assist_pitch_multiplier = 0.8f;
    float m_aim_assist_timer;
    float m_aim_assist_fade;
    /// <summary>
    /// The target chosen by FindBestAATarget, or null when nothing is in range and inside the cone.
    /// </summary>
    Transform m_aim_assist_transform;

    /// <summary>
    /// Indexed by StateManager.opt_fov. AdjustFOV divides the chosen value by an aspect-ratio
    /// factor to get SCREEN_FOV.
    /// </summary>
    public static float[] DEFAULT_FOV = { 68f, 70f, 72f, 74f, 76f };
    /// <summary>
    /// This starts at the middle entry, 72, until AdjustFOV recomputes it for the real screen.
    /// </summary>
    public static float SCREEN_FOV = DEFAULT_FOV[2];
    public float m_dead_timer;
    public bool m_dead;
    private CheatList Cheats;
    /// <summary>
    /// Toggled by F8 in the editor. When on, the final thrust vector is halved.
    /// </summary>
    bool half_speed = false;
    /// <summary>
    /// Ranges from 0.55, fully zoomed, to 1. It scales FOV, thrust (through its square root) and
    /// turning torque.
    /// </summary>
    float m_zoom_amt = 1.0f;
    bool m_zoom_on = false;
    float m_dash_refire_time;
    /// <summary>
    /// Shared by primary fire, flares and dash. Each of these writes its own delay here, so firing
    /// one holds off the others.
    /// </summary>
    float m_refire_time;
    bool m_alternating_fire;
    /// <summary>
    /// Static charge level that grows while the thunderbolt is held. It can rise past 2, which
    /// triggers self-damage, but is capped at 1 when fired.
    /// </summary>
    public static float m_thunder_power;
    /// <summary>
    /// The rotation in degrees applied to the vortex spread. Each vortex shot advances it by 335,
    /// which is the same as stepping back by 25.
    /// </summary>
    public float m_fire_angle = 0f;
    public float m_thunder_sound_timer;
    bool m_alternating_missile_fire;
    /// <summary>
    /// The missile cooldown. A devastator launch sets it to 20, and DetonatorInFlight reads any
    /// positive value as a live detonator.
    /// </summary>
    public float m_refire_missile_time = 0f;
    public static float m_next_homing_curve_horiz = 0f;
    public static float m_next_homing_curve_vert = 0f;

    public Rigidbody c_rigidbody;
    /// <summary>
    /// Static and set in Start. The static AngleSpread helpers build their rotation axes from it,
    /// so they work from whichever ship started last.
    /// </summary>
    static public Transform c_transform;
    public Camera c_camera;
    public Transform c_cam_controller;
    public Light[] c_lights;
    public GameObject c_go;
    public Transform c_trans_ship;
    public GameObject c_cockpit;
    public Transform m_muzzle_right;
    public Transform m_muzzle_right2;
    public Transform m_muzzle_left;
    public Transform m_muzzle_left2;
    public Transform m_muzzle_center;
    public Transform m_muzzle_center2;
    /// <summary>
    /// The type that NextMissileWithAmmo cycles back to when it stops. Every caller stores the
    /// current type here before starting the cycle.
    /// </summary>
    public MissileType m_old_missile_type;

    public bool m_dying = false;
    /// <summary>
    /// While dying, this counts down to the moment the ship becomes dead. ApplyDamage replaces it
    /// with a random value between 7 and 8.5 seconds.
    /// </summary>
    public float m_dying_timer = 5f;
    /// <summary>
    /// The countdown to the next small explosion during the death sequence. Setting it to zero when
    /// dying begins makes the first explosion happen right away.
    /// </summary>
    public float m_dying_explode_timer = 5f;

    public bool m_invulnerable;


    public void Initialize()
    {
        // Scans the scene for the first GameManager and keeps it in gm.
        gm = (GameManager)FindObjectOfType(typeof(GameManager));
    }

    // Use this for initialization
    void Start()
    {
        // The order of these steps matters. c_camera has to be set before its parent can become
        // the camera controller, and before AdjustFOV writes to its field of view. The boost and
        // thunderbolt lights are switched on here, and their brightness is then driven by
        // intensity alone.
        c_rigidbody = GetComponent<Rigidbody>();
        c_transform = GetComponent<Transform>();
        c_camera = GetComponentInChildren<Camera>();
        c_lights[(int)PSLights.BOOST].enabled = true;
        c_lights[(int)PSLights.THUNDERBOLT].enabled = true;
        c_cam_controller = c_camera.gameObject.transform.parent;
        c_go = gameObject;

        AdjustFOV();

        m_hitpoints = DEFAULT_HITPOINTS;
        m_energy = DEFAULT_ENERGY;

        InitializeCheats();
        // Clears the dying and dead flags and applies the stored cockpit setting. It leaves
        // hitpoints and energy alone, which Start sets just above.
        InitPlayer();
    }


    public void InitPlayer()
    {
        m_dead = false;
        m_dying = false;
        m_dying_timer = 5f;
        SetCockpitVisible(GameManager.m_show_cockpit);
    }


    /// <summary>
    /// Resets the static loadout. Everything is locked first, then IMPULSE and FALCON are granted,
    /// plus VORTEX when StateManager.m_bonus_vortex is set. The game starts with no bullet ammo and
    /// 8 FALCON missiles.
    /// </summary>
    static public void InitializeForNewGame()
    {
        m_weapon_type = WeaponType.IMPULSE;
        m_missile_type = MissileType.FALCON;
        for (int i = 0; i < m_weapon_level.Length; i++)
            m_weapon_level[i] = Unlock.LOCKED;
        for (int i = 0; i < m_missile_level.Length; i++)
            m_missile_level[i] = Unlock.LOCKED;
        for (int i = 0; i < m_upgrade_level.Length; i++)
            m_upgrade_level[i] = Unlock.LOCKED;

        m_weapon_level[(int)WeaponType.IMPULSE] = Unlock.UNLOCKED;
        if (StateManager.m_bonus_vortex)
            m_weapon_level[(int)WeaponType.VORTEX] = Unlock.UNLOCKED;

        m_missile_level[(int)MissileType.FALCON] = Unlock.UNLOCKED;

        m_ammo = 0;
        for (int i = 0; i < m_missile_ammo.Length; i++)
            m_missile_ammo[i] = 0;
        m_missile_ammo[(int)MissileType.FALCON] = 8;
    }


    public void AdjustFOV()
    {
        // Width over height is compared against 16:9, and the square root of that ratio divides
        // the base FOV. For example, at the default 72 degrees, a 16:9 screen keeps 72, a 21:9
        // screen gets 72 / sqrt(1.3125) ≈ 62.8, and a 4:3 screen gets 72 / sqrt(0.75) ≈ 83.1.
        float screen_aspect = (float)(Screen.width) / (float)(Screen.height);
        float screen_scale_factor = screen_aspect / (16f / 9f);
        screen_scale_factor = Mathf.Sqrt(screen_scale_factor);

        SCREEN_FOV = DEFAULT_FOV[StateManager.opt_fov] / screen_scale_factor; 

        // In VR the camera's FOV is not written, but SCREEN_FOV is still updated.
        if (!GameManager.VR_ACTIVE)
            c_camera.fieldOfView = SCREEN_FOV;
    }


    public void NextWeapon(bool prev = false)
    {
        // Adding 5 modulo 6 steps back by one, and adding 1 steps forward. For example, going back
        // from index 0 gives 5, and going forward from 5 gives 0. A locked weapon makes the method
        // recurse and take another step in the same direction, so it comes to rest only on an
        // unlocked weapon.
        m_weapon_type = (WeaponType)((int)(m_weapon_type + (prev ? 5 : 1)) % 6);
        if (m_weapon_level[(int)m_weapon_type] == Unlock.LOCKED)
        {
            NextWeapon(prev);
        }
        else
        {
            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SEEK_WEAP, 0.6f);
        }
    }

    public void NextMissile(bool prev = false)
    {
        // When the selection is MissileType.NUM, there is nothing to cycle and the method does
        // nothing.
        if (!(m_missile_type == MissileType.NUM))
        {
            m_missile_type = (MissileType)((int)(m_missile_type + (prev ? 5 : 1)) % 6);
            if (m_missile_level[(int)m_missile_type] == Unlock.LOCKED)            
            {
                NextMissile(prev);
            }
            else
            {
                GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SEEK_MISSILE, 0.6f);
            }
        }
    }

    /// <summary>
    /// Steps forward only, skipping locked types. It stops on the first unlocked type that has ammo
    /// and plays the select sound there. If no type has ammo, it goes all the way round and stops
    /// silently on m_old_missile_type.
    /// </summary>
    public void NextMissileWithAmmo()
    {
        m_missile_type = (MissileType)((int)(m_missile_type + 1) % 6);
        if (m_missile_level[(int)m_missile_type] == Unlock.LOCKED)
        {
            NextMissileWithAmmo();
        }
        else
        {
            if (CanFireMissileAmmo())
                GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SEEK_MISSILE, 0.6f);
            else if (m_missile_type != m_old_missile_type) NextMissileWithAmmo();
        }
    }

    public bool AddKey()
    {
        // Compares the enum as an int so that three key steps is the ceiling. The enum is then
        // stepped by one; a call at the ceiling only logs and returns false.
        if ((int)m_unlock_level < 3)
        {
            m_unlock_level += 1;
            Debug.Log("New unlock level: " + m_unlock_level.ToString());
            return true;
        }
        else
        {
            Debug.Log("Player already has all the keys for this level");
            return false;
        }
    }

    /// <summary>
    /// Returns true when the weapon was newly unlocked. For a weapon already owned, it returns
    /// whether the ammo or energy refill actually added anything.
    /// </summary>
    public bool UnlockWeapon(WeaponType type, bool silent = false)
    {
        if (m_weapon_level[(int)type] == Unlock.LOCKED)
        {
            // A first pickup grants a silent starter amount, 200 ammo or 10 energy, depending on
            // what the weapon consumes.
            if (WeaponUsesAmmo(type))
                AddAmmo(200, true);
            else AddEnergy(10, true);

            if (!silent) GameManager.AddHUDMessage("NEW WEAPON! PICKED UP [" + type.ToString().Replace('_', ' ') + "]");
            // Passing silent suppresses the HUD message, the automatic switch to the new weapon
            // and the sound. The pickup flash and the unlock itself still happen.
            if (!silent) m_weapon_type = type;
            if (!silent) GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SEEK_WEAP, 0.6f);
            
            m_pickup_flash += 1.0f;

            m_weapon_level[(int)type] = Unlock.UNLOCKED;

            return true;
        }
        else
        { // Already unlocked, give him ammo
            // A duplicate pickup gives a smaller refill, 100 ammo or 20 energy, and reports its
            // own message.
            if (WeaponUsesAmmo(type))
                return AddAmmo(100, false);
            else return AddEnergy(20, false);
        }
    }

    public void UnlockMissile(MissileType type)
    {
        m_missile_level[(int)type] = Unlock.UNLOCKED;
    }

    /// <summary>
    /// Unlocks the four weapons and four missiles named here. VORTEX, FLAK_CANNON, CHARGES and
    /// SMART_MAYBE are left as they are. It then fills energy, bullet ammo and every missile slot
    /// to their caps, including slots for types that are still locked.
    /// </summary>
    public void UnlockAllWeapons()
    {
        m_weapon_level[(int)WeaponType.IMPULSE] = Unlock.UNLOCKED;
        m_weapon_level[(int)WeaponType.REFLEX] = Unlock.UNLOCKED;
        m_weapon_level[(int)WeaponType.DRILLER] = Unlock.UNLOCKED;
        m_weapon_level[(int)WeaponType.THUNDERBOLT] = Unlock.UNLOCKED;

        m_missile_level[(int)MissileType.FALCON] = Unlock.UNLOCKED;
        m_missile_level[(int)MissileType.HUNTER] = Unlock.UNLOCKED;
        m_missile_level[(int)MissileType.CREEPER] = Unlock.UNLOCKED;
        m_missile_level[(int)MissileType.DEVASTATOR] = Unlock.UNLOCKED;

        m_energy = MAX_ENERGY;
        m_ammo = MAX_AMMO;
        for (int i = 0; i < m_missile_ammo.Length; ++i)
        {
            m_missile_ammo[i] = MAX_MISSILE_AMMO[i];
        }
    }

    public bool WeaponUsesAmmo(WeaponType type)
    {
        // Only these two weapons draw from m_ammo; the other four types spend energy.
        return type == WeaponType.FLAK_CANNON || type == WeaponType.DRILLER;
    }

    public bool AddMissileAmmo(int amt, MissileType type, bool silent = false)
    {
        // Nothing changes and false is returned when the slot is already at its cap. Otherwise the
        // amount is added and clamped. For example, with a cap of 20, holding 18 and picking up 8
        // ends at 20, although the message still reports 8.
        if (m_missile_ammo[(int)type] < MAX_MISSILE_AMMO[(int)type])
        {
            m_pickup_flash += 0.8f;
            m_missile_ammo[(int)type] += amt;
            if (m_missile_ammo[(int)type] > MAX_MISSILE_AMMO[(int)type])
                m_missile_ammo[(int)type] = MAX_MISSILE_AMMO[(int)type];
          
            // The type name has its underscores turned into spaces, and an S is added when more
            // than one missile was picked up.
            if (!silent) GameManager.AddHUDMessage("MISSILE AMMO! PICKED UP " + amt.ToString() + " [" + type.ToString().Replace('_', ' ') + (amt > 1 ? "S]" : "]"));

            // If the selected missile type was empty, the pickup triggers an automatic switch to a
            // type with ammo. The short cooldown stops the switch from firing on the same press.
            if (!CanFireMissileAmmo())
            {
                m_old_missile_type = m_missile_type;
                NextMissileWithAmmo();
                m_refire_missile_time = 0.5f;
            }
            return true;
        }

        return false;
    }



    public void ApplyDamage(DamageInfo di)
    {
        if (!m_invulnerable)
        {
            // Damage is scaled by the difficulty table entry for GameManager.m_difficulty_level.
            // Invulnerability skips only this block, so hit sounds, shake and push still happen.
            m_hitpoints -= di.damage * GameManager.dl_player_damage[GameManager.m_difficulty_level];
            float damage_val;
            // Below 1 damage, a square root keeps small hits visible. For example, 0.25 damage
            // gives 0.5 + 0.5 = 1.0, while 4 damage gives 4.5.
            if (di.damage < 1f) 
                damage_val = (0.5f + Mathf.Sqrt(di.damage));
            else
                damage_val = (0.5f + di.damage);
            // The slow flash adds 5 percent of the value, and its total is held at 0.5. The fast
            // flash adds 10 percent, with at most 0.9 from any single hit.
            m_damage_flash_slow = Mathf.Min(0.5f, m_damage_flash_slow + damage_val * 0.05f);
            m_damage_flash_fast += Mathf.Min(0.9f, damage_val * 0.1f);

        }

        // Only hits above 5 damage make sound and shake. For example, 10 damage plays the two cues
        // at 0.5 and 0.8 volume, with shake strength and duration of 0.75 and 1.0.
        if (!m_dying && di.damage > 5f)
        {
            float snd_val = Mathf.Min(1f, di.damage * 0.05f);
            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SMALL_HIT, snd_val, 0.1f);
            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_SMALL_HIT, snd_val * 0.4f + 0.6f, -0.2f);

            float shake_val = di.damage / 20f;
            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.PLAYER_DAMAGE, 0.25f + shake_val, 0.5f + shake_val);
        }

        if (m_hitpoints <= 0f)
        {
            // Dying starts only once. Later hits on a dying ship just push it at quarter strength.
            if (!m_dying)
            {
                m_dying = true;
                m_dying_timer = UnityEngine.Random.Range(7f, 8.5f);

                GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_MEDIUM, 1.0f, 1.0f);
                GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_XPLODE, 0.9f);
                
                // A 10 percent drag cut and an extra shove of twice the hit's push force plus 50,
                // per unit of mass, send the wreck tumbling. The push direction is jittered by a
                // small random vector before normalizing.
                c_rigidbody.drag *= 0.9f;
                float push_force = di.push_force * 2f + 50f;
                Vector3 push_dir = di.push_dir + UnityEngine.Random.onUnitSphere * 0.2f;
                push_dir.Normalize();
                c_rigidbody.AddForce(push_force * push_dir * c_rigidbody.mass);

                m_dying_explode_timer = 0f;
            }
            else
            {
                c_rigidbody.AddForce(di.push_force * di.push_dir * 0.25f);
            }
        }
        else
        {
            // A surviving hit pushes the ship along the hit direction and turns its nose toward
            // the point of impact.
            c_rigidbody.AddForce(di.push_force * di.push_dir);

            ApplyTorqueTowardsPosition(di.pos, di.push_torque);
        }
    }

    public bool AddArmor(float armor, bool silent = false)
    {
        // The equality check means a ship at exactly MAX_HITPOINTS refuses the pickup. Otherwise
        // the value is clamped, so 180 plus 30 armor ends at 200.
        if (m_hitpoints == MAX_HITPOINTS)
            return false;
        else
        {
            m_pickup_flash += 0.6f;
            m_hitpoints = Mathf.Min(m_hitpoints + armor, MAX_HITPOINTS);
            if (!silent)
                GameManager.AddHUDMessage("ARMOR INCREASED TO " + ((int)m_hitpoints).ToString());
            return true;
        }
    }

    public bool AddEnergy(float energy, bool silent = false)
    {
        // Same pattern as AddArmor: a full tank returns false; otherwise energy is added and
        // clamped to MAX_ENERGY.
        if (m_energy == MAX_ENERGY)
            return false;
        else
        {
            m_pickup_flash += 0.6f;
            m_energy = Mathf.Min(m_energy + energy, MAX_ENERGY);
            if (!silent)
                GameManager.AddHUDMessage("ENERGY INCREASED TO " + ((int)m_energy).ToString());
            return true;
        }
    }

    public bool AddAmmo(int ammo, bool silent = false)
    {
        // Same pattern for the shared bullet pool, which is clamped to MAX_AMMO.
        if (m_ammo == MAX_AMMO)
            return false;
        else
        {
            m_pickup_flash += 0.6f;
            m_ammo = Mathf.Min(m_ammo + ammo, MAX_AMMO);
            if (!silent)
                GameManager.AddHUDMessage("AMMO INCREASED TO " + m_ammo.ToString());
            return true;
        }
    }



    public void ApplyTorqueTowardsPosition(Vector3 pos, float spd)
    {
        // Positions closer than 0.1 are ignored, because their direction would be unreliable.
        Vector3 dir = pos - c_transform.position;
        if (dir.magnitude > 0.1f)
        {
            // Crossing forward with the target direction gives the axis that turns the nose toward
            // the point. Its length grows with the angle between them.
            Vector3 torque = Vector3.Cross(transform.forward, dir.normalized);
            Quaternion q1 = transform.rotation * c_rigidbody.inertiaTensorRotation;
            // Multiplying by the inertia tensor in world space turns the desired angular change
            // into a torque. As a result, the impulse changes angular velocity by the cross
            // product times spd, whatever the ship's mass distribution.
            Vector3 T = q1 * Vector3.Scale(c_rigidbody.inertiaTensor, (Quaternion.Inverse(q1) * torque));
            c_rigidbody.AddTorque(T * spd, ForceMode.Impulse);
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        // Only contacts with objects on the LEVEL layer make a sound. Because Stay also reports, a
        // sustained scrape can play a sound on every physics step.
        if (collision.collider.gameObject != null && collision.collider.gameObject.layer == (int)UnityObjectLayers.LEVEL)
        {
            PlayLevelCollideSound(collision.impulse.magnitude);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (collision.collider.gameObject != null && collision.collider.gameObject.layer == (int)UnityObjectLayers.LEVEL)
        {
            PlayLevelCollideSound(collision.impulse.magnitude);
        }
    }

    public void PlayLevelCollideSound(float impulse_str)
    {
        // Dividing by mass turns the impulse into a change in velocity, so the thresholds do not
        // depend on the ship's mass.
        impulse_str /= c_rigidbody.mass;

        if (impulse_str > 5f)
        {
            // Volume grows with the square of the excess over 5. For example, 10 gives (5 × 0.08)²
            // = 0.16, so the crash plays at 0.296 and the mid hit at 0.16. The volume saturates at
            // 1 from 17.5 upward.
            float vol = Mathf.Clamp(Mathf.Pow((impulse_str - 5f) * 0.08f, 2f), 0f, 1f);
            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_CRAH, vol * 0.6f + 0.2f, UnityEngine.Random.Range(-0.4f, -0.2f));
            if (vol > 0.1f) GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_MID_HIT, vol, UnityEngine.Random.Range(-0.3f, -0.1f));
        }
    }


	public void SetCameraGraphicsSettings(bool ssao, bool smaa, bool postpro)
	{
		// Each effect is switched only when its component is present on the camera; missing
		// components are skipped.
		SSAOPro ssao_pro = c_camera.GetComponent<SSAOPro> ();
		if (ssao_pro)
		{
			ssao_pro.enabled = ssao;
		}
		
		Smaa.SMAA smaa_effect = c_camera.GetComponent<Smaa.SMAA> ();
		if (smaa_effect)
		{
			smaa_effect.enabled = smaa;
		}
		
		ScionEngine.ScionPostProcess scion_pp = c_camera.GetComponent<ScionEngine.ScionPostProcess> ();
		if (scion_pp)
		{
			scion_pp.enabled = postpro;
		}
	}

    void FixedUpdate()
    {
        // Nothing runs until GameManager.m_exists is set and the rigidbody has been found.
        if (GameManager.m_exists && c_rigidbody != null)
        {
            if (m_dying)
            {
                // Drag and angular drag decay a little each step. Forward force is 2 × (6 − timer)
                // per unit of mass, so it starts slightly backward while the timer is above 6 and
                // builds as the timer falls. The spin adds yaw plus a random roll. The early
                // return keeps all controls off while dying.
                c_rigidbody.drag *= 0.998f;
                c_rigidbody.angularDrag *= 0.999f;
                c_rigidbody.AddForce(c_transform.forward * (2f * (6f - m_dying_timer) * c_rigidbody.mass));

                c_rigidbody.AddTorque(c_transform.up * ((4f - m_dying_timer * 2f) * c_rigidbody.mass * 0.5f) + c_transform.forward * (UnityEngine.Random.Range(-3f, 2f) * c_rigidbody.mass));

                return;
            }


            // Collects how much the player is thrusting and turning this step. It is later clamped
            // to 1 and feeds the aim assist weighting. It is zero while boosting.
            float bonus_fwd = 0f;
            float thrust_y = Controls.AnalogValue(CCInput.MOVE_DOWN, CCInput.MOVE_UP);
            float thrust_x = Controls.AnalogValue(CCInput.MOVE_LEFT, CCInput.MOVE_RIGHT);
            float thrust_z = Controls.AnalogValue(CCInput.MOVE_BACK, CCInput.MOVE_FORE);

            // Adjust joystick controls using our chord multiplier
            if (Controls.JoyStickMaxMove())
            {
                // When Controls.JoyStickMaxMove reports true, stick thrust is boosted by 1.2 and
                // clamped. For example, 0.85 becomes 1.02, which clamps to 1.
                thrust_z = Mathf.Clamp(thrust_z * m_gamepad_chord_mod, -1f, 1f);
                thrust_x = Mathf.Clamp(thrust_x * m_gamepad_chord_mod, -1f, 1f);
            }

            //boosting forward
            if (Controls.IsPressed(CCInput.USE_BOOST) && m_energy > 0)
            {
                // Boost needs some energy. Forward thrust is forced to 1.75 whatever the stick
                // reads, lateral and vertical thrust are cut to 75 percent, and zoom is cancelled.
                thrust_x *= m_boost_slide;
                thrust_y *= m_boost_slide;
                thrust_z = m_boost_speed;
                m_zoom_on = false;
                bonus_fwd = 0f;
                if (!m_boosting)
                {
                    GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.START_BOOST, 1f, 1f);
                    // On the first boost step, any old loop is stopped and new start and loop
                    // sounds are played. The loop's base volume is saved and then muted, so that
                    // Update can fade it in from zero.
                    GameManager.m_audio_layer.StopSound(m_boost_loop_index);
                    m_boost_start_index = GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_BSTR_START, 1.0f);
                    m_boost_loop_index = GameManager.m_audio_layer.PlayCue2DLoop((int)SoundEffect.XPL_BSTR_LOOP, 1.0f);
                    m_boost_loop_base_vol = GameManager.m_audio_layer.GetSoundVolume(m_boost_loop_index);
                    GameManager.m_audio_layer.SetSoundVolume(m_boost_loop_index, 0.0f);
                }
                // Boosting drains 0.5 energy per second of physics time, with a floor of zero.
                m_energy = Mathf.Max(0f, m_energy - 0.5f * Time.fixedDeltaTime);
                m_boosting = true;
            }
            else
            {
                bonus_fwd = Mathf.Abs(thrust_z) + Mathf.Abs(thrust_x) + Mathf.Abs(thrust_y);
                if (m_boosting)
                {
                    // The stop cue plays louder the further the loop had faded in. For example, a
                    // loop at half its base volume gives a stop cue at 0.5.
                    GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_BSTR_STOP, Mathf.Clamp(m_boost_loop_volume / m_boost_loop_base_vol, 0f, 1f));
                }
                m_boosting = false;
            }

            //small boost going forward
            if (!m_boosting && thrust_z > 0)
            {
                // Forward thrust gets a 7 percent bonus when not boosting; backward thrust gets
                // none.
                thrust_z *= m_forward_boost;
            }

            //find thrust direction
            m_move_dir = thrust_x * c_transform.right + thrust_z * c_transform.forward + thrust_y * c_transform.up;

            //make sure we don't handle too fast
            if (!m_boosting && m_move_dir.magnitude > m_forward_boost)
            {
                // Speed above the limit is compressed rather than cut off. For example, full
                // forward plus full right gives a magnitude of sqrt(1.07² + 1) ≈ 1.465. The excess
                // of 0.395 becomes 0.395^0.85 × 0.3 ≈ 0.136, so the final speed is about 1.206.
                float move_mag = m_move_dir.magnitude;
                float extra = move_mag - m_forward_boost;
                extra = Mathf.Pow(extra, 0.85f) * 0.3f;
                extra += m_forward_boost;
                m_move_dir = m_move_dir.normalized * extra;
            }
            else if (m_boosting && m_move_dir.magnitude > m_boost_speed)
            {
                // Same compression during a boost, using 1.75 as the limit.
                float move_mag = m_move_dir.magnitude;
                float extra = move_mag - m_boost_speed;
                extra = Mathf.Pow(extra, 0.85f) * 0.3f;
                extra += m_boost_speed;
                m_move_dir = m_move_dir.normalized * extra;
            }

            //zoom decreases movement speed a bit
            m_move_dir *= Mathf.Sqrt(m_zoom_amt); //Derivitive of pow(zoom, 0.25)

            // Full zoom of 0.55 scales thrust by sqrt(0.55) ≈ 0.74.
            if (half_speed) m_move_dir *= 0.5f;

            //move the ship
            c_rigidbody.AddForce(m_slide_force * c_rigidbody.mass * m_move_dir);

            //up & downish wavy movement
            m_bobbing = (m_bobbing + RUtility.FRAMETIME_GAME * 1f) % (2f * Mathf.PI); //6.28318530717958647692528676655900577f
            // Each step keeps 98 percent of the old noise and adds 2 percent fresh. The world z
            // part is then damped to 20 percent, which keeps drift along that axis smaller.
            m_random_bob = m_random_bob * 0.98f + UnityEngine.Random.insideUnitSphere * 0.02f;
            m_random_bob.z *= 0.2f;
            c_rigidbody.AddForce(c_rigidbody.mass * 0.15f * Mathf.Sin(m_bobbing) * c_transform.up + m_random_bob * 1.5f * c_rigidbody.mass);

            //apply angular forces
            float thrust_x2 = 0;
            // thrust_x2 and thrust_y2 are yaw and pitch input; thrust_z2 is roll.
            float thrust_y2 = 0;
            float thrust_z2;

            // With the mouse option off, the smoothed mouse value decays toward zero, and stick
            // input takes over once it reaches exactly zero.
            Vector2 mouse_aim = StateManager.opt_use_mouse > 0 ? Controls.MouseAim() : Vector2.zero;
            bool mousing_no_need_to_calc = false;

            // An exponential moving average of mouse aim. The weight is chosen per frame by
            // StateManager.opt_mouse_smooth.
            m_prev_mouse_aim = m_prev_mouse_aim * m_mouse_smoothing[StateManager.opt_mouse_smooth] + (mouse_aim) * (1f - m_mouse_smoothing[StateManager.opt_mouse_smooth]);
            mouse_aim = m_prev_mouse_aim;
            if (mouse_aim != Vector2.zero)
            {
                mousing_no_need_to_calc = true;

                // Normalizes the per-frame mouse delta to a 60-per-second rate, with the factor
                // held between 0 and 2. For example, a frame time of 1/120 gives 2, and 1/30 gives
                // 0.5. A sensitivity setting of 25 then multiplies by exactly 1.
                mouse_aim *= Mathf.Clamp(0.016666668f / RUtility.FRAMETIME_GAME, 0f, 2f);
                mouse_aim.x *= StateManager.opt_mouse_sens_x / 25f;
                mouse_aim.y *= StateManager.opt_mouse_sens_y / 25f;

                // limit the mouse moving
                mouse_aim = LimitMouseXY(mouse_aim);
                
                // update turn tilt
                thrust_x2 = mouse_aim.x;

                // change axis manipulation
                thrust_y2 = mouse_aim.y * m_mouse_y_multiplier * (StateManager.opt_invert_mouse > 0 ? -1 : 1);

            }
            else
            {
                // Stick turning is used only when the smoothed mouse aim is exactly zero.
                thrust_x2 = Controls.AnalogValue(CCInput.TURN_LEFT, CCInput.TURN_RIGHT);
                thrust_y2 = Controls.AnalogValue(CCInput.TURN_UP, CCInput.TURN_DOWN);

                // Adjust joystick controls using our chord multiplier
                if (Controls.JoyStickMaxTurn())
                {
                    // The same full-deflection boost and clamp as for movement, applied to
                    // turning.
                    thrust_x2 = Mathf.Clamp(thrust_x2 * m_gamepad_chord_mod, -1f, 1f);
                    thrust_y2 = Mathf.Clamp(thrust_y2 * m_gamepad_chord_mod, -1f, 1f);
                }
            }
            Vector2 v2_combined_result = (Vector2.up * thrust_y2 + Vector2.right * thrust_x2);
            // Stick turning below full deflection goes through a power-1.5 curve per axis, keeping
            // the sign. For example, 0.5 becomes about 0.354, so small movements are finer. Mouse
            // input skips the curve.
            if (!mousing_no_need_to_calc && v2_combined_result.sqrMagnitude < 0.98f)
            {
                thrust_x2 = Mathf.Pow(Mathf.Abs(v2_combined_result.x), 1.5f) * (thrust_x2 < 0 ? -1f : 1f);
                thrust_y2 = Mathf.Pow(Mathf.Abs(v2_combined_result.y), 1.5f) * (thrust_y2 < 0 ? -1f : 1f);
            }
            bonus_fwd += Mathf.Abs(thrust_y2) + Mathf.Abs(thrust_x2);

            // Roll input is negated so that the right-roll control produces the torque sign the
            // ship needs.
            thrust_z2 = -Controls.AnalogValue(CCInput.TURN_ROLL_LEFT, CCInput.TURN_ROLL_RIGHT);


            //----------------------------------------------TURNING WITH MOUSE-------------------------------------
            float temp_bank = thrust_x2 * -25f;
            // The visual bank is −25 degrees per unit of yaw. Under the mouse it is scaled by the
            // StateManager.opt_mouse_roll table, and it is clamped to ±30 degrees.
            if (mousing_no_need_to_calc)
            {
                temp_bank *= m_mouse_rolling[StateManager.opt_mouse_roll];
            }
            temp_bank = Mathf.Clamp(temp_bank, -30f, 30f);

            // The bank eases in at 2 percent per step. The visual child copies the body's rotation
            // and is then rolled about its own forward axis. Update aims the camera from this
            // child, so the bank tilts the view but not the physics body.
            m_turning_bank = m_turning_bank * 0.98f + temp_bank * 0.02f;
            // Yaw and pitch torque below are scaled by zoom, so turning slows while zoomed; roll
            // is not scaled by zoom.
            c_trans_ship.rotation = c_transform.rotation;
            c_trans_ship.Rotate(Vector3.forward, m_turning_bank);

            //----------------------------------------------TURNING WITH CONTROLLER--------------------------------

            //yaw left/right (around local up)
            c_rigidbody.AddTorque(c_transform.up * thrust_x2 * (c_rigidbody.mass * m_turn_force * m_zoom_amt));

            //pitch up/down (around local right)
            c_rigidbody.AddTorque(c_transform.right * thrust_y2 * (c_rigidbody.mass * m_turn_force * m_zoom_amt * m_pitch_multiplier));
            //roll left/right (around local forward)
            c_rigidbody.AddTorque(c_transform.forward * thrust_z2 * (c_rigidbody.mass * m_turn_force * m_roll_multiplier));

            //------------------------------aim assist -------------------------

            if (StateManager.opt_aim_assist > 0)
            {
                // Aim assist only works when a target exists and the ship has recently been moving
                // or turning. The fade ramps in over 20 steps and drops out over 5.
                bonus_fwd = Mathf.Min(1f, bonus_fwd);
                m_moving_or_aiming = m_moving_or_aiming * 0.9f + bonus_fwd * 0.1f;

                if (m_aim_assist_transform != null && m_moving_or_aiming > 0f)
                {
                    m_aim_assist_fade = Mathf.Min(1f, m_aim_assist_fade + 0.05f);
                    DoAutoAim(m_moving_or_aiming);
                }
                else
                {
                    m_aim_assist_fade = Mathf.Max(0f, m_aim_assist_fade - 0.2f);
                }
            }

            //------------------------------quick 90 degree rolls -------------------------
            float roll90_force;
            // The force applied is the value before decay. The Min and Max with zero keep the sign
            // from flipping. For example, one press of 10 gives forces of 10, 9.2, 8.46 and so on,
            // falling below the 0.05 cutoff after about 64 steps.
            if (m_roll90_remaining < 0f)
            {
                roll90_force = m_roll90_remaining;
                m_roll90_remaining = Mathf.Min(m_roll90_remaining - 0.08f * m_roll90_remaining, 0f);
            }
            else
            {
                roll90_force = m_roll90_remaining;
                m_roll90_remaining = Mathf.Max(m_roll90_remaining - 0.08f * m_roll90_remaining, 0f);
            }

            if (Mathf.Abs(roll90_force) > 0.05f)
                c_rigidbody.AddTorque(c_transform.forward * (c_rigidbody.mass * m_roll90_force * roll90_force));

            //------------------------------autoleveling-------------------------
            if (StateManager.opt_auto_leveling > 0)
            {
                //We can only apply autolevel when we are not rolling maually
                bool can_autolevel = true;
                // Leveling is suspended while a manual roll or a queued 90-degree roll is still
                // pushing harder than 0.1.
                if (Mathf.Abs(roll90_force) > 0.1f || Mathf.Abs(thrust_z2) > 0.1f) can_autolevel = false;

                Vector3 cur_rot = transform.rotation.eulerAngles;

                float using_roll = 0f;

                //Start stabilizing
                if (can_autolevel)
                {
                    // Euler x here is pitch in the range 0 to 360. Near level means below 40 or
                    // above 320, and roll is read directly. Any value above 55 that is outside
                    // that band goes to the rotated-frame branch. The 40 to 55 gap resets the
                    // fade, so leveling ramps in again afterwards.
                    float new_roll = cur_rot.z;
                    float roll_diff;
                    float auto_level_speed = m_autolevel_roll_speeds[StateManager.opt_auto_leveling];

                    if (cur_rot.x < 40f || cur_rot.x > 320f)
                    {
                        m_autolevel_fade_in = Mathf.Min(m_autolevel_fade_in + 0.01f, 1f);
                        new_roll = AutoLevelRoll(cur_rot.z, 52.5f, m_autolevel_speed, out roll_diff);
                        // The AutoLevelRoll step is ±deltaTime × 4, then multiplied by the speed
                        // option and the distance to the nearest target angle. For example, a roll
                        // of 20 degrees with option 2 and a 0.02 step gives −0.08 × 1.4 × 20 =
                        // −2.24, which is then scaled by mass and fade.
                        using_roll = (new_roll - cur_rot.z) * auto_level_speed * roll_diff;
                        c_rigidbody.AddTorque(c_transform.forward * (c_rigidbody.mass * using_roll * m_autolevel_fade_in));

                    }
                    else if (cur_rot.x > 55f)
                    {
                        m_autolevel_fade_in = Mathf.Min(m_autolevel_fade_in + 0.01f, 1f);

                        Quaternion modified_rot = c_transform.rotation;
                        // Before reading roll, the rotation is turned 90 degrees about x. The snap
                        // points are then quarters of 45 degrees around, and the torque is scaled
                        // to 60 percent.
                        modified_rot = AXIS_QUAT * modified_rot;
                        Vector3 modified_euler = modified_rot.eulerAngles;
                        new_roll = AutoLevelRoll(modified_euler.z, 45f, m_autolevel_speed, out roll_diff);
                        using_roll = (new_roll - modified_euler.z) * auto_level_speed * roll_diff;
                        c_rigidbody.AddTorque(c_transform.forward * (c_rigidbody.mass * using_roll * m_autolevel_fade_in * 0.6f));

                    }
                    else { m_autolevel_fade_in = 0f; }
                }
            }
        }
    }


    public Vector2 LimitMouseXY(Vector2 mouse_aim)
    {
        //Limit the mouse movement up to a certain X and Y
        mouse_aim.x = LimitValueSoftHard(mouse_aim.x, m_mouse_limit_soft[StateManager.opt_mouse_limit], m_mouse_limit_hard[StateManager.opt_mouse_limit]);
        // Pitch limits are 80 percent of the yaw limits.
        mouse_aim.y = LimitValueSoftHard(mouse_aim.y, m_mouse_limit_soft[StateManager.opt_mouse_limit]*0.8f, m_mouse_limit_hard[StateManager.opt_mouse_limit]*0.8f); //Slightly limit pitch so the player is not confused
        
        return mouse_aim;

    }

    public float LimitValueSoftHard(float val, float soft, float hard)
    {
        // Beyond the soft limit the excess is halved, and the result is capped at the hard limit.
        // For example, with soft 3 and hard 7, a value of 5 becomes 4, 15 becomes 9 and is capped
        // to 7, and −5 becomes −4.
        if (val < -soft) {
            val = -soft + 0.5f*(val + soft);
            val = Mathf.Max(val, -hard);
        }
        else if (val > soft) {
            val = soft + 0.5f * (val - soft);
            val = Mathf.Min(val, hard);
        }
        return val;
    }

    // aim assist
    private void DoAutoAim(float move_aim_str)
    {
        // close_dist is 1 at the player's position and falls to 0 at MAX_AA_DIST, so nearer
        // targets pull harder.
        Vector3 focus_v3 = m_aim_assist_transform.position - c_transform.position;
        float focus_mag = focus_v3.magnitude;
        float close_dist = (MAX_AA_DIST - focus_mag) / MAX_AA_DIST;
        focus_v3.Normalize();

        Quaternion target_focus_rot = Quaternion.LookRotation(focus_v3, c_transform.up);
        Quaternion our_rotation = c_transform.rotation;
        // This is the rotation from the look-at-target frame to the ship's current frame. Its
        // Euler x and y are the pitch and yaw errors in degrees.
        Quaternion delta = Quaternion.Inverse(target_focus_rot) * our_rotation;
        Vector3 delta_euler = delta.eulerAngles;

        //clamping
        if (delta_euler.x > 180f) delta_euler.x -= 360f;
        else if (delta_euler.x < -180f) delta_euler.x += 360f;
        // Euler values come back in the range 0 to 360. Anything above 180 is moved down by 360,
        // so an error of 350 is treated as −10.
        if (delta_euler.y > 180f) delta_euler.y -= 360f;
        else if (delta_euler.y < -180f) delta_euler.y += 360f;

        //limit the correction for aim assist
        if (delta_euler.x > MAX_PITCH_DIFF) delta_euler.x = MAX_PITCH_DIFF;
        else if (delta_euler.x < -MAX_PITCH_DIFF) delta_euler.x = -MAX_PITCH_DIFF;
        if (delta_euler.y > MAX_YAW_DIFF) delta_euler.y = MAX_YAW_DIFF;
        else if (delta_euler.y < -MAX_YAW_DIFF) delta_euler.y = -MAX_YAW_DIFF;

        // The torque grows with the clamped error, mass, fade, distance weight and recent
        // movement. The negative speed makes it turn the nose toward the target.
        c_rigidbody.AddTorque(c_transform.up * delta_euler.y * c_rigidbody.mass * m_aim_assist_fade * close_dist * move_aim_str * m_aim_assist_speed);
        c_rigidbody.AddTorque(c_transform.right * delta_euler.x * c_rigidbody.mass * m_aim_assist_fade * close_dist * move_aim_str * m_aim_assist_speed * m_aim_assist_pitch_multiplier);
    }

    private void DyingUpdate()
    {
        // Once the ship is dead, only the short timer that leads to the pause is run.
        if (m_dead)
        {
            DeadUpdate();
            return;
        }
        m_dying_timer -= RUtility.FRAMETIME_GAME;
        m_dying_explode_timer -= RUtility.FRAMETIME_GAME;

        if (m_dying_explode_timer <= 0)
        {
            //try to get 2d position of possible spot
            //find the right vector
            Vector2 rv = RUtility.RandomUnitVector();
            // A random point 1.6 to 1.9 units from the ship, biased forward and stretched
            // sideways, is picked for a small explosion.
            rv.x *= 1.5f;
            Vector3 pos_try = c_transform.right * rv.x + c_transform.up * rv.y + c_transform.forward * UnityEngine.Random.Range(0.7f, 0.8f);
            pos_try.Normalize();
            pos_try *= UnityEngine.Random.Range(1.6f, 1.9f);
            pos_try = c_transform.position + pos_try;
            Vector3 old_pos = c_transform.position;
            Quaternion old_rot = c_transform.rotation;

            // The ship transform is moved there and given a random rotation while the explosion
            // and sound are created, so they take that position. It is restored afterwards, so the
            // ship itself does not move.
            c_transform.position = pos_try;
            c_transform.rotation = UnityEngine.Random.rotationUniform;

            // The gap between explosions shrinks as the death timer runs down. With about 8
            // seconds left it is 5 times 0.04 to 0.06 seconds, which gives 0.2 to 0.3 seconds.
            // Near zero it is 0.04 to 0.06 seconds.
            m_dying_explode_timer = UnityEngine.Random.Range(0.04f, 0.06f) * (1f + m_dying_timer * 0.5f);

            ExplosionProps ep = new ExplosionProps(0.8f, 1.0f, 0.8f, 1.0f);

            // The integer Random.Range excludes its upper bound, so this picks one of the three
            // effect calls with equal odds.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    ExplosionManager.CreateSimpleExplosion(c_transform, ep);
                    break;
                case 1:
                    ExplosionManager.CreateMinorExplosion(c_transform, ep);
                    break;
                case 2:
                    ExplosionManager.CreateRandomExplosionCore(c_transform, ep);
                    break;
            }

            // This draws four values but handles only three, so about one explosion in four is
            // silent.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.XPL_XPLODE_1, c_transform.position, UnityEngine.Random.Range(0.3f, 0.6f), UnityEngine.Random.Range(0f, 0.3f));
                    break;
                case 1:
                    GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.XPL_XPLODE_0, c_transform.position, UnityEngine.Random.Range(0.3f, 0.6f), UnityEngine.Random.Range(0f, 0.3f));
                    break;
                case 2:
                    GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.XPL_ROBOT_SM_XPLODE, c_transform.position, UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0f, 0.2f));
                    break;
            }

            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.PLAYER_DAMAGE, UnityEngine.Random.Range(0.05f, 0.4f), UnityEngine.Random.Range(0.1f, 0.4f));

            c_transform.position = old_pos;
            c_transform.rotation = old_rot;
        }


        if (m_dying_timer <= 0)
        {
            // The ship becomes dead, and one second later DeadUpdate pauses the game.
            m_dead = true;
            m_dead_timer = 1f;

            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_MEDIUM, 2.0f, 0.5f);
            GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.XPL_XPLODE_0, c_transform.position, 1.0f, UnityEngine.Random.Range(-0.2f, -0.1f));
            GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.XPL_XPLODE_1, c_transform.position, 1.0f, UnityEngine.Random.Range(-0.3f, -0.2f));


        }

        // Constant small shake that grows as the timer falls. The damage flashes are raised by a
        // random amount each frame, and Update lowers them again.
        GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_SMALL, UnityEngine.Random.Range(0.2f, 1f) * (6f - m_dying_timer), 0.1f);
        m_damage_flash_fast += UnityEngine.Random.Range(1f, 3f) * RUtility.FRAMETIME_GAME;
        m_damage_flash_slow += UnityEngine.Random.Range(1f, 3f) * RUtility.FRAMETIME_GAME;
    }

    public void DeadUpdate()
    {
        // Counts down each frame from the one second set at death, then asks StateManager to
        // pause.
        m_dead_timer -= RUtility.FRAMETIME_GAME;
        if (m_dead_timer <= 0)
        {
            StateManager.MakeGamePause();
        }
    }

    ////CHEATS
    private void InitializeCheats()
    {
        // Each word and its action become a Cheat through the two-argument Add.
        Cheats = new CheatList
        {
            {
                "inferno", () =>
                {
                    CheatInvulnerable();
                }
            },
            {
                "bombcats", () =>
                {
                	CheatUnlockWeapons();
                }
            },
            {
                "gigatron", () =>
                {
                	CheatSlowMo();
                }
            }
        };
    }

    private void ProcessCheats()
    {
        // Input.inputString holds the characters typed this frame. Each one goes to every cheat,
        // so each word keeps its own progress.
        var s = UnityEngine.Input.inputString;

        foreach (var t in s)
            foreach (var cheat in Cheats)
            {
                var action = cheat.CheckChar(t);
                if (action != null)
                    action();
            }
    }

    public void CheatInvulnerable()
    {
        
        // This only flips the flag; ApplyDamage skips the hitpoint loss while it is set.
        m_invulnerable = !m_invulnerable;
        GameManager.AddHUDMessage(m_invulnerable ? "CHEATER! INVULNERABILITY ENGAGED" : "INVULNERABILITY DISENGAGED");
    }

    public void CheatUnlockWeapons()
    {
        UnlockAllWeapons();
        GameManager.AddHUDMessage("CHEATER! ALL WEAPONS UNLOCKED AND FULL AMMO");
    }

    public void CheatSlowMo()
    {
        GameManager.slow_mo = !GameManager.slow_mo;
        GameManager.AddHUDMessage(GameManager.slow_mo ? "CHEATER! SLOW-MO ENGAGED" : "SLOW-MO DISENGAGED");
        // Subtracting from 1.5 toggles the time scale between 1 and 0.5, as long as it started at
        // one of those values.
        Time.timeScale = 1.5f - Time.timeScale;

    }

    public void CheatVortex()
    {
        // The silent unlock skips selection and the automatic message; the HUD line here is added
        // instead.
        UnlockWeapon(WeaponType.VORTEX, true);
        GameManager.AddHUDMessage("NEW WEAPON UNLOCKED! YOU GOT THE [VORTEX]!");
    }


    void Update()
    {
        ////FIRST BIT
        if (StateManager.m_was_paused || StateManager.m_paused)
        {
            // The first frame after unpausing is skipped as well, because the flag is cleared and
            // the method returns on that frame.
            if (!StateManager.m_paused) StateManager.m_was_paused = false;
            return;
        }

        //update damage flash
        m_damage_flash_slow = Mathf.Max(0f, m_damage_flash_slow - RUtility.FRAMETIME_GAME * 1f);
        // The flash fields decay here. Their fixed rates set how long each flash lasts.
        m_damage_flash_fast = Mathf.Clamp(m_damage_flash_fast - RUtility.FRAMETIME_GAME * 3f, 0f, 1.5f);
        m_pickup_flash = Mathf.Clamp(m_pickup_flash - RUtility.FRAMETIME_GAME * 2f, 0f, 1f);


        //handle shaking and rotational explosion
        Vector3 camera_shake;
        Vector3 rotational_shake;
        // In VR both shakes are halved. The rotational shake is turned into ship-space torque
        // every frame, including while dying.
        GameManager.m_shake_manager.CalculateShakes(out camera_shake, out rotational_shake);

        if (GameManager.VR_ACTIVE)
        {
            camera_shake = camera_shake * 0.5f;
            rotational_shake = rotational_shake * 0.5f;
        }

        if (rotational_shake != Vector3.zero)
            c_rigidbody.AddTorque(c_transform.rotation * rotational_shake * c_rigidbody.mass * 20f);

        if (m_dying)
        {
            // While dying, everything below, including input, is skipped.
            DyingUpdate();
            return;
        }

        if (m_boosting)
        {
            // Boost effects rise at their own rates: shake at 1.5, zoom at 1 and the UI fade at 4.
            // Loop volume climbs by 80 percent of the base volume per unit of time, with a ceiling
            // of 1.
            m_boost_shake = Mathf.Min(1f, m_boost_shake + RUtility.FRAMETIME_GAME * 1.5f);
            m_boost_zoom = Mathf.Min(1f, m_boost_zoom + RUtility.FRAMETIME_GAME * 1f);
            m_boost_ui_fade = Mathf.Min(1f, m_boost_ui_fade + RUtility.FRAMETIME_UI * 4f);
            m_boost_loop_volume = Mathf.Min(1f, m_boost_loop_volume + m_boost_loop_base_vol * 0.8f * RUtility.FRAMETIME_GAME);
            GameManager.m_audio_layer.SetSoundVolume(m_boost_loop_index, m_boost_loop_volume);


            // The boost light flickers between 1.8 and 2.2 times the shake level.
            c_lights[(int)PSLights.BOOST].intensity = m_boost_shake * Random.Range(1.8f, 2.2f);
        }
        else
        {
            m_boost_shake = Mathf.Max(0f, m_boost_shake - RUtility.FRAMETIME_GAME * 2f);
            m_boost_zoom = Mathf.Max(0f, m_boost_zoom - RUtility.FRAMETIME_GAME * 3f);
            m_boost_ui_fade = Mathf.Max(0f, m_boost_ui_fade - RUtility.FRAMETIME_UI * 4f);
            // The light fades at 10 per unit of UI time.
            c_lights[(int)PSLights.BOOST].intensity = Mathf.Max(0f, c_lights[(int)PSLights.BOOST].intensity - RUtility.FRAMETIME_UI * 10f);

            if (m_boost_loop_index > -1)
            {
                // The loop fades out at five times the base volume per unit of time. At zero it is
                // stopped and its handle is cleared to −1.
                m_boost_loop_volume = Mathf.Max(0f, m_boost_loop_volume - m_boost_loop_base_vol * 5f * RUtility.FRAMETIME_GAME);
                GameManager.m_audio_layer.SetSoundVolume(m_boost_loop_index, m_boost_loop_volume);
                if (m_boost_loop_volume <= 0f)
                {
                    GameManager.m_audio_layer.StopSound(m_boost_loop_index);
                    m_boost_loop_index = -1;
                }
            }
        }


        //orient the camera
        Quaternion camera_tweak = c_trans_ship.rotation;

        // The camera follows the visual child, so it includes the bank. In non-VR mode, shake
        // offsets and a boost jitter of up to 0.25 degrees are added about the ship's axes.
        if (!GameManager.VR_ACTIVE)
        {
            camera_tweak = AngleSpreadX(camera_tweak, camera_shake.x);
            camera_tweak = AngleSpreadY(camera_tweak, camera_shake.y);
            camera_tweak = AngleSpreadZ(camera_tweak, camera_shake.z);
            camera_tweak = AngleRandomize(camera_tweak, m_boost_shake * 0.25f);
        }

        c_cam_controller.transform.rotation = camera_tweak;
        if (!GameManager.VR_ACTIVE)
            c_camera.fieldOfView = SCREEN_FOV * m_zoom_amt + m_boost_zoom * 5f;


        //change weapons with keypress
        if (Controls.JustPressed(CCInput.SWITCH_WEAPON))
        {
            NextWeapon(false);
        }

        if (Controls.JustPressed(CCInput.SWITCH_MISSILE))
        {
            // A missile switch that lands on an empty type jumps ahead at once to one with ammo.
            NextMissile(false);
            if (!CanFireMissileAmmo())
            {
                m_old_missile_type = m_missile_type;
                NextMissileWithAmmo();
            }
        }

        //firing weapons
        m_refire_time -= Time.deltaTime;
        // The thunderbolt light loses 5 percent per frame.
        c_lights[(int)PSLights.THUNDERBOLT].intensity = c_lights[(int)PSLights.THUNDERBOLT].intensity * 0.95f;
        
        // Holding fire repeats normal weapons through their cooldown. The thunderbolt charges
        // while held and fires on release. Firing while boosting does neither, and a release
        // during a boost throws the charge away without firing.
        if (Controls.IsPressed(CCInput.FIRE_WEAPON) && !Controls.IsPressed(CCInput.USE_BOOST))
        {
            if (m_weapon_type != WeaponType.THUNDERBOLT)
            {
                MaybeFireWeapon();
            }
            else if (m_weapon_type == WeaponType.THUNDERBOLT && m_energy > 0)
            {
                ThunderCharge();
            }
        }
        else if (Controls.IsPressed(CCInput.FIRE_WEAPON) && Controls.IsPressed(CCInput.USE_BOOST))
        {
            // do nothing while boosting
        }
        else if (Controls.JustReleased(CCInput.FIRE_WEAPON) && !Controls.IsPressed(CCInput.USE_BOOST) && m_weapon_type == WeaponType.THUNDERBOLT)
        {
            MaybeFireWeapon(); // release to fire the thunderbolt...
        }

        //firing missiles
        m_refire_missile_time -= Time.deltaTime;
        // A devastator fires only on a fresh press. A second fresh press while one is in flight
        // detonates it instead. Other missiles keep firing while the button is held.
        if (Controls.IsPressed(CCInput.FIRE_SECONDARY) && !Controls.IsPressed(CCInput.USE_BOOST))
        {
            if (m_missile_type == MissileType.DEVASTATOR && DetonatorInFlight() && Controls.JustPressed(CCInput.FIRE_SECONDARY))
            {
                ExplodeDetonator();
            }
            else if (Controls.JustPressed(CCInput.FIRE_SECONDARY) || m_missile_type != MissileType.DEVASTATOR)
            {
                MaybeFireMissile();
            }
        }

        //barrel roll handling
        if (Controls.JustPressed(CCInput.ROLL90_LEFT))
        {
            // A roll press queues 10 units of roll, positive for left and negative for right.
            // Presses stack if made before the previous roll dies away.
            m_roll90_remaining += m_roll90_amount_per_press;
        }
        else if (Controls.JustPressed(CCInput.ROLL90_RIGHT))
        {
            m_roll90_remaining -= m_roll90_amount_per_press;
        }

        //refire time for dash
        m_dash_refire_time -= Time.deltaTime;

        //zooming
        if (m_zoom_on) { m_zoom_amt = Mathf.Max(0.55f, m_zoom_amt - Time.deltaTime * 4f); }
        else { m_zoom_amt = Mathf.Min(1f, m_zoom_amt + Time.deltaTime * 4f); }

        // Zoom moves 4 units per second between 0.55 and 1, so a full transition takes about 0.11
        // seconds.
        if (Controls.JustPressed(CCInput.TOGGLE_ZOOM))
        {
            Zoom();
        }

        //auto-aiming

        m_aim_assist_timer -= Time.deltaTime;
        // The timer is set back to zero rather than to a delay, so the tagged-object search runs
        // every frame.
        if (m_aim_assist_timer <= 0)
        {
            FindBestAATarget();
            m_aim_assist_timer = 0f;
        }

        //fire flare
        if (Controls.JustPressed(CCInput.FIRE_FLARE) && m_refire_time <= 0)
        {
            // A flare uses the primary weapon's cooldown, so it waits for any shot in progress and
            // delays the next one by 0.2 seconds. It costs 0.125 energy.
            FireFlare();
            m_energy = Mathf.Max(0f, m_energy - 0.125f);
            m_refire_time = 0.2f;
        }

        //headlight
        if (Controls.JustPressed(CCInput.HEADLIGHT))
        {
            // Each headlight is flipped on its own, so lights that were out of step stay out of
            // step.
            for (int i = (int)PSLights.HEADLIGHT1; i <= (int)PSLights.HEADLIGHT2; ++i)
            {
                c_lights[i].enabled = !c_lights[i].enabled;

            }
        }

        //pausing
        if (Controls.JustPressed(CCInput.PAUSE))
        {
            StateManager.MakeGamePause();
        }

        // F9 and F10 work in every build, not just in the editor.
        if (Input.GetKeyDown(KeyCode.F9))
        {
            ToggleCockpitVisible();
        }

        if (Input.GetKeyDown(KeyCode.F10))
        {
            ToggleHUD();
        }

        // cheats!
        if (!StateManager.m_challenge_mode)
            ProcessCheats();

        //debug keys
        if (Application.isEditor)
        {
            // These keys work only when running in the editor. F5 reloads the current scene.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                CheatInvulnerable();
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                CheatUnlockWeapons();
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                CheatSlowMo();
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                CheatVortex();
            }

            if (Input.GetKeyDown(KeyCode.F5))
            {
                Application.LoadLevel(Application.loadedLevel);
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                GameManager.hide_ui = !GameManager.hide_ui;
            }

            if (Input.GetKeyDown(KeyCode.F7))
            {
                GameManager.AddHUDMessage("[DEBUG] READ CAMERA SHAKE DATA");
                GameManager.m_shake_manager.ReadPresetData();
            }

            if (Input.GetKeyDown(KeyCode.F8))
            {
                half_speed = !half_speed; 
            }

            AIDebugKeys();
        }
    }

    public void ToggleCockpitVisible()
    {
        Debug.Log("Toggling the cockpit");
        GameManager.m_show_cockpit = !GameManager.m_show_cockpit;
        // The static flag changes even when there is no cockpit object to show or hide.
        if (c_cockpit != null) c_cockpit.SetActive(GameManager.m_show_cockpit);
    }

    public void SetCockpitVisible(bool on)
    {
        GameManager.m_show_cockpit = on;
        if (c_cockpit != null) c_cockpit.SetActive(GameManager.m_show_cockpit);
    }

    public void ToggleHUD()
    {
        GameManager.m_show_hud = !GameManager.m_show_hud;
    }

    public bool DetonatorInFlight()
    {
        // Because a devastator launch sets the missile cooldown to 20, this reads true until that
        // countdown passes zero.
        return m_refire_missile_time > 0;
    }

    public void ExplodeDetonator()
    {
        GameManager.m_proj_manager[(int)ProjType.DETONATOR].ExplodeDetonators();
    }

    void Zoom()
    {
        m_zoom_on = !m_zoom_on;
    }

    void MeleeAttack()
    {
        if (m_refire_time < 0.1f)
        {
            Vector3 force_dir = c_transform.rotation * Vector3.forward;

            c_rigidbody.AddForce(c_rigidbody.mass * (c_transform.forward * 1000f));

            GameManager.m_proj_manager[(int)ProjType.MELEE].FireProjectile(m_muzzle_center.position + force_dir * 1f, c_transform.rotation, c_go);


            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_SMALL, 3f, 0.8f);

            m_refire_time = 0.7f;
        }
    }

    void Dash()
    {
        if (m_dash_refire_time <= 0)
        {
            c_rigidbody.AddForce(c_rigidbody.mass * (m_move_dir * 2000f));
            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.EXPLODE_SMALL, 0.6f, 0.5f);
            m_refire_time = 0.5f;
            m_dash_refire_time = 1f;
        }
    }

    void AIDebugKeys()
    {
        // The AI toggles only respond while Shift is held, and only the first matching key in the
        // chain acts on a given frame.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                Robot.AI_debug_paused = !Robot.AI_debug_paused;
                print("AI DEBUG: " + (Robot.AI_debug_paused == true ? "paused" : "unpaused"));
            }
            else if (Input.GetKeyDown(KeyCode.O))
            {
                Robot.AI_debug_robot_pathfind_force = !Robot.AI_debug_robot_pathfind_force;
                print("AI DEBUG: " + (Robot.AI_debug_robot_pathfind_force == true ? "forcing pathfinding" : "NOT forcing pathfinding"));
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                Robot.AI_debug_robot_collisions_disabled = !Robot.AI_debug_robot_collisions_disabled;

                Physics.IgnoreLayerCollision((int)UnityObjectLayers.ENEMIES, (int)UnityObjectLayers.ENEMIES, Robot.AI_debug_robot_collisions_disabled);

                print("AI DEBUG: " + (Robot.AI_debug_robot_collisions_disabled == true ? "NOT detecting robot-robot collisions" : "detecting robot-robot collisions"));
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                Robot.AI_debug_text_enabled = !Robot.AI_debug_text_enabled;

                print("AI DEBUG: " + (Robot.AI_debug_text_enabled == true ? "displaying robot debug text" : "NOT displaying robot debug text"));
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                Robot.AI_debug_display_segnums = !Robot.AI_debug_display_segnums;

                print("AI DEBUG: " + (Robot.AI_debug_display_segnums == true ? "displaying segment numbers" : "NOT displaying segment numbers"));
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                Robot.AI_debug_zigzag = !Robot.AI_debug_zigzag;

                print("AI DEBUG: " + (Robot.AI_debug_zigzag == true ? "in zigzag mode" : "NOT in zigzag mode"));
            }
            else if (Input.GetKeyDown(KeyCode.T))
            {
                Robot.AI_print_debug_enabled = !Robot.AI_print_debug_enabled;

                print("AI DEBUG: " + (Robot.AI_print_debug_enabled == true ? "displaying debug text" : "NOT displaying debug text"));
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                Robot.game_debug_text_enabled = !Robot.game_debug_text_enabled;
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                Robot.AI_dodge_enabled = !Robot.AI_dodge_enabled;

                print("AI DEBUG: " + (Robot.AI_dodge_enabled == true ? "robots will dodge" : "robots will NOT dodge"));
            }
            else if (Input.GetKeyDown(KeyCode.I))
            {
                Robot.Robot_headlight_enabled = !Robot.Robot_headlight_enabled;

                print("AI DEBUG: " + (Robot.Robot_headlight_enabled == true ? "robots have headlight" : "robots do NOT have headlight"));
            }
            else if (Input.GetKeyDown(KeyCode.K))
            {
                // Difficulty cycles through 0, 1 and 2.
                GameManager.m_difficulty_level = (GameManager.m_difficulty_level + 1) % 3;
                print("AI DEBUG: Difficulty level set to " + GameManager.m_difficulty_level); 
            }
            else if (Input.GetKeyDown(KeyCode.U))
            {
                Robot.Spawn_robot = true;
                print("Spawning a robot next frame!");
            }

            else if (Input.GetKeyDown(KeyCode.LeftBracket))
            {
                // Switches challenge mode on or off according to StateManager.m_challenge_mode.
                if (!StateManager.m_challenge_mode) 
                { 
                    Robot.InitChallengeMode(); 
                }
                else
                {
                    Robot.NotChallengeMode();
                }
            }
        }
    }

   
    public void FindBestAATarget()
    {
        // Every object tagged AimAssist is a candidate. The method clears the current target
        // first, so it ends as null when none qualifies.
        GameObject[] aa_targets = GameObject.FindGameObjectsWithTag("AimAssist");

        Vector3 our_fwd = c_transform.forward;
        Vector3 our_pos = c_transform.position;
        Vector3 dir_to_target;
        float sqr_dist;
        float dist;

        float dot;
        float score;
        float best_score = 999f; //less is better here.

        m_aim_assist_transform = null;

        foreach (GameObject go in aa_targets)
        {

            dir_to_target = go.transform.position - our_pos;
            sqr_dist = dir_to_target.sqrMagnitude;
            // The squared distance check avoids a square root for out-of-range objects.
            if (dir_to_target.sqrMagnitude < MAX_AA_DIST * MAX_AA_DIST)
            {
                dot = Vector3.Dot(dir_to_target.normalized, our_fwd);
                if (dot > MIN_AA_DOT)
                {
                    dist = Mathf.Sqrt(sqr_dist);
                    // Lower scores are better. Raising the cosine to the 20th power makes angle
                    // matter far more than distance. For example, 5 units dead ahead scores 15,
                    // while 5 units at a cosine of 0.95 scores 15 / 0.358 ≈ 41.8. The worst
                    // possible score, at distance 18 and cosine 0.94, is about 96.6, so the
                    // starting value of 999 lets any qualifying target win.
                    score = (10f + dist) / Mathf.Pow(dot, 20f);

                    if (score < best_score)
                    {
                        m_aim_assist_transform = go.transform;
                        best_score = score;
                    }
                }

            }
        }

    }
    public static float AutoLevelRoll(float current_roll, float midpoint_angle, float leveling_speed, out float diff)
    {
        // Picks the nearest snap angle among 0, 90, 180, 270 and 360. The out value diff is the
        // distance to it in degrees, and the returned roll is one step of Time.deltaTime × speed
        // toward it. With a midpoint of 52.5, rolls below 52.5 go to 0, rolls above 307.5 go to
        // 360, rolls from 127.5 to 232.5 go to 180, and the rest go to 90 or 270.
        float new_roll = current_roll;
        diff = 0f;
        if (current_roll < midpoint_angle)
        {
            // The comparisons are against 0 to 360 Euler values. For example, a roll of 20 gives a
            // diff of 20 and steps downward.
            diff = current_roll;
            new_roll = current_roll - Time.deltaTime * leveling_speed; //we are below midpoint_angle so we need negative torque to get it to rotate that way
        }
        else if (current_roll > (360f - midpoint_angle))
        {
            diff = (360f - current_roll);
            new_roll = current_roll + Time.deltaTime * leveling_speed; //we are above 360-midpoint_angle so we need positive torque to get it to rotate that way
        }
        else if (current_roll > (180f - midpoint_angle) && current_roll < (180f + midpoint_angle))
        {
            //close to 180 mark
            if (current_roll > 180f)
            {
                // Near the flipped position the step heads toward 180. For example, 190 gives a
                // diff of 10 and steps down.
                diff = current_roll - 180f;
                new_roll = current_roll - Time.deltaTime * leveling_speed;
            }
            else
            {
                diff = (180f - current_roll);
                new_roll = current_roll + Time.deltaTime * leveling_speed;
            }
        }
        else if (current_roll < 180f)
        {
            //close to 90 mark
            if (current_roll > 90f)
            {
                // For example, 100 gives a diff of 10 and steps down toward 90.
                diff = (current_roll - 90f);
                new_roll = current_roll - Time.deltaTime * leveling_speed;
            }
            else
            {
                diff = (90f - current_roll);
                new_roll = current_roll + Time.deltaTime * leveling_speed;
            }
        }
        else //current_roll > 180
        {
            //close to 270 mark
            if (current_roll > 270f)
            {
                // For example, 260 gives a diff of 10 and steps up toward 270.
                diff = (current_roll - 270f);
                new_roll = current_roll - Time.deltaTime * leveling_speed;
            }
            else
            {
                diff = (270f - current_roll);
                new_roll = current_roll + Time.deltaTime * leveling_speed;
            }
        }
        
        return new_roll; 
    }

    public bool CanFireWeaponAmmo()
    {
        // Energy weapons fire while any energy is left, even less than the shot's cost, because
        // UseEnergy floors at zero.
        switch (m_weapon_type)
        {
            case WeaponType.IMPULSE:
            case WeaponType.VORTEX:
            case WeaponType.THUNDERBOLT:
            case WeaponType.REFLEX:
                return m_energy > 0f;
            case WeaponType.DRILLER:
            case WeaponType.FLAK_CANNON:
                return m_ammo > 0;
        }
        return false;
    }

    public void UseEnergy(float amount)
    {
        m_energy = Mathf.Max(0f, m_energy - amount);
    }
    public void UseAmmo(int amount)
    {
        m_ammo = Mathf.Max(0, m_ammo - amount);
    }

    public void MaybeFireWeapon()
    {
        if (m_refire_time <= 0f)
        {
            // An empty weapon is swapped out for the next unlocked one, and firing waits half a
            // second.
            if (!CanFireWeaponAmmo())
            {
               NextWeapon();
                m_refire_time = 0.5f;
            }
            else
            {

                // The flag flips on every shot, including for weapons that do not alternate, so it
                // also carries over when weapons are switched.
                m_alternating_fire = !m_alternating_fire;
                Vector3 our_fwd = c_transform.rotation * Vector3.forward;
                Vector3 our_right = c_transform.rotation * Vector3.right;
                Vector3 our_up = c_transform.rotation * Vector3.up;

                switch (m_weapon_type)
                {
                    case WeaponType.IMPULSE:
                        {
                            ProjType pt = ProjType.IMPULSE;

                            // Impulse fires a pair each time. The right shot is jittered by up to
                            // 0.2 degrees, and the left is aimed straight.
                            Quaternion rot = AngleRandomize(c_transform.rotation, 0.2f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right.position, rot, c_go);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left.position, c_transform.rotation, c_go);
                            m_refire_time = 0.25f;
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_PLAYER_FIRE_SML, 0.7f, 0.25f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1_EXP, 0.2f);
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_IMPULSE, 1f, 1f);
                            UseEnergy(0.5f);
                        }

                        break;
                    case WeaponType.REFLEX:
                        {
                            ProjType pt = ProjType.REFLEX;

                            // Reflex alternates between muzzles, one shot every 0.12 seconds.
                            if (m_alternating_fire)
                            {
                                GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right.position, c_transform.rotation, c_go);
                            }
                            else
                            {
                                GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left.position, c_transform.rotation, c_go);
                            }
                            m_refire_time = 0.12f;
                            UseEnergy(0.75f);
                        }
                        break;

                    case WeaponType.FLAK_CANNON:
                        {
                            ProjType pt = ProjType.FLAK_CANNON;
                            Quaternion rot;

                            // Flak alternates with gaps of 0.08 and 0.03 seconds, giving a pair
                            // every 0.11 seconds. Only the left shot plays the sound, kicks the
                            // ship and shakes the camera. Each shot costs one ammo.
                            if (m_alternating_fire)
                            {
                                rot = AngleRandomize(c_transform.rotation, 8f);
                                GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right.position, rot, c_go);
                                m_refire_time = 0.08f;
                            }
                            else
                            {
                                rot = AngleRandomize(c_transform.rotation, 8f);
                                GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left.position, rot, c_go);
                                m_refire_time = 0.03f;
                                GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_MULTI_XPLODE, UnityEngine.Random.Range(0.3f, 0.4f), UnityEngine.Random.Range(-0.1f, 0f));

                                c_rigidbody.AddForce(UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(10f, 20f) * c_rigidbody.mass);
                                c_rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(1f, 2f) * c_rigidbody.mass);

                                GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_FLAK, 1f, 1f);
                            }
                            UseAmmo(1);
                        }
                        break;
                    case WeaponType.DRILLER:
                        {
                            ProjType pt = ProjType.DRILLER;
                            Quaternion rot;
                            rot = AngleRandomize(c_transform.rotation, 0.1f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center.position, rot, c_go);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_DRILLER_FIRE, 1.0f);
                            m_refire_time = 0.25f;
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_DRILLER, 1f, 1f);
                            // Each driller shot costs two ammo.
                            UseAmmo(2);
                        }
                        break;
                    case WeaponType.VORTEX:
                        {
                            ProjType pt = ProjType.VORTEX;

                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_PLAYER_FIRE_SML, 0.3f, 0.35f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1, 0.4f, 0.1f);

                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_DRILLER, 0.7f, 0.7f);

                            
                            // Vortex fires three shots: one angled 8 degrees each way, both
                            // rotated about the forward axis by m_fire_angle, plus a jittered
                            // center shot.
                            Quaternion rot = AngleSpreadX(c_transform.rotation, 8f);
                            rot = AngleSpreadZ(rot, m_fire_angle);
                            rot = AngleRandomize(rot, 1f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center.position - c_transform.up * 0.1f, rot, c_go);

                            rot = AngleSpreadX(c_transform.rotation, -8f);
                            rot = AngleSpreadZ(rot, m_fire_angle);
                            rot = AngleRandomize(rot, 1f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center.position - c_transform.up * 0.1f, rot, c_go);
                            
                            rot = AngleRandomize(c_transform.rotation, 1f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center.position - c_transform.up * 0.1f, rot, c_go);

                            // Stepping by 335 modulo 360 rotates the spread pattern 25 degrees
                            // backward each shot. It returns to its start after 72 shots.
                            m_fire_angle = (m_fire_angle + 335f) % 360f;

                            UseEnergy(0.4f);
                            m_refire_time = 0.15f;
                        }
                        break;
                    case WeaponType.THUNDERBOLT:
                        {
                            ProjType pt = ProjType.THUNDERBOLT;
                            Quaternion rot = c_transform.rotation;
                            // The charge is capped at 1 for the projectiles. Recoil and spin scale
                            // by 0.5 + 1.5 × power, so a full charge doubles them. The cost is 1.5
                            // + 3 × power, or 4.5 at full charge. Charge and sound timer then
                            // reset.
                            m_thunder_power = Mathf.Min(1f, m_thunder_power);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right.position, rot, c_go, m_thunder_power);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left.position, rot, c_go, m_thunder_power);
                            m_refire_time = 0.3f;

                            c_rigidbody.AddForce(our_fwd * UnityEngine.Random.Range(-400f, -500f) * (0.5f + m_thunder_power * 1.5f) * c_rigidbody.mass);
                            Vector3 torque1 = (Vector3)RUtility.RandomUnitVector();
                            c_rigidbody.AddTorque((torque1 + UnityEngine.Random.onUnitSphere * 0.2f) * UnityEngine.Random.Range(2000f, 3000f) * (0.5f + m_thunder_power * 1.5f));

                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_PLAYER_FIRE_SML, 0.4f + m_thunder_power * 0.4f, -0.15f + m_thunder_power * 0.3f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_PLAYER_FIRE_SML, 0.45f + m_thunder_power * 0.4f, -0.25f + m_thunder_power * 0.1f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1, 0.4f, -0.5f);
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_THUNDER, 1f + m_thunder_power * 2f, 1f + m_thunder_power);

                            UseEnergy(1.5f + m_thunder_power * 3f);

                            m_thunder_power = 0f;
                            m_thunder_sound_timer = 0f;
                        }
                        break;
                }
            }
        }
    }

    public void ThunderCharge()
    {
        // Charging pauses while the weapon cooldown runs. Power rises by frame time over 1.8, so
        // 0.9 seconds of holding gives 0.5.
        if (m_refire_time <= 0)
        {
            m_thunder_power += RUtility.FRAMETIME_GAME / THUNDER_MAX_TIME;
            float snd_power = Mathf.Min(1f, m_thunder_power);

            //damage ship if held too long
            if (m_thunder_power > 2f)
            {
                // Past a power of 2, the ship damages itself at 0.2 + 0.1 × power per unit of
                // time, before difficulty scaling. This stays far below the 5-damage threshold for
                // hit sounds.
                DamageInfo di = new DamageInfo();
                di.owner = c_go;
                di.push_dir = Vector3.zero;
                di.pos = c_transform.position;
                di.damage = (0.2f + m_thunder_power * 0.1f) * RUtility.FRAMETIME_GAME;
                di.stun_multiplier = 0f;
                ApplyDamage(di);
            }

            c_lights[(int)PSLights.THUNDERBOLT].intensity = m_thunder_power * UnityEngine.Random.Range(1.5f, 1.8f);
            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.CHARGE_THUNDER, 0.2f + 0.8f * snd_power, 1f);

            // Dividing by frame time keeps the jitter torque's effect roughly independent of frame
            // rate as power rises.
            c_rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * (2f * snd_power / RUtility.FRAMETIME_GAME));

            m_thunder_sound_timer -= RUtility.FRAMETIME_GAME;
            if (m_thunder_sound_timer <= 0f)
            {
                GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_THUNDER_CHARGE, 0.35f + snd_power * UnityEngine.Random.Range(0.4f, 0.5f), -0.25f + snd_power * 0.3f);
                // The charge sound repeats every 0.22 seconds at no power, shortening to 0.14
                // seconds at full power.
                m_thunder_sound_timer = 0.22f - snd_power * 0.08f;
            }
        }
    }

    public void FireFlare()
    {
        GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_FLARE, 1.0f, UnityEngine.Random.Range(0f, 0.2f));
        GameManager.m_proj_manager[(int)ProjType.FLARE].FireProjectile(m_muzzle_center.position, c_transform.rotation, c_go);
    }

    public bool CanFireMissileAmmo()
    {
        // Reads the slot for the current selection, so it must stay a valid index into
        // m_missile_ammo.
        return m_missile_ammo[(int)m_missile_type] > 0;
    }

    public void MaybeFireMissile()
    {   
        // A missile whose slot is empty is swapped for one with ammo, and firing waits half a
        // second.
        if (m_refire_missile_time <= 0)
        {
            if (!CanFireMissileAmmo())
            {
                m_old_missile_type = m_missile_type;
                NextMissileWithAmmo();
                m_refire_missile_time = 0.5f;
            }
            else
            {
                m_alternating_missile_fire = !m_alternating_missile_fire;
                Vector3 our_fwd = c_transform.rotation * Vector3.forward;
                Vector3 our_right = c_transform.rotation * Vector3.right;
                Vector3 our_up = c_transform.rotation * Vector3.up;
                // One missile is taken before the type switch, so every case has already paid one
                // round.
                m_missile_ammo[(int)m_missile_type]--;
                switch (m_missile_type)
                {
                    case MissileType.CHARGES:
                        {
                            ProjType pt = ProjType.CHARGES;
                            Quaternion rot = c_transform.rotation;

                            // Charges fire from the center secondary muzzle every 0.4 seconds.
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center2.position, c_transform.rotation, c_go);
                            m_refire_missile_time = 0.4f;
                        }
                        break;
                    case MissileType.HUNTER:
                        {
                            ProjType pt = ProjType.HUNTER;
                            Quaternion rot;
                            // Hunter fires two missiles at once, each angled 0.5 degrees outward.
                            rot = AngleSpreadX(c_transform.rotation, 0.5f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right2.position, rot, c_go);
                            rot = AngleSpreadX(c_transform.rotation, -0.5f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left2.position, rot, c_go);
                            m_refire_missile_time = 0.35f;
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_2, 0.8f, 0.2f);

                            // The second decrement makes each hunter salvo cost two, or one when one is left.
                            m_missile_ammo[(int)m_missile_type] = Mathf.Max(0, m_missile_ammo[(int)m_missile_type] - 1); //Double ammo cost

                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_IMPULSE, 1.5f, 1.2f);
                        }
                        break;

                    case MissileType.SMART_MAYBE:
                        {
                            ProjType pt = ProjType.SMART_MAYBE;
                            Quaternion rot;
                            
                            // Jittered by up to 6 degrees, one every 0.25 seconds.
                            rot = AngleRandomize(c_transform.rotation, 6f);
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center2.position, rot, c_go);

                            m_refire_missile_time = 0.25f;
                        }
                        break;
                    case MissileType.DEVASTATOR:
                        {
                            ProjType pt = ProjType.DETONATOR;
                            GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_center2.position, c_transform.rotation, c_go);
                            // This cooldown is also what DetonatorInFlight reads.
                            m_refire_missile_time = 20f; //refire forever, until detonator explodes
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_2, 0.7f, -0.35f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1, 0.7f, -0.3f);
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_DEVASTATOR, 1.5f, 2f);
                        }
                        break;
                    case MissileType.FALCON:
                        {
                            ProjType pt = ProjType.FALCON;
                            Quaternion rot = c_transform.rotation;

                            // Falcon alternates between the right and left secondary muzzles every
                            // 0.3 seconds.
                            if (m_alternating_missile_fire) { GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right2.position, rot, c_go); }
                            else { GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left2.position, rot, c_go); }
                            m_refire_missile_time = 0.3f;
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1, 1.0f, 0f);
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_FALCON, 1f, 1f);
                        }
                        break;
                    case MissileType.CREEPER:
                        {
                            ProjType pt = ProjType.CREEPER;
                            Quaternion rot;

                            // Creeper alternates sides. The left muzzle gets a negative yaw of 1.5
                            // to 5.5 degrees and the right a positive one, on top of up to 6
                            // degrees of jitter. One leaves every 0.1 seconds.
                            float angle = m_alternating_missile_fire ? UnityEngine.Random.Range(-5.5f, -1.5f) : UnityEngine.Random.Range(1.5f, 5.5f);
                            rot = AngleRandomize(c_transform.rotation, 6f);
                            rot = AngleSpreadX(rot, angle);
                            
                            if (m_alternating_missile_fire) { GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_left2.position, rot, c_go); }
                            else { GameManager.m_proj_manager[(int)pt].FireProjectile(m_muzzle_right2.position, rot, c_go); }

                            m_refire_missile_time = 0.1f;
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_DRILLER_FIRE, 0.4f, 0.35f);
                            GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.XPL_ROBOT_HIT_1, 0.5f, 0.3f);
                            GameManager.m_shake_manager.PlayCameraShake(CameraShakeType.FIRE_DRILLER, 0.7f, 0.7f);
                        }
                        break;

                }
                // After the last round, the selection moves to a type with ammo. The cooldown
                // check under 1 keeps a devastator's 20-second wait from being overwritten.
                if (!CanFireMissileAmmo() && m_refire_missile_time < 1f)
                {
                    m_old_missile_type = m_missile_type;
                    NextMissileWithAmmo();
                    m_refire_missile_time = 0.5f;
                }
            }
        }
    }



    public static Quaternion AngleRandomize(Quaternion rot, float angle)
    {
        // A random point inside the unit circle, times the angle, gives up to that many degrees of
        // total deviation, split into yaw and pitch.
        Vector2 r = Random.insideUnitCircle;
        return AngleSpreadY(AngleSpreadX(rot, angle * r.x), angle * r.y);
    }

    public static Quaternion AngleSpreadX(Quaternion rot, float angle)
    {
        // Rotates about the ship's own up axis in world space. Premultiplying applies it relative
        // to the ship whatever rot already holds, so a positive angle here is a yaw.
        Quaternion myRot = Quaternion.AngleAxis(angle, c_transform.up);
        rot = myRot * rot;
        return rot;
    }

    public static Quaternion AngleSpreadY(Quaternion rot, float angle)
    {
        // Same pattern about the ship's right axis, which gives a pitch offset.
        Quaternion myRot = Quaternion.AngleAxis(angle, c_transform.right);
        rot = myRot * rot;
        return rot;
    }

    public static Quaternion AngleSpreadZ(Quaternion rot, float angle)
    {
        // Same pattern about the ship's forward axis, which gives a roll offset; vortex uses it to
        // rotate its spread.
        Quaternion myRot = Quaternion.AngleAxis(angle, c_transform.forward);
        rot = myRot * rot;
        return rot;
    }

}
