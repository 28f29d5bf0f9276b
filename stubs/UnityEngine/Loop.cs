// Engine stand-in: the frame loop the host drives (EngineHost), object registry, scenes and script messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit, OnLevelWasLoaded }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
		internal static readonly List<string> s_Labels = new List<string>();
		static readonly Dictionary<Type, MethodInfo[]> s_Methods = new Dictionary<Type, MethodInfo[]>();
		internal static bool s_InFrame;
		internal static int s_PendingLevel = -1;

		public static Action<string> Log = Console.WriteLine;
		public static bool QuitRequested { get; internal set; }
		public static IEnumerable<GameObject> AllGameObjects { get { return Live(); } }
		public static IEnumerable<string> GuiLabels { get { return s_Labels; } }
		public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

		internal static IEnumerable<GameObject> Live() { return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }
		internal static void Register(List<GameObject> gos) { s_Objects.AddRange(gos); }
		internal static void ScheduleDestroy(Object o, float t) { s_Destroys.Add(new KeyValuePair<Object, double>(o, Time.s_Time + t)); }

		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			s_InFrame = true;
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			s_Labels.Clear();
			StartPending();
			if (Time.fixedDeltaTime > 0f)
				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
				{
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixed = true;
					SendAll(Msg.FixedUpdate);
					Physics.Simulate(Time.fixedDeltaTime);
					Time.s_InFixed = false;
				}
			SendAll(Msg.Update);
			SendAll(Msg.LateUpdate);
			// OnGUI is sent once per frame here, with no GUI event involved; Unity may call it
			// several times in one frame, once for each GUI event such as layout and repaint.
			SendAll(Msg.OnGUI);
			var due = s_Destroys.Where(d => d.Value <= Time.s_Time).ToList();
			s_Destroys.RemoveAll(d => d.Value <= Time.s_Time);
			foreach (var d in due) Object.DestroyNow(d.Key);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_InFrame = false;
			if (s_PendingLevel >= 0) { int l = s_PendingLevel; s_PendingLevel = -1; LoadScene(l); }
		}

		static void StartPending()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (var go in Live())
					foreach (var c in go.m_Components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb == null || mb.m_Started || !mb.m_EnabledState || mb.m_Destroyed) continue;
						mb.m_Started = again = true;
						Send(mb, Msg.Start);
					}
			}
		}

		static void SendAll(Msg msg)
		{
			foreach (var go in Live())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed && go.activeInHierarchy) Send(mb, msg);
				}
			}
		}

		internal static void Send(MonoBehaviour mb, Msg msg, object arg = null)
		{
			MethodInfo[] ms;
			var type = mb.GetType();
			if (!s_Methods.TryGetValue(type, out ms))
			{
				ms = new MethodInfo[Enum.GetValues(typeof(Msg)).Length];
				for (int i = 0; i < ms.Length; i++)
				{
					var args = (Msg)i == Msg.OnLevelWasLoaded ? new[] { typeof(int) } : Type.EmptyTypes;
					for (var t = type; t != typeof(MonoBehaviour) && ms[i] == null; t = t.BaseType)
						ms[i] = t.GetMethod(((Msg)i).ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				}
				s_Methods[type] = ms;
			}
			var m = ms[(int)msg];
			if (m != null) Call(mb, m, msg == Msg.OnLevelWasLoaded ? new[] { arg } : null);
		}

		internal static void Call(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		public static void Reset()
		{
			foreach (var go in Live()) if (go.m_Transform.m_Parent == null) Object.DestroyNow(go);
			foreach (var r in s_Resources.Values.ToArray()) if (r is GameObject) Object.DestroyNow(r);
			s_Objects.Clear(); s_Destroys.Clear(); s_Scenes.Clear(); s_Resources.Clear(); s_Labels.Clear();
			s_PendingLevel = -1; QuitRequested = false;
			Time.Reset(); Input.Reset(); Application.Reset(); Physics.ResetState();
		}

		public static void SetKeys(params KeyCode[] held) { Input.s_NextKeys = new HashSet<KeyCode>(held); }
		public static void SetMouse(float x, float y, int buttons) { Input.s_MousePosition = new Vector3(x, y, 0f); Input.s_MouseButtons = buttons; }
		public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }
		public static void SetInputString(string s) { Input.s_NextString = s ?? ""; }

		public static void RegisterScene(string name, Action build) { s_Scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static int SceneCount { get { return s_Scenes.Count; } }
		public static void LoadScene(int index)
		{
			if (index < 0 || index >= s_Scenes.Count) { Debug.LogError("Level " + index + " couldn't be loaded because it is not in the list of registered scenes."); return; }
			foreach (var go in Live()) if (go.m_Transform.m_Parent == null && !go.m_DontDestroy) Object.DestroyNow(go);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Destroys.RemoveAll(d => !d.Key);
			var kept = Live().ToArray();
			Application.s_LoadedLevel = index;
			Application.s_LoadedLevelName = s_Scenes[index].Key;
			s_Scenes[index].Value();
			foreach (var go in kept)
				if (go && go.activeInHierarchy)
					foreach (var c in go.m_Components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed && mb.m_Enabled) Send(mb, Msg.OnLevelWasLoaded, index);
					}
		}

		public static void RegisterResource(string path, Object asset)
		{
			s_Resources[path] = asset;
			var go = asset as GameObject;
			if (go == null || go.m_IsAsset) return;
			go.m_IsAsset = true;
			foreach (var t in go.GetComponentsInChildren<Transform>(true)) s_Objects.Remove(t.m_GameObject);
			go.UpdateTreeState();
		}

		public static void ApplicationQuit()
		{
			foreach (var go in Live())
				foreach (var c in go.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed) Send(mb, Msg.OnApplicationQuit);
				}
		}
	}
}
