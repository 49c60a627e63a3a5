// Stand-in of the Unity engine API (plain, written from the callers in src/): the 2D physics
// components. Colliders give their world shape from the transform (position, rotation, lossyScale,
// offset): a box or polygon (the box of its points) as the axis-aligned box around it, a circle as a circle.
// Rigidbody2D keeps velocity, gravity scale, mass and pending forces; Physics2D.Step moves it.
// Rotation is not simulated (angularVelocity is only kept).
using System;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
		/// <summary>Friction against the surfaces a body rests on (0.4 when a collider has no material).</summary>
		public float friction { get; set; } = 0.4f;
	}

	/// <summary>A world shape: an axis-aligned box (min, max) or a circle (centre, radius) with its box.</summary>
	internal struct Shape2D
	{
		public bool circle;
		public Vector2 min, max, center;
		public float radius;
	}

	public class Collider2D : Behaviour
	{
		bool m_isTrigger;
		Vector2 m_offset;
		PhysicsMaterial2D m_sharedMaterial;

		public Collider2D() { Physics2D.Register(this); }

		public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
		public Vector2 offset { get { return m_offset; } set { m_offset = value; } }
		public PhysicsMaterial2D sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
		/// <summary>The Rigidbody2D on this object or the nearest parent that has one, else null.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D b = t.gameObject.GetComponent<Rigidbody2D>();
					if (b != null) return b;
				}
				return null;
			}
		}
		/// <summary>The world axis-aligned box (z from the transform, no depth).</summary>
		public Bounds bounds
		{
			get
			{
				Shape2D s = GetShape();
				Vector2 c = (s.min + s.max) * 0.5f, size = s.max - s.min;
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(size.x, size.y, 0f));
			}
		}

		internal virtual Shape2D GetShape() { return Box(m_offset, Vector2.zero); }

		/// <summary>The world box around a local box (centre, half size) of this collider's transform.</summary>
		internal Shape2D Box(Vector2 center, Vector2 half)
		{
			Vector3 p, s; Quaternion q;
			World(transform, out p, out q, out s);
			Vector3 c = new Vector3(center.x * s.x, center.y * s.y, 0f), h = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), 0f);
			if (q.x != 0f || q.y != 0f || q.z != 0f)
			{
				c = q * c;
				Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f);
				h = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x), Math.Abs(ax.y) + Math.Abs(ay.y), 0f);
			}
			var r = new Shape2D { center = new Vector2(p.x + c.x, p.y + c.y) };
			r.min = new Vector2(r.center.x - h.x, r.center.y - h.y);
			r.max = new Vector2(r.center.x + h.x, r.center.y + h.y);
			return r;
		}

		/// <summary>World position, rotation and scale composed down from the root in one pass (as Transform composes them).</summary>
		static void World(Transform t, out Vector3 p, out Quaternion q, out Vector3 s)
		{
			Transform parent = t.parent;
			Vector3 lp = t.localPosition, ls = t.localScale;
			if (parent == null) { p = lp; q = t.localRotation; s = ls; return; }
			World(parent, out p, out q, out s);
			Vector3 v = new Vector3(lp.x * s.x, lp.y * s.y, lp.z * s.z);
			if (q.x != 0f || q.y != 0f || q.z != 0f) v = q * v;
			p = p + v;
			q = q * t.localRotation;
			s = new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 m_size = new Vector2(1f, 1f);
		public Vector2 size { get { return m_size; } set { m_size = value; } }
		internal override Shape2D GetShape()
		{
			return Box(offset, m_size * 0.5f);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		float m_radius = 0.5f;
		public float radius { get { return m_radius; } set { m_radius = value; } }
		internal override Shape2D GetShape()
		{
			Shape2D r = Box(offset, Vector2.zero);
			Vector3 s = transform.lossyScale;
			r.circle = true;
			r.radius = m_radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			r.min = r.center - new Vector2(r.radius, r.radius);
			r.max = r.center + new Vector2(r.radius, r.radius);
			return r;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] m_points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public Vector2[] points { get { return (Vector2[])m_points.Clone(); } set { m_points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		internal override Shape2D GetShape()
		{
			if (m_points.Length == 0) return base.GetShape();
			Vector2 lo = m_points[0], hi = m_points[0];
			foreach (Vector2 v in m_points) { lo = new Vector2(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y)); hi = new Vector2(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y)); }
			return Box((lo + hi) * 0.5f + offset, (hi - lo) * 0.5f);
		}
	}

	public class Rigidbody2D : Component
	{
		Vector2 m_velocity;
		float m_angularVelocity;
		float m_gravityScale = 1f;
		float m_mass = 1f;
		bool m_isKinematic;
		internal Vector2 m_force;

		public Rigidbody2D() { Physics2D.Register(this); }

		public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }
		/// <summary>Degrees per second; kept, not simulated.</summary>
		public float angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }
		public float gravityScale { get { return m_gravityScale; } set { m_gravityScale = value; } }
		public float mass { get { return m_mass; } set { m_mass = value; } }
		/// <summary>A kinematic body moves by its velocity only: no gravity, no forces, not pushed out of colliders.</summary>
		public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		/// <summary>A force acts over the next fixed step (velocity += force / mass * dt); an impulse at once.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) m_velocity += force / m_mass; else m_force += force;
		}
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			m_angularVelocity += torque / m_mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) * Mathf.Rad2Deg;
		}
	}
}
