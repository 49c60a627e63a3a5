// Stand-in of the Unity engine API (plain, written from the callers in src/): Time, Input, Debug,
// Application, Screen, Resources. Time is driven by Engine's loop, not by the wall clock; Input is set
// by the host and by tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float sTime, sDeltaTime, sFixedTime, sRealtime;
		static bool sInFixed;
		public static float time { get { return sInFixed ? sFixedTime : sTime; } }
		public static float fixedTime { get { return sFixedTime; } }
		public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return sRealtime; } }
		internal static void Reset() { sTime = sDeltaTime = sFixedTime = sRealtime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; sInFixed = false; }
		internal static void BeginFrame(float dt) { frameCount++; sRealtime += dt; sDeltaTime = dt * timeScale; sTime += sDeltaTime; }
		internal static void BeginFixed() { sFixedTime += fixedDeltaTime; sInFixed = true; }
		internal static void EndFixed() { sInFixed = false; }
	}

	public enum KeyCode { None, Backspace, PageUp, PageDown, F, O, F12, Alpha1, Alpha2, Alpha3, Alpha4 }

	public static class Input
	{
		static readonly Dictionary<string, bool> sHeld = new Dictionary<string, bool>();
		static readonly Dictionary<string, int> sDownFrame = new Dictionary<string, int>(), sUpFrame = new Dictionary<string, int>();
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
		static readonly List<KeyValuePair<string, bool>> sQueued = new List<KeyValuePair<string, bool>>();
		static readonly List<KeyCode> sQueuedKeys = new List<KeyCode>();
		static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
		public static string[] joystickNames = new string[0];

		internal static void Reset() { sHeld.Clear(); sDownFrame.Clear(); sUpFrame.Clear(); sAxes.Clear(); sQueued.Clear(); sQueuedKeys.Clear(); sKeysDown.Clear(); joystickNames = new string[0]; }
		/// <summary>Host and tests: holds or releases a button from the next frame on.</summary>
		public static void SetButton(string name, bool held) { sQueued.Add(new KeyValuePair<string, bool>(name, held)); }
		/// <summary>Host and tests: sets an axis (stays until set again).</summary>
		public static void SetAxis(string name, float value) { sAxes[name] = value; }
		/// <summary>Host and tests: a key that is down during the next frame.</summary>
		public static void PressKey(KeyCode key) { sQueuedKeys.Add(key); }

		internal static void BeginFrame()
		{
			sKeysDown.Clear();
			foreach (KeyCode k in sQueuedKeys) sKeysDown.Add(k);
			sQueuedKeys.Clear();
			foreach (var q in sQueued)
			{
				bool was = GetButton(q.Key);
				if (q.Value && !was) sDownFrame[q.Key] = Time.frameCount;
				if (!q.Value && was) sUpFrame[q.Key] = Time.frameCount;
				sHeld[q.Key] = q.Value;
			}
			sQueued.Clear();
		}

		/// <summary>
		/// A button or axis that was never set gives false or 0 here, while Unity throws an
		/// ArgumentException for a name not set up in the input manager.
		/// </summary>
		public static bool GetButton(string name) { bool b; return sHeld.TryGetValue(name, out b) && b; }
		public static bool GetButtonDown(string name) { int f; return sDownFrame.TryGetValue(name, out f) && f == Time.frameCount; }
		public static bool GetButtonUp(string name) { int f; return sUpFrame.TryGetValue(name, out f) && f == Time.frameCount; }
		public static float GetAxis(string name) { float v; return sAxes.TryGetValue(name, out v) ? v : 0f; }
		public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
		public static string[] GetJoystickNames() { return joystickNames; }
	}

	public static class Debug
	{
		/// <summary>Where each logged line goes; the host prints it.</summary>
		public static Action<string> Sink = Console.WriteLine;
		/// <summary>
		/// This is always true here, while in Unity it is true only in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Sink(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Sink("Warning: " + message); }
		public static void LogError(object message) { Sink("Error: " + message); }
		public static void LogException(Exception e) { Sink("Exception: " + e); }
	}

	public static class Screen
	{
		/// <summary>
		/// These are settable and start at this size here, while Unity's are read-only and give the
		/// real screen or window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Application
	{
		public static void LoadLevel(int index) { if (Engine.LoadLevelHandler != null) Engine.LoadLevelHandler(index.ToString()); }
		public static void LoadLevel(string name) { if (Engine.LoadLevelHandler != null) Engine.LoadLevelHandler(name); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}

	public enum SystemLanguage { English }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public static class Resources
	{
		/// <summary>Folder the resources are read from: src/Resources, copied next to the game assembly.</summary>
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Object Load(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path)), file = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == file) return new TextAsset(File.ReadAllText(f)) { name = file };
			return null;
		}
	}
}
