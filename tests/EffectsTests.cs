using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EffectsTests
{
	static List<Character> Players()
	{
		return NetworkManager.staticManager.localCharacterList.OrderBy(c => c.localPlayerIndex).ToList();
	}

	static Camera Cam(string name)
	{
		return GameObject.Find(name).GetComponent<Camera>();
	}

	// Job 16: the camera sits between the living players, leaving a ghost out; far apart, the
	// screen splits into the two player cameras after the hysteresis.
	[Fact]
	public void CameraFollowsLivingPlayersAndSplits()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1, 2);
		List<Character> p = Players();
		Run.Wait(0.1f);
		Vector3 centre = (p[0].transform.position + p[1].transform.position) / 2f;
		Assert.Equal(centre.x, TrackingCamera.mainCamera.transform.position.x, 2);

		p[1].GetComponent<DamagableComponent>().Damage(1000f, p[0].gameObject);
		p[1].rootRigidbody2D.position += new Vector2(6f, 0f);
		Run.Wait(0.1f);
		Assert.True(p[1].isGhost);
		Assert.InRange(TrackingCamera.mainCamera.transform.position.x - p[0].transform.position.x, -0.2f, 0.2f);

		p[1].rootRigidbody2D.position = p[0].rootRigidbody2D.position + new Vector2(0f, -20f);
		Run.Wait(0.2f);
		Assert.True(Cam("GameplayCamera").enabled);
		Run.Wait(0.5f);
		Assert.False(Cam("GameplayCamera").enabled);
		Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), Cam("PlayerCamera2").rect);
	}

	// Joined (gaps.md section 4): a player left off screen for maxOffscreenTime is brought back to
	// the camera's centre through the teleport pop; back on screen, the countdown halts.
	[Fact]
	public void OffscreenPlayerIsBroughtBack()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1, 2);
		List<Character> p = Players();
		p[1].rootRigidbody2D.gravityScale = 0f;
		p[1].rootRigidbody2D.position = p[0].rootRigidbody2D.position + new Vector2(-30f, 0f);
		Run.Wait(1f);
		Assert.InRange(p[1].offscreenTimeRemaining, 3.5f, 4.5f);
		Assert.Equal("4", p[1].offscreenCountdown.GetComponent<TextMesh>().text);
		Run.Wait(5.5f);
		Assert.True(TrackingCamera.mainCamera.isOnScreen(p[1].transform.position));
		Assert.Equal(Mathf.NegativeInfinity, p[1].offscreenTimeRemaining);
	}

	// Job 18: the title fanfare, then the title loop; silence for play; the level music's intro
	// and loop, its outro at the level's end; the nice ending at the credits (the final quest,
	// saved as the current one, leads there).
	[Fact]
	public void MusicStatesFromTitleToEnding()
	{
		Run.Start();
		Run.Wait(0.1f);
		SaveGame.sInstance.m_saveData["currentQuest"] = "q_final";
		SaveGame.DoSave();
		Application.LoadLevel(0);
		Run.Wait(0.5f);
		AudioSource music = GameObject.Find("ContextMusic").GetComponent<AudioSource>();
		AudioSource level = GameObject.Find("CaveMazeMusic").GetComponent<AudioSource>();
		Assert.Equal("fanfare", music.playingClip.name);
		Run.Wait(3f);
		Assert.Equal("title", music.playingClip.name);
		Run.JoinAndCloseTitle(1);
		Assert.Null(music.playingClip);

		List<string> heard = new List<string>();
		for (int i = 0; i < 30 && level.playingClip == null; i++) { Run.Wait(0.5f); if (GUI.LastPassTexts.Any(t => !string.IsNullOrEmpty(t))) Run.Press("A_1"); }
		for (int i = 0; i < 6; i++) { if (level.playingClip != null) heard.Add(level.playingClip.name); Run.Wait(0.5f); }
		for (int i = 0; i < 5; i++) QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.EnemyKilled);
		for (int i = 0; i < 20; i++) { Run.Wait(0.5f); if (level.playingClip != null) heard.Add(level.playingClip.name); }
		Assert.Equal(new[] { "CaveMazeMusic_intro", "CaveMazeMusic_loop", "CaveMazeMusic_outro" }, heard.Distinct());
		for (int i = 0; i < 20 && music.playingClip == null; i++) Run.Wait(1f);
		Assert.Equal("niceEnding", music.playingClip.name);
	}

	// Job 20: a boink that starts out is hidden from Awake, scales in past full size and settles;
	// its gobo, stopped once, still fades out to its dark colour; the starfield fades to clear as
	// the barrier opens; the chromatic aberration warms up and shuts down; degradation hides a
	// registered asset's sprites at a low frame rate.
	[Fact]
	public void EffectsStoreTheirResults()
	{
		Run.Start();
		BoinkComponent boink = GameObject.Find("SuccessBanner").GetComponent<BoinkComponent>();
		Run.Wait(0.1f);
		Assert.Equal(Vector3.zero, boink.transform.localScale);
		boink.BoinkIn();
		Run.Wait(0.05f);
		Assert.True(boink.transform.localScale.x > 1f);
		Run.Wait(0.6f);
		Assert.Equal(Vector3.one, boink.transform.localScale);

		GoboComponent gobo = boink.GetComponent<GoboComponent>();
		gobo.StartGobo(GoboComponent.eType.loading);
		gobo.StopGoboOnNextCycle();
		Run.Wait(1.2f);
		gobo.StartGobo(GoboComponent.eType.sceneFadeOut);
		Run.Wait(1f);
		Assert.Equal(gobo.fadedOutColor, gobo.GetComponent<Renderer>().material.color);

		SpriteRenderer star = GameObject.Find("star").GetComponent<SpriteRenderer>();
		NetworkManager.staticManager.ToggleBarriers(false);
		Run.Wait(1.2f);
		Assert.Equal(new Color(1f, 1f, 1f, 0f), star.color);

		ChromaticAberrationCamera aberration = TrackingCamera.mainCamera.GetComponent<ChromaticAberrationCamera>();
		NetworkManager.staticManager.ToggleInterDimensionalVoid(false);
		Run.Wait(2f);
		Assert.NotEqual(Vector2.zero, aberration.ChromaticAbberationRed);
		Run.Wait(2f);
		Assert.Equal(Vector2.zero, aberration.ChromaticAbberationRed);

		// Joined: a destroyed asset leaves the degradation lists (OnDestroy).
		AdaptiveDegradationManager degradation = Object.FindObjectOfType<AdaptiveDegradationManager>();
		Assert.Equal(1f, degradation.outDegradableAssets);
		Object.Destroy(star.gameObject);
		Run.Wait(0.1f);
		Assert.Equal(0f, degradation.outDegradableAssets);
	}

	// Mended TrackingCamera hysteresis: two short trips off screen, each under the hysteresis,
	// no longer add up to a split.
	[Fact]
	public void ShortTripsOffscreenDoNotSplit()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1, 2);
		List<Character> p = Players();
		p[1].rootRigidbody2D.gravityScale = 0f;
		Vector2 home = p[1].rootRigidbody2D.position;
		for (int i = 0; i < 2; i++)
		{
			p[1].rootRigidbody2D.position = p[0].rootRigidbody2D.position + new Vector2(0f, -20f);
			Run.Wait(0.3f);
			p[1].rootRigidbody2D.position = home;
			Run.Wait(0.3f);
		}
		Assert.True(Cam("GameplayCamera").enabled);
	}

	// Mended TrackingCamera padding and EnhancedUIOnscreenIndicator bounds: a player just past the
	// right edge counts as off screen, and its indicator is held at the screen edge. A box wholly
	// on screen, within its size of that edge, counts as on screen (its corners were once tested
	// a whole size out). The light map's patch for that player stays inside the texture.
	[Fact]
	public void PlayerPastRightEdgeIsOffscreenAndIndicated()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1, 2);
		List<Character> p = Players();
		p[1].rootRigidbody2D.gravityScale = 0f;
		p[1].rootRigidbody2D.position = p[0].rootRigidbody2D.position + new Vector2(29.4f, 0f);
		Run.Wait(0.3f);
		Assert.True(p[1].offscreenTimeRemaining > 0f);
		Camera main = Cam("GameplayCamera");
		float edge = main.ScreenToWorldPoint(new Vector3(Screen.width, 0f)).x;
		EnhancedUIOnscreenIndicator indicator = Object.FindObjectsOfType<EnhancedUIOnscreenIndicator>().OrderBy(i => i.transform.position.x).Last();
		Assert.InRange(indicator.transform.position.x, edge - 1f, edge);
		Assert.True(TrackingCamera.mainCamera.isOnScreen(new Bounds(new Vector3(edge - 0.75f, main.transform.position.y), Vector3.one)));

		LightingShaderComponent lighting = new GameObject("Lighting", typeof(SpriteRenderer), typeof(LightingShaderComponent)).GetComponent<LightingShaderComponent>();
		Run.Wait(0.1f);
		typeof(LightingShaderComponent).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lighting, null);
	}

	// Mended art helpers, each built alone: a warp-in after SetWarpedInRGB fades in (the warped-in
	// alpha is kept); the colour-split copies under a child show the child's sprite; LerpTo moves
	// on from the current view, not from the view at Start.
	[Fact]
	public void ArtHelpersBuiltAloneKeepTheirLooks()
	{
		Run.Start();
		GameObject warp = new GameObject("Warp", typeof(SpriteRenderer), typeof(WarpInComponent));
		WarpInComponent warper = warp.GetComponent<WarpInComponent>();
		warper.warpDuration = 1f;
		GameObject logo = new GameObject("Logo", typeof(SpriteRenderer));
		logo.GetComponent<SpriteRenderer>().sprite = Scene.Blank(6f, 2f);
		SpriteRenderer child = Scene.Sprite(new GameObject("Child"), 1f, 1f);
		child.transform.parent = logo.transform;
		logo.AddComponent<SoloChromaticAberrationComponent>().m_soloChromaticMaterial = new Material(Shader.Find("Sprites/Default"));
		CameraLerper lerper = new GameObject("Lerper", typeof(Camera), typeof(CameraLerper)).GetComponent<CameraLerper>();
		Camera target = new GameObject("Target", typeof(Camera)).GetComponent<Camera>();
		target.transform.position = new Vector3(20f, 0f, 0f);
		Run.Wait(0.1f);

		warper.SetWarpedInRGB(Color.red);
		warper.StartCoroutine(warper.BeginWarp());
		Run.Wait(0.5f);
		Assert.InRange(warp.GetComponent<Renderer>().material.color.a, 0.3f, 0.7f);

		Assert.Equal(3, child.transform.childCount);
		foreach (Transform copy in child.transform)
			Assert.Same(child.sprite, copy.GetComponent<SpriteRenderer>().sprite);

		lerper.transform.position = new Vector3(10f, 0f, 0f);
		lerper.LerpTo(target, 1f);
		Run.Wait(0.25f);
		Assert.InRange(lerper.transform.position.x, 10f, 20f);
	}
}
