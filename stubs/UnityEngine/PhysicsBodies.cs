// Engine stand-in: Rigidbody, integrated by Physics.Simulate each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, detectCollisions = true;
		internal Vector3 m_Velocity, m_AngularVelocity, m_Acc, m_Dv, m_AngAcc, m_AngDv, m_Inertia;
		internal bool m_InertiaSet;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		/// <summary>
		/// Read-only in this stub, while Unity's Rigidbody.position also has a setter.
		/// </summary>
		public Vector3 position { get { return transform.position; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Always identity in this stub, while Unity derives this rotation from the attached
		/// colliders.
		/// </summary>
		public Quaternion inertiaTensorRotation { get { return Quaternion.identity; } }
		public Vector3 inertiaTensor { get { return m_InertiaSet ? m_Inertia : DefaultInertia(); } set { m_Inertia = value; m_InertiaSet = true; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force) m_Acc += force / mass;
			else if (mode == ForceMode.Acceleration) m_Acc += force;
			else if (mode == ForceMode.Impulse) m_Dv += force / mass;
			else m_Dv += force;
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Impulse)
			{
				// World inverse inertia: rotate into the tensor's frame, divide per axis, rotate back.
				Quaternion q = transform.rotation * inertiaTensorRotation;
				Vector3 I = inertiaTensor, l = Quaternion.Inverse(q) * torque;
				torque = q * new Vector3(I.x > 0f ? l.x / I.x : 0f, I.y > 0f ? l.y / I.y : 0f, I.z > 0f ? l.z / I.z : 0f);
			}
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngAcc += torque;
			else m_AngDv += torque;
		}

		// Solid box over the bounds (in the body's frame) of the attached non-trigger colliders; a lone sphere collider
		// gives the solid sphere value, no collider a unit sphere.
		Vector3 DefaultInertia()
		{
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 min = Vector3.zero, max = Vector3.zero;
			int n = 0; float r = 1f; bool sphere = false;
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				Physics.Shape s;
				if (c.isTrigger || c.attachedRigidbody != this || !c.GetShape(out s)) continue;
				Vector3 lc = inv * (s.c - t.position), e = s.box ? Physics.Extents(inv * s.q, s.e) : Vector3.one * s.r;
				min = n == 0 ? lc - e : Vector3.Min(min, lc - e);
				max = n == 0 ? lc + e : Vector3.Max(max, lc + e);
				sphere = n == 0 && !s.box; r = s.r; n++;
			}
			if (n == 0 || sphere && n == 1) return Vector3.one * (0.4f * mass * r * r);
			Vector3 d = max - min;
			return new Vector3(d.y * d.y + d.z * d.z, d.x * d.x + d.z * d.z, d.x * d.x + d.y * d.y) * (mass / 12f);
		}

		protected internal override void OnEngineAwake() { Physics.s_Bodies.Add(this); }
		protected internal override void OnEngineDestroy() { Physics.s_Bodies.Remove(this); }

		internal void Integrate(float dt)
		{
			Vector3 v = m_Velocity + m_Acc * dt + m_Dv, w = m_AngularVelocity + m_AngAcc * dt + m_AngDv;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			w *= Mathf.Clamp01(1f - angularDrag * dt);
			if (w.magnitude > 7f) w = w.normalized * 7f;
			m_Velocity = v; m_AngularVelocity = w;
			m_Acc = m_Dv = m_AngAcc = m_AngDv = Vector3.zero;
			Transform t = transform;
			if (v.sqrMagnitude > 0f) t.position += v * dt;
			float a = w.magnitude;
			if (a > 0f) t.rotation = (Quaternion.AngleAxis(a * dt * Mathf.Rad2Deg, w / a) * t.rotation).normalized;
		}
	}
}
