// Stand-in for the Unity engine API: Physics casts against plain collider shapes, colliders and Rigidbody.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Cast(origin, 0f, direction, out hitInfo, maxDistance); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Cast(origin, radius, direction, out hitInfo, maxDistance); }

		// There are no layers: the mask is not applied.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(origin, radius, direction, out hitInfo, maxDistance); }

		// The nearest enabled collider of an active object along the ray; a sphere cast is a ray against shapes grown by the radius.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f) return false;
			Collider best = null;
			float bestDistance = maxDistance;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					float t;
					if (col != null && col.enabled && !col.isDestroyed && col.Intersect(origin, dir, radius, out t) && t <= bestDistance)
					{
						best = col;
						bestDistance = t;
					}
				}
			}
			if (best == null) return false;
			hitInfo = new RaycastHit(best, best.ClosestPoint(origin + dir * bestDistance), bestDistance);
			return true;
		}
	}

	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point, float distance) : this()
		{
			this.collider = collider;
			this.point = point;
			this.distance = distance;
		}

		public Collider collider { get; private set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Distance along a unit direction to where the ray (grown by radius) enters the shape; false if it starts inside.
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, float radius, out float t) { t = 0f; return false; }
		internal virtual Vector3 ClosestPoint(Vector3 p) { return p; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool Intersect(Vector3 origin, Vector3 dir, float inflate, out float t)
		{
			t = 0f;
			float r = WorldRadius + inflate;
			Vector3 oc = origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, dir), c = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = transform.TransformPoint(center);
			return c + (p - c).normalized * WorldRadius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		Vector3 Half
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			}
		}

		internal override bool Intersect(Vector3 origin, Vector3 dir, float inflate, out float t)
		{
			t = 0f;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (origin - transform.TransformPoint(center)), d = inv * dir;
			Vector3 h = Half + Vector3.one * inflate;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (Math.Abs(os[i]) > hs[i]) return false;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return false;
			}
			t = tMin;
			return tMin >= 0f;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Quaternion rot = transform.rotation;
			Vector3 c = transform.TransformPoint(center), h = Half;
			Vector3 l = Quaternion.Inverse(rot) * (p - c);
			l = new Vector3(Math.Clamp(l.x, -h.x, h.x), Math.Clamp(l.y, -h.y, h.y), Math.Clamp(l.z, -h.z, h.z));
			return c + rot * l;
		}
	}

	// Collisions are not simulated; these carry what a caller puts in.
	public class Collision
	{
		public Collision(ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			this.contacts = contacts;
			this.relativeVelocity = relativeVelocity;
		}

		public ContactPoint[] contacts { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Collider thisCollider, Collider otherCollider) : this()
		{
			this.point = point;
			this.thisCollider = thisCollider;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; private set; }
		public Collider thisCollider { get; private set; }
		public Collider otherCollider { get; private set; }
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
	}

	// Moved by its velocity (and gravity) each frame; nothing collides.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		internal void Step(float dt)
		{
			if (isKinematic || dt <= 0f) return;
			Vector3 v = velocity;
			if (useGravity) v.y -= 9.81f * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			velocity = v;
			transform.position = transform.position + v * dt;
		}
	}
}
