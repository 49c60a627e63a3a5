// Test helpers: a fresh start of the host's scene with HOME in a temporary folder, and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Run
{
	/// <summary>Points HOME at a new temporary folder and starts the host's scene.</summary>
	public static string Start()
	{
		string home = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		Environment.SetEnvironmentVariable("HOME", home);
		RestoreStatics();
		Scene.Start();
		// Every run of a test plays the same: the engine's random numbers (and so the level seeds) are fixed.
		UnityEngine.Random.InitState(1);
		return home;
	}

	static List<KeyValuePair<FieldInfo, object>> sStatics;

	/// <summary>Each test is a fresh start of the game: the game's static fields get back the values
	/// they had before the first test (collections as new copies).</summary>
	static void RestoreStatics()
	{
		if (sStatics == null)
		{
			sStatics = typeof(QuestManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly)
				.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
		}
		foreach (var pair in sStatics)
		{
			object value = pair.Value;
			if (value is ICollection && !(value is Array)) value = Activator.CreateInstance(value.GetType(), value);
			pair.Key.SetValue(null, value);
		}
	}

	public static void Wait(float seconds) { Program.Run(seconds); }

	public static void Press(string button)
	{
		Input.SetButton(button, true);
		Engine.Frame();
		Input.SetButton(button, false);
		Engine.Frame();
	}

	/// <summary>Joins the pads through the title lobby and closes it.</summary>
	public static void JoinAndCloseTitle(params int[] pads)
	{
		Wait(1f);
		foreach (int pad in pads) { Press("A_" + pad); Wait(0.5f); Press("A_" + pad); Wait(0.5f); }
		Press("Start_" + pads[0]);
		Wait(4f);
	}
}
