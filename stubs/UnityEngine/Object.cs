// Engine stand-in: base Object with Unity's null semantics, Instantiate (hierarchy clone), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { var c = this as Component; return (object)c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { var c = this as Component; if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		protected internal virtual void OnEngineAwake() { }
		protected internal virtual void OnEngineDestroy() { }

		/// <summary>
		/// Identity hash of the object, which is not guaranteed to be unique, while Unity's
		/// instance IDs are unique among loaded objects.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_Destroyed; }
		public override int GetHashCode() { return GetInstanceID(); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.m_Destroyed; }

		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) EngineHost.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, while in Unity it has to be true to
		/// destroy an asset.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
			// For a child object this stub marks its whole root hierarchy, while Unity logs a
			// warning that DontDestroyOnLoad only works for root GameObjects.
			if (go) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Found(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = Found(type).ToList();
			var arr = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Object[])arr;
		}
		static IEnumerable<Object> Found(Type type)
		{
			foreach (var go in EngineHost.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (go != null)
			{
				foreach (Transform ch in go.m_Transform.m_Children.ToArray()) DestroyNow(ch.m_GameObject);
				for (int i = go.m_Components.Count - 1; i >= 0; i--) DestroyComponent(go.m_Components[i]);
				go.m_Components.Clear();
				go.m_Transform.DetachFromParent();
				go.m_Destroyed = true;
			}
			else if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.RemoveAll(c => (object)c == comp);
			}
			else { obj.m_Destroyed = true; obj.OnEngineDestroy(); }
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null && mb.m_Awoken)
			{
				if (mb.m_EnabledState) { mb.m_EnabledState = false; EngineHost.Send(mb, EngineHost.Msg.OnDisable); }
				EngineHost.Send(mb, EngineHost.Msg.OnDestroy);
			}
			c.OnEngineDestroy();
			c.m_Destroyed = true;
		}

		static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (srcGo == null)
			{
				// A non-GameObject is copied field by field, with only arrays duplicated one
				// level, so nested class instances and lists stay shared with the original; Unity
				// copies such an object's serialized data instead.
				var copy = (Object)original.MemberwiseClone();
				copy.m_Destroyed = false;
				copy.m_Name = original.m_Name + "(Clone)";
				foreach (var f in AllFields(copy.GetType()))
					if (f.FieldType.IsArray && f.GetValue(copy) != null) f.SetValue(copy, ((Array)f.GetValue(copy)).Clone());
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var newGos = new List<GameObject>();
			var root = CopyTree(srcGo, map, newGos);
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			root.m_Name = srcGo.m_Name + "(Clone)";
			var rt = root.m_Transform;
			if (parent != null) rt.SetParentRaw(parent, false);
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			else if (parent == null || worldSpace) { rt.position = srcGo.m_Transform.position; rt.rotation = srcGo.m_Transform.rotation; }
			EngineHost.Register(newGos);
			foreach (var go in newGos) foreach (var c in go.m_Components.ToArray()) c.OnEngineAwake();
			foreach (var go in newGos) go.AwakeComponents();
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> newGos)
		{
			var go = new GameObject(src.m_Name, false);
			go.m_ActiveSelf = src.m_ActiveSelf; go.tag = src.tag; go.layer = src.layer; go.isStatic = src.isStatic;
			newGos.Add(go);
			map[src] = go;
			var st = src.m_Transform; var t = go.m_Transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = go;
				go.m_Components.Add(nc);
				map[c] = nc;
			}
			foreach (var ch in st.m_Children)
			{
				var cgo = CopyTree(ch.m_GameObject, map, newGos);
				cgo.m_Transform.m_Parent = t;
				t.m_Children.Add(cgo.m_Transform);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
		}

		static FieldInfo[] FieldsToCopy(Type t, bool engine)
		{
			var cache = engine ? s_Fields : s_Serialized;
			FieldInfo[] r;
			if (cache.TryGetValue(t, out r)) return r;
			r = AllFields(t).Where(f => f.DeclaringType != typeof(MonoBehaviour) && (engine || f.DeclaringType == typeof(Behaviour) || IsSerialized(f))).ToArray();
			cache[t] = r;
			return r;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool engine = !(src is MonoBehaviour) || src.GetType().Assembly == typeof(Object).Assembly;
			foreach (var f in FieldsToCopy(src.GetType(), engine))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, engine, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			var o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var arr = v as Array;
			if (arr != null)
			{
				var na = (Array)arr.Clone();
				if (!arr.GetType().GetElementType().IsPrimitive)
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, engine, depth + 1), i);
				return na;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, engine, depth + 1));
				return nl;
			}
			if (engine || depth > 7 || t.Assembly == typeof(Object).Assembly) return v;
			var copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
			return copy;
		}
	}
}
