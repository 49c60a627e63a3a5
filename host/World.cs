// The scene's objects: every object the scripts find by name (GameObject.Find) or by type, with
// the components they read. Blank art; sizes and colliders are real.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	public static NetworkManager Manager;

	static void BuildWorld()
	{
		// Layer matrix (a project setting in Unity): players pass through each other.
		int allies = LayerMask.NameToLayer("Allies");
		Physics2D.IgnoreLayerCollision(allies, allies);

		// Title screen dressing the NetworkManager looks up by name.
		Make("TransitionStars", null, typeof(ParticleSystem));
		Sprite(Make("WhiteBg"), 30f, 20f);
		GameObject helpText = Make("helpText", null, typeof(BoinkComponent));
		Sprite(helpText, 4f, 1f);
		Make("Start", null, typeof(BoinkComponent));
		Sprite(Make("StaticBackground"), 30f, 20f).enabled = false;
		Sprite(Make("StaticMidground"), 30f, 20f).enabled = false;
		Make("fob");
		GameObject starfield = Make("starfield");
		Sprite(Make("star", starfield.transform), 0.2f, 0.2f);
		Sprite(Make("bg"), 30f, 20f).enabled = false;
		Make("WhooshMarks", null, typeof(ParticleSystem));
		Make("FogOfWar", null, typeof(SpriteRenderer));
		Sprite(Make("savefile"), 0.5f, 0.5f).enabled = false;

		// Music: AudioManager plays its states on the child "ContextMusic".
		GameObject audio = Make("AudioManager");
		Make("ContextMusic", audio.transform, typeof(AudioSource));
		AudioManager music = audio.AddComponent<AudioManager>();
		music.m_fanfare = Clip("fanfare", 3f);
		music.m_titleMusic = Clip("title", 30f);
		music.m_niceEndingMusic = Clip("niceEnding", 30f);
		music.m_meanEndingMusic = Clip("meanEnding", 30f);

		// Loading indicator and the wardrobe.
		GameObject loading = Make("LoadingIndicator");
		loading.AddComponent<BoinkComponent>().startBoinkedOut = true;
		loading.AddComponent<LoadingIndicator>();
		Sprite(loading, 1f, 1f);
		WardrobeManager wardrobe = Make("WardrobeManager").AddComponent<WardrobeManager>();
		PlayerPrefab.BuildWearables(wardrobe);

		// Cameras: the main tracking camera, which is also the gameplay camera.
		GameObject cameraObject = Make("GameplayCamera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 8f;
		// The teleport swirl's clip ends in the pop-in event.
		cameraObject.AddComponent<Animator>().AddEvent(TrackingCamera.kTeleportTriggerKey, "EventPopInTeleportTarget", 1f);
		TrackingCamera tracking = cameraObject.AddComponent<TrackingCamera>();
		tracking.m_isMainCamera = true;
		tracking.maxOffscreenTime = 5f;

		// The new-quest notification.
		Sprite(Make("QuestStatus", null, typeof(QuestStatus)), 2f, 1f).GetComponent<QuestStatus>().notificationDuration = 3f;

		// UI managers.
		WorldUIElementManager ui = Make("WorldUIElementManager").AddComponent<WorldUIElementManager>();
		ui.messageBoxPrefab = Prefab("MessageBox", typeof(AdjustableBoxBorder));

		// Title lobby: one menu star per pad, under the splash anchor the title closes with; made after
		// the wardrobe, which MenuStar.Awake reads.
		GameObject splashAnchor = Make("splashAnchor");
		for (int i = 1; i <= 5; i++)
		{
			GameObject star = Make("MenuStar" + i, splashAnchor.transform, typeof(BoinkComponent));
			star.transform.position = new Vector3(-8f + 4f * i, 2f, 0f);
			Make("ReadyText", star.transform, typeof(BoinkComponent));
			Sprite(Make("Camo", star.transform, typeof(CamoflaugeComponent)), 1f, 1f);
			star.AddComponent<MenuStar>().m_playerIndex = i;
		}

		// Story or explore mode, flipped with Back while nobody is registered.
		GameModeSelector modes = Make("GameModeSelector").AddComponent<GameModeSelector>();
		modes.m_storyModeIndicator = Sprite(Make("StoryMode", modes.transform, typeof(BoinkComponent)), 2f, 1f);
		modes.m_exploreModeIndicator = Sprite(Make("ExploreMode", modes.transform, typeof(BoinkComponent)), 2f, 1f);
		modes.m_exploreModeIndicator.enabled = false;

		// Crafting panels, one per pad, under the help shown while any of them is open.
		CraftingHelp help = Make("CraftingHelp").AddComponent<CraftingHelp>();
		help.m_helpRoot = Make("CraftingHelpText", help.transform);
		Sprite(help.m_helpRoot, 6f, 1f);
		for (int i = 1; i <= 5; i++)
		{
			GameObject panel = Make("CraftingPanel" + i, help.transform, typeof(BoinkComponent));
			UICrafting crafting = panel.AddComponent<UICrafting>();
			crafting.m_inputIndex = i;
			crafting.m_elements = new List<GameObject>();
			crafting.m_outerMaterial = new Material(Shader.Find("Sprites/Default"));
			Sprite(panel, 4f, 6f);
		}

		// The level: assembler, quest manager and the spawner on the home floor.
		// The home floor, left of the level's first chunk and level with its floor.
		GameObject floor = Make("HomeFloor");
		floor.transform.position = new Vector3(-11f, 1f, 0f);
		Box(floor, 22f, 1f);
		Sprite(floor, 22f, 1f);
		GameObject spawner = Make("Spawner");
		spawner.transform.position = new Vector3(-11f, 3.5f, 0f);

		LevelAssembler assembler = Make("LevelAssembler").AddComponent<LevelAssembler>();
		GameObject questRoot = Make("QuestManager");
		QuestManager quests = questRoot.AddComponent<QuestManager>();
		Campaign.Build(quests);

		GameObject buddyObject = Make("QuestBuddy");
		buddyObject.AddComponent<BoinkComponent>().startBoinkedOut = true;
		QuestBuddyUI buddy = buddyObject.AddComponent<QuestBuddyUI>();
		buddy.m_textBox = new Rect(100, 100, 800, 400);
		buddy.m_advanceIcon = Make("AdvanceIcon", buddy.transform, typeof(BoinkComponent)).transform;
		buddy.m_optionPromptIcons = new List<Transform>();
		foreach (string button in new[] { "A", "B", "X", "Y" })
			buddy.m_optionPromptIcons.Add(Make("Option" + button, buddy.transform, typeof(BoinkComponent)).transform);

		// The session controller comes last, so the singletons set in Start exist before its Start.
		GameObject managerObject = Make("NetworkManager");
		managerObject.AddComponent<NetworkView>();
		UIGameStatus status = managerObject.AddComponent<UIGameStatus>();
		status.defaultSkin = new GUISkin();
		status.activeHeadingSkinName = "activeHeading";
		status.inactiveHeadingSkinName = "inactiveHeading";
		status.activeBodyTextSkinName = "activeBody";
		status.inactiveBodyTextSkinName = "inactiveBody";
		Manager = managerObject.AddComponent<NetworkManager>();
		Manager.spawner = spawner;
		Manager.remoteCharacterList = new List<Character>();
		Manager.playerPrefab = PlayerPrefab.Build();
		LevelPrefabs.Build(assembler);
		BuildArea();
	}

	/// <summary>Further scene parts, each written in a file of its own area.</summary>
	static void BuildArea()
	{
		BuildInteractions();
		BuildQuestOutcome();
		BuildEffects();
	}

	static partial void BuildInteractions();
	static partial void BuildQuestOutcome();
	static partial void BuildEffects();
}
