// Stand-in for the Unity engine API: Physics casts and contacts of plain collider shapes, colliders and Rigidbody.
using System;
using System.Collections.Generic;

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

		// Pairs that touched in the last step, each with its lower instance id first.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// After the rigidbodies moved: finds the pairs of enabled colliders on active objects that touch, and
		// sends OnTriggerEnter / OnCollisionEnter once when a pair starts touching. The game implements no
		// Stay or Exit handlers, so those are not sent. A sphere on a body that moved is swept from where it
		// was, and the body is put back where it first touched something, so a fast ball cannot pass a thin
		// hull unseen. There is no collision response: bodies go on with their velocity.
		internal static void Contacts()
		{
			var all = new List<Collider>();
			var bodies = new Dictionary<Collider, Rigidbody>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					if (col == null || !col.enabled || col.isDestroyed) continue;
					all.Add(col);
					bodies[col] = (Rigidbody)go.GetComponentInParent(typeof(Rigidbody));
				}
			}
			var now = new Dictionary<(Collider, Collider), Vector3>();
			foreach (Collider s in all)
				if (s is SphereCollider && bodies[s] != null) Sweep((SphereCollider)s, bodies[s], all, bodies, now);
			for (int i = 0; i < all.Count; i++)
			{
				Collider a = all[i];
				if (bodies[a] == null) continue;
				for (int j = 0; j < all.Count; j++)
				{
					Collider b = all[j];
					Vector3 point;
					if ((bodies[b] != null && j <= i) || !Pairs(a, b, bodies) || !Overlap(a, b, out point)) continue;
					var key = Key(a, b);
					if (!now.ContainsKey(key)) now[key] = point;
				}
			}
			HashSet<(Collider, Collider)> before = touching;
			touching = new HashSet<(Collider, Collider)>(now.Keys);
			foreach (var pair in now)
			{
				if (before.Contains(pair.Key)) continue;
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (a.isTrigger || b.isTrigger)
				{
					Deliver(a, bodies[a], "OnTriggerEnter", b);
					Deliver(b, bodies[b], "OnTriggerEnter", a);
				}
				else
				{
					Vector3 va = Velocity(bodies[a]), vb = Velocity(bodies[b]);
					Deliver(a, bodies[a], "OnCollisionEnter", new Collision(new[] { new ContactPoint(pair.Value, a, b) }, vb - va));
					Deliver(b, bodies[b], "OnCollisionEnter", new Collision(new[] { new ContactPoint(pair.Value, b, a) }, va - vb));
				}
			}
		}

		// Unity's rule: a trigger pair needs a rigidbody on either side, a collision pair a non-kinematic one;
		// colliders of the same body never touch each other.
		static bool Pairs(Collider a, Collider b, Dictionary<Collider, Rigidbody> bodies)
		{
			Rigidbody ra = bodies[a], rb = bodies[b];
			if (a == b || ra == rb) return false;
			if (a.isTrigger || b.isTrigger) return true;
			return (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
		}

		static void Sweep(SphereCollider s, Rigidbody body, List<Collider> all, Dictionary<Collider, Rigidbody> bodies, Dictionary<(Collider, Collider), Vector3> now)
		{
			Vector3 moved = body.transform.position - body.stepFrom;
			float length = moved.magnitude;
			if (body.stepFrame != Time.frameCount || length == 0f) return;
			Vector3 dir = moved / length, start = s.WorldCenter - moved;
			Collider first = null;
			float firstT = length;
			foreach (Collider o in all)
			{
				float t;
				if (Pairs(s, o, bodies) && !touching.Contains(Key(s, o)) && o.Intersect(start, dir, s.WorldRadius, out t) && t <= firstT)
				{
					first = o;
					firstT = t;
				}
			}
			if (first == null) return;
			body.transform.position = body.stepFrom + dir * firstT;
			now[Key(s, first)] = first.ClosestPoint(start + dir * firstT);
		}

		static bool Overlap(Collider a, Collider b, out Vector3 point)
		{
			point = Vector3.zero;
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa == null && sb != null) return Overlap(b, a, out point);
			if (sa != null)
			{
				Vector3 c = sa.WorldCenter;
				if (sb != null)
				{
					Vector3 d = sb.WorldCenter - c;
					if (d.magnitude > sa.WorldRadius + sb.WorldRadius) return false;
					point = c + d.normalized * sa.WorldRadius;
					return true;
				}
				if (!(b is BoxCollider)) return false;
				point = b.ClosestPoint(c);
				return (point - c).magnitude <= sa.WorldRadius;
			}
			BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
			if (ba == null || bb == null || !BoxCollider.Overlap(ba, bb)) return false;
			point = (ba.ClosestPoint(bb.WorldCenter) + bb.ClosestPoint(ba.WorldCenter)) * 0.5f;
			return true;
		}

		static (Collider, Collider) Key(Collider a, Collider b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		static Vector3 Velocity(Rigidbody body) { return body != null ? body.velocity : Vector3.zero; }

		// To the scripts on the collider's object, and on its rigidbody's object when that is another one.
		static void Deliver(Collider self, Rigidbody body, string message, object value)
		{
			Engine.Send(self.gameObject, message, value, true);
			if (body != null && body.gameObject != self.gameObject) Engine.Send(body.gameObject, message, value, true);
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
		public bool isTrigger { get; set; }

		// Distance along a unit direction to where the ray (grown by radius) enters the shape; false if it starts inside.
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, float radius, out float t) { t = 0f; return false; }
		internal virtual Vector3 ClosestPoint(Vector3 p) { return p; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal float WorldRadius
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
			Vector3 c = WorldCenter;
			return c + (p - c).normalized * WorldRadius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal Vector3 Half
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			}
		}

		// Separating axis test of two oriented boxes: their 3 + 3 face axes and the 9 edge crossings.
		internal static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Quaternion qa = a.transform.rotation, qb = b.transform.rotation;
			Vector3[] ea = { qa * Vector3.right, qa * Vector3.up, qa * Vector3.forward };
			Vector3[] eb = { qb * Vector3.right, qb * Vector3.up, qb * Vector3.forward };
			Vector3 ha = a.Half, hb = b.Half, d = b.WorldCenter - a.WorldCenter;
			var axes = new List<Vector3>(ea);
			axes.AddRange(eb);
			foreach (Vector3 u in ea)
				foreach (Vector3 v in eb)
				{
					Vector3 c = Vector3.Cross(u, v);
					if (c.sqrMagnitude > 1e-8f) axes.Add(c);
				}
			foreach (Vector3 l in axes)
			{
				float ra = Math.Abs(ha.x * Vector3.Dot(ea[0], l)) + Math.Abs(ha.y * Vector3.Dot(ea[1], l)) + Math.Abs(ha.z * Vector3.Dot(ea[2], l));
				float rb = Math.Abs(hb.x * Vector3.Dot(eb[0], l)) + Math.Abs(hb.y * Vector3.Dot(eb[1], l)) + Math.Abs(hb.z * Vector3.Dot(eb[2], l));
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
			}
			return true;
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

	// What OnCollisionEnter gets: the touching point and the other body's velocity relative to this one.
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

	// Moved by its velocity (and gravity) each frame; its colliders' contacts send messages, nothing pushes back
	// except a fixed box under a falling box (Land).
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		// Where the last step started, and in which frame (for the sweep of fast spheres).
		internal Vector3 stepFrom;
		internal int stepFrame = -1;

		internal void Step(float dt)
		{
			stepFrom = transform.position;
			stepFrame = Time.frameCount;
			if (isKinematic || dt <= 0f) return;
			Vector3 v = velocity;
			if (useGravity) v.y -= 9.81f * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			velocity = v;
			transform.position = transform.position + v * dt;
			if (useGravity && v.y <= 0f) Land();
		}

		// A falling box that touches a fixed box (one without a rigidbody) comes to rest on that box's top,
		// tipped onto its own face that points most nearly down; there is no bouncing or rolling.
		void Land()
		{
			BoxCollider box = gameObject.GetComponent<BoxCollider>();
			if (box == null || !box.enabled || box.isTrigger) return;
			foreach (GameObject go in Engine.SceneObjects())
			{
				BoxCollider floor = go.activeInHierarchy ? go.GetComponent<BoxCollider>() : null;
				if (floor == null || !floor.enabled || floor.isTrigger || go.GetComponentInParent(typeof(Rigidbody)) != null || !BoxCollider.Overlap(box, floor)) continue;
				Vector3 down = Vector3.zero;
				foreach (Vector3 a in new[] { transform.up, transform.right, transform.forward })
					foreach (Vector3 s in new[] { a, -a })
						if (-s.y > -down.y) down = s;
				transform.rotation = Quaternion.AngleAxis(Vector3.Angle(down, -Vector3.up), Vector3.Cross(down, -Vector3.up)) * transform.rotation;
				Vector3 c = box.WorldCenter, top = floor.ClosestPoint(c + Vector3.up * 1000f), h = box.Half;
				float below = h.x * Math.Abs(transform.right.y) + h.y * Math.Abs(transform.up.y) + h.z * Math.Abs(transform.forward.y);
				transform.position = transform.position + Vector3.up * (top.y + below - c.y);
				velocity = Vector3.zero;
				return;
			}
		}
	}
}
