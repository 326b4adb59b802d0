// Plain stand-in for Unity's colliders, Rigidbody and CharacterController, written from the game's calls.
// Shapes are taken from the transform (position, rotation, lossy scale); no contact solver: rigidbodies only integrate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> s_live = new List<Collider>();
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal bool m_isTrigger;
		[SerializeField] internal PhysicMaterial m_Material;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get => m_isTrigger; set => m_isTrigger = value; }
		public PhysicMaterial material { get => m_Material ?? (m_Material = new PhysicMaterial("Default (Instance)")); set => m_Material = value; }
		public PhysicMaterial sharedMaterial { get => m_Material; set => m_Material = value; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public Bounds bounds => WorldBounds();
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			if (ray.direction.sqrMagnitude < 1e-12f) return false;
			return RaycastWorld(ray.origin, ray.direction, distance, out hitInfo);
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

		internal override bool IsEnabledInternal => m_Enabled;
		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		// ---- geometry (world space); overridden per shape ----
		internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
		internal virtual bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		internal virtual Vector3 ClosestPoint(Vector3 p, out bool inside) { inside = false; return transform.position; }

		internal float Distance(Vector3 p)
		{
			Vector3 q = ClosestPoint(p, out bool inside);
			return inside ? 0f : (p - q).magnitude;
		}
		internal float SegmentDistance(Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len < 1e-6f) return Distance(a);
			if (Distance(a) == 0f || Distance(b) == 0f) return 0f;
			if (RaycastWorld(a, ab / len, len, out RaycastHit _)) return 0f;
			Vector3 p = (a + b) * 0.5f, q = p;
			for (int i = 0; i < 24; i++)
			{
				q = ClosestPoint(p, out bool inside);
				if (inside) return 0f;
				Vector3 p2 = Geom.ClosestOnSegment(a, b, q);
				if ((p2 - p).sqrMagnitude < 1e-12f) { p = p2; break; }
				p = p2;
			}
			return (p - q).magnitude;
		}

		internal static bool Overlap(Collider a, Collider b)
		{
			if (b is SphereCollider || (b is CapsuleShape && !(a is SphereCollider))) { Collider t = a; a = b; b = t; }
			if (a is SphereCollider s)
			{
				s.World(out Vector3 c, out float r);
				return b.Distance(c) <= r;
			}
			if (a is CapsuleShape cap)
			{
				cap.Segment(out Vector3 p0, out Vector3 p1, out float r);
				return b.SegmentDistance(p0, p1) <= r;
			}
			if (b is TerrainCollider) { Collider t = a; a = b; b = t; }
			if (a is TerrainCollider tc)
			{
				if (!(b is BoxLike bl)) return false;
				bl.Obb(out Vector3 c, out Vector3[] ax, out Vector3 h);
				for (int i = 0; i < 9; i++)
				{
					Vector3 p = c;
					if (i < 8) p += ax[0] * ((i & 1) != 0 ? h.x : -h.x) + ax[1] * ((i & 2) != 0 ? h.y : -h.y) + ax[2] * ((i & 4) != 0 ? h.z : -h.z);
					tc.ClosestPoint(p, out bool inside);
					if (inside) return true;
				}
				return false;
			}
			if (a is BoxLike x && b is BoxLike y)
			{
				x.Obb(out Vector3 ca, out Vector3[] aa, out Vector3 ha);
				y.Obb(out Vector3 cb, out Vector3[] ab, out Vector3 hb);
				return Geom.ObbOverlap(ca, aa, ha, cb, ab, hb);
			}
			return false;
		}
	}

	// colliders with an oriented box shape (box, mesh as its bounds)
	public abstract class BoxLike : Collider
	{
		internal abstract void LocalBox(out Vector3 center, out Vector3 size);
		internal void Obb(out Vector3 c, out Vector3[] axes, out Vector3 half)
		{
			LocalBox(out Vector3 lc, out Vector3 size);
			Matrix4x4 m = transform.localToWorldMatrix;
			c = m.MultiplyPoint3x4(lc);
			axes = new Vector3[3];
			half = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 ax = m.GetColumn(i);
				float l = ax.magnitude;
				axes[i] = l > 1e-12f ? ax / l : (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
				half[i] = Math.Abs(size[i]) * 0.5f * l;
			}
		}
		internal override Bounds WorldBounds()
		{
			Obb(out Vector3 c, out Vector3[] ax, out Vector3 h);
			Vector3 e = Vector3.zero;
			for (int i = 0; i < 3; i++) e += new Vector3(Math.Abs(ax[i].x), Math.Abs(ax[i].y), Math.Abs(ax[i].z)) * h[i];
			return new Bounds(c, e * 2f);
		}
		internal override bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Obb(out Vector3 c, out Vector3[] ax, out Vector3 h);
			Vector3 lo = new Vector3(Vector3.Dot(o - c, ax[0]), Vector3.Dot(o - c, ax[1]), Vector3.Dot(o - c, ax[2]));
			Vector3 ld = new Vector3(Vector3.Dot(d, ax[0]), Vector3.Dot(d, ax[1]), Vector3.Dot(d, ax[2]));
			if (!Geometry.RayBox(lo, ld, -h, h, out float t, out Vector3 ln)) return false;
			if (t < 0f || t > maxDist || ln == Vector3.zero) return false; // starting inside: no hit (Unity rule)
			hit.m_Distance = t;
			hit.m_Point = o + d * t;
			hit.m_Normal = (ax[0] * ln.x + ax[1] * ln.y + ax[2] * ln.z).normalized;
			hit.m_Collider = this;
			return true;
		}
		internal override Vector3 ClosestPoint(Vector3 p, out bool inside)
		{
			Obb(out Vector3 c, out Vector3[] ax, out Vector3 h);
			Vector3 q = c; inside = true;
			for (int i = 0; i < 3; i++)
			{
				float v = Vector3.Dot(p - c, ax[i]);
				if (v > h[i]) { v = h[i]; inside = false; } else if (v < -h[i]) { v = -h[i]; inside = false; }
				q += ax[i] * v;
			}
			return inside ? p : q;
		}
	}

	public class BoxCollider : BoxLike
	{
		[SerializeField] internal Vector3 m_Center = Vector3.zero;
		[SerializeField] internal Vector3 m_Size = Vector3.one;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Size; set => m_Size = value; }
		public Vector3 extents { get => m_Size * 0.5f; set => m_Size = value * 2f; }
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = m_Center; s = m_Size; }
	}

	public class MeshCollider : BoxLike
	{
		[SerializeField] internal Mesh m_Mesh;
		[SerializeField] internal bool m_Convex, m_SmoothSphereCollisions;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		public bool convex { get => m_Convex; set => m_Convex = value; }
		public bool smoothSphereCollisions { get => m_SmoothSphereCollisions; set => m_SmoothSphereCollisions = value; }
		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			if (m_Mesh == null) { MeshFilter mf = GetComponent<MeshFilter>(); if (mf != null) m_Mesh = mf.sharedMesh; }
		}
		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			if (m_Mesh == null) { c = Vector3.zero; s = Vector3.zero; return; }
			Bounds b = m_Mesh.bounds; c = b.center; s = b.size;
		}
		internal override bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (m_Mesh == null) return false;
			int[] tris = m_Mesh.m_Triangles;
			Vector3[] verts = m_Mesh.m_Vertices;
			if (tris == null || tris.Length < 3 || verts == null || verts.Length == 0) return base.RaycastWorld(o, d, maxDist, out hit);
			if (!WorldBounds().IntersectRay(new Ray(o, d), out float enter) || enter > maxDist) return false;
			Matrix4x4 m = transform.localToWorldMatrix;
			bool any = false; float best = maxDist;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int i0 = tris[i], i1 = tris[i + 1], i2 = tris[i + 2];
				if (i0 >= verts.Length || i1 >= verts.Length || i2 >= verts.Length) continue;
				Vector3 v0 = m.MultiplyPoint3x4(verts[i0]), v1 = m.MultiplyPoint3x4(verts[i1]), v2 = m.MultiplyPoint3x4(verts[i2]);
				if (Geom.RayTriangle(o, d, v0, v1, v2, out float t, out float u, out float v) && t >= 0f && t <= best)
				{
					best = t; any = true;
					Vector3 n = Vector3.Cross(v1 - v0, v2 - v0).normalized;
					if (Vector3.Dot(n, d) > 0f) n = -n;
					hit.m_Distance = t; hit.m_Point = o + d * t; hit.m_Normal = n; hit.m_Collider = this;
					hit.m_FaceID = i / 3; hit.m_Barycentric = new Vector3(1f - u - v, u, v);
					Vector2[] uv = m_Mesh.m_UV, uv2 = m_Mesh.m_UV2;
					if (uv != null && uv.Length == verts.Length) hit.m_UV = uv[i0] * (1f - u - v) + uv[i1] * u + uv[i2] * v;
					if (uv2 != null && uv2.Length == verts.Length) hit.m_UV2 = uv2[i0] * (1f - u - v) + uv2[i1] * u + uv2[i2] * v;
				}
			}
			return any;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center = Vector3.zero;
		[SerializeField] internal float m_Radius = 0.5f;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }
		internal void World(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(m_Center);
			Vector3 s = transform.lossyScale;
			r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
		internal override Bounds WorldBounds() { World(out Vector3 c, out float r); return new Bounds(c, Vector3.one * r * 2f); }
		internal override bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			World(out Vector3 c, out float r);
			if (!Geom.RaySphere(o, d, c, r, out float t) || t > maxDist) return false;
			hit.m_Distance = t; hit.m_Point = o + d * t; hit.m_Normal = (hit.m_Point - c).normalized; hit.m_Collider = this;
			return true;
		}
		internal override Vector3 ClosestPoint(Vector3 p, out bool inside)
		{
			World(out Vector3 c, out float r);
			Vector3 dv = p - c; float l = dv.magnitude;
			inside = l <= r;
			return inside ? p : c + dv / l * r;
		}
	}

	// colliders with a capsule shape (capsule, character controller)
	public abstract class CapsuleShape : Collider
	{
		internal abstract void LocalCapsule(out Vector3 center, out float radius, out float height, out int direction);
		internal void Segment(out Vector3 p0, out Vector3 p1, out float r)
		{
			LocalCapsule(out Vector3 lc, out float lr, out float lh, out int dir);
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 c = m.MultiplyPoint3x4(lc);
			Vector3 axis = m.GetColumn(dir);
			float axisScale = axis.magnitude;
			float other = 0f;
			for (int i = 0; i < 3; i++) if (i != dir) other = Math.Max(other, ((Vector3)m.GetColumn(i)).magnitude);
			r = lr * other;
			float half = Math.Max(lh * 0.5f * axisScale, r);
			Vector3 u = axisScale > 1e-12f ? axis / axisScale : Vector3.up;
			p0 = c - u * (half - r); p1 = c + u * (half - r);
		}
		internal override Bounds WorldBounds()
		{
			Segment(out Vector3 p0, out Vector3 p1, out float r);
			var b = new Bounds(p0, Vector3.zero); b.Encapsulate(p1); b.Expand(r * 2f);
			return b;
		}
		internal override bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Segment(out Vector3 p0, out Vector3 p1, out float r);
			if ((Geom.ClosestOnSegment(p0, p1, o) - o).magnitude <= r) return false;
			float best = float.PositiveInfinity;
			if (Geom.RaySphere(o, d, p0, r, out float t0)) best = Math.Min(best, t0);
			if (Geom.RaySphere(o, d, p1, r, out float t1)) best = Math.Min(best, t1);
			Vector3 ba = p1 - p0, oa = o - p0;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float a = baba - bard * bard;
			if (a > 1e-9f && baba > 1e-12f)
			{
				float b = baba * Vector3.Dot(d, oa) - baoa * bard, c = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float h = b * b - a * c;
				if (h >= 0f)
				{
					float t = (-b - (float)Math.Sqrt(h)) / a, y = baoa + t * bard;
					if (t >= 0f && y > 0f && y < baba) best = Math.Min(best, t);
				}
			}
			if (float.IsInfinity(best) || best > maxDist) return false;
			hit.m_Distance = best; hit.m_Point = o + d * best;
			hit.m_Normal = (hit.m_Point - Geom.ClosestOnSegment(p0, p1, hit.m_Point)).normalized; hit.m_Collider = this;
			return true;
		}
		internal override Vector3 ClosestPoint(Vector3 p, out bool inside)
		{
			Segment(out Vector3 p0, out Vector3 p1, out float r);
			Vector3 s = Geom.ClosestOnSegment(p0, p1, p);
			Vector3 dv = p - s; float l = dv.magnitude;
			inside = l <= r;
			return inside ? p : s + dv / l * r;
		}
	}

	public class CapsuleCollider : CapsuleShape
	{
		[SerializeField] internal Vector3 m_Center = Vector3.zero;
		[SerializeField] internal float m_Radius = 0.5f, m_Height = 2f;
		[SerializeField] internal int m_Direction = 1;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }
		public float height { get => m_Height; set => m_Height = value; }
		public int direction { get => m_Direction; set => m_Direction = value; }
		internal override void LocalCapsule(out Vector3 c, out float r, out float h, out int dir) { c = m_Center; r = m_Radius; h = m_Height; dir = m_Direction; }
	}

	public class TerrainCollider : Collider
	{
		[SerializeField] internal TerrainData m_TerrainData;
		public TerrainData terrainData { get => m_TerrainData ?? GetComponent<Terrain>()?.terrainData; set => m_TerrainData = value; }
		internal override Bounds WorldBounds()
		{
			TerrainData td = terrainData;
			Vector3 p = transform.position, s = td != null ? td.size : Vector3.zero;
			var b = new Bounds(); b.SetMinMax(p, p + s); return b;
		}
		internal float HeightAt(float x, float z) { TerrainData td = terrainData; Vector3 p = transform.position; return td == null ? p.y : p.y + td.HeightAtLocal(x - p.x, z - p.z); }
		internal override bool RaycastWorld(Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			TerrainData td = terrainData;
			if (td == null) return false;
			Vector3 p = transform.position, s = td.size;
			Vector3 mn = p - new Vector3(0f, 0.001f, 0f), mx = p + s + new Vector3(0f, 0.001f, 0f);
			if (!Geometry.RayBoxInterval(o, d, mn, mx, out float t0, out float tExit)) return false;
			t0 = Math.Max(t0, 0f);
			tExit = Math.Min(tExit, maxDist);
			if (t0 > tExit) return false;
			Func<float, float> f = t => { Vector3 q = o + d * t; return q.y - HeightAt(q.x, q.z); };
			if (f(t0) < 0f) return false; // starting under the surface
			float cell = Math.Min(s.x, s.z) / Math.Max(1, td.heightmapResolution - 1);
			float step = Math.Max(0.05f, cell * 0.25f);
			float prev = t0;
			for (float t = t0; ; t += step)
			{
				if (t > tExit) t = tExit;
				if (f(t) <= 0f)
				{
					float lo = prev, hi = t;
					for (int k = 0; k < 30; k++) { float m = (lo + hi) * 0.5f; if (f(m) <= 0f) hi = m; else lo = m; }
					Vector3 q = o + d * hi;
					hit.m_Distance = hi; hit.m_Point = new Vector3(q.x, HeightAt(q.x, q.z), q.z); hit.m_Collider = this;
					hit.m_Normal = td.GetInterpolatedNormal((q.x - p.x) / s.x, (q.z - p.z) / s.z);
					hit.m_UV = new Vector2((q.x - p.x) / s.x, (q.z - p.z) / s.z); hit.m_UV2 = hit.m_UV;
					return true;
				}
				prev = t;
				if (t >= tExit) return false;
			}
		}
		internal override Vector3 ClosestPoint(Vector3 pt, out bool inside)
		{
			inside = false;
			TerrainData td = terrainData;
			Vector3 p = transform.position, s = td != null ? td.size : Vector3.zero;
			float x = Mathf.Clamp(pt.x, p.x, p.x + s.x), z = Mathf.Clamp(pt.z, p.z, p.z + s.z);
			float h = HeightAt(x, z);
			if (x == pt.x && z == pt.z && pt.y <= h) { inside = true; return pt; }
			return new Vector3(x, h, z);
		}
	}

	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> s_live = new List<Rigidbody>();
		[SerializeField] internal Vector3 m_Velocity, m_AngularVelocity;
		[SerializeField] internal float m_Mass = 1f, m_Drag = 0f, m_AngularDrag = 0.05f, m_MaxAngularVelocity = 7f;
		[SerializeField] internal bool m_UseGravity = true, m_IsKinematic, m_DetectCollisions = true, m_FreezeRotation;
		[SerializeField] internal RigidbodyConstraints m_Constraints;
		[SerializeField] internal RigidbodyInterpolation m_Interpolation;
		[SerializeField] internal CollisionDetectionMode m_CollisionDetectionMode;
		[SerializeField] internal Vector3 m_CenterOfMass, m_InertiaTensor = Vector3.one;
		[SerializeField] internal float m_SleepVelocity = 0.15f, m_SleepAngularVelocity = 0.14f;
		[SerializeField] internal int m_SolverIterationCount = 6;
		internal bool m_HasMovePos, m_HasMoveRot, m_Sleeping;
		internal Vector3 m_MovePos, m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;
		internal Quaternion m_MoveRot;

		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }
		public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
		public float drag { get => m_Drag; set => m_Drag = value; }
		public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
		public float maxAngularVelocity { get => m_MaxAngularVelocity; set => m_MaxAngularVelocity = value; }
		public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
		public bool freezeRotation { get => m_FreezeRotation; set => m_FreezeRotation = value; }
		public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
		public RigidbodyInterpolation interpolation { get => m_Interpolation; set => m_Interpolation = value; }
		public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetectionMode; set => m_CollisionDetectionMode = value; }
		public Vector3 centerOfMass { get => m_CenterOfMass; set => m_CenterOfMass = value; }
		public Vector3 worldCenterOfMass => transform.TransformPoint(m_CenterOfMass);
		public Vector3 inertiaTensor { get => m_InertiaTensor; set => m_InertiaTensor = value; }
		public float sleepVelocity { get => m_SleepVelocity; set => m_SleepVelocity = value; }
		public float sleepAngularVelocity { get => m_SleepAngularVelocity; set => m_SleepAngularVelocity = value; }
		public int solverIterationCount { get => m_SolverIterationCount; set => m_SolverIterationCount = value; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		// applied at the next physics step
		public void MovePosition(Vector3 position) { m_HasMovePos = true; m_MovePos = position; }
		public void MoveRotation(Quaternion rot) { m_HasMoveRot = true; m_MoveRot = rot; }
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
		public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			m_Sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: m_Accel += force / m_Mass; break;
				case ForceMode.Acceleration: m_Accel += force; break;
				case ForceMode.Impulse: m_DeltaV += force / m_Mass; break;
				default: m_DeltaV += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
		public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);
		public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z), ForceMode.Force);
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			m_Sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: m_AngAccel += torque / m_Mass; break;
				case ForceMode.Acceleration: m_AngAccel += torque; break;
				case ForceMode.Impulse: m_DeltaW += torque / m_Mass; break;
				default: m_DeltaW += torque; break;
			}
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 dir = worldCenterOfMass - explosionPosition;
			float dist = dir.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
			dir = dist > 1e-6f ? dir / dist : Vector3.up;
			if (upwardsModifier != 0f) dir = (dir + Vector3.up * upwardsModifier).normalized;
			AddForce(dir * f, mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
		public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));
		public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() => m_Sleeping;
		public void SetDensity(float density) { }

		internal void Step(float dt)
		{
			if (m_HasMovePos) { m_HasMovePos = false; transform.position = m_MovePos; }
			if (m_HasMoveRot) { m_HasMoveRot = false; transform.rotation = m_MoveRot; }
			if (m_IsKinematic || m_Sleeping) { m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero; return; }
			Vector3 v = m_Velocity + m_DeltaV + m_Accel * dt;
			if (m_UseGravity) v += Physics.gravity * dt;
			v *= Math.Max(0f, 1f - m_Drag * dt);
			Vector3 w = m_AngularVelocity + m_DeltaW + m_AngAccel * dt;
			w *= Math.Max(0f, 1f - m_AngularDrag * dt);
			if (w.magnitude > m_MaxAngularVelocity) w = w.normalized * m_MaxAngularVelocity;
			m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			if (m_FreezeRotation) w = Vector3.zero;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			m_Velocity = v; m_AngularVelocity = w;
			if (v != Vector3.zero) transform.position += v * dt;
			if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public class CharacterController : CapsuleShape
	{
		[SerializeField] internal Vector3 m_Center = Vector3.zero;
		[SerializeField] internal float m_Radius = 0.5f, m_Height = 2f, m_SlopeLimit = 45f, m_StepOffset = 0.3f, m_SkinWidth = 0.08f, m_MinMoveDistance = 0f;
		[SerializeField] internal bool m_DetectCollisions = true;
		internal CollisionFlags m_Flags;
		internal Vector3 m_Velocity;
		internal float m_FallSpeed;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }
		public float height { get => m_Height; set => m_Height = value; }
		public float slopeLimit { get => m_SlopeLimit; set => m_SlopeLimit = value; }
		public float stepOffset { get => m_StepOffset; set => m_StepOffset = value; }
		public float skinWidth { get => m_SkinWidth; set => m_SkinWidth = value; }
		public float minMoveDistance { get => m_MinMoveDistance; set => m_MinMoveDistance = value; }
		public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
		public bool isGrounded => (m_Flags & CollisionFlags.Below) != 0;
		public CollisionFlags collisionFlags => m_Flags;
		public Vector3 velocity => m_Velocity;
		internal override void LocalCapsule(out Vector3 c, out float r, out float h, out int dir) { c = m_Center; r = m_Radius; h = m_Height; dir = 1; }

		public bool SimpleMove(Vector3 speed)
		{
			float dt = Time.deltaTime;
			m_FallSpeed = isGrounded ? 0f : m_FallSpeed + Physics.gravity.y * dt;
			Move(new Vector3(speed.x, m_FallSpeed, speed.z) * dt);
			return isGrounded;
		}

		// moves in small steps, pushing the capsule out of solid colliders
		public CollisionFlags Move(Vector3 motion)
		{
			m_Flags = CollisionFlags.None;
			Vector3 start = transform.position;
			if (motion.magnitude < m_MinMoveDistance) { m_Velocity = Vector3.zero; return m_Flags; }
			var hits = new List<ControllerColliderHit>();
			var touched = new HashSet<Collider>();
			Segment(out Vector3 _, out Vector3 _, out float r);
			int steps = Math.Max(1, Mathf.CeilToInt(motion.magnitude / Math.Max(0.01f, r * 0.5f)));
			Vector3 step = motion / steps;
			Vector3 pos = start;
			for (int s = 0; s < steps; s++)
			{
				pos += step;
				transform.position = pos;
				for (int iter = 0; iter < 4; iter++)
				{
					bool pushed = false;
					foreach (Collider c in Physics.Live(Physics.AllLayers))
					{
						if ((object)c == this || c.m_isTrigger || Physics.Ignored(this, c)) continue;
						if (c.attachedRigidbody != null && c.transform.IsChildOf(transform)) continue;
						Segment(out Vector3 p0, out Vector3 p1, out float rad);
						float dist = c.SegmentDistance(p0, p1);
						if (dist >= rad) continue;
						Vector3 mid = (p0 + p1) * 0.5f;
						Vector3 sp = Geom.ClosestOnSegment(p0, p1, c.ClosestPoint(mid, out bool _));
						Vector3 q = c.ClosestPoint(sp, out bool inside);
						Vector3 n = inside ? (step.sqrMagnitude > 1e-12f ? -step.normalized : Vector3.up) : (sp - q).normalized;
						if (n == Vector3.zero) n = Vector3.up;
						pos += n * (rad - dist + 1e-4f);
						transform.position = pos;
						pushed = true;
						if (n.y > Mathf.Cos(m_SlopeLimit * Mathf.Deg2Rad) * 0.5f) m_Flags |= CollisionFlags.Below;
						else if (n.y < -0.7f) m_Flags |= CollisionFlags.Above;
						else m_Flags |= CollisionFlags.Sides;
						if (touched.Add(c))
							hits.Add(new ControllerColliderHit { m_Controller = this, m_Collider = c, m_Point = q, m_Normal = n, m_MoveDirection = motion.normalized, m_MoveLength = motion.magnitude });
					}
					if (!pushed) break;
				}
			}
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? (pos - start) / dt : Vector3.zero;
			foreach (var h in hits) gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
			return m_Flags;
		}
	}

	internal static class Geom
	{
		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a; float l2 = Vector3.Dot(ab, ab);
			if (l2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
		}
		internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			t = 0f;
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
			if (cc <= 0f) return false; // inside
			float h = b * b - cc;
			if (h < 0f) return false;
			t = -b - (float)Math.Sqrt(h);
			return t >= 0f;
		}
		internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 v0, Vector3 v1, Vector3 v2, out float t, out float u, out float v)
		{
			t = u = v = 0f;
			Vector3 e1 = v1 - v0, e2 = v2 - v0, p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-12f) return false;
			float inv = 1f / det;
			Vector3 s = o - v0;
			u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f) return false;
			Vector3 q = Vector3.Cross(s, e1);
			v = Vector3.Dot(d, q) * inv;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, q) * inv;
			return t >= 0f;
		}
		internal static bool ObbOverlap(Vector3 ca, Vector3[] a, Vector3 ha, Vector3 cb, Vector3[] b, Vector3 hb)
		{
			var axes = new List<Vector3>(15);
			axes.AddRange(a); axes.AddRange(b);
			for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) { Vector3 c = Vector3.Cross(a[i], b[j]); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
			Vector3 d = cb - ca;
			foreach (Vector3 ax in axes)
			{
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++) { ra += ha[i] * Math.Abs(Vector3.Dot(a[i], ax)); rb += hb[i] * Math.Abs(Vector3.Dot(b[i], ax)); }
				if (Math.Abs(Vector3.Dot(d, ax)) > ra + rb) return false;
			}
			return true;
		}
	}
}
