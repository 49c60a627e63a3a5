// Test helpers: a fresh start of the host's scene with HOME in a temporary folder, and input.
using System;
using System.IO;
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
		Scene.Start();
		return home;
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
