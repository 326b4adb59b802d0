// Plain stand-in for Unity's colliders and Rigidbody, written from the game's calls.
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

		public bool isTrigger { get => m_isTrigger; set => m_isTrigger = value; }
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

		internal static bool Overlap(Collider a, Collider b)
		{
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
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = m_Center; s = m_Size; }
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
		[SerializeField] internal float m_Drag = 0f, m_AngularDrag = 0.05f, m_MaxAngularVelocity = 7f;
		[SerializeField] internal bool m_UseGravity = true, m_IsKinematic, m_FreezeRotation;
		[SerializeField] internal RigidbodyConstraints m_Constraints;
		internal bool m_HasMovePos, m_HasMoveRot, m_Sleeping;
		internal Vector3 m_MovePos, m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;
		internal Quaternion m_MoveRot;

		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }
		public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public Vector3 position { get => transform.position; set => transform.position = value; }

		// applied at the next physics step
		public void MovePosition(Vector3 position) { m_HasMovePos = true; m_MovePos = position; }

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

	internal static class Geom
	{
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
