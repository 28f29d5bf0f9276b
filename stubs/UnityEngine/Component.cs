// Engine stand-in: Component, Behaviour and MonoBehaviour (the script base class).
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; var mb = this as MonoBehaviour; if (mb != null && !mb.m_Destroyed) mb.UpdateState(); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_EnabledState, m_Started;

		internal void UpdateState()
		{
			if (m_Destroyed || !m_GameObject.activeInHierarchy && !m_EnabledState) return;
			if (!m_Awoken) { m_Awoken = true; EngineHost.Send(this, EngineHost.Msg.Awake); }
			bool want = m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy;
			if (want == m_EnabledState) return;
			m_EnabledState = want;
			EngineHost.Send(this, want ? EngineHost.Msg.OnEnable : EngineHost.Msg.OnDisable);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
