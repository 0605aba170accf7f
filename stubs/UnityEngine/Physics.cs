// Stand-in for the engine's physics: Rigidbody, colliders as axis-aligned boxes, queries, contacts and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, VelocityChange }
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }
	public enum RigidbodyInterpolation { None, Interpolate }
	public enum CollisionDetectionMode { Discrete, ContinuousDynamic }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum ConfigurableJointMotion { Locked }

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// The fixed step below reads neither interpolation nor collisionDetectionMode, so every
		/// body moves and is swept the same way whatever they hold, unlike Unity, where they change
		/// render smoothing and continuous collision checks.
		/// </summary>
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		public Vector3 centerOfMass;
		internal Vector3 force, accel;

		public bool freezeRotation
		{
			get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
			set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
		}

		/// <summary>
		/// Sets zero here, whereas Unity goes back to working the centre of mass out from the
		/// attached colliders; the step in this stub never reads centerOfMass.
		/// </summary>
		public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: accel += f; break;
				case ForceMode.VelocityChange: velocity += f; break;
			}
		}

		/// <summary>Force from the explosion point, fading to zero at radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 d = transform.position - explosionPosition;
			float dist = d.magnitude;
			if (dist > explosionRadius) return;
			Vector3 dir = dist > 1e-4f ? d / dist : Vector3.up;
			AddForce(dir * explosionForce * (1f - dist / explosionRadius));
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		int boundsVersion = -1;
		Bounds cached;

		/// <summary>The rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

		/// <summary>World axis-aligned bounds of the local box.</summary>
		public Bounds bounds
		{
			// Worked out even for a disabled collider or an inactive object, unlike Unity, which
			// gives an empty box in those cases.
			get
			{
				if (boundsVersion == Transform.version) return cached;
				Bounds lb = LocalBox;
				Vector3 mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), mx = -mn;
				for (int i = 0; i < 8; i++)
				{
					Vector3 c = lb.center + new Vector3((i & 1) == 0 ? -lb.extents.x : lb.extents.x, (i & 2) == 0 ? -lb.extents.y : lb.extents.y, (i & 4) == 0 ? -lb.extents.z : lb.extents.z);
					Vector3 w = transform.TransformPoint(c);
					mn = Vector3.Min(mn, w);
					mx = Vector3.Max(mx, w);
				}
				cached = new Bounds((mn + mx) * 0.5f, mx - mn);
				boundsVersion = Transform.version;
				return cached;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		internal bool Live => !destroyed && enabled && go.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBox => new Bounds(center, size);
	}

	/// <summary>A unit box at its transform (no mesh data here).</summary>
	public class MeshCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 impulse;
		public ContactPoint[] contacts;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const float defaultContactOffset = 0.01f;
		public const int DefaultRaycastLayers = ~4;

		static bool Passes(Collider c, int mask, QueryTriggerInteraction q) =>
			c.Live && (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool hit = false;
			foreach (Collider c in Engine.colliders.ToArray())
			{
				if (!Passes(c, layerMask, queryTriggerInteraction)) continue;
				Bounds b = c.bounds;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = origin[i], di = d[i], lo = b.min[i], hi = b.max[i];
					if (Math.Abs(di) < 1e-9f) { if (o < lo || o > hi) miss = true; continue; }
					float t1 = (lo - o) / di, t2 = (hi - o) / di;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tmin) tmin = t1;
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) miss = true;
				}
				if (miss || tmin < 0 || tmin > best) continue;
				best = tmin;
				hit = true;
				hitInfo = new RaycastHit { point = origin + d * tmin, distance = tmin, collider = c };
			}
			return hit;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			foreach (Collider c in Engine.colliders.ToArray())
				if (Passes(c, layerMask, queryTriggerInteraction) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
					return true;
			return false;
		}

		// ---- simulation (one fixed step) ----

		struct Key : IEquatable<Key>
		{
			public Rigidbody body; public Collider a, b;
			public bool Equals(Key k) => ReferenceEquals(body, k.body) && ReferenceEquals(a, k.a) && ReferenceEquals(b, k.b);
			public override int GetHashCode() => HashCode.Combine(body?.id, a.id, b.id);
		}
		class Contact { public ContactPoint point; public Vector3 impulse; }

		static Dictionary<Key, Contact> contacts = new Dictionary<Key, Contact>();
		static Dictionary<Key, bool> triggers = new Dictionary<Key, bool>();

		internal static void Reset() { contacts.Clear(); triggers.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Rigidbody r in Engine.bodies) if (!r.destroyed && r.go.activeInHierarchy) bodies.Add(r);
			Dictionary<Rigidbody, int> index = new Dictionary<Rigidbody, int>();
			for (int i = 0; i < bodies.Count; i++) index[bodies[i]] = i;
			List<Collider> cols = new List<Collider>();
			List<Rigidbody> owner = new List<Rigidbody>();
			foreach (Collider c in Engine.colliders)
				if (c.Live) { cols.Add(c); Rigidbody r = c.attachedRigidbody; owner.Add(r != null && index.ContainsKey(r) ? r : null); }
			Bounds[] bb = new Bounds[cols.Count];
			for (int i = 0; i < cols.Count; i++) bb[i] = cols[i].bounds;

			foreach (Rigidbody r in bodies)
			{
				if (!r.isKinematic && r.constraints != RigidbodyConstraints.FreezeAll)
				{
					Vector3 v = r.velocity + (r.force / r.mass + r.accel) * dt;
					if (r.useGravity) v += gravity * dt;
					v *= 1f / (1f + r.drag * dt);
					Vector3 w = r.angularVelocity * (1f / (1f + r.angularDrag * dt));
					if (w.magnitude > 7f) w = w.normalized * 7f;
					if (r.freezeRotation) w = Vector3.zero;
					r.velocity = v;
					r.angularVelocity = w;
					Transform t = r.transform;
					t.position += Sweep(r, v * dt, cols, owner, bb);
					if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w) * t.rotation;
					for (int k = 0; k < cols.Count; k++) if (owner[k] == r) bb[k] = cols[k].bounds;
				}
				r.force = r.accel = Vector3.zero;
			}

			Dictionary<Key, Contact> newContacts = new Dictionary<Key, Contact>();
			Dictionary<Key, bool> newTriggers = new Dictionary<Key, bool>();
			for (int bi = 0; bi < bodies.Count; bi++)
			{
				Rigidbody body = bodies[bi];
				for (int ci = 0; ci < cols.Count; ci++)
				{
					if (owner[ci] != body) continue;
					Collider c = cols[ci];
					for (int oi = 0; oi < cols.Count; oi++)
					{
						Rigidbody ob = owner[oi];
						Collider o = cols[oi];
						if (ob == body) continue;
						// A pair with an earlier body was handled from that body's side (solids only by dynamic bodies).
						if (ob != null && index[ob] < bi && !(ob.isKinematic && !c.isTrigger && !o.isTrigger)) continue;
						if (!Touching(bb[ci], bb[oi])) continue;
						if (c.isTrigger || o.isTrigger) { newTriggers[new Key { body = body, a = c, b = o }] = true; continue; }
						if (body.isKinematic) continue;
						Vector3 push;
						newContacts[new Key { body = body, a = c, b = o }] = Resolve(body, c, o, ob, bb[ci], bb[oi], out push);
						if (push != Vector3.zero)
							for (int k = 0; k < cols.Count; k++)
								if (owner[k] == body) bb[k] = new Bounds(bb[k].center + push, bb[k].size);
					}
				}
			}

			// A message skips a pair whose collider an earlier message of this step switched off or destroyed.
			foreach (KeyValuePair<Key, Contact> p in newContacts)
				if (Alive(p.Key)) SendCollision(p.Key, p.Value, contacts.ContainsKey(p.Key) ? "OnCollisionStay" : "OnCollisionEnter");
			foreach (KeyValuePair<Key, Contact> p in contacts)
				if (!newContacts.ContainsKey(p.Key) && Alive(p.Key)) SendCollision(p.Key, p.Value, "OnCollisionExit");
			contacts = newContacts;
			foreach (Key k in newTriggers.Keys)
				if (Alive(k)) SendTrigger(k, triggers.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (Key k in triggers.Keys)
				if (!newTriggers.ContainsKey(k) && Alive(k)) SendTrigger(k, "OnTriggerExit");
			triggers = newTriggers;
		}

		/// <summary>The part of a move that keeps the body's solid colliders out of other solid ones: no deeper into what they touch, and stopping at the first new hit.</summary>
		static Vector3 Sweep(Rigidbody r, Vector3 d, List<Collider> cols, List<Rigidbody> owner, Bounds[] bb)
		{
			for (int i = 0; i < cols.Count; i++)
			{
				if (owner[i] != r || cols[i].isTrigger) continue;
				for (int j = 0; j < cols.Count; j++)
					if (owner[j] != r && !cols[j].isTrigger && Touching(bb[i], bb[j]))
					{
						Vector3 n = LeastPenetration(bb[i], bb[j], out float _);
						float into = Vector3.Dot(d, n);
						if (into < 0) d -= n * into;
					}
			}
			float best = 1f;
			for (int i = 0; i < cols.Count; i++)
			{
				if (owner[i] != r || cols[i].isTrigger) continue;
				Bounds A = bb[i];
				for (int j = 0; j < cols.Count; j++)
				{
					if (owner[j] == r || cols[j].isTrigger || Touching(A, bb[j])) continue;
					Vector3 mn = bb[j].min - A.extents, mx = bb[j].max + A.extents;
					float enter = 0, exit = best;
					for (int k = 0; k < 3 && enter <= exit; k++)
					{
						float o = A.center[k], dk = d[k];
						if (Math.Abs(dk) < 1e-9f) { if (o < mn[k] || o > mx[k]) enter = float.MaxValue; continue; }
						float t1 = (mn[k] - o) / dk, t2 = (mx[k] - o) / dk;
						if (t1 > t2) (t1, t2) = (t2, t1);
						enter = Math.Max(enter, t1);
						exit = Math.Min(exit, t2);
					}
					if (enter <= exit && enter < best) best = enter;
				}
			}
			return d * best;
		}

		/// <summary>The axis (pointing from b to a) along which a is least deep in b, and that depth.</summary>
		static Vector3 LeastPenetration(Bounds a, Bounds b, out float depth)
		{
			depth = float.MaxValue;
			Vector3 n = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float pos = b.max[i] - a.min[i], neg = a.max[i] - b.min[i];
				if (pos < depth) { depth = pos; n = Vector3.zero; n[i] = 1; }
				if (neg < depth) { depth = neg; n = Vector3.zero; n[i] = -1; }
			}
			return n;
		}

		/// <summary>Both colliders and the body are still there: no message is sent for a collider disabled, deactivated or destroyed (also by a Destroy still pending).</summary>
		static bool Alive(Key k) => k.a.Live && k.b.Live && !k.body.destroyed && k.body.go.activeInHierarchy
			&& !Engine.pendingDestroy.Contains(k.a.go) && !Engine.pendingDestroy.Contains(k.b.go);

		static bool Touching(Bounds a, Bounds b)
		{
			float e = defaultContactOffset;
			return a.min.x <= b.max.x + e && b.min.x <= a.max.x + e && a.min.y <= b.max.y + e && b.min.y <= a.max.y + e && a.min.z <= b.max.z + e && b.min.z <= a.max.z + e;
		}

		/// <summary>Pushes the body out along the axis of least penetration; removes the closing speed, with friction.</summary>
		static Contact Resolve(Rigidbody body, Collider c, Collider o, Rigidbody ob, Bounds A, Bounds B, out Vector3 push)
		{
			push = Vector3.zero;
			Vector3 n = LeastPenetration(A, B, out float best);
			Vector3 otherVel = ob != null ? ob.velocity : Vector3.zero;
			Vector3 rel = body.velocity - otherVel;
			float into = Vector3.Dot(rel, n);
			float closing = into < 0 ? -into : 0f;
			if (body.constraints != RigidbodyConstraints.FreezeAll)
			{
				if (best > 0) { push = n * best; body.transform.position += push; }
				if (into < 0)
				{
					Vector3 v = body.velocity - n * into;
					// The smaller of the two friction values is used; Unity's default combine mode
					// averages the two materials' values instead.
					float mu = Math.Min(c.material != null ? c.material.dynamicFriction : 0.6f, o.material != null ? o.material.dynamicFriction : 0.6f);
					Vector3 vt = (v - otherVel) - n * Vector3.Dot(v - otherVel, n);
					float m = vt.magnitude;
					if (m > 0) v -= vt * (Math.Min(m, mu * closing) / m);
					body.velocity = v;
				}
			}
			Vector3 point = B.ClosestPoint(A.center + push);
			return new Contact
			{
				point = new ContactPoint { point = point, thisCollider = c },
				impulse = n * (body.mass * closing)
			};
		}

		static void SendCollision(Key k, Contact ct, string msg)
		{
			Rigidbody ob = k.b.attachedRigidbody;
			Collision mine = new Collision { collider = k.b, rigidbody = ob, impulse = ct.impulse, contacts = new[] { ct.point } };
			SendTo(k.body.gameObject, msg, mine);
			ContactPoint op = new ContactPoint { point = ct.point.point, thisCollider = k.b };
			Collision theirs = new Collision { collider = k.a, rigidbody = k.body, impulse = -ct.impulse, contacts = new[] { op } };
			SendTo(ob != null ? ob.gameObject : k.b.gameObject, msg, theirs);
		}

		static void SendTrigger(Key k, string msg)
		{
			SendTo(k.a.gameObject, msg, k.b);
			if (k.body.gameObject != k.a.gameObject) SendTo(k.body.gameObject, msg, k.b);
			SendTo(k.b.gameObject, msg, k.a);
			Rigidbody ob = k.b.attachedRigidbody;
			if (ob != null && ob.gameObject != k.b.gameObject) SendTo(ob.gameObject, msg, k.a);
		}

		/// <summary>Physics messages reach every script of an active object, enabled or not, as in the engine.</summary>
		static void SendTo(GameObject g, string msg, object arg)
		{
			if (g == null || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Messages.Call(mb, msg, arg, true);
		}
	}

	public struct LayerMask
	{
		int mask;
		public int value { get => mask; set => mask = value; }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

		/// <summary>
		/// A fixed table of names, unlike Unity, which reads the layer names set in the project;
		/// any name not in this table gives -1.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "AllGround", "MinimapGround", "Motorcycle" };
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
	}
}
