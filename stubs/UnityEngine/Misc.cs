// Engine stand-in: ParticleSystem (its settings, emitted count) and Animator (the state played and its normalized time by the clock); nothing is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSpeed = 5f, startLifetime = 5f, startSize = 1f, emissionRate = 10f;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public int emitCount; // particles asked for through Emit, for the host to read
		public void Emit(int count) { if (count > 0) emitCount += count; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public float speed { get; internal set; } // the speed the state plays at: the animator's speed (states have no multiplier here)
		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
	}

	// One layer; Play switches state at once (no transitions). normalizedTime = elapsed scaled time * speed / state length.
	public class Animator : Behaviour
	{
		public Dictionary<string, float> stateLengths = new Dictionary<string, float>(); // seconds per state name, from the host; 1 s when absent
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		string m_State;
		float m_Norm, m_Since, m_Speed = 1f;

		float Length { get { float l; return m_State != null && stateLengths.TryGetValue(m_State, out l) && l > 0f ? l : 1f; } }
		float Norm { get { return m_State == null ? 0f : m_Norm + (Time.time - m_Since) * m_Speed / Length; } }
		public float speed { get { return m_Speed; } set { m_Norm = Norm; m_Since = Time.time; m_Speed = value; } }

		// CRC-32 of the name, as the engine hashes state names.
		public static int StringToHash(string name)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320 : c >> 1;
			}
			int h = (int)~c;
			s_Names[h] = name;
			return h;
		}

		// Without a normalizedTime the current state keeps playing; another state starts at 0.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			StringToHash(stateName);
			if (float.IsNegativeInfinity(normalizedTime)) { if (stateName == m_State) return; normalizedTime = 0f; }
			m_State = stateName; m_Norm = normalizedTime; m_Since = Time.time;
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string n;
			if (!s_Names.TryGetValue(stateNameHash, out n)) { Debug.LogWarning("Animator.Play: no state with hash " + stateNameHash); return; }
			Play(n, layer, normalizedTime);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, normalizedTime = Norm, speed = m_Speed };
		}
		public bool IsInTransition(int layerIndex) { return false; }
		// Back to no state at time 0, as after a rebind to a changed hierarchy.
		public void Rebind() { m_State = null; m_Norm = 0f; m_Since = Time.time; }
	}
}
