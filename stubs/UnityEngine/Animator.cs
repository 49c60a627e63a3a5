// Stand-in of the Unity engine API (plain, written from the callers in src/): Animator, the legacy
// Animation, AnimationCurve. The Animator stores its parameters, speed and current state and moves
// nothing. Because clips and controllers are assets the scene would hold, the host attaches "animation
// events" to an animator: after a parameter is set (AddEvent) or a state is played (AddStateEvent), a
// message goes to the animator's object after a delay of animation time (game time times speed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_name;
		string Name { get { return m_name ?? ""; } }
		/// <summary>The hash of "Base Layer." + the state's name (0 before any state was played).</summary>
		public int nameHash { get { return Name == "" ? 0 : Animator.StringToHash(Name.Contains(".") ? Name : "Base Layer." + Name); } }
		public int fullPathHash { get { return nameHash; } }
		public int shortNameHash { get { return Name == "" ? 0 : Animator.StringToHash(Name.Substring(Name.LastIndexOf('.') + 1)); } }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == nameHash || h == shortNameHash; }
	}

	public class Animator : Behaviour
	{
		class AnimEvent { public string parameter, state, method; public float delay; public object value; }
		class Pending { public string method; public float left; }

		List<AnimEvent> m_events = new List<AnimEvent>();
		[NonSerialized] readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		[NonSerialized] readonly List<Pending> m_pending = new List<Pending>();
		[NonSerialized] float m_advancedAt;
		[NonSerialized] int m_token;
		string m_state = "";
		float m_speed = 1f;

		/// <summary>A stable hash of the name (FNV-1a), the same in every run.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		/// <summary>Host: after parameter is set (to value, if given; a trigger counts as set), sends message
		/// method to this object after delay seconds of animation time, unless the animator is gone or off.</summary>
		public void AddEvent(string parameter, string method, float delay, object value = null) { m_events.Add(new AnimEvent { parameter = parameter, method = method, delay = delay, value = value }); }
		/// <summary>Host: after Play(state), sends message method after delay seconds of animation time.</summary>
		public void AddStateEvent(string state, string method, float delay) { m_events.Add(new AnimEvent { state = state, method = method, delay = delay }); }

		public float speed
		{
			get { return m_speed; }
			set { Advance(); bool faster = value > m_speed; m_speed = value; if (faster) Reschedule(); }
		}

		public void SetBool(string name, bool value) { Set(name, value); }
		public void SetBool(int id, bool value) { Set(id, value); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetFloat(int id, float value) { Set(id, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return m_params.TryGetValue(id, out v) && v is float ? (float)v : 0f; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return m_params.TryGetValue(id, out v) && v is int ? (int)v : 0; }
		public void SetTrigger(string name) { Set(name, true); }
		public void SetTrigger(int id) { Set(id, true); }
		public void ResetTrigger(string name) { m_params[StringToHash(name)] = false; }
		public void ResetTrigger(int id) { m_params[id] = false; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_state = stateName;
			foreach (AnimEvent e in m_events.Where(e => e.state == stateName).ToList()) Schedule(e);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }

		void Set(string name, object value) { Set(StringToHash(name), value); }
		void Set(int id, object value)
		{
			m_params[id] = value;
			foreach (AnimEvent e in m_events.Where(e => e.parameter != null && StringToHash(e.parameter) == id && Same(e.value, value)).ToList()) Schedule(e);
		}
		static bool Same(object wanted, object value)
		{
			if (wanted == null) return true;
			if (wanted is bool || value is bool) return Equals(wanted, value);
			return Convert.ToDouble(wanted) == Convert.ToDouble(value);
		}

		// Pending events count down animation time: game time times speed, so a paused animator holds them.
		void Schedule(AnimEvent e)
		{
			Advance();
			m_pending.Add(new Pending { method = e.method, left = e.delay });
			Reschedule();
		}
		void Advance()
		{
			float now = Time.time;
			if (m_speed > 0f) foreach (Pending p in m_pending) p.left -= (now - m_advancedAt) * m_speed;
			m_advancedAt = now;
		}
		void Reschedule()
		{
			int token = ++m_token;
			if (m_pending.Count == 0 || m_speed <= 0f) return;
			Engine.Schedule(Math.Max(0f, m_pending.Min(p => p.left) / m_speed), () => { if (token == m_token) Fire(); });
		}
		void Fire()
		{
			if (this == null) return;
			Advance();
			foreach (Pending p in m_pending.Where(p => p.left <= 1e-3f).ToList())
			{
				m_pending.Remove(p);
				if (this != null && enabled) gameObject.SendMessage(p.method, SendMessageOptions.DontRequireReceiver);
			}
			Reschedule();
		}
	}

	/// <summary>A legacy animation clip: a name the host gives to an Animation.</summary>
	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
	}

	/// <summary>The legacy Animation: its states can be enumerated and set; Play starts it (plainly: it plays until Stop).</summary>
	public class Animation : Behaviour, IEnumerable
	{
		List<string> m_clipNames = new List<string>();
		[NonSerialized] List<AnimationState> m_states;
		bool m_playing;

		/// <summary>Host: adds a clip under a name, giving the animation a state.</summary>
		public void AddClip(AnimationClip clip, string newName) { m_clipNames.Add(newName); m_states = null; }
		List<AnimationState> States { get { return m_states ?? (m_states = m_clipNames.Select(n => new AnimationState { name = n }).ToList()); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
		public bool isPlaying { get { return m_playing; } }
		public bool Play() { m_playing = true; return true; }
		public void Stop() { m_playing = false; }
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Evaluates linearly between its keys, and holds the end values outside them.</summary>
	public class AnimationCurve
	{
		Keyframe[] m_keys;
		public AnimationCurve(params Keyframe[] keys) { m_keys = keys == null ? new Keyframe[0] : keys.OrderBy(k => k.time).ToArray(); }
		public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray(); } }
		public int length { get { return m_keys.Length; } }
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
				if (time <= m_keys[i].time)
				{
					Keyframe a = m_keys[i - 1], b = m_keys[i];
					float span = b.time - a.time;
					return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			return m_keys[m_keys.Length - 1].value;
		}
	}
}
