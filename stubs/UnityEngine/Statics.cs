// Engine stand-in: Time, Application, Resources, Debug, Screen, Cursor, QualitySettings, VRSettings, Profiler, GUI, TextAsset, script attributes.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_FixedTime, s_Unscaled;
		internal static bool s_InFixed;
		static float s_Delta, s_UnscaledDelta;
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			s_UnscaledDelta = dt; s_Delta = dt * timeScale;
			s_Time += s_Delta; s_Unscaled += dt;
		}
		internal static void Reset()
		{
			s_Time = s_FixedTime = s_Unscaled = 0; s_InFixed = false; s_Delta = s_UnscaledDelta = 0f;
			fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
		}
	}

	public static class Application
	{
		internal static int s_LoadedLevel = -1;
		internal static string s_LoadedLevelName = "";
		static string s_DataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Settable here, and the folder is created on each read, whereas Unity's
		/// persistentDataPath is read-only and fixed by the platform.
		/// </summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(s_DataPath); return s_DataPath; } set { s_DataPath = value; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int levelCount { get { return EngineHost.SceneCount; } }
		public static void LoadLevel(int index) { if (EngineHost.s_InFrame) EngineHost.s_PendingLevel = index; else EngineHost.LoadScene(index); }
		/// <summary>
		/// Only logs the address; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only raises a flag for the host loop to see; Unity's Application.Quit closes the player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void CaptureScreenshot(string filename, int superSize = 0) { Debug.Log("CaptureScreenshot: " + filename + " (no renderer, nothing written)"); }
		internal static void Reset() { s_LoadedLevel = -1; s_LoadedLevelName = ""; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (!EngineHost.s_Resources.TryGetValue(path, out o) || !o)
			{
				// Unlike Unity, which loads assets of any type built from Resources folders, this
				// reads a file under a Resources folder beside the program whose name without
				// extension matches, and wraps it as a TextAsset cached by path.
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				var dir = Path.GetDirectoryName(file);
				var found = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file)) : null;
				if (found == null) return null;
				o = EngineHost.s_Resources[path] = new TextAsset(File.ReadAllBytes(found)) { name = Path.GetFileName(file) };
			}
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { EngineHost.Log("Warning: " + message); }
		public static void LogError(object message) { EngineHost.Log("Error: " + message); }
		public static void LogException(Exception exception) { EngineHost.Log("Exception: " + exception); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 unless changed from inside this assembly; Unity reports the real
		/// window or screen size.
		/// </summary>
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
	}

	public enum CursorLockMode { None = 0, Locked = 1 }
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public enum AnisotropicFiltering { Disable = 0, Enable = 1 }
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
		public static int masterTextureLimit { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
	}

	public sealed class GUIStyleState { public Color textColor = Color.white; }
	public sealed class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public sealed class GUISkin { public GUIStyle label = new GUIStyle(); }
	public static class GUI { public static GUISkin skin { get; set; } = new GUISkin(); }
	public sealed class GUILayoutOption { }
	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { EngineHost.s_Labels.Add(text); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.VR
{
	public static class VRSettings { public static bool enabled { get; set; } }
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
