// Engine stand-in: GameObject, the holder of components, with tags, layers, activity and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true, m_DontDestroy, m_IsAsset;
		internal Transform m_Transform;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			m_Name = name;
			m_Transform = new Transform { m_GameObject = this };
			m_Components.Add(m_Transform);
			if (register) { EngineHost.Register(new List<GameObject> { this }); m_Transform.OnEngineAwake(); }
		}

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && !m_Destroyed && !m_IsAsset && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			UpdateTreeState();
		}

		internal void UpdateTreeState()
		{
			AwakeComponents();
			foreach (var ch in m_Transform.m_Children.ToArray()) ch.m_GameObject.UpdateTreeState();
		}

		internal void AwakeComponents()
		{
			foreach (var c in m_Components.ToArray()) { var mb = c as MonoBehaviour; if (mb != null) mb.UpdateState(); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			c.OnEngineAwake();
			var mb = c as MonoBehaviour;
			if (mb != null) mb.UpdateState();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(this, false, true, false).ToArray(); }
		public Component[] GetComponents(Type type) { return Collect<Component>(this, false, true, false, type).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return Collect<T>(this, true, includeInactive, true).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(this, true, includeInactive, false).ToArray(); }
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy) r.AddRange(Collect<T>(t.m_GameObject, false, true, false));
			return r.ToArray();
		}

		static List<T> Collect<T>(GameObject go, bool children, bool includeInactive, bool first, Type type = null, List<T> into = null)
		{
			into = into ?? new List<T>();
			if (!includeInactive && !go.activeInHierarchy) return into;
			type = type ?? typeof(T);
			foreach (var c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) { into.Add((T)(object)c); if (first) return into; }
			if (children)
				foreach (var ch in go.m_Transform.m_Children)
				{
					Collect(ch.m_GameObject, true, includeInactive, first, type, into);
					if (first && into.Count > 0) break;
				}
			return into;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			bool any = false;
			foreach (var c in m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				var m = FindReceiver(mb.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				EngineHost.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return any;
		}

		static readonly Dictionary<string, MethodInfo> s_Receivers = new Dictionary<string, MethodInfo>();
		static MethodInfo FindReceiver(Type type, string name, object value)
		{
			var key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			MethodInfo r;
			if (s_Receivers.TryGetValue(key, out r)) return r;
			MethodInfo none = null, one = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && (none == null || one == null); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
				}
			return s_Receivers[key] = value == null ? none ?? one : one ?? none;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var segs = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in EngineHost.Live())
					if (go.m_Name == segs[0] && (!name.StartsWith("/") || go.m_Transform.m_Parent == null))
					{
						var t = go.m_Transform.Find(segs[1]);
						if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
					}
				return null;
			}
			return EngineHost.Live().FirstOrDefault(go => go.m_Name == name && go.activeInHierarchy);
		}
		/// <summary>
		/// Any tag string is accepted here: an unknown one gives null or an empty array, whereas
		/// Unity throws for a tag not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.Live().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.Live().Where(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
	}
}
