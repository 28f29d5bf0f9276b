/*
 * Central persistent object that builds the game's shared services and keeps them in static
 * fields: audio, projectile managers, enemy and item prefab tables, camera shake, UI and render
 * layers, the state manager and the player ship. Start marks the manager as existing, creates the
 * containers and services that survive scene loads, then calls AcquireGameObjects to bind the
 * level's entities and player. GameManagerShell calls AcquireGameObjects again on later levels.
 * Each frame Update advances controls, the state manager and the UI, and LateUpdate draws the UI
 * layers and updates audio. The class also holds per-difficulty tuning tables, a scrolling HUD
 * message list and a debug text overlay, and it chooses the scene that follows a finished level.
 */
using Overload;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.VR;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Length of every dl_ table. m_difficulty_level indexes those tables, so it has to stay
    /// between 0 and 2.
    /// </summary>
    public const int NUM_DIFFICULTY_LEVELS = 3;

    public static UIManager m_ui_manager = null;            // UI Manager
    public GameObject[] m_ui_render_layer;                  // For now each tier of UI will fall onto its own layer render
    public static UnityRenderLayer[] m_url;
    public Camera m_ui_camera;
    public BoxCollider m_ui_box;
    public Texture[] m_ui_bg_texture;

    // Projectiles
    public GameObject[] m_proj_prefab;          // Array indexed by (projectile type) prefab pointer
    /// <summary>
    /// Read in Start as each projectile type's capacity for its ProjectileManager, using the same
    /// index as m_proj_prefab.
    /// </summary>
    public int[] m_proj_max_alive;              // The maximum alive projectiles of each type to allow at one time
    public static ProjectileManager[] m_proj_manager;

    // Items
    public GameObject[] m_item_prefab;           // Array indexed by (item type) prefab pointer
    /// <summary>
    /// Filled in Start with the same prefab references as m_item_prefab, so static code can reach
    /// them without an instance.
    /// </summary>
    public static GameObject[] m_item_prefab_static;

    // Enemies
    public GameObject[] m_enemy_prefab;          // Array indexed by (enemy type) prefab pointer
    /// <summary>
    /// Filled in Start from m_enemy_prefab. The spawn methods index it by enemy type.
    /// </summary>
    public static GameObject[] m_enemy_prefab_static;

    // Audio
    public static UnityAudioLayer m_audio_layer;

    /// <summary>
    /// Set in Start and never cleared here. GameManagerShell reads it to choose between creating a
    /// manager and re-acquiring level objects.
    /// </summary>
    public static bool m_exists = false;

    // Robots
    public static List<Robot> m_robot_list = new List<Robot>();

    // Misc
    public static bool vr_active = false;
    public static bool hide_ui = false;
    public static bool slow_mo = false;

    /// <summary>
    /// Index into the dl_ tables. The default of 1 selects the middle entry of each table.
    /// </summary>
    public static int m_difficulty_level = 1;

    /// <summary>
    /// Read from VRSettings when the class initialises. AcquireGameObjects copies it into
    /// m_show_cockpit.
    /// </summary>
    public static bool VR_ACTIVE = VRSettings.enabled;

    #region Game state

    /// <summary>
    /// Created in Start only when still null, since the field is static.
    /// </summary>
    public static StateManager m_state_manager = null;
    /// <summary>
    /// Found by name in AcquireGameObjects. The door classes compare its m_unlock_level against
    /// their lock type.
    /// </summary>
    public static PlayerShip m_player_ship;
    public static bool m_show_cockpit = false;
    public static bool m_show_hud = true;

    #endregion

    #region Containers

    /// <summary>
    /// Global container for every effect that existed
    /// </summary>
    public static GameObject m_container_effects;
    /// <summary>
    /// Global container for every type of projectile that exists in the level
    /// </summary>
    public static GameObject m_container_projectiles;
    /// <summary>
    /// A global parent object container for every audio source object
    /// Named _container_audio
    /// </summary>
    public static GameObject m_container_audio;

    /// <summary>
    /// Gets a DebrisCleanup component in Start and, like the other containers, is kept across scene
    /// loads.
    /// </summary>
    public static GameObject m_container_debris;

    #endregion

    #region Camera Effects

    /// <summary>
    /// Created in Start. DoorExit clears all shakes through it before changing level.
    /// </summary>
    public static CameraShakeManager m_shake_manager;

    #endregion

    #region Difficulty multipliers

    // Player/Entity Attributes
    public static float[] dl_projectile_initial_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 0.8f, 1.05f, 1.3f };

    /// <summary>
    /// Each dl_ table holds one value per difficulty, read at index m_difficulty_level. For
    /// example, at level 2 the circle speed scale is 1.3 and at level 0 it is 0.9.
    /// </summary>
    public static float[] dl_circle_speed_scale = new float[NUM_DIFFICULTY_LEVELS] { 0.9f, 1.1f, 1.3f };
    public static float[] dl_approach_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 0.9f, 1.1f, 1.3f };
    public static float[] dl_path_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 0.9f, 1.05f, 1.15f };
    public static float[] dl_charger_approach_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 1f, 1.1f, 1.3f };
    public static float[] dl_charger_attack_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 0.95f, 1.1f, 1.2f };
    public static float[] dl_charger_turn_speed = new float[NUM_DIFFICULTY_LEVELS]{ 0.5f, 0.65f, 0.85f };
    /// <summary>
    /// Some tables fall as difficulty rises instead of growing. This quick attack time goes from
    /// 1.6 to 0.2, and the refire averages, stun, HP and powerup amounts also drop.
    /// </summary>
    public static float[] dl_charger_quick_attack_time = new float[NUM_DIFFICULTY_LEVELS]{ 1.6f, 0.8f, 0.2f };

    public static float[] dl_drone_refire_average = new float[NUM_DIFFICULTY_LEVELS]{ 0.3f, 0.275f, 0.25f };
    public static int[] dl_drone_fire_pattern_next_min = new int[NUM_DIFFICULTY_LEVELS]{ 2, 3, 4 };
    public static float[] dl_drone_refire_pattern_average = new float[NUM_DIFFICULTY_LEVELS]{ 1.6f, 1.3f, 1f };

    public static float[] dl_dual_refire_average = new float[NUM_DIFFICULTY_LEVELS]{ 0.3f, 0.25f, 0.23f };
    public static int[] dl_dual_fire_pattern_next_min = new int[NUM_DIFFICULTY_LEVELS]{ 3, 4, 5 };
    public static float[] dl_dual_refire_pattern_average = new float[NUM_DIFFICULTY_LEVELS]{ 1.5f, 1.3f, 1.1f };

    public static float[] dl_dodge_speed_scale = new float[NUM_DIFFICULTY_LEVELS]{ 0.8f, 1.0f, 1.1f };
    public static float[] dl_dodge_timer_reset = new float[NUM_DIFFICULTY_LEVELS]{ 1.5f, 0.9f, 0.5f };
    /// <summary>
    /// Robot HP scale: 1.15 on the easiest level down to 0.85 on the hardest.
    /// </summary>
    public static float[] dl_hp_scale = new float[NUM_DIFFICULTY_LEVELS]{ 1.15f, 1.0f, 0.85f };
    
    public static float[] dl_robot_stun = new float[NUM_DIFFICULTY_LEVELS]{ 1.0f, 0.85f, 0.7f };
    public static float[] dl_powerup_energy = new float[NUM_DIFFICULTY_LEVELS]{ 20f, 18f, 15f };
    public static float[] dl_powerup_shields = new float[NUM_DIFFICULTY_LEVELS]{ 20f, 18f, 15f };
    /// <summary>
    /// Damage scale applied to the player: from 0.7 up to 1.05.
    /// </summary>
    public static float[] dl_player_damage = new float[NUM_DIFFICULTY_LEVELS]{ 0.7f, 0.9f, 1.05f };

    #endregion

    /// <summary>
    /// AcquireGameObjects runs only after every container and service is built, and
    /// SetQuickReferences and the robot projectile tracker run after that.
    /// </summary>
    void Start()
    {
        // Make it so this object stays the same
        DontDestroyOnLoad(this);
        
        // Set this to exist so no extra game managers are needed
        m_exists = true;

        Debug.Log("Game Manager Initializing");

        // Initialize control mapping after entity manager view has been created
        Controls.InitControl();

        // Create containers
        m_container_audio = new GameObject("_container_audio");
        m_container_effects = new GameObject("_container_effects");
        m_container_projectiles = new GameObject("_container_projectiles");
        m_container_debris = new GameObject("_container_debris");

        m_container_debris.AddComponent<DebrisCleanup>();

        // Keeping the containers across scene loads also keeps everything parented under them.
        // KillAllProjectilesAndEffects clears the effects container directly.
        DontDestroyOnLoad(m_container_audio);
        DontDestroyOnLoad(m_container_effects);
        DontDestroyOnLoad(m_container_projectiles);
        DontDestroyOnLoad(m_container_debris);

        // Initialize State Manager //
        if (m_state_manager == null) m_state_manager = new StateManager(this);

        // Setup audio //
        m_audio_layer = GetComponent<UnityAudioLayer>();
        // Uses the UnityAudioLayer on this same object, so the manager prefab has to carry one.
        m_audio_layer.InitAudio();

        // Setup Projectile Manager //
        int num_proj = (int)ProjType.NUM;

        // One manager per projectile type, so m_proj_max_alive and m_proj_prefab need at least
        // ProjType.NUM entries or this throws.
        m_proj_manager = new ProjectileManager[num_proj];
        
        for (int i = 0; i < num_proj; i++)
        {
            m_proj_manager[i] = new ProjectileManager(this, i, m_proj_max_alive[i], m_proj_prefab[i]);
        }

        // Setup enemy parent prefab
        m_enemy_prefab_static = new GameObject[m_enemy_prefab.Length];

        for (int i = 0; i < m_enemy_prefab.Length; i++)
        {
            // Only the array is new. Its elements are the same prefab references as the inspector
            // array.
            m_enemy_prefab_static[i] = m_enemy_prefab[i];
        }

        // Setup item parent prefab
        m_item_prefab_static = new GameObject[m_item_prefab.Length];

        for (int i = 0; i < m_item_prefab.Length; i++)
        {
            m_item_prefab_static[i] = m_item_prefab[i];
        }

        m_shake_manager = new CameraShakeManager(this);
        
        // Setup UI Manager
        m_ui_manager = new UIManager(this);

        // One render layer per entry in m_ui_render_layer. Each of those objects needs a
        // UnityRenderLayer and is initialised with its index.
        m_url = new UnityRenderLayer[m_ui_render_layer.Length];

        // Get all the unity render layers
        for (int i = 0; i < m_ui_render_layer.Length; i++)
        {
            m_url[i] = m_ui_render_layer[i].GetComponent<UnityRenderLayer>();
            m_url[i].InitRenderLayer(i);

            // UIManager.url is filled by index, so it needs room for every layer.
            m_ui_manager.url[i] = m_url[i];
        }

        AcquireGameObjects();
        m_state_manager.SetQuickReferences();
        Robot.InitializeProjectileTracker();
    }


    /// <summary>
    /// Runs from Start and again from GameManagerShell whenever a manager already exists. Placed
    /// entities are initialised only if an object named LevelObject with a LevelObjectInitializer
    /// is found. The player ship is then found by name and must carry a PlayerShip component.
    /// </summary>
    public static void AcquireGameObjects()
    {
        GameObject level_object = GameObject.Find("LevelObject");

        // Flag all exist objects in the level
        // Note: this should only happen once when the level is loaded
        if (level_object)
        {
            LevelObjectInitializer loi = level_object.GetComponent<LevelObjectInitializer>();
            if (loi)
            {
                loi.InitializePlacedEntities();
            }
        }

        // Acquire reference to player ship
        GameObject player_ship = GameObject.Find("PlayerShip");
        // Falls back to the player start entity when no object named PlayerShip exists.
        if (player_ship == null) player_ship = GameObject.Find("entity_special_player_start");
        m_player_ship = player_ship.GetComponent<PlayerShip>();
        m_player_ship.Initialize();
        ExplosionManager.Init();
        DecalManager.Init();

        // The cockpit is shown exactly when VR is active.
        m_show_cockpit = VR_ACTIVE;
    }

    public void OnDrawGizmos()
    {
    }

    public void Update()
    {

        Profiler.BeginSample("GameManager_cs:Update");

        // Reset at the start of every frame, before the state manager updates.
        Robot.m_playerSegUpdated = false;

        Controls.UpdateDevice();

        // FindObjectsOfType scans every object, so the robot list is rebuilt only on every 30th
        // frame. Between rebuilds it can still hold robots destroyed since the last scan and miss
        // newly spawned ones.
        if (Time.frameCount % 30 == 0)
        {
            UpdateRobotList();
        }

        m_state_manager.Update();
        m_ui_manager.Update();

        if (Input.GetKeyDown(KeyCode.F12))
        {
            // Timestamp built from month and day separated by underscores, then hour, minute and
            // second joined with no separator or padding, then hundredths of a second after a dot.
            string datetime =
                System.DateTime.Now.Month + "_" +
                System.DateTime.Now.Day + "_" +
                System.DateTime.Now.Hour + "" +
                System.DateTime.Now.Minute + "" +
                System.DateTime.Now.Second + "." +
                (System.DateTime.Now.Millisecond / 10);

            // The second argument asks Unity to capture at twice the screen resolution. The path
            // is relative to the working directory.
            Application.CaptureScreenshot("Other/Screenshots/ss_" + datetime + ".png", 2);
        }

        Profiler.EndSample();
    }

    void LateUpdate()
    {
        m_ui_manager.Draw();
        for (int i = 0; i < m_url.Length; i++)
        {
            // Bounds of 10000 units centred on the UI camera are set every frame, so the camera's
            // view culling does not drop the UI meshes.
            m_url[i].c_mesh.bounds = new Bounds(m_ui_camera.transform.position, Vector3.one * 10000.0f);
            m_url[i].DrawFinal();
        }

        // The frame's sounds are played: cooldowns run down and the next free source is found
        m_audio_layer.UpdateAudio();
    }


    // Updates the static list of robots in the level
    public static void UpdateRobotList()
    {
        // Scans every GameObject and adds the Robot component of each one on the ENEMIES layer. An
        // enemy-layer object without a Robot adds a null entry.
        GameObject[] currObj = (GameObject[])FindObjectsOfType(typeof(GameObject));
        m_robot_list.Clear();

        for (int i = 0; i < currObj.Length; i++)
        {
            if (currObj[i].layer == (int)UnityObjectLayers.ENEMIES)
            {
                m_robot_list.Add(currObj[i].GetComponent<Robot>());
            }
        }
    }

    public static void GoToNextLevel()
    {
        // Application.loadedLevel is the build index of the current scene.
        int level_num = Application.loadedLevel;

        // Scene 0 and the practice level return to level select. The last scene in the build, or
        // the configured ending level, shows the teaser screen. Any other level starts the next
        // build index, so level 3 goes to 4.
        if (level_num == 0 || level_num == StateManager.PRACTICE_LEVEL)
        {
            StateManager.ChangeMenuState(GameState.LEVEL_SELECT);
        }
        else if (level_num == Application.levelCount - 1 || level_num == StateManager.m_ending_level)    // end of demo
        {
            StateManager.ChangeMenuState(GameState.TEASER_COMPLETE_SCREEN);
        }
        else
        {
            StateManager.StartGameplay(level_num + 1, false);
        }
    }

    // Spawns a new enemy by duplicating the one passed in
    public static void SpawnNewRobot(Transform spawn_trans, EnemyType enemy_type, Robot creator)
    {
        // The enum value is cast to int and used directly as the index into the prefab table.
        GameObject new_robot = (GameObject)UnityEngine.Object.Instantiate(m_enemy_prefab_static[(int)enemy_type]);
        
        if (new_robot != null)
        {
            if (new_robot.transform == null) Debug.Log("New transform is null?");
            if (spawn_trans == null) Debug.Log("Spawn transform is null?");

            Debug.Log("Position of spawn is: " + spawn_trans.position.ToString());
            new_robot.transform.position = spawn_trans.position;

            Debug.Log("Position of robot is: " + new_robot.transform.position.ToString());

            if (creator.spawn_particle != null)
            {
                ExplosionManager.CreateExplosionEffect(creator.spawn_particle, spawn_trans);
            }

            // Start is called directly so the robot is set up before UpdateTargetInfo,
            // AimInstantTarget and MoveAwayParent run within this same call.
            Robot r = new_robot.GetComponent<Robot>();
            if (r != null)
            {
                // The creator is linked before Start runs, so setup already sees its parent.
                r.gen_parent = creator;
                r.Start();

                r.UpdateTargetInfo();
                r.AimInstantTarget();
                r.MoveAwayParent();
            }
            else
            {
                Debug.Log("Spawned a robot with no script");
            }
        }
        else
        {
            Debug.Log("Could not spawn a robot");
        }
    }

    // Spawns a new enemy by duplicating the one passed in with no parent
    public static GameObject SpawnNewRobotNoParent(Vector3 pos, int etype)
    {
        // An etype at or beyond the prefab table's length prints a message and returns null.
        if (etype >= m_enemy_prefab_static.Length)
        {
            print("Enemy type too large = " + etype);
            return null;
        }

        GameObject new_robot = (GameObject)UnityEngine.Object.Instantiate(m_enemy_prefab_static[etype]);

        if (new_robot != null)
        {
            if (new_robot.transform == null) Debug.Log("New transform is null?");
            new_robot.transform.position = pos;

            Robot r = new_robot.GetComponent<Robot>();
            if (r != null)
            {
                r.Start();

                r.UpdateTargetInfo();
                r.AimInstantTarget();
                r.MoveAwayParent();
            }
            else
            {
                Debug.Log("Spawned a robot with no script");
            }
        }
        else
        {
            Debug.Log("Could not spawn a robot");
        }

        // Returns the new object, or null when etype is too large or instantiation gave nothing.
        return new_robot;
    }

    // Kills all projectiles currently active
    public static void KillAllProjectilesAndEffects()
    {
        // Projectiles
        for (int i = 0; i < (int)ProjType.NUM; i++)
        {
            // One manager per ProjType, matching the array built in Start.
            m_proj_manager[i].KillAll();
        }

        // Effects
        Transform[] ch = m_container_effects.GetComponentsInChildren<Transform>();
        foreach (var c in ch)
        {
            // GetComponentsInChildren includes the container's own transform, so that one is
            // skipped. Every other object under the container is destroyed.
            if (c.gameObject != m_container_effects) UnityEngine.Object.Destroy(c.gameObject);
        }
    }

    #region On-Screen Messages

    /// <summary>
    /// Ten-line debug overlay. Index 0 holds the newest line, and each slot has a matching
    /// countdown in m_debug_timer.
    /// </summary>
    public static string[] m_debug_strings = new string[10]
    {
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty
    };
    public static float[] m_debug_timer = new float[10] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };
    /// <summary>
    /// Frame number of the last OnGUI timer tick. Starting at -1 makes the first OnGUI call count
    /// as a new frame.
    /// </summary>
    static int m_debug_timer_frame = -1;
    public static bool m_debug_overlay = true;

    /// <summary>
    /// Five HUD message slots with the newest at index 0. Each slot has a seconds countdown in
    /// m_msg_timer.
    /// </summary>
    public static string[] m_msg_strings = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    public static float[] m_msg_timer = new float[5] { 0f, 0f, 0f, 0f, 0f };


    public static void ClearHUD()
    {
        for (int i = 0; i < m_msg_strings.Length; i++)
        {
            // Timers are zeroed along with the text, so a cleared slot starts from zero.
            m_msg_timer[i] = 0;
            m_msg_strings[i] = string.Empty;
        }
    }

    public static void AddHUDMessage(string s)
    {
        // Moves every message and its timer down one slot, dropping whatever was in the last slot.
        // The new message then takes slot 0 with six seconds to live.
        for (int i = m_msg_strings.Length - 1; i > 0; i--)
        {
            m_msg_strings[i] = m_msg_strings[i - 1];
            m_msg_timer[i] = m_msg_timer[i - 1];
        }

        m_msg_strings[0] = s;
        m_msg_timer[0] = 6.0f;
    }

    /// <summary>
    /// Counts every slot down by the frame time. Timers keep falling below zero, and a slot's text
    /// is blanked once its timer is negative, for example about six seconds after AddHUDMessage.
    /// </summary>
    public static void HUDMessageUpdateTimer()
    {
        for (int i = 0; i < m_msg_strings.Length; i++)
        {
            m_msg_timer[i] -= Time.deltaTime;
            if (m_msg_timer[i] < 0.0f && m_msg_strings[i] != String.Empty)
            {
                m_msg_strings[i] = String.Empty;
            }
        }
    }

    public static void PopupMessage(string msg, string msg_header = "", float y_offset = 0f, float time = 7.0f, bool gameplay = false)
    {
        // Centres the popup on screen, moved up by y_offset. Passes 4000 when gameplay is set and
        // 8000 otherwise.
        m_ui_manager.CreateUIElement(UIManager.SCREEN_CENTER + Vector2.up * y_offset, gameplay ? 4000 : 8000, UIElementType.SIMPLE_POPUP, msg, msg_header, time);
    }

    public void OnGUI()
    {
        if (m_debug_overlay)
        {
            GUI.skin.label.normal.textColor = Color.white;
            // OnGUI can run several times per frame, so the timers count down on its first run only.
            bool new_frame = m_debug_timer_frame != Time.frameCount;
            m_debug_timer_frame = Time.frameCount;

            for (int i = 0; i < m_debug_strings.Length; i++)
            {
                if (new_frame)
                    m_debug_timer[i] -= Time.deltaTime;
                // A line is blanked once its countdown drops below zero, but its label is still
                // drawn as empty text.
                if (m_debug_timer[i] < 0.0f && m_debug_strings[i] != String.Empty)
                {
                    m_debug_strings[i] = String.Empty;
                }
                GUILayout.Label(m_debug_strings[i]);
            }
        }
    }

    /// <summary>
    /// Uses the same shift-down scheme as AddHUDMessage over ten slots, with a default 15-second
    /// lifetime. Nothing is recorded while the overlay is off.
    /// </summary>
    public static void DebugOut(string s, float d_timer = 15f)
    {
        if (m_debug_overlay)
        {
            for (int i = m_debug_strings.Length - 1; i > 0; i--)
            {
                m_debug_strings[i] = m_debug_strings[i - 1];
                m_debug_timer[i] = m_debug_timer[i - 1];
            }

            m_debug_strings[0] = s;
            m_debug_timer[0] = d_timer;
        }
    }
    #endregion

    public void OnApplicationPause()
    {
        // Stops controller vibration on pause. Quit does the same after saving preferences.
        Controls.VibrateStick(0f, 0f);
    }


    public void OnApplicationQuit()
    {
        StateManager.SavePreferences();

        Controls.VibrateStick(0f, 0f);
    }
}
