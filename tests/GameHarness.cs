using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Overload;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Starts the game as the example does, in a fresh engine and with the scripts' statics back at
	/// their initial values, and drives it by keys and frames.
	/// </summary>
	public static class GameHarness
	{
		public static List<string> Log = new List<string>();

		/// <summary>
		/// One data folder for every game test: the controls file path is read once per process, when
		/// the statics are first captured below, so the folder is set before that.
		/// Its files are removed unless a test restarts the game on purpose.
		/// </summary>
		public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

		/// <summary>
		/// The scripts' statics as they are before any game code runs; collections are copied on reset.
		/// </summary>
		static readonly List<KeyValuePair<FieldInfo, object>> s_initialStatics = CaptureStatics();

		static List<KeyValuePair<FieldInfo, object>> CaptureStatics()
		{
			EngineHost.PersistentDataPath = DataFolder;
			return typeof(GameManager).Assembly.GetTypes()
				.Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral && !f.IsInitOnly)
				.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
		}

		/// <summary>
		/// The gamepad (6 axes, 16 buttons, vibration) when Start added one, else null.
		/// </summary>
		public static Rewired.Joystick Pad;

		public static void Start(bool keepPreferences = false, bool pad = false)
		{
			EngineHost.Reset();
			QualitySettings.vSyncCount = 1;
			QualitySettings.masterTextureLimit = 0;
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			foreach (var pair in s_initialStatics) pair.Key.SetValue(null, Copy(pair.Value));
			foreach (var joystick in Rewired.ReInput.controllers.Joysticks.ToList()) Rewired.ReInput.controllers.RemoveJoystick(joystick);
			if (!keepPreferences && Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
			Directory.CreateDirectory(DataFolder);
			EngineHost.PersistentDataPath = DataFolder;
			Log = new List<string>();
			EngineHost.Log = s => Log.Add(s);
			GameScenes.Register();
			EngineHost.LoadScene(0);
			// Before the first frame, where GameManager.Start lists the joysticks.
			Pad = pad ? Rewired.ReInput.controllers.AddJoystick(6, 16, true) : null;
		}

		static object Copy(object value)
		{
			var array = value as Array;
			if (array != null) return array.Clone();
			var list = value as IList;
			if (list != null)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(item);
				return copy;
			}
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry entry in dictionary) copy.Add(entry.Key, entry.Value);
				return copy;
			}
			return value;
		}

		public static GameState State { get { return StateManager.m_game_state; } }

		public static void Frames(int n, float dt = 1f / 60f)
		{
			for (int i = 0; i < n; i++)
			{
				EngineHost.RunFrame(dt);
				// The pad's state during this frame becomes its previous state: what is set before the next frame is that frame's.
				Rewired.ReInput.controllers.AdvanceFrame();
			}
		}

		/// <summary>
		/// Holds the keys for two frames, then releases them for two.
		/// </summary>
		public static void Press(params KeyCode[] keys)
		{
			EngineHost.SetKeys(keys);
			Frames(2);
			EngineHost.SetKeys();
			Frames(2);
		}

		/// <summary>
		/// Holds the pad's button for two frames, then releases it for two.
		/// </summary>
		public static void PressButton(int button)
		{
			Pad.SetButton(button, true);
			Frames(2);
			Pad.SetButton(button, false);
			Frames(2);
		}

		/// <summary>
		/// Moves the mouse onto the menu item with this id as drawn last frame (two frames to hover),
		/// then clicks it when asked (left button held two frames, released two).
		/// </summary>
		public static void Mouse(int id, bool click = true)
		{
			var uim = GameManager.m_ui_manager;
			Vector2 pos = uim.m_sl_pos[Array.IndexOf(uim.m_sl_menu_select, id, 0, uim.m_sl_num)] - UIManager.SCREEN_CENTER;
			float k = Screen.height / (2f * uim.gm.m_ui_camera.orthographicSize);
			float x = Screen.width / 2 + pos.x * k, y = Screen.height / 2 - pos.y * k;
			EngineHost.SetMouse(x, y, 0);
			Frames(2);
			if (!click) return;
			EngineHost.SetMouse(x, y, 1);
			Frames(2);
			EngineHost.SetMouse(x, y, 0);
			Frames(2);
		}

		/// <summary>
		/// The rows that the live element of this type drew last frame.
		/// </summary>
		public static List<string> Rows(UIElementType type)
		{
			var element = GameManager.m_ui_manager.m_ui_element.FirstOrDefault(e => e.m_alive && e.m_type == type);
			return element == null ? null : element.m_rows;
		}

		public static PlayerShip Ship { get { return GameManager.m_player_ship; } }

		/// <summary>
		/// The audio layer's sources now playing, of one clip or of any.
		/// </summary>
		public static AudioSource[] Playing(string clip = null)
		{
			return EngineHost.AllGameObjects.Where(g => g.name.StartsWith("zz_audio")).Select(g => g.GetComponent<AudioSource>())
				.Where(a => a.isPlaying && (clip == null || a.clip.name == clip)).ToArray();
		}

		public static string Selected(UIElementType type)
		{
			return Rows(type).FirstOrDefault(r => r.StartsWith("> "));
		}

		/// <summary>
		/// Starts the game and plays a level as a player does: teaser notice, main menu, level select (scene 1
		/// practice, 2 reactor, 4 and 5 the challenges), then the difficulty (0–2); returns on the level's
		/// second gameplay frame. Setup runs at the main menu first (options a player sets there).
		/// </summary>
		public static void StartLevel(int scene = 1, int difficulty = 1, Action setup = null, bool pad = false)
		{
			Start(pad: pad);
			UnityEngine.Random.InitState(scene);
			Frames(65);
			Press(KeyCode.Escape);
			Frames(35);
			if (setup != null)
			{
				setup();
				Mouse(0);
			}
			else
			{
				Press(KeyCode.DownArrow);
				Press(KeyCode.Return);
			}
			Frames(35);
			for (int i = 0; i <= (scene < 4 ? scene - 1 : scene - 2); i++) Press(KeyCode.DownArrow);
			Press(KeyCode.Return);
			Frames(35);
			if (difficulty != 1) Press(difficulty == 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
			Press(KeyCode.Return);
			Frames(35);
			Frames(2);
		}
	}
}
