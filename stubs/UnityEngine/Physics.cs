// Stand-in for Unity 4's UnityEngine: physics. Collider, SphereCollider, BoxCollider (axis-aligned), Rigidbody,
// Physics (raycasts, layer collision matrix, fixed-step movement and OnTriggerEnter), RaycastHit and LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only sphere and box colliders exist here, and they are centred on their transform with no
	/// center offset, unlike Unity's. Non-trigger colliders never collide, so Unity's contact
	/// response and OnCollision messages never happen. Of the trigger messages, only OnTriggerEnter
	/// is sent; OnTriggerStay and OnTriggerExit never are.
	/// </summary>
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The Rigidbody on this object or the nearest ancestor, or null.
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parentTransform)
				{
					Rigidbody r = t.go.GetComponent<Rigidbody>();
					if ((object)r != null)
					{
						return r;
					}
				}
				return null;
			}
		}

		// Distance along the unit direction where the ray enters the shape (rays starting inside do not hit).
		internal abstract bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal);

		// The point of the shape nearest to p (p itself when inside).
		internal abstract Vector3 ClosestPoint(Vector3 p);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 centre = transform.position;
			float r = worldRadius;
			Vector3 oc = origin - centre;
			float b = Vector3.Dot(oc, direction);
			float c = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f)
			{
				return false;
			}
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t > maxDistance)
			{
				return false;
			}
			distance = t;
			normal = (origin + direction * t - centre) / r;
			return true;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 centre = transform.position;
			Vector3 d = p - centre;
			float r = worldRadius;
			return d.magnitude <= r ? p : centre + d.normalized * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 halfExtents
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 centre = transform.position, h = halfExtents;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float min = centre[i] - h[i], max = centre[i] + h[i], o = origin[i], d = direction[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < min || o > max)
					{
						return false;
					}
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
			}
			if (axis < 0 || near > far || near < 0f || near > maxDistance)
			{
				return false;
			}
			distance = near;
			float sign = direction[axis] > 0f ? -1f : 1f;
			normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = transform.position, h = halfExtents;
			return new Vector3(Math.Clamp(p.x, c.x - h.x, c.x + h.x), Math.Clamp(p.y, c.y - h.y, c.y + h.y), Math.Clamp(p.z, c.z - h.z, c.z + h.z));
		}
	}

	/// <summary>
	/// Only None exists, and Step never reads constraints, so freezing position or rotation as
	/// Unity allows has no effect here.
	/// </summary>
	public enum RigidbodyConstraints
	{
		None = 0
	}

	// A non-kinematic body moves by its velocity each fixed step, and falls when useGravity.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		/// <summary>
		/// The layers come from this fixed table, where Unity takes layer names from the project's
		/// settings, so a name missing here gives -1 even where a project defines it.
		/// </summary>
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Ninja", 8 }, { "Enemy", 9 }, { "LightZone", 10 }
		};

		public static int NameToLayer(string layerName)
		{
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public static class Physics
	{
		internal const int IgnoreRaycastLayer = 2;
		static readonly bool[,] ignored = new bool[32, 32];
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			List<RaycastHit> hits = Cast(origin, direction, distance);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		// Every hit along the ray, nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			// Unity does not promise any order for RaycastAll hits, so code that relies on the
			// sorting here may behave differently in Unity.
			return Cast(origin, direction, distance).ToArray();
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero)
			{
				return hits;
			}
			foreach (Collider c in LiveColliders())
			{
				float t;
				Vector3 n;
				if (c.go.layer != IgnoreRaycastLayer && c.Raycast(origin, d, maxDistance, out t, out n))
				{
					hits.Add(new RaycastHit { collider = c, point = origin + d * t, normal = n, distance = t });
				}
			}
			// OrderBy is stable: equal distances keep creation order.
			return hits.OrderBy(h => h.distance).ToList();
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Engine.objects)
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in g.components)
				{
					Collider col = c as Collider;
					if ((object)col != null && col.enabled && !col.destroyed)
					{
						list.Add(col);
					}
				}
			}
			return list;
		}

		// One fixed step: bodies move, then OnTriggerEnter for the pairs that started to overlap.
		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.objects)
			{
				Rigidbody r = g.GetComponent<Rigidbody>();
				if ((object)r != null && !r.isKinematic && g.activeInHierarchy)
				{
					bodies.Add(r);
				}
			}
			foreach (Rigidbody r in bodies)
			{
				if (r.useGravity)
				{
					// Gravity is a fixed 9.81 downward here, where Unity uses the settable
					// Physics.gravity.
					r.velocity.y -= 9.81f * dt;
				}
				r.transform.position += r.velocity * dt;
			}

			List<Collider> cols = LiveColliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger)
					{
						continue;
					}
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (((object)ra == null && (object)rb == null) || (object)ra == rb)
					{
						continue;
					}
					if (ignored[a.go.layer & 31, b.go.layer & 31] || !Overlap(a, b))
					{
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						entered.Add((a, b));
					}
				}
			}
			touching = now;
			foreach ((Collider a, Collider b) in entered)
			{
				SendTrigger(a, b);
				SendTrigger(b, a);
			}
		}

		// OnTriggerEnter(other) to the collider's object, and to its Rigidbody's object when that is another one.
		static void SendTrigger(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed)
			{
				return;
			}
			Engine.SendTriggerEnter(self.go, other);
			Rigidbody r = self.attachedRigidbody;
			if ((object)r != null && (object)r.go != self.go)
			{
				Engine.SendTriggerEnter(r.go, other);
			}
		}

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if ((object)sa != null)
			{
				return Vector3.Distance(b.ClosestPoint(sa.transform.position), sa.transform.position) < sa.worldRadius;
			}
			if ((object)sb != null)
			{
				return Vector3.Distance(a.ClosestPoint(sb.transform.position), sb.transform.position) < sb.worldRadius;
			}
			BoxCollider ba = (BoxCollider)a, bb = (BoxCollider)b;
			Vector3 d = ba.transform.position - bb.transform.position, ha = ba.halfExtents, hb = bb.halfExtents;
			return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y && Math.Abs(d.z) < ha.z + hb.z;
		}

		internal static void Reset()
		{
			Array.Clear(ignored);
			touching.Clear();
		}
	}
}
