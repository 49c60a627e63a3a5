// The start: builds the scene in code and runs the game at 60 frames per second of game time,
// fed by commands on stdin (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The screen text last printed; Frame prints only when the joined text differs, so while
	/// nothing is shown nothing is printed.
	/// </summary>
	static string sLastScreen = "";

	public static void Main(string[] args)
	{
		Scene.Start();
		string line;
		// Commands run until stdin ends or a quit command returns false.
		while ((line = Console.ReadLine()) != null)
		{
			if (!Execute(line.Trim())) break;
		}
	}

	/// <summary>Runs one command; false for quit.</summary>
	public static bool Execute(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return true;
		// At most two parts: the command word and the rest, so an argument with spaces stays
		// whole.
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "quit": return false;
			// Invariant culture, so "0.5" parses the same under any locale.
			case "wait": Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			// The button is down for exactly one frame, then up for one frame.
			case "press": Input.SetButton(arg, true); Frame(); Input.SetButton(arg, false); Frame(); break;
			case "hold": Input.SetButton(arg, true); Frame(); break;
			case "release": Input.SetButton(arg, false); Frame(); break;
			// No frame runs here; the axis value takes effect on the next frame any command runs.
			case "axis":
				string[] a = arg.Split(' ');
				Input.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture));
				break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Frame(); break;
			case "click": GUI.QueueClick(arg); Frame(); break;
			case "show": Show(arg); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	public static void Run(float seconds)
	{
		// Seconds are rounded to whole frames, at least one: at 60 frames per second, wait 0.5
		// runs 30 frames and wait 0.001 still runs 1.
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.kFrameTime));
		for (int i = 0; i < frames; i++) Frame();
	}

	static void Frame()
	{
		Engine.Frame();
		// Non-empty texts of the last GUI pass, joined with " | ".
		string screen = string.Join(" | ", GUI.LastPassTexts.Where(t => !string.IsNullOrEmpty(t)));
		if (screen != sLastScreen)
		{
			sLastScreen = screen;
			Console.WriteLine("screen: " + screen.Replace("\n", " "));
		}
	}

	static void Show(string name)
	{
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			// An empty name lists every object; otherwise a case-sensitive substring match on the
			// name.
			if (name.Length > 0 && !g.name.Contains(name)) continue;
			Vector3 p = g.transform.position, s = g.transform.localScale;
			string text = string.Format(CultureInfo.InvariantCulture, "{0} pos=({1:0.##}, {2:0.##}, {3:0.##}) scale=({4:0.##}, {5:0.##}, {6:0.##})", g.name, p.x, p.y, p.z, s.x, s.y, s.z);
			Renderer r = g.GetComponent<Renderer>();
			if (r != null)
			{
				SpriteRenderer sr = r as SpriteRenderer;
				text += " renderer=" + (r.enabled ? "on" : "off");
				if (sr != null) text += string.Format(CultureInfo.InvariantCulture, " color=({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", sr.color.r, sr.color.g, sr.color.b, sr.color.a);
				// A missing material counts as white, and white is not printed.
				Color m = r.sharedMaterial != null ? r.sharedMaterial.color : Color.white;
				if (m != Color.white) text += string.Format(CultureInfo.InvariantCulture, " material=({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", m.r, m.g, m.b, m.a);
			}
			AudioSource au = g.GetComponent<AudioSource>();
			if (au != null && au.clip != null) text += " clip=" + au.clip.name + (au.isPlaying ? " playing" : "");
			Console.WriteLine(text);
		}
	}
}
