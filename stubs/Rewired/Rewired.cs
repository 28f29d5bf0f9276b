// Stand-in for Rewired (input library): joysticks are devices the host adds and drives frame by frame; none by default.
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly ControllerHelper controllers = new ControllerHelper();
	}

	public sealed class ControllerHelper
	{
		readonly List<Joystick> m_joysticks = new List<Joystick>();

		public IList<Joystick> Joysticks { get { return m_joysticks.AsReadOnly(); } }

		// Host: connects a device with the given axis and button counts.
		public Joystick AddJoystick(int axisCount, int buttonCount, bool supportsVibration)
		{
			var j = new Joystick(axisCount, buttonCount, supportsVibration);
			m_joysticks.Add(j);
			return j;
		}

		public void RemoveJoystick(Joystick joystick) { m_joysticks.Remove(joystick); }

		// Host: call once per frame before setting that frame's axes/buttons; current values become the previous ones.
		public void AdvanceFrame()
		{
			foreach(var j in m_joysticks) j.AdvanceFrame();
		}
	}

	public class Joystick
	{
		readonly float[] m_axes, m_axesPrev;
		readonly bool[] m_buttons, m_buttonsPrev;
		float m_left, m_right;

		public readonly bool supportsVibration;

		internal Joystick(int axisCount, int buttonCount, bool supportsVibration)
		{
			this.supportsVibration = supportsVibration;
			m_axes = new float[axisCount];
			m_axesPrev = new float[axisCount];
			m_buttons = new bool[buttonCount];
			m_buttonsPrev = new bool[buttonCount];
		}

		public int axisCount { get { return m_axes.Length; } }
		public int buttonCount { get { return m_buttons.Length; } }
		public float vibrationLeftMotor { get { return m_left; } set { m_left = Clamp(value, 0f, 1f); } }
		public float vibrationRightMotor { get { return m_right; } set { m_right = Clamp(value, 0f, 1f); } }

		public float GetAxis(int index) { return index >= 0 && index < m_axes.Length ? m_axes[index] : 0f; }
		public float GetAxisPrev(int index) { return index >= 0 && index < m_axes.Length ? m_axesPrev[index] : 0f; }
		public bool GetButton(int index) { return index >= 0 && index < m_buttons.Length && m_buttons[index]; }
		public bool GetButtonDown(int index) { return GetButton(index) && !m_buttonsPrev[index]; }

		// Host: sets this frame's state (axis values clamped to -1..1).
		public void SetAxis(int index, float value) { m_axes[index] = Clamp(value, -1f, 1f); }
		public void SetButton(int index, bool pressed) { m_buttons[index] = pressed; }

		internal void AdvanceFrame()
		{
			System.Array.Copy(m_axes, m_axesPrev, m_axes.Length);
			System.Array.Copy(m_buttons, m_buttonsPrev, m_buttons.Length);
		}

		static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
	}
}
