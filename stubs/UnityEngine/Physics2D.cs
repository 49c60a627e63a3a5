// Stand-in of the Unity engine API (plain, written from the callers in src/): 2D physics queries and
// the fixed step. Queries test the enabled colliders on active objects (layer mask, triggers as
// queriesHitTriggers says): rays against boxes and circles with point, normal, distance, fraction.
// Each fixed step moves the bodies (gravity, forces, velocity), pushes each dynamic body's solid
// colliders out of the static and kinematic solid ones (axis by axis, then along the axis of least
// penetration), then sends trigger and collision Enter/Stay/Exit2D from the overlaps of the step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;
		// The layers of the project: Unity's built-in ones and those the scripts name (8 and 12 are
		// the numbers Character moves a living player and a ghost to; 12, the ghosts', has no name there).
		static readonly string[] sNames = {
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Allies", "Enemies", "Destructibles", "FlyingEnemies", null, "EnemyPlatforms", "DestructibleEnemyProjectiles", null };

		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
		/// <summary>The layer number of a layer name, -1 for a name the project doesn't have.</summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(sNames, layerName); }
	}

	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point, m_Normal;
		float m_Distance, m_Fraction;

		internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
		{
			m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance; m_Fraction = fraction;
		}
		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		/// <summary>The distance as a part of the ray's length (0 when the ray starts inside the collider).</summary>
		public float fraction { get { return m_Fraction; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody2D b = rigidbody;
				return b != null ? b.transform : m_Collider != null ? m_Collider.transform : null;
			}
		}
		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}

	/// <summary>What a collision callback is told about the other collider.</summary>
	public class Collision2D
	{
		Collider2D m_Collider;
		Rigidbody2D m_Rigidbody;
		internal Collision2D(Collider2D other) { m_Collider = other; m_Rigidbody = other.attachedRigidbody; }
		public Collider2D collider { get { return m_Collider; } }
		public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;

		const float kSkin = 1e-4f;	// deeper than this a solid collider is pushed out
		const float kTouch = 5e-3f;	// closer than this two colliders are in contact

		static List<Collider2D> sColliders = new List<Collider2D>();
		static List<Rigidbody2D> sBodies = new List<Rigidbody2D>();
		static Dictionary<long, Contact> sContacts = new Dictionary<long, Contact>();
		static int[] sIgnoredLayers = new int[32];

		class Contact { public long key; public Collider2D a, b; public bool trigger; }
		class Entry { public Collider2D c; public Shape2D s; public Rigidbody2D body; public int layer; public bool trigger; }

		/// <summary>Entries sorted by their left edge, to find those near an x range quickly.</summary>
		class Sweep
		{
			readonly Entry[] m_list;
			readonly float[] m_minX;
			readonly float m_width;
			public Sweep(List<Entry> entries)
			{
				m_list = entries.ToArray();
				m_minX = new float[m_list.Length];
				for (int i = 0; i < m_list.Length; i++) { m_minX[i] = m_list[i].s.min.x; m_width = Math.Max(m_width, m_list[i].s.max.x - m_minX[i]); }
				Array.Sort(m_minX, m_list);
			}
			public IEnumerable<Entry> Near(float lo, float hi)
			{
				int i = Array.BinarySearch(m_minX, lo - m_width);
				if (i < 0) i = ~i;
				while (i > 0 && m_minX[i - 1] >= lo - m_width) i--;
				for (; i < m_list.Length && m_minX[i] <= hi; i++)
					if (m_list[i].s.max.x >= lo) yield return m_list[i];
			}
		}

		// ---- layers ----

		/// <summary>The layer collision matrix (a project setting the host sets up): ignored pairs neither collide nor call back.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { sIgnoredLayers[layer1] |= 1 << layer2; sIgnoredLayers[layer2] |= 1 << layer1; }
			else { sIgnoredLayers[layer1] &= ~(1 << layer2); sIgnoredLayers[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (sIgnoredLayers[layer1] & (1 << layer2)) != 0; }

		// ---- queries ----

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, distance, layerMask).ToArray();
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			var probe = new Shape2D { circle = true, center = point, radius = radius, min = point - new Vector2(radius, radius), max = point + new Vector2(radius, radius) };
			return Queried(layerMask).Where(c => Touch(probe, c.GetShape(), 0f)).ToArray();
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			var probe = new Shape2D { min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)), max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y)) };
			probe.center = (probe.min + probe.max) * 0.5f;
			return Queried(layerMask).Where(c => Touch(probe, c.GetShape(), 0f)).ToArray();
		}

		static bool Live(Collider2D c) { return !c.m_destroyed && c.m_gameObject != null && c.m_enabled && c.m_gameObject.activeInHierarchy; }

		static IEnumerable<Collider2D> Queried(int layerMask)
		{
			for (int i = 0; i < sColliders.Count; i++)
			{
				Collider2D c = sColliders[i];
				if (c.m_gameObject == null || (layerMask & (1 << c.m_gameObject.layer)) == 0) continue;
				if ((queriesHitTriggers || !c.isTrigger) && Live(c)) yield return c;
			}
		}

		/// <summary>Every hit along the ray, nearest first.</summary>
		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			float length = direction.magnitude;
			if (length == 0f || distance < 0f) return hits;
			Vector2 d = direction / length;
			float range = float.IsPositiveInfinity(distance) ? float.MaxValue : distance;
			foreach (Collider2D c in Queried(layerMask))
			{
				float t; Vector2 n;
				Shape2D s = c.GetShape();
				bool hit = s.circle ? RayCircle(origin, d, range, s.center, s.radius, out t, out n) : RayBox(origin, d, range, s.min, s.max, out t, out n);
				if (hit) hits.Add(new RaycastHit2D(c, origin + d * t, n, t, float.IsPositiveInfinity(distance) ? 0f : (float)(t / (double)range)));
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		static bool RayBox(Vector2 o, Vector2 d, float range, Vector2 min, Vector2 max, out float t, out Vector2 n)
		{
			t = 0f; n = -d;
			if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;
			float enter = 0f, exit = range;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
				if (Math.Abs(da) < 1e-9f) { if (oa < lo || oa > hi) return false; continue; }
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > enter) { enter = t1; n = axis == 0 ? new Vector2(da > 0f ? -1f : 1f, 0f) : new Vector2(0f, da > 0f ? -1f : 1f); }
				exit = Math.Min(exit, t2);
				if (enter > exit) return false;
			}
			t = enter;
			return true;
		}

		static bool RayCircle(Vector2 o, Vector2 d, float range, Vector2 c, float r, out float t, out Vector2 n)
		{
			t = 0f; n = -d;
			Vector2 m = o - c;
			float b = m.x * d.x + m.y * d.y, cc = m.x * m.x + m.y * m.y - r * r;
			if (cc <= 0f) return true;
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			if (t > range) return false;
			n = (o + d * t - c) / r;
			return true;
		}

		/// <summary>Whether two shapes overlap or come closer than the margin.</summary>
		static bool Touch(Shape2D a, Shape2D b, float margin)
		{
			if (a.min.x > b.max.x + margin || b.min.x > a.max.x + margin || a.min.y > b.max.y + margin || b.min.y > a.max.y + margin) return false;
			if (!a.circle && !b.circle) return true;
			if (a.circle && b.circle) return (a.center - b.center).magnitude <= a.radius + b.radius + margin;
			Shape2D circle = a.circle ? a : b, box = a.circle ? b : a;
			Vector2 p = new Vector2(Mathf.Clamp(circle.center.x, box.min.x, box.max.x), Mathf.Clamp(circle.center.y, box.min.y, box.max.y));
			return (p - circle.center).magnitude <= circle.radius + margin;
		}

		// ---- engine hooks ----

		internal static void Register(Collider2D c) { sColliders.Add(c); }
		internal static void Register(Rigidbody2D b) { sBodies.Add(b); }

		internal static void Reset()
		{
			sColliders = new List<Collider2D>(); sBodies = new List<Rigidbody2D>(); sContacts = new Dictionary<long, Contact>();
			sIgnoredLayers = new int[32];
			gravity = new Vector2(0f, -9.81f); queriesHitTriggers = true;
		}

		/// <summary>A destroyed collider's contacts end without Exit.</summary>
		internal static void Forget(Component c)
		{
			if (c is Collider2D) foreach (var pair in sContacts.Where(p => p.Value.a == c || p.Value.b == c).ToList()) sContacts.Remove(pair.Key);
		}

		/// <summary>The contacts of a deactivated object end without Exit.</summary>
		internal static void ForgetContacts(GameObject g)
		{
			foreach (var pair in sContacts.Where(p => ReferenceEquals(p.Value.a.m_gameObject, g) || ReferenceEquals(p.Value.b.m_gameObject, g)).ToList()) sContacts.Remove(pair.Key);
		}

		// ---- the fixed step ----

		internal static void Step(float dt)
		{
			sColliders.RemoveAll(c => c.m_destroyed);
			sBodies.RemoveAll(b => b.m_destroyed);

			// Velocities and the kinematic bodies' moves; dynamic bodies move while pushed out below.
			var moves = new List<KeyValuePair<Rigidbody2D, Vector2>>();
			foreach (Rigidbody2D b in sBodies.ToArray())
			{
				if (b.m_gameObject == null || !b.m_gameObject.activeInHierarchy) continue;
				if (!b.isKinematic) b.velocity += (gravity * b.gravityScale + b.m_force / b.mass) * dt;
				b.m_force = Vector2.zero;
				Vector2 delta = b.velocity * dt;
				if (b.isKinematic) { if (delta.x != 0f || delta.y != 0f) b.transform.position += (Vector3)delta; }
				else moves.Add(new KeyValuePair<Rigidbody2D, Vector2>(b, delta));
			}

			List<Entry> entries = Entries();
			var statics = new Sweep(entries.Where(e => e.body == null).ToList());
			List<Entry> kinematic = entries.Where(e => !e.trigger && e.body != null && e.body.isKinematic).ToList();
			ILookup<Rigidbody2D, Entry> solids = entries.Where(e => e.body != null && !e.trigger).ToLookup(e => e.body);
			foreach (var move in moves)
			{
				// Long moves go in short steps, so a fast body can't pass through a thin floor.
				Vector2 delta = move.Value;
				int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(delta.x), Math.Abs(delta.y)) / kMaxStep));
				for (int i = 0; i < steps; i++)
				{
					Vector2 before = move.Key.velocity;
					Move(move.Key, delta / steps, solids[move.Key].ToList(), statics, kinematic);
					if (move.Key.velocity.x == 0f && before.x != 0f) delta.x = 0f;
					if (move.Key.velocity.y == 0f && before.y != 0f) delta.y = 0f;
				}
			}
			// Only colliders under a body can have moved.
			if (moves.Count > 0) foreach (Entry e in entries) if (e.body != null) e.s = e.c.GetShape();

			// Contacts: pairs with at least one body (a dynamic one for a collision) on different bodies.
			var now = new Dictionary<long, Contact>();
			List<Entry> bodied = entries.Where(e => e.body != null).ToList();
			for (int i = 0; i < bodied.Count; i++)
			{
				foreach (Entry s in statics.Near(bodied[i].s.min.x - kTouch, bodied[i].s.max.x + kTouch)) Pair(bodied[i], s, now);
				for (int j = i + 1; j < bodied.Count; j++) if (bodied[i].body != bodied[j].body) Pair(bodied[i], bodied[j], now);
			}
			var events = new List<KeyValuePair<Contact, string>>();
			foreach (var old in sContacts)
			{
				Contact c;
				if (!now.TryGetValue(old.Key, out c) || c.trigger != old.Value.trigger) events.Add(new KeyValuePair<Contact, string>(old.Value, "Exit"));
			}
			foreach (var pair in now.ToList())
			{
				Contact old;
				bool stays = sContacts.TryGetValue(pair.Key, out old) && old.trigger == pair.Value.trigger;
				if (stays) now[pair.Key] = old;
				events.Add(new KeyValuePair<Contact, string>(stays ? old : pair.Value, stays ? "Stay" : "Enter"));
			}
			sContacts = now;
			foreach (var ev in events.OrderBy(e => e.Value == "Exit" ? 0 : e.Value == "Enter" ? 1 : 2))
			{
				Contact c = ev.Key;
				Contact live;
				if (ev.Value != "Exit" && !(sContacts.TryGetValue(c.key, out live) && live == c)) continue;
				string name = (c.trigger ? "OnTrigger" : "OnCollision") + ev.Value + "2D";
				Send(c.a, c.b, name, c.trigger);
				Send(c.b, c.a, name, c.trigger);
			}
		}

		static List<Entry> Entries()
		{
			var list = new List<Entry>();
			foreach (Collider2D c in sColliders)
				if (Live(c)) list.Add(new Entry { c = c, s = c.GetShape(), body = c.attachedRigidbody, layer = c.m_gameObject.layer, trigger = c.isTrigger });
			return list;
		}

		static bool Ignored(Entry a, Entry b) { return (sIgnoredLayers[a.layer & 31] & (1 << b.layer)) != 0; }

		static void Pair(Entry a, Entry b, Dictionary<long, Contact> now)
		{
			bool trigger = a.trigger || b.trigger;
			if (!trigger && (a.body == null || a.body.isKinematic) && (b.body == null || b.body.isKinematic)) return;
			if (Ignored(a, b) || !Touch(a.s, b.s, kTouch)) return;
			int ia = a.c.GetInstanceID(), ib = b.c.GetInstanceID();
			long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
			now[key] = new Contact { key = key, a = a.c, b = b.c, trigger = trigger };
		}

		/// <summary>Unity tells both the collider's object and its body's object.</summary>
		static void Send(Collider2D self, Collider2D other, string name, bool trigger)
		{
			if (self == null || other == null) return;
			object arg = trigger ? (object)other : new Collision2D(other);
			Engine.SendPhysicsMessage(self, name, arg);
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) Engine.SendPhysicsMessage(body, name, arg);
		}

		/// <summary>Moves a dynamic body by delta, x then y, stopping at the walls it runs into; then
		/// pushes it out of any wall it is still inside along the axis of least penetration.</summary>
		const float kMaxStep = 0.25f;

		static void Move(Rigidbody2D body, Vector2 delta, List<Entry> mine, Sweep statics, List<Entry> kinematic)
		{
			Vector2 shift = Vector2.zero, v = body.velocity;
			var walls = new List<Entry>();
			if (mine.Count > 0)
			{
				Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = new Vector2(float.MinValue, float.MinValue);
				foreach (Entry m in mine)
				{
					lo = new Vector2(Math.Min(lo.x, m.s.min.x + Math.Min(delta.x, 0f)), Math.Min(lo.y, m.s.min.y + Math.Min(delta.y, 0f)));
					hi = new Vector2(Math.Max(hi.x, m.s.max.x + Math.Max(delta.x, 0f)), Math.Max(hi.y, m.s.max.y + Math.Max(delta.y, 0f)));
				}
				foreach (Entry w in statics.Near(lo.x - 1f, hi.x + 1f).Concat(kinematic))
					if (!w.trigger && w.s.max.x >= lo.x - 1f && w.s.min.x <= hi.x + 1f && w.s.max.y >= lo.y - 1f && w.s.min.y <= hi.y + 1f) walls.Add(w);
			}
			for (int axis = 0; axis < 2; axis++)
			{
				float d = axis == 0 ? delta.x : delta.y;
				if (d == 0f) continue;
				Shift(mine, axis, d, ref shift);
				foreach (Entry w in walls)
					foreach (Entry m in mine)
					{
						if (Ignored(m, w) || !Inside(m.s, w.s)) continue;
						float push = axis == 0 ? (d > 0f ? w.s.min.x - m.s.max.x : w.s.max.x - m.s.min.x) : (d > 0f ? w.s.min.y - m.s.max.y : w.s.max.y - m.s.min.y);
						if (Math.Abs(push) > Math.Abs(d) + kSkin) continue;
						Shift(mine, axis, push, ref shift);
						Stop(ref v, axis, push, m, w);
					}
			}
			foreach (Entry w in walls)
				foreach (Entry m in mine)
				{
					if (Ignored(m, w) || !Inside(m.s, w.s)) continue;
					float px = Math.Min(m.s.max.x, w.s.max.x) - Math.Max(m.s.min.x, w.s.min.x), py = Math.Min(m.s.max.y, w.s.max.y) - Math.Max(m.s.min.y, w.s.min.y);
					int axis = px < py ? 0 : 1;
					float push = axis == 0 ? (m.s.center.x < w.s.center.x ? -px : px) : (m.s.center.y < w.s.center.y ? -py : py);
					Shift(mine, axis, push, ref shift);
					Stop(ref v, axis, push, m, w);
				}
			body.velocity = v;
			if (shift != Vector2.zero) body.transform.position += (Vector3)shift;
		}

		static bool Inside(Shape2D a, Shape2D b)
		{
			return Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x) > kSkin && Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y) > kSkin;
		}

		static void Shift(List<Entry> mine, int axis, float d, ref Vector2 shift)
		{
			Vector2 by = axis == 0 ? new Vector2(d, 0f) : new Vector2(0f, d);
			shift += by;
			foreach (Entry m in mine) { m.s.min += by; m.s.max += by; m.s.center += by; }
		}

		/// <summary>Zeroes the velocity into the surface. On a floor, friction (the materials' mixed) takes up
		/// to friction times that off the sideways speed, so sliding bodies come to rest; walls don't hold.</summary>
		static void Stop(ref Vector2 v, int axis, float push, Entry m, Entry w)
		{
			float into = axis == 0 ? v.x : v.y;
			if (push == 0f || (push > 0f) == (into > 0f) || into == 0f) return;
			if (axis == 0) { v = new Vector2(0f, v.y); return; }
			float friction = push > 0f ? (float)Math.Sqrt(Friction(m.c) * Friction(w.c)) * Math.Abs(into) : 0f;
			v = new Vector2(Math.Sign(v.x) * Math.Max(0f, Math.Abs(v.x) - friction), 0f);
		}

		static float Friction(Collider2D c) { return c.sharedMaterial != null ? c.sharedMaterial.friction : 0.4f; }
	}
}
