// Engine stand-in: colliders (sphere, box, mesh by its bounds) as world-space shapes, PhysicMaterial.
namespace UnityEngine
{
	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool isTrigger;
		public PhysicMaterial material;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
				return null;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return RaycastShape(ray.origin, ray.direction.normalized, maxDistance, out hitInfo);
		}

		internal virtual bool GetShape(out Physics.Shape s) { s = default(Physics.Shape); return false; }

		// A ray starting inside a solid shape does not hit it; a hollow box (non-convex mesh) is hit from inside on its far wall.
		internal bool RaycastShape(Vector3 o, Vector3 d, float max, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Physics.Shape s;
			if (!GetShape(out s)) return false;
			float t;
			if (!s.box)
			{
				Vector3 m = o - s.c;
				float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - s.r * s.r, disc = b * b - c;
				if (c <= 0f || b > 0f || disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
			}
			else
			{
				Quaternion inv = Quaternion.Inverse(s.q);
				Vector3 lo = inv * (o - s.c), ld = inv * d;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				for (int k = 0; k < 3; k++)
				{
					if (Mathf.Abs(ld[k]) < 1e-9f) { if (Mathf.Abs(lo[k]) > s.e[k]) return false; continue; }
					float t1 = (-s.e[k] - lo[k]) / ld[k], t2 = (s.e[k] - lo[k]) / ld[k];
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
					if (t1 > tmin) tmin = t1;
					if (t2 < tmax) tmax = t2;
				}
				if (tmax < tmin || tmax < 0f) return false;
				if (tmin >= 0f) t = tmin;
				else if (s.hollow) t = tmax;
				else return false;
			}
			if (t > max) return false;
			hit.point = o + d * t; hit.distance = t; hit.m_Collider = this;
			return true;
		}

		protected internal override void OnEngineAwake() { Physics.s_Colliders.Add(this); }
		protected internal override void OnEngineDestroy() { Physics.s_Colliders.Remove(this); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool GetShape(out Physics.Shape s)
		{
			Vector3 ls = transform.lossyScale;
			s = new Physics.Shape { c = transform.TransformPoint(center), r = radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Max(Mathf.Abs(ls.y), Mathf.Abs(ls.z))) };
			s.min = s.c - Vector3.one * s.r; s.max = s.c + Vector3.one * s.r;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override bool GetShape(out Physics.Shape s) { s = Physics.Box(transform, center, size * 0.5f, false); return true; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		internal override bool GetShape(out Physics.Shape s)
		{
			s = default(Physics.Shape);
			if (sharedMesh == null) return false;
			Bounds b = sharedMesh.bounds;
			// The mesh is reduced to its bounds box, a hollow shell when not convex, while Unity
			// collides with the mesh's actual triangles.
			s = Physics.Box(transform, b.center, b.extents, !convex);
			return true;
		}
	}
}
