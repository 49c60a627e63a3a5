// Stand-in of the Unity engine API (plain, written from the callers in src/): audio clips and sources.
// Nothing sounds, but a clip has a length and a source really plays for that long in game time: isPlaying
// stays true until the clip (or a one-shot) has run out at the source's pitch, unless it loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_length;
		/// <summary>Host: a clip of the given length in seconds (clips are assets the scene would hold).</summary>
		public AudioClip(string name, float lengthSeconds) { this.name = name; m_length = lengthSeconds; }
		public static AudioClip Create(string name, float lengthSeconds) { return new AudioClip(name, lengthSeconds); }
		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_startTime, m_position;
		List<KeyValuePair<AudioClip, float>> m_oneShots = new List<KeyValuePair<AudioClip, float>>();

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		float Rate { get { return pitch > 0f ? pitch : 1f; } }
		float Length { get { return clip == null ? 0f : clip.length; } }
		float Elapsed { get { return (Time.time - m_startTime) * Rate; } }
		bool MainPlaying { get { return m_playing && clip != null && (loop ? Length > 0f : Elapsed < Length); } }

		/// <summary>The play position of clip in seconds.</summary>
		public float time
		{
			get
			{
				if (!m_playing) return m_position;
				float e = Elapsed;
				if (loop && Length > 0f) return e % Length;
				return Math.Min(e, Length);
			}
			set { if (m_playing) m_startTime = Time.time - value / Rate; else m_position = value; }
		}
		public bool isPlaying { get { return MainPlaying || m_oneShots.Any(s => s.Value > Time.time); } }
		/// <summary>Host: the clip heard now (the latest one-shot still playing, else clip while it plays), or null.</summary>
		public AudioClip playingClip
		{
			get
			{
				m_oneShots.RemoveAll(s => s.Value <= Time.time);
				if (m_oneShots.Count > 0) return m_oneShots[m_oneShots.Count - 1].Key;
				return MainPlaying ? clip : null;
			}
		}

		public void Play() { m_playing = true; m_startTime = Time.time - m_position / Rate; m_position = 0f; }
		public void Stop() { m_playing = false; m_position = 0f; m_oneShots.Clear(); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			m_oneShots.RemoveAll(s => s.Value <= Time.time);
			m_oneShots.Add(new KeyValuePair<AudioClip, float>(clip, Time.time + clip.length / Rate));
		}
	}
}
