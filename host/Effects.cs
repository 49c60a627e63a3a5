// The scene's camera, music and effect parts: the split-screen player cameras, the chromatic
// aberration on the gameplay camera, the level music's loop cues, the starfield fade, the frame
// rate degradation, the helpful-mode hint and a cycling title glow.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	static partial void BuildEffects()
	{
		// Split screen: ToggleSplitscreen gives every camera that is not the main one a slot of its
		// table (two player cameras: the halves). They sit under the main camera, so they show its
		// view, and are enabled only while the screen is split.
		GameObject view = Root("GameplayCamera");
		for (int i = 1; i <= 2; i++)
		{
			GameObject player = Make("PlayerCamera" + i, view.transform);
			Camera c = player.AddComponent<Camera>();
			c.orthographicSize = view.GetComponent<Camera>().orthographicSize;
			c.enabled = false;
			player.AddComponent<TrackingCamera>().m_enableTracking = false;
		}
		view.AddComponent<SplitScreenReport>();

		// The warm-up ToggleInterDimensionalVoid starts when a level opens.
		GameObject quad = Make("AberrationQuad", view.transform, typeof(MeshRenderer));
		quad.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		view.AddComponent<ChromaticAberrationCamera>().m_ProjectionTarget = quad.GetComponent<MeshRenderer>();

		// Level music: the outro waits for the loop's next cue (the loop is 30 s).
		foreach (string set in System.Enum.GetNames(typeof(LevelChunk.eTileSet)))
			Cue(Root(set + "Music"));
		Cue(Root("ExploreMusic"));

		// The starfield fades out as the barrier opens and in as it closes.
		Root("starfield").AddComponent<ColorFadeChildren>();

		// Decorative sprites hidden while the frame rate is low.
		AdaptiveDegradationManager degradation = Make("AdaptiveDegradationManager").AddComponent<AdaptiveDegradationManager>();
		degradation.m_hysteresisFps = new Vector2(30f, 50f);
		Root("starfield").transform.Find("star").gameObject.AddComponent<DegradableAsset>();

		// Shown only in helpful mode.
		GameObject hint = Make("HelpfulModeHint", null, typeof(HelpfulModeComponent));
		hint.transform.position = new Vector3(0f, -3f, 0f);
		Sprite(hint, 3f, 1f);

		// The title's logo: its colour cycles, with colour-split copies.
		GameObject logo = Make("TitleLogo");
		logo.transform.position = new Vector3(0f, 5f, 0f);
		Sprite(logo, 6f, 2f);
		ColorCycler cycler = logo.AddComponent<ColorCycler>();
		cycler.fullCycleDuration = 3f;
		cycler.colorList = new List<Color> { Color.red, Color.green, Color.blue };
		logo.AddComponent<SoloChromaticAberrationComponent>().m_soloChromaticMaterial = new Material(Shader.Find("Sprites/Default"));
	}

	static void Cue(GameObject music)
	{
		if (music != null) music.GetComponent<CuedLoopAudio>().loopCueAsset = new TextAsset("0\n7.5\n15\n22.5\n") { name = music.name + "Cues" };
	}
}

/// <summary>Host: prints which cameras draw whenever the screen splits or merges (cameras draw
/// nothing here, so the log shows it).</summary>
public class SplitScreenReport : MonoBehaviour
{
	string m_last = "";

	void LateUpdate()
	{
		List<string> views = new List<string>();
		foreach (Camera c in GetComponentsInChildren<Camera>())
			if (c.enabled) views.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##}, {3:0.##}, {4:0.##})", c.name, c.rect.x, c.rect.y, c.rect.width, c.rect.height));
		string now = views.Count == 0 ? "none" : string.Join(", ", views);
		if (now == m_last) return;
		m_last = now;
		Debug.Log("camera views: " + now);
	}
}
