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
		/// The scripts' statics as they are before any game code runs; collections are copied on reset.
		/// </summary>
		static readonly List<KeyValuePair<FieldInfo, object>> s_initialStatics = typeof(GameManager).Assembly.GetTypes()
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly)
			.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();

		/// <summary>
		/// One data folder for every game test: the controls file path is read once per process.
		/// Its files are removed unless a test restarts the game on purpose.
		/// </summary>
		public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

		public static void Start(bool keepPreferences = false)
		{
			EngineHost.Reset();
			foreach (var pair in s_initialStatics) pair.Key.SetValue(null, Copy(pair.Value));
			foreach (var joystick in Rewired.ReInput.controllers.Joysticks.ToList()) Rewired.ReInput.controllers.RemoveJoystick(joystick);
			if (!keepPreferences && Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
			Directory.CreateDirectory(DataFolder);
			EngineHost.PersistentDataPath = DataFolder;
			Log = new List<string>();
			EngineHost.Log = s => Log.Add(s);
			GameScenes.Register();
			EngineHost.LoadScene(0);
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
			for (int i = 0; i < n; i++) EngineHost.RunFrame(dt);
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
		/// The rows that the live element of this type drew last frame.
		/// </summary>
		public static List<string> Rows(UIElementType type)
		{
			var element = GameManager.m_ui_manager.m_ui_element.FirstOrDefault(e => e.m_alive && e.m_type == type);
			return element == null ? null : element.m_rows;
		}

		public static string Selected(UIElementType type)
		{
			return Rows(type).FirstOrDefault(r => r.StartsWith("> "));
		}
	}
}
