// Plain stand-in for Unity's physics queries (Physics, RaycastHit, Collision types), written from the game's calls.
// Queries are exact against boxes and terrain height fields; no contact solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Vector2 m_UV, m_UV2;
		internal Collider m_Collider;
		public Vector3 point { get => m_Point; set => m_Point = value; }
		public Vector3 normal { get => m_Normal; set => m_Normal = value; }
		public Vector2 lightmapCoord => m_UV2;
		public Collider collider => m_Collider;
		public Transform transform
		{
			get
			{
				if (m_Collider == null) return null;
				Rigidbody rb = m_Collider.attachedRigidbody;
				return rb != null ? rb.transform : m_Collider.transform;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;
		public Vector3 point => m_Point;
		public Vector3 normal => m_Normal;
	}

	public class Collision
	{
		internal Vector3 m_RelativeVelocity;
		internal Collider m_Collider;
		internal ContactPoint[] m_Contacts = new ContactPoint[0];
		public Vector3 relativeVelocity => m_RelativeVelocity;
		public Collider collider => m_Collider;
		public ContactPoint[] contacts => m_Contacts;
	}

	public class ControllerColliderHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Normal;
		public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
		public Vector3 normal => m_Normal;
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
		static readonly int[] s_layerIgnore = new int[32];
		static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) ^ (uint)y;
		}
		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) s_ignoredPairs.Add(PairKey(collider1, collider2)); else s_ignoredPairs.Remove(PairKey(collider1, collider2));
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_layerIgnore[layer1] & (1 << layer2)) != 0;
		internal static bool Ignored(Collider a, Collider b) =>
			s_ignoredPairs.Count > 0 && s_ignoredPairs.Contains(PairKey(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer & 31, b.gameObject.layer & 31);

		// ---------- queries ----------
		internal static IEnumerable<Collider> Live(int layerMask)
		{
			var list = Collider.s_live;
			for (int i = 0; i < list.Count; i++)
			{
				Collider c = list[i];
				if (c.m_destroyed || !c.isActiveAndEnabledInternal) continue;
				if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) continue;
				yield return c;
			}
		}

		static bool CastRay(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default(RaycastHit);
			if (direction.sqrMagnitude < 1e-12f || float.IsNaN(direction.x) || !(distance > 0f)) return false;
			Vector3 d = direction.normalized;
			bool any = false;
			float best = distance;
			foreach (Collider c in Live(layerMask))
			{
				if (c.RaycastWorld(origin, d, best, out RaycastHit h) && h.m_Distance <= best)
				{
					best = h.m_Distance; hit = h; any = true;
				}
			}
			return any;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => CastRay(origin, direction, out RaycastHit _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) => CastRay(origin, direction, out hitInfo, distance, layerMask);
		public static bool Raycast(Ray ray, float distance, int layerMask) => CastRay(ray.origin, ray.direction, out RaycastHit _, distance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => CastRay(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) => CastRay(ray.origin, ray.direction, out hitInfo, distance, layerMask);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f || !(distance > 0f)) return hits.ToArray();
			Vector3 d = direction.normalized;
			foreach (Collider c in Live(layerMask))
				if (c.RaycastWorld(origin, d, distance, out RaycastHit h)) hits.Add(h);
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var l = new List<Collider>();
			foreach (Collider c in Live(layerMask)) if (c.Distance(position) <= radius) l.Add(c);
			return l.ToArray();
		}

		// ---------- the fixed step (called by EngineLoop) ----------
		struct Contact { public Collider a, b; }
		static Dictionary<long, Contact> s_triggerPairs = new Dictionary<long, Contact>();

		internal static void Simulate(float dt)
		{
			// rigidbodies
			foreach (Rigidbody rb in Rigidbody.s_live.ToArray())
				if (!rb.m_destroyed && (object)rb.gameObject != null && rb.gameObject.activeInHierarchy) rb.Step(dt);

			// triggers: pairs of (a collider of a Rigidbody object, any collider) with at least one trigger
			var now = new Dictionary<long, Contact>();
			var cols = new List<Collider>();
			foreach (Collider c in Live(AllLayers)) cols.Add(c);
			int n = cols.Count;
			var bounds = new Bounds[n];
			var bodies = new Rigidbody[n];
			var moves = new bool[n];
			bool anyTrigger = false;
			for (int i = 0; i < n; i++)
			{
				bounds[i] = cols[i].bounds;
				bodies[i] = cols[i].attachedRigidbody;
				moves[i] = bodies[i] != null;
				anyTrigger |= cols[i].m_isTrigger;
			}
			for (int i = 0; anyTrigger && i < n; i++)
			{
				if (!moves[i]) continue;
				Collider a = cols[i];
				for (int j = 0; j < n; j++)
				{
					if (j == i || (moves[j] && j < i)) continue;
					Collider b = cols[j];
					if (!a.m_isTrigger && !b.m_isTrigger) continue;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					if ((object)a.gameObject == (object)b.gameObject) continue;
					if (!bounds[i].Intersects(bounds[j])) continue;
					if (Ignored(a, b)) continue;
					if (!Collider.Overlap(a, b)) continue;
					now[PairKey(a, b)] = new Contact { a = a, b = b };
				}
			}
			var old = s_triggerPairs;
			s_triggerPairs = now;
			foreach (var kv in now)
				Send(kv.Value, old.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var kv in old)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Contact c = kv.Value;
				if (c.a.m_destroyed || c.b.m_destroyed || (object)c.a.gameObject == null || (object)c.b.gameObject == null) continue;
				if (!c.a.isActiveAndEnabledInternal || !c.b.isActiveAndEnabledInternal) continue; // Unity 4 sends no exit for disabled colliders
				Send(c, "OnTriggerExit");
			}
		}

		static void Send(Contact c, string msg)
		{
			SendTo(c.a, c.b, msg);
			SendTo(c.b, c.a, msg);
		}
		static void SendTo(Collider self, Collider other, string msg)
		{
			if (self.m_destroyed || other.m_destroyed) return;
			GameObject go = self.gameObject;
			if ((object)go == null || go.m_destroyed) return;
			go.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && (object)rb.gameObject != (object)go && !rb.gameObject.m_destroyed)
				rb.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
		}

		internal static void ResetState()
		{
			s_triggerPairs.Clear();
			s_ignoredPairs.Clear();
			Array.Clear(s_layerIgnore, 0, 32);
		}
	}
}

namespace UnityEngine
{
	// engine-world statics back to their start values (for EngineLoop.Reset)
	internal static class EngineWorld
	{
		internal static void Reset()
		{
			Physics.ResetState();
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Random.seed = 12345;
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Shader.s_globals.Clear();
			Shader.globalMaximumLOD = -1;
			LightmapSettings.lightmaps = new LightmapData[0];
			GUI.color = Color.white; GUI.backgroundColor = Color.white; GUI.contentColor = Color.white; GUI.matrix = Matrix4x4.identity; GUI.enabled = true; GUI.depth = 0;
		}
	}
}
