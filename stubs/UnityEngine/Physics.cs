// Engine stand-in: plain physics — queries, the fixed-step simulation, contact and trigger messages, hit/contact data.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Empty in this stub, while Unity's LayerMask holds an int mask with implicit conversions to
	/// and from int.
	/// </summary>
	public struct LayerMask { }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		internal Collider m_Collider;
		public Collider collider { get { return m_Collider; } }
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point;
		public Vector3 point { get { return m_Point; } }
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		internal ContactPoint[] m_Contacts;
		internal Vector3 m_Impulse;
		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
		public Vector3 impulse { get { return m_Impulse; } }
	}

	public static class Physics
	{
		public const int AllLayers = -1, DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static List<Rigidbody> s_Bodies = new List<Rigidbody>();
		internal static List<Collider> s_Colliders = new List<Collider>();
		static int[] s_Ignore = new int[32];
		static Dictionary<(Collider, Collider), bool> s_Touching = new Dictionary<(Collider, Collider), bool>();

		// World-space shape: a sphere (c, r) or an oriented box (c, q, half extents e); hollow = surface only (non-convex mesh).
		internal struct Shape { public bool box, hollow; public Vector3 c, e, min, max; public Quaternion q; public float r; }

		internal static void ResetState()
		{
			s_Bodies.Clear(); s_Colliders.Clear(); s_Touching.Clear();
			s_Ignore = new int[32];
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { s_Ignore[layer1] |= 1 << layer2; s_Ignore[layer2] |= 1 << layer1; }
			else { s_Ignore[layer1] &= ~(1 << layer2); s_Ignore[layer2] &= ~(1 << layer1); }
		}

		static bool Live(Component c) { return c != null && c.gameObject.activeInHierarchy; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool any = false;
			direction = direction.normalized;
			foreach (Collider c in s_Colliders.ToArray())
			{
				RaycastHit h;
				if (Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.RaycastShape(origin, direction, maxDistance, out h) && (!any || h.distance < hitInfo.distance))
				{ hitInfo = h; any = true; }
			}
			return any;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(start, end - start, out h, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var r = new List<Collider>();
			Shape q = new Shape { c = position, r = radius, min = position - Vector3.one * radius, max = position + Vector3.one * radius }, s;
			Vector3 p, n;
			foreach (Collider c in s_Colliders.ToArray())
				if (Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.GetShape(out s) && Overlap(ref s, ref q, out p, out n)) r.Add(c);
			return r.ToArray();
		}

		internal static Vector3 Extents(Quaternion q, Vector3 e)
		{
			Vector3 a = q * new Vector3(e.x, 0f, 0f), b = q * new Vector3(0f, e.y, 0f), c = q * new Vector3(0f, 0f, e.z);
			return new Vector3(Mathf.Abs(a.x) + Mathf.Abs(b.x) + Mathf.Abs(c.x), Mathf.Abs(a.y) + Mathf.Abs(b.y) + Mathf.Abs(c.y), Mathf.Abs(a.z) + Mathf.Abs(b.z) + Mathf.Abs(c.z));
		}

		internal static Shape Box(Transform t, Vector3 center, Vector3 half, bool hollow)
		{
			Vector3 ls = t.lossyScale;
			Shape s = new Shape { box = true, hollow = hollow, c = t.TransformPoint(center), q = t.rotation,
				e = new Vector3(Mathf.Abs(half.x * ls.x), Mathf.Abs(half.y * ls.y), Mathf.Abs(half.z * ls.z)) };
			Vector3 x = Extents(s.q, s.e);
			s.min = s.c - x; s.max = s.c + x;
			return s;
		}

		static Vector3 Axis(Quaternion q, int k) { return q * (k == 0 ? Vector3.right : k == 1 ? Vector3.up : Vector3.forward); }

		static Vector3 Closest(ref Shape b, Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(b.q) * (p - b.c);
			for (int k = 0; k < 3; k++) l[k] = Mathf.Clamp(l[k], -b.e[k], b.e[k]);
			return b.c + b.q * l;
		}

		// True if a and b intersect; p is a point between them, n the unit normal pointing from b toward a.
		internal static bool Overlap(ref Shape a, ref Shape b, out Vector3 p, out Vector3 n)
		{
			p = n = Vector3.zero;
			for (int k = 0; k < 3; k++) if (a.min[k] > b.max[k] || b.min[k] > a.max[k]) return false;
			if (!a.box && !b.box)
			{
				Vector3 d = a.c - b.c;
				float dist = d.magnitude;
				if (dist >= a.r + b.r) return false;
				n = dist > 1e-6f ? d / dist : Vector3.up;
				p = (a.c - n * a.r + b.c + n * b.r) * 0.5f;
				return true;
			}
			if (!a.box) return SphereBox(ref a, ref b, out p, out n);
			if (!b.box) { bool hit = SphereBox(ref b, ref a, out p, out n); n = -n; return hit; }
			if (!a.hollow || b.hollow) return BoxBox(ref a, ref b, b.hollow && !a.hollow, out p, out n);
			bool h2 = BoxBox(ref b, ref a, true, out p, out n); n = -n; return h2;
		}

		// Nearest face of box b to the box-local point l: depth inside it (< 0 outside), point on it, outward world normal.
		static float Face(ref Shape b, Vector3 l, out Vector3 p, out Vector3 n)
		{
			int k = 0; float depth = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) { float di = b.e[i] - Mathf.Abs(l[i]); if (di < depth) { depth = di; k = i; } }
			Vector3 nl = Vector3.zero;
			nl[k] = l[k] >= 0f ? 1f : -1f;
			l[k] = nl[k] * b.e[k];
			p = b.c + b.q * l; n = b.q * nl;
			return depth;
		}

		// n from the box toward the sphere; a hollow box touches only spheres crossing its walls.
		static bool SphereBox(ref Shape s, ref Shape b, out Vector3 p, out Vector3 n)
		{
			float depth = Face(ref b, Quaternion.Inverse(b.q) * (s.c - b.c), out p, out n);
			if (depth >= 0f) { if (b.hollow) n = -n; return !b.hollow || depth < s.r; }
			Vector3 q = Closest(ref b, s.c), d = s.c - q;
			float dist = d.magnitude;
			if (dist >= s.r) return false;
			n = d / dist;
			p = (q + s.c - n * s.r) * 0.5f;
			return true;
		}

		// Separating axis test of two oriented boxes; if hollow, b is a shell and a box wholly inside it does not touch it. n from b toward a.
		static bool BoxBox(ref Shape a, ref Shape b, bool hollow, out Vector3 p, out Vector3 n)
		{
			p = n = Vector3.zero;
			Quaternion inv = Quaternion.Inverse(b.q);
			Vector3 lc = inv * (a.c - b.c), le = Extents(inv * a.q, a.e);
			if (hollow && Mathf.Abs(lc.x) + le.x < b.e.x && Mathf.Abs(lc.y) + le.y < b.e.y && Mathf.Abs(lc.z) + le.z < b.e.z) return false;
			if (hollow && Face(ref b, lc, out p, out n) >= 0f) { n = -n; return true; }
			Vector3 D = a.c - b.c;
			float best = float.PositiveInfinity;
			for (int i = 0; i < 15; i++)
			{
				Vector3 L = i < 3 ? Axis(a.q, i) : i < 6 ? Axis(b.q, i - 3) : Vector3.Cross(Axis(a.q, (i - 6) / 3), Axis(b.q, (i - 6) % 3));
				if (L.sqrMagnitude < 1e-8f) continue;
				L = L.normalized;
				float ra = 0f, rb = 0f;
				for (int k = 0; k < 3; k++) { ra += a.e[k] * Mathf.Abs(Vector3.Dot(Axis(a.q, k), L)); rb += b.e[k] * Mathf.Abs(Vector3.Dot(Axis(b.q, k), L)); }
				float dl = Vector3.Dot(D, L), o = ra + rb - Mathf.Abs(dl);
				if (o <= 0f) return false;
				if (o < best - 1e-5f) { best = o; n = dl >= 0f ? L : -L; }
			}
			p = (Closest(ref b, a.c) + Closest(ref a, b.c)) * 0.5f;
			return true;
		}

		struct Entry { public Collider c; public Rigidbody rb; public Shape s; }
		static readonly string[] s_Msg = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

		// One fixed step: integrate the bodies, then find touching collider pairs and send Enter/Stay/Exit messages.
		internal static void Simulate(float dt)
		{
			// This stub has no contact response, so touching bodies are never pushed apart or
			// bounced as Unity's solver does; an overlap only yields the messages and the impulse
			// reported in them.
			foreach (Rigidbody rb in s_Bodies.ToArray()) if (Live(rb)) rb.Integrate(dt);
			var es = new List<Entry>();
			foreach (Collider c in s_Colliders.ToArray())
			{
				Shape s;
				if (!Live(c) || !c.GetShape(out s)) continue;
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null && !rb.detectCollisions) continue;
				es.Add(new Entry { c = c, rb = rb, s = s });
			}
			es.Sort((x, y) => x.s.min.x.CompareTo(y.s.min.x));
			var now = new Dictionary<(Collider, Collider), (Vector3, Vector3)>();
			for (int i = 0; i < es.Count; i++)
				for (int j = i + 1; j < es.Count && es[j].s.min.x <= es[i].s.max.x; j++)
				{
					Entry a = es[i], b = es[j];
					if (a.rb == null && b.rb == null || a.rb == b.rb || (s_Ignore[a.c.gameObject.layer] & (1 << b.c.gameObject.layer)) != 0) continue;
					Vector3 p, n;
					if (!Overlap(ref a.s, ref b.s, out p, out n)) continue;
					if (a.c.GetInstanceID() > b.c.GetInstanceID()) now[(b.c, a.c)] = (p, -n);
					else now[(a.c, b.c)] = (p, n);
				}
			var old = s_Touching;
			s_Touching = new Dictionary<(Collider, Collider), bool>();
			foreach (var kv in now)
			{
				bool trig = kv.Key.Item1.isTrigger || kv.Key.Item2.isTrigger, was = old.Remove(kv.Key);
				s_Touching[kv.Key] = trig;
				Send(kv.Key.Item1, kv.Key.Item2, trig, was ? 1 : 0, kv.Value.Item1, kv.Value.Item2);
			}
			foreach (var kv in old) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, 2, Vector3.zero, Vector3.zero);
		}

		// Messages to both sides (each collider's object and its rigidbody's object); n points from b toward a.
		static void Send(Collider a, Collider b, bool trig, int phase, Vector3 p, Vector3 n)
		{
			Rigidbody ra = a ? a.attachedRigidbody : null, rb = b ? b.attachedRigidbody : null;
			Vector3 va = ra != null ? ra.m_Velocity : Vector3.zero, vb = rb != null ? rb.m_Velocity : Vector3.zero;
			float inv = (ra != null ? 1f / ra.mass : 0f) + (rb != null ? 1f / rb.mass : 0f);
			float j = phase < 2 && inv > 0f ? Mathf.Max(0f, -Vector3.Dot(va - vb, n)) / inv : 0f;
			string msg = s_Msg[(trig ? 0 : 3) + phase];
			for (int side = 0; side < 2; side++)
			{
				Collider me = side == 0 ? a : b, other = side == 0 ? b : a;
				Rigidbody myRb = side == 0 ? ra : rb, otherRb = side == 0 ? rb : ra;
				if (!Live(me)) continue;
				Vector3 sn = side == 0 ? n : -n;
				object arg = other;
				if (!trig)
					arg = new Collision { m_Collider = other, m_Rigidbody = otherRb, m_Impulse = sn * j,
						m_Contacts = phase < 2 ? new[] { new ContactPoint { m_Point = p } } : new ContactPoint[0] };
				GameObject g1 = me.gameObject, g2 = myRb != null ? myRb.gameObject : null;
				g1.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
				if (g2 != null && g2 != g1 && g2.activeInHierarchy) g2.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
