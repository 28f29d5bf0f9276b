// Engine stand-in: audio as data holders (AudioClip, AudioSource play state by the clock, AudioLowPassFilter); no sound output.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: samples, channels and frequency must be positive");
			// The channels and stream arguments are dropped here, while Unity's clip keeps
			// channels as a property.
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	// Playback position runs with the unscaled clock (as audio does, whatever timeScale is), times pitch.
	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Playing, m_Paused;
		float m_Pos, m_Since, m_Pitch = 1f;
		public float volume = 1f;
		public bool loop;
		public float spatialBlend;
		public int priority = 128;

		static float Now { get { return Time.unscaledTime; } }
		/// <summary>
		/// Negative pitch advances the position like positive pitch here, whereas Unity plays the
		/// clip backwards.
		/// </summary>
		void Fold() { if (m_Playing && !m_Paused) { m_Pos += (Now - m_Since) * Math.Abs(m_Pitch); } m_Since = Now; }
		float Position
		{
			get
			{
				float p = m_Pos + (m_Playing && !m_Paused ? (Now - m_Since) * Math.Abs(m_Pitch) : 0f);
				return m_Clip != null && loop && m_Clip.length > 0f ? p % m_Clip.length : p;
			}
		}

		public AudioClip clip { get { return m_Clip; } set { Stop(); m_Clip = value; } }
		public float pitch { get { return m_Pitch; } set { Fold(); m_Pitch = value; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && m_Clip != null && (loop || Position < m_Clip.length); } }
		public float time { get { return m_Clip == null ? 0f : Math.Min(Position, m_Clip.length); } set { Fold(); m_Pos = Math.Max(0f, value); } }
		public int timeSamples { get { return m_Clip == null ? 0 : (int)(time * m_Clip.frequency); } set { time = m_Clip == null ? 0f : (float)value / m_Clip.frequency; } }

		// Play resumes a paused source, otherwise starts the clip from its beginning.
		public void Play() { if (m_Playing && m_Paused) { UnPause(); return; } m_Playing = true; m_Paused = false; m_Pos = 0f; m_Since = Now; }
		public void Stop() { m_Playing = false; m_Paused = false; m_Pos = 0f; }
		public void Pause() { Fold(); m_Paused = true; }
		public void UnPause() { Fold(); m_Paused = false; }
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		public float lowpassResonanceQ = 1f;
	}
}
