// The level's prefabs: a rule set for every LevelChunk.eTileSet value (in enum order) and the
// explore-mode one, their chunks and maze tiles with spawn placeholders, the enemies (regular,
// thrower, elite, flyer, wall crawler), loot, treasure, crates, gunmud, vending, elevator, trees,
// keys and locks, the word balloon and the credits; and the scene objects the levels find by name
// (barrierRight, the level music) or through the QuestManager (success banner).
// Geometry: chunk (x, y) spans 20 x 20 units from (20x, 20y) with its floor's top at 1.5 (plus the
// ascent of the chunks before it); the first chunk starts at x 0, right of barrierRight. Maze tiles
// span 10 x 10 from their cell's corner, their floor's top at 1.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LevelPrefabs
{
	const float kFloorTop = 1.5f;	// a chunk's floor top, 0.75 under the elevator's transit point
	const float kTileFloorTop = 1f;	// a maze tile's floor top

	// What the rest of the scene may use (vending for NetworkManager.m_vendingPrefab, the quest
	// override lists, the credits).
	public static GameObject Vending, Loot, Treasure, Crate, GunMudPatch, Walker, Thrower, Elite, Flyer, Crawler, Elevator, Credits;
	public static GameObject SuccessBanner;

	class SetInfo
	{
		public LevelChunk.eTileSet set;
		public string name;
		public Vector2 extents;
		public bool elevators, trees, interior, mud, slopes;
		public Color bg;
		public GameObject[] second;	// what each chunk's second regular spawn makes, by variant
	}

	public static void Build(LevelAssembler assembler)
	{
		int enemies = LayerMask.NameToLayer("Enemies"), flyers = LayerMask.NameToLayer("FlyingEnemies");
		int thrown = LayerMask.NameToLayer("DestructibleEnemyProjectiles");
		// A held rock sits on its thrower: enemies don't collide with thrown things.
		Physics2D.IgnoreLayerCollision(enemies, thrown);
		Physics2D.IgnoreLayerCollision(flyers, thrown);

		BuildPickups();
		BuildEnemies();
		Elevator = ElevatorPrefab();
		sTree = Tree();

		// Rule sets, indexed by the tile set's enum value.
		Color green = new Color(0.45f, 0.7f, 0.5f), grey = new Color(0.5f, 0.5f, 0.55f), sand = new Color(0.9f, 0.8f, 0.55f), dark = new Color(0.1f, 0.08f, 0.12f);
		assembler.ruleSetPrefabs = new List<GameObject>();
		foreach (LevelChunk.eTileSet set in Enum.GetValues(typeof(LevelChunk.eTileSet)))
		{
			SetInfo s = new SetInfo { set = set, name = set.ToString(), extents = new Vector2(4, 2), elevators = true, bg = grey, second = new[] { Walker, Thrower } };
			switch (set)
			{
				case LevelChunk.eTileSet.Forest: s.extents = new Vector2(4, 3); s.trees = true; s.mud = true; s.bg = green; s.second = new[] { Flyer, Walker }; break;
				case LevelChunk.eTileSet.Desert: s.extents = new Vector2(5, 0); s.elevators = false; s.slopes = true; s.bg = sand; s.second = new[] { Thrower, Crawler }; break;
				case LevelChunk.eTileSet.Cave: s.interior = true; s.mud = true; s.bg = dark; s.second = new[] { Crawler, Flyer }; break;
				case LevelChunk.eTileSet.DirectorOffice: s.extents = new Vector2(2, 0); s.elevators = false; s.interior = true; break;
				case LevelChunk.eTileSet.CaveMaze: s.extents = new Vector2(6, 5); s.interior = true; s.bg = dark; break;
				case LevelChunk.eTileSet.BigCaveMaze: s.extents = new Vector2(10, 8); s.interior = true; s.bg = dark; break;
			}
			bool maze = set == LevelChunk.eTileSet.CaveMaze || set == LevelChunk.eTileSet.BigCaveMaze;
			assembler.ruleSetPrefabs.Add(maze ? MazeRuleSet(s, s.name + "RuleSet", false) : ChunkRuleSet(s));
		}
		assembler.exploreModePrefab = MazeRuleSet(new SetInfo { name = "Explore", extents = new Vector2(12, 8), interior = true, bg = dark }, "AdventureModeOrigin", true);
		assembler.wordBalloonPrefab = WordBalloonPrefab();
		// The loading chatter's conversations ship with the resources (src/Resources/conversations).
		assembler.convoFilePath = System.IO.Path.Combine(Resources.Root, "conversations");
		Credits = CreditsPrefab();

		// The level music each rule set finds by its bgmTitle.
		foreach (string set in Enum.GetNames(typeof(LevelChunk.eTileSet))) Music(set + "Music");
		Music("ExploreMusic");

		// The gate at the level's left edge: NetworkManager.ToggleBarriers sets its animator's
		// "open"; the open clip shrinks it away (BoinkOut), the close one grows it back. Drawn only.
		GameObject barrier = Scene.Make("barrierRight", null, typeof(Animator), typeof(BoinkComponent));
		barrier.transform.position = new Vector3(-0.5f, 6f, 0f);
		Scene.Sprite(barrier, 1f, 10f);
		barrier.GetComponent<Animator>().AddEvent("open", "BoinkOut", 0f, true);
		barrier.GetComponent<Animator>().AddEvent("open", "BoinkIn", 0f, false);

		// The success banner pops in over the view when a quest is done; its gobo cycles its colour
		// through the celebration.
		SuccessBanner = Scene.Make("SuccessBanner", null, typeof(BoinkComponent), typeof(GoboComponent));
		SuccessBanner.GetComponent<BoinkComponent>().startBoinkedOut = true;
		GoboComponent gobo = SuccessBanner.GetComponent<GoboComponent>();
		gobo.loadingMask = Scene.Sprite(SuccessBanner, 8f, 2f).sprite;
		gobo.cycleDuration = 0.5f;
		gobo.fadedOutColor = new Color(1f, 0.8f, 0.2f);
		gobo.fadedInColor = Color.white;
		GameObject view = Scene.Root("GameplayCamera");
		if (view != null) SuccessBanner.transform.SetParent(view.transform, false);
		SuccessBanner.transform.localPosition = new Vector3(0f, 4f, 10f);

		// The quest manager's credits and banner; the quests that name their treasure or crate
		// (QuestBuddyUI reads the first one's display name) get these.
		GameObject questRoot = Scene.Root("QuestManager");
		if (questRoot != null)
		{
			QuestManager quests = questRoot.GetComponent<QuestManager>();
			// QUEST=name in the environment starts the campaign at that quest (e.g. q_final, the maze).
			string start = Environment.GetEnvironmentVariable("QUEST");
			if (start != null) quests.initialQuest = questRoot.transform.Find(start).GetComponent<Quest>();
			quests.m_creditsPrefab = Credits;
			quests.successBanner = SuccessBanner;
			foreach (Quest q in questRoot.GetComponentsInChildren<Quest>(true))
			{
				if (q.ridiculousTreasureOverridePrefabs != null && q.ridiculousTreasureOverridePrefabs.Count == 0) q.ridiculousTreasureOverridePrefabs.Add(Treasure);
				if (q.destructibleOverridePrefabs != null && q.destructibleOverridePrefabs.Count == 0) q.destructibleOverridePrefabs.Add(Crate);
			}
		}
		else Debug.LogWarning("LevelPrefabs: no QuestManager yet, credits and banner not set");

		GameObject managerObject = Scene.Root("NetworkManager");
		if (managerObject != null) managerObject.GetComponent<NetworkManager>().m_vendingPrefab = Vending;
		else Debug.LogWarning("LevelPrefabs: no NetworkManager yet, set m_vendingPrefab = LevelPrefabs.Vending");

		// The debug seed of the inspector: SEED=n in the environment gives every level that seed.
		string seed = Environment.GetEnvironmentVariable("SEED");
		if (seed != null && managerObject != null)
		{
			NetworkManager manager = managerObject.GetComponent<NetworkManager>();
			manager.DEBUG_seedOverrideActive = true;
			manager.DEBUG_seedOverride = int.Parse(seed);
		}
	}

	// ---- pickups and props ----

	static void BuildPickups()
	{
		// Loot: thrown by a pinata at a twentieth of its size, lands on floors, collected through
		// its trigger. Off the Default layer so it blocks neither bullets nor enemy sight.
		Loot = Scene.Prefab("Loot", typeof(Rigidbody2D), typeof(global::Loot));
		Loot.GetComponent<Rigidbody2D>().mass = 5f; // the pinata's force throws it a couple of units
		Scene.Sprite(Loot, 4f, 4f);
		Scene.Box(Loot, 4f, 4f);
		Scene.Box(Loot, 6f, 6f, true);
		Loot.GetComponent<global::Loot>().pickupSound = Scene.Clip("loot_pickup", 0.3f);
		Loot.layer = LayerMask.NameToLayer("Ignore Raycast");

		// Quest treasure: sends FoundRiduclousTreasure when a player touches it, then pops away.
		Treasure = Scene.Prefab("Treasure", typeof(QuestEventSender), typeof(BoinkComponent));
		QuestEventSender sender = Treasure.GetComponent<QuestEventSender>();
		sender.isUnlocked = true;
		sender.sendCondition = QuestEventSender.eSendCondition.PlayerTouched;
		sender.eventToSend = QuestManager.eQuestEvent.FoundRiduclousTreasure;
		sender.warpOutWhenTriggered = true;
		sender.m_displayName = Campaign.Loc("name_treasure");
		Scene.Sprite(Treasure, 1f, 1f);
		Scene.Box(Treasure, 1f, 1f, true);
		Treasure.layer = LayerMask.NameToLayer("Ignore Raycast");

		// Crate: one shot breaks it (SmashedDestructible). A trigger, so players walk through it.
		Crate = Scene.Prefab("Crate", typeof(DamagableComponent), typeof(DestructibleComponent));
		Crate.GetComponent<DamagableComponent>().initialBaseHealth = 1f;
		Crate.GetComponent<DestructibleComponent>().m_displayName = Campaign.Loc("name_crate");
		Crate.GetComponent<DestructibleComponent>().destructedSprite = Scene.Blank(1f, 0.3f);
		Scene.Sprite(Crate, 1f, 1f);
		Scene.Box(Crate, 1f, 1f, true);
		Crate.layer = LayerMask.NameToLayer("Destructibles");

		// Gunmud: a patch on the floor that slows whoever wades in.
		GunMudPatch = Scene.Prefab("GunMud", typeof(GunMud));
		GunMudPatch.GetComponent<GunMud>().bogDownFactor = 0.5f;
		Scene.Sprite(GunMudPatch, 4f, 0.6f);
		Scene.Box(GunMudPatch, 4f, 0.6f, true);
		GunMudPatch.layer = LayerMask.NameToLayer("Ignore Raycast");

		// The level's vending machine (NetworkManager.m_vendingPrefab), unlocked from the start.
		Vending = Scene.Prefab("VendingMachine", typeof(FrobVendor));
		Vending.GetComponent<FrobVendor>().isUnlocked = true;
		Scene.Sprite(Vending, 1.5f, 2.5f);
		Scene.Box(Vending, 1.5f, 2.5f, true);
		Vending.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	// ---- enemies ----

	static void BuildEnemies()
	{
		// A thrown rock: hurts what it first hits, then lies harmless.
		GameObject rock = Scene.Prefab("Rock", typeof(Rigidbody2D), typeof(Projectile));
		rock.AddComponent<CircleCollider2D>().radius = 0.2f;
		Scene.Sprite(rock, 0.4f, 0.4f);
		Projectile p = rock.GetComponent<Projectile>();
		p.damageOnContact = 1f;
		p.deWeaponizeOnFirstContact = true;
		p.harmlessLayer = LayerMask.NameToLayer("Ignore Raycast");
		rock.layer = LayerMask.NameToLayer("DestructibleEnemyProjectiles");

		Walker = EnemyPrefab("Enemy", typeof(Enemy), "Enemies", 2f, 1);
		Melee(Walker, 1f);

		Thrower = EnemyPrefab("EnemyThrower", typeof(Enemy), "Enemies", 2f, 1);
		Enemy thrower = Thrower.GetComponent<Enemy>();
		thrower.attackRange = 6f;
		thrower.projectileThrowVelocity = 7f;
		GameObject hand = Scene.Make("ProjectileOrigin", Thrower.transform, typeof(PrefabInstansiator));
		hand.transform.localPosition = new Vector3(0.3f, 0.9f, 0f);
		hand.GetComponent<PrefabInstansiator>().prefab = rock;
		thrower.projectileOrigin = hand;
		// The throw clip: the rock appears in the hand, then leaves it.
		Thrower.GetComponent<Animator>().AddEvent("attackTriggered", "EventSpawnThrownProjectile", 0.1f);
		Thrower.GetComponent<Animator>().AddEvent("attackTriggered", "EventThrowProjectile", 0.5f);

		// The elite: twice the size (Enemy.Start) and shielded; the shield breaks in a puff.
		Elite = EnemyPrefab("EliteEnemy", typeof(Enemy), "Enemies", 6f, 2);
		Melee(Elite, 2f);
		Enemy elite = Elite.GetComponent<Enemy>();
		elite.isElite = true;
		elite.shieldMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Shield" };
		elite.shieldBreakEffect = Scene.Prefab("ShieldBreak", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

		// The flyer hovers (no gravity) and only chases in its "fly" state, where it starts.
		Flyer = EnemyPrefab("EnemyFlyer", typeof(EnemyFlyer), "FlyingEnemies", 2f, 1);
		Flyer.GetComponent<Rigidbody2D>().gravityScale = 0f;
		Flyer.GetComponent<Enemy>().maxFlightVelocity = 2.5f;
		Flyer.GetComponent<Animator>().Play("fly");
		Melee(Flyer, 1f);

		// The wall crawler walks along surfaces (no gravity), hurting what it touches; its probes
		// start at its pivot, 0.05 over the surface, and reach 0.05 ahead, so its box is that thin
		// and reaches 0.05 below the pivot. It fades out when killed.
		Crawler = EnemyPrefab("WallCrawler", typeof(WallCrawlerEnemy), "Enemies", 2f, 1, 0.08f, 0.275f);
		Crawler.GetComponent<Rigidbody2D>().gravityScale = 0f;
		Crawler.AddComponent<ColorFadeChildren>();
		WallCrawlerEnemy crawler = Crawler.GetComponent<WallCrawlerEnemy>();
		crawler.maxVelocity = 1.5f;
		crawler.accelerationScalar = 1f;
		crawler.m_turnTime = 0.5f;
		DamageTrigger spikes = Melee(Crawler, 1f);
		spikes.isContinuousDamageSource = true;
		spikes.transform.localPosition = new Vector3(0f, 0.3f, 0f);
	}

	/// <summary>An enemy body: physics, animator, health, damage flash, loot pinata and its brain.</summary>
	static GameObject EnemyPrefab(string name, Type brain, string layer, float health, int lootCount, float width = 0.9f, float feet = 0f)
	{
		GameObject g = Scene.Prefab(name, typeof(Rigidbody2D), typeof(Animator), typeof(DamagableComponent), typeof(DamageFlash), typeof(LootPinataComponent), brain);
		Scene.Sprite(g, 0.9f, 1.2f);
		Scene.Box(g, width, 1.2f - 2f * feet).offset = new Vector2(0f, feet);
		g.layer = LayerMask.NameToLayer(layer);
		DamagableComponent d = g.GetComponent<DamagableComponent>();
		d.initialBaseHealth = health;
		d.challengeLevelScalar = 0.5f;
		d.lootCount = lootCount;
		g.GetComponent<LootPinataComponent>().lootPrefab = Loot;
		g.GetComponent<DamageFlash>().recursiveFadeExceptions = new List<GameObject>();
		Enemy e = g.GetComponent<Enemy>();
		e.timeBetweenThoughts = 0.3f;
		e.maxVelocity = 2.5f;
		e.attackRange = 1.2f;
		e.accelerationScalar = 0.1f;
		e.wanderDuration = 2f;
		e.detectionRadius = 7f;
		e.detectionFrontBias = 0.3f;
		// The death clip ends by removing the body (the crawler fades out instead).
		if (brain != typeof(WallCrawlerEnemy)) g.GetComponent<Animator>().AddEvent("deathTriggered", "EventCleanupDeath", 1f);
		return g;
	}

	/// <summary>The melee hitbox in front; the attack clip strikes with it (EventEnableMeleeHitbox).</summary>
	static DamageTrigger Melee(GameObject enemy, float damage)
	{
		GameObject hit = Scene.Make("MeleeHitbox", enemy.transform, typeof(DamageTrigger));
		hit.transform.localPosition = new Vector3(0.6f, 0f, 0f);
		hit.layer = enemy.layer;
		Scene.Box(hit, 0.8f, 1f, true);
		DamageTrigger t = hit.GetComponent<DamageTrigger>();
		t.damageAmount = damage;
		t.touchers = new List<DamagableComponent>();
		Enemy e = enemy.GetComponent<Enemy>();
		e.isMelee = true;
		e.meleeDamageTrigger = t;
		enemy.GetComponent<Animator>().AddEvent("attackTriggered", "EventEnableMeleeHitbox", 0.3f);
		return t;
	}

	// ---- elevator, trees, music, balloon, credits ----

	static GameObject ElevatorPrefab()
	{
		// One end of a shaft: a trigger players stand in; the door clip opens (EventDoorsOpened,
		// which holds the clip while passengers board) and closes (EventDoorsClosed).
		GameObject g = Scene.Prefab("Elevator", typeof(Animator), typeof(global::Elevator));
		Scene.Sprite(g, 2f, 4f);
		Scene.Box(g, 2f, 4f, true);
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		global::Elevator e = g.GetComponent<global::Elevator>();
		e.lightColorWhenAvailable = Color.green;
		e.lightColorWhenInUse = Color.red;
		e.PassengerBoardingDuration = 2f;
		e.TransitDuration = 2f;
		e.m_passengerMaterial = new Material(Shader.Find("Sprites/Default")) { name = "ElevatorPassenger" };
		Animator a = g.GetComponent<Animator>();
		a.AddStateEvent("OpenElevatorDoors", "EventDoorsOpened", 0.5f);
		a.AddStateEvent("OpenElevatorDoors", "EventDoorsClosed", 1f);
		GameObject light = Scene.Make("elevatorLight", g.transform);
		light.transform.localPosition = new Vector3(0f, 2.3f, 0f);
		Scene.Sprite(light, 0.3f, 0.3f);
		return g;
	}

	static GameObject Tree()
	{
		GameObject g = Scene.Prefab("Tree");
		Scene.Sprite(g, 1.5f, 4f);
		return g;
	}

	static GameObject SwayingTree()
	{
		// The rule set sets the phase and speed of its sway animation.
		GameObject g = Scene.Prefab("SwayingTree", typeof(Animation));
		g.GetComponent<Animation>().AddClip(new AnimationClip(), "sway");
		Scene.Sprite(g, 2f, 5f);
		return g;
	}

	static void Music(string name)
	{
		GameObject g = Scene.Make(name, null, typeof(AudioSource), typeof(CuedLoopAudio));
		CuedLoopAudio music = g.GetComponent<CuedLoopAudio>();
		music.intro = Scene.Clip(name + "_intro", 4f);
		music.loop = Scene.Clip(name + "_loop", 30f);
		music.outro = Scene.Clip(name + "_outro", 3f);
	}

	static GameObject WordBalloonPrefab()
	{
		// A box with a tail: the tail's base points sit in tailAnchorBounds, its tip (the lowest
		// point) in tailTipBounds; the tip follows the speaker.
		GameObject g = Scene.Prefab("WordBalloon", typeof(MeshFilter), typeof(MeshRenderer), typeof(FadeAndDestroy), typeof(WordBalloon));
		Mesh mesh = new Mesh { name = "Balloon" };
		mesh.vertices = new[] {
			new Vector3(-1f, 0f, 0f), new Vector3(-0.2f, 0f, 0f), new Vector3(0.2f, 0f, 0f), new Vector3(1f, 0f, 0f),
			new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(0f, -0.8f, 0f) };
		mesh.triangles = new[] { 0, 3, 4, 0, 4, 5, 1, 6, 2 };
		g.GetComponent<MeshFilter>().sharedMesh = mesh;
		WordBalloon b = g.GetComponent<WordBalloon>();
		b.tailAnchorBounds = new Rect(-0.3f, -0.05f, 0.6f, 0.1f);
		b.tailTipBounds = new Rect(-0.1f, -0.9f, 0.2f, 0.2f);
		b.textBounds = new Rect(-1f, 0f, 2f, 1f);
		b.speakerOffset = new Vector2(0f, 1.2f);
		return g;
	}

	static GameObject CreditsPrefab()
	{
		// The credits roll; QuestManager.ShowCredits triggers its animator.
		GameObject g = Scene.Prefab("Credits", typeof(Animator));
		GameObject text = Scene.Make("CreditsText", g.transform, typeof(TextMesh));
		text.GetComponent<TextMesh>().text = "Thanks for playing";
		return g;
	}

	// ---- chunk rule sets ----

	static GameObject ChunkRuleSet(SetInfo s)
	{
		GameObject g = Scene.Prefab(s.name + "RuleSet", typeof(LevelAssemblerRuleSet));
		LevelAssemblerRuleSet r = g.GetComponent<LevelAssemblerRuleSet>();
		r.levelExtents = s.extents;
		r.isInteriorLevel = s.interior;
		r.bgColor = s.bg;
		r.bgmTitle = s.name + "Music";
		r.m_adventureModeEnemies = new List<GameObject>();
		if (s.elevators) r.elevatorPrefab = Elevator;
		if (s.trees)
		{
			r.swayingTreePrefab = SwayingTree();
			r.averageTreesPerTile = 3f;
			r.varianceFromAverageTreeDensity = 0.5f;
		}

		// The bottom-left chunk is open at the bottom, where players come in from home.
		List<GameObject> entry = new List<GameObject> { Chunk(s, "EntryLeft", 0, 0f) };
		List<GameObject> left = new List<GameObject> { Chunk(s, "Left", 0, 0f), Chunk(s, "Left", 1, 0f) };
		List<GameObject> fill = new List<GameObject> { Chunk(s, "Fill", 0, 0f), Chunk(s, "Fill", 1, 0f) };
		if (s.slopes)
		{
			// Dunes: the floor climbs or drops 2 units, and the next chunk sits that much higher
			// or lower (its TileAscentIndicator).
			fill.Add(Chunk(s, "DuneUp", 0, 2f));
			fill.Add(Chunk(s, "DuneDown", 1, -2f));
		}
		List<GameObject> right = new List<GameObject> { Chunk(s, "Right", 0, 0f), Chunk(s, "Right", 1, 0f) };

		r.BottomLeftTiles = entry;
		r.MiddleLeftTiles = r.TopLeftTiles = left;
		r.BottomFillTiles = r.MiddleFillTiles = r.TopFillTiles = fill;
		r.BottomRightTiles = r.MiddleRightTiles = r.TopRightTiles = right;
		return g;
	}

	/// <summary>One 20 x 20 chunk: floor (in four steps when it climbs), walls on the level's
	/// edges, a platform, and the spawn placeholders the rule set resolves.</summary>
	static GameObject Chunk(SetInfo s, string kind, int variant, float ascent)
	{
		GameObject g = Scene.Prefab(s.name + "Chunk_" + kind + variant, typeof(LevelChunk));
		Transform t = g.transform;
		float size = LevelChunk.safeSize;
		LevelChunk chunk = g.GetComponent<LevelChunk>();
		chunk.tileSet = s.set;
		chunk.exits = new List<Vector2> { new Vector2(0f, kFloorTop), new Vector2(size, kFloorTop + ascent) };
		Scene.Make("Ascent", t, typeof(TileAscentIndicator)).GetComponent<TileAscentIndicator>().ascent = ascent;

		Func<float, float> floor = x => kFloorTop + ascent * Mathf.Floor(Mathf.Clamp(x, 0f, size - 0.01f) / 5f) / 4f;
		for (int i = 0; i < 4; i++)
		{
			float top = floor(i * 5f);
			Solid("Floor", t, 2.5f + i * 5f, (top - 1f) / 2f, 5f, top + 1f);
		}
		if (kind == "EntryLeft") Solid("WallLeft", t, 0.5f, 14f, 1f, 12f);
		if (kind == "Left") Solid("WallLeft", t, 0.5f, 10f, 1f, 20f);
		if (kind == "Right") Solid("WallRight", t, 19.5f, 10f, 1f, 20f);

		// A ledge to jump on (3 units up), with the treasure spot over it.
		float ledgeX = variant == 0 ? 7f : 11f;
		Solid("Ledge", t, ledgeX, floor(ledgeX) + 2.75f, 4f, 0.5f);

		// Spawn placeholders, direct children of the chunk (the pools only look there).
		GameObject second = s.second[variant % s.second.Length];
		float secondY = second == Flyer ? 6f : second == Crawler ? 0.05f : 1f;
		// No enemies in the entry chunk: players drop in there.
		if (kind != "EntryLeft")
		{
			Spawn("RegularSpawnA", t, 4f, floor(4f) + 1f, VariableContent.eContentCategory.NonEliteEnemySpawn, Walker, 0.5f);
			Spawn("RegularSpawnB", t, 16f, floor(16f) + secondY, VariableContent.eContentCategory.NonEliteEnemySpawn, second, 0.5f);
			Spawn("EliteSpawn", t, 10f, floor(10f) + 2f, VariableContent.eContentCategory.EliteEnemySpawn, Elite, 0.1f);
		}
		Spawn("TreasureSpawn", t, ledgeX, floor(ledgeX) + 4f, VariableContent.eContentCategory.RidiculousTreasure, Treasure, 0.2f);
		Spawn("CrateSpawn", t, 12.5f, floor(12.5f) + 0.5f, VariableContent.eContentCategory.Destructible, Crate, 0.5f);
		if (s.mud) Spawn("MudSpawn", t, 8f, floor(8f) + 0.2f, VariableContent.eContentCategory.Normal, GunMudPatch, 0.3f);

		if (s.trees)
		{
			// A line of trees behind the floor.
			GameObject line = Scene.Make("TreeLine", t, typeof(TreeLine));
			line.transform.localPosition = new Vector3(10f, kFloorTop + 2f, 2f);
			TreeLine trees = line.GetComponent<TreeLine>();
			trees.m_tree = sTree;
			trees.m_size = size;
			trees.m_treesPerUnit = 0.1f;
			trees.m_atmosphereTint = new Color(0.6f, 0.7f, 0.8f);
		}
		return g;
	}

	static GameObject sTree;	// what the tree lines plant

	/// <summary>A static box of the ground (Default layer: it blocks bullets and enemy sight).</summary>
	static GameObject Solid(string name, Transform parent, float x, float y, float w, float h, string material = null)
	{
		GameObject g = Scene.Make(name, parent);
		g.transform.localPosition = new Vector3(x, y, 0f);
		Scene.Box(g, w, h);
		SpriteRenderer r = Scene.Sprite(g, w, h);
		if (material != null) r.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = material };
		return g;
	}

	/// <summary>A spawn placeholder: VariableContent says what it is, PrefabInstansiator makes it.</summary>
	static GameObject Spawn(string name, Transform parent, float x, float y, VariableContent.eContentCategory category, GameObject prefab, float odds)
	{
		GameObject g = Scene.Make(name, parent, typeof(VariableContent), typeof(PrefabInstansiator));
		g.transform.localPosition = new Vector3(x, y, 0f);
		VariableContent content = g.GetComponent<VariableContent>();
		content.contentCategory = category;
		content.oddsOfAppearing = odds;
		g.GetComponent<PrefabInstansiator>().prefab = prefab;
		return g;
	}

	// ---- maze rule sets ----

	static GameObject MazeRuleSet(SetInfo s, string name, bool adventure)
	{
		GameObject g = Scene.Prefab(name, typeof(LevelAssemblerRuleSetMaze));
		LevelAssemblerRuleSetMaze r = g.GetComponent<LevelAssemblerRuleSetMaze>();
		r.levelExtents = s.extents;
		r.isInteriorLevel = s.interior;
		r.bgColor = s.bg;
		r.bgmTitle = s.name + "Music";
		r.m_adventureModeEnemies = new List<GameObject> { Walker, Flyer };
		r.keyPrefabs = new List<GameObject>();
		r.lockPrefabs = new List<GameObject>();

		// Every combination of exits, so a tile always fits what a cell needs; the entry tile
		// (top row, middle) opens left, right and down.
		MazeTile.eExitDirection[] all = { MazeTile.eExitDirection.Up, MazeTile.eExitDirection.Left, MazeTile.eExitDirection.Down, MazeTile.eExitDirection.Right };
		r.tiles = new List<GameObject>();
		for (int mask = 1; mask < 16; mask++)
		{
			List<MazeTile.eExitDirection> exits = new List<MazeTile.eExitDirection>();
			for (int i = 0; i < 4; i++) if ((mask & (1 << i)) != 0) exits.Add(all[i]);
			r.tiles.Add(MazeTilePrefab(s.name + "Tile_", exits, false));
		}
		r.initialTile = MazeTilePrefab(s.name + "Tile_Entry", new List<MazeTile.eExitDirection> { MazeTile.eExitDirection.Left, MazeTile.eExitDirection.Right, MazeTile.eExitDirection.Down }, adventure);

		if (adventure)
		{
			// Adventure mode: a wing grows from a copy of the entry tile (its WingRoot); the
			// Quartet marks each wing's root and the path tile it hangs from; a wing's far tile
			// holds the next key, caged by the lock that the previous key opens.
			Quartet quartet = g.AddComponent<Quartet>();
			quartet.transitAnimResource = Scene.Prefab("WingTransit");
			Scene.Sprite(quartet.transitAnimResource, 1f, 2f);
			quartet.birthSite = Scene.Prefab("WingBirthSite");
			Scene.Sprite(quartet.birthSite, 1f, 0.3f);
			SelectivelyDestructibleBlock.eTriggerType[] types = {
				SelectivelyDestructibleBlock.eTriggerType.Ice, SelectivelyDestructibleBlock.eTriggerType.Fire,
				SelectivelyDestructibleBlock.eTriggerType.Electricity, SelectivelyDestructibleBlock.eTriggerType.Poison };
			foreach (SelectivelyDestructibleBlock.eTriggerType type in types)
			{
				r.keyPrefabs.Add(KeyPrefab(type));
				r.lockPrefabs.Add(LockPrefab(type));
			}
		}
		return g;
	}

	/// <summary>One 10 x 10 maze tile: floor (with a hole under a Down exit), a wall on each side
	/// without an exit, a ceiling without an Up exit, steps up to an Up exit, and spawn spots.</summary>
	static GameObject MazeTilePrefab(string name, List<MazeTile.eExitDirection> exits, bool wingRoot)
	{
		if (!name.EndsWith("Entry"))
			foreach (MazeTile.eExitDirection e in exits) name += e.ToString()[0];
		GameObject g = Scene.Prefab(name, typeof(MazeTile));
		Transform t = g.transform;
		g.GetComponent<MazeTile>().exits = exits;
		const string wall = "WorldSpaceCaveWallMat", ground = "WorldSpaceCaveFloorMat";
		bool up = exits.Contains(MazeTile.eExitDirection.Up), down = exits.Contains(MazeTile.eExitDirection.Down);

		if (down)
		{
			Solid("Floor", t, 1.75f, 0.5f, 3.5f, 1f, ground);
			Solid("Floor", t, 8.25f, 0.5f, 3.5f, 1f, ground);
		}
		else Solid("Floor", t, 5f, 0.5f, 10f, 1f, ground);
		if (!exits.Contains(MazeTile.eExitDirection.Left)) Solid("WallLeft", t, 0.25f, 5f, 0.5f, 10f, wall);
		if (!exits.Contains(MazeTile.eExitDirection.Right)) Solid("WallRight", t, 9.75f, 5f, 0.5f, 10f, wall);
		// The entry tile is open on top: the way in from above.
		if (!up && !name.EndsWith("Entry")) Solid("Ceiling", t, 5f, 9.75f, 10f, 0.5f, wall);
		else if (up)
		{
			// Zig-zag steps 2.3 units apart up to the hole in the floor above (3.5 to 6.5).
			Solid("Step", t, 2.25f, 3.05f, 2.5f, 0.5f, ground);
			Solid("Step", t, 7.75f, 5.35f, 2.5f, 0.5f, ground);
			Solid("Step", t, 2.15f, 7.65f, 2.3f, 0.5f, ground);
		}

		// No enemies in the entry tile (and the wing roots copied from it): players drop in there.
		if (!name.EndsWith("Entry"))
		{
			Spawn("RegularSpawnA", t, 2f, kTileFloorTop + 1f, VariableContent.eContentCategory.NonEliteEnemySpawn, Walker, 0.4f);
			Spawn("RegularSpawnB", t, 8f, kTileFloorTop + 3f, VariableContent.eContentCategory.NonEliteEnemySpawn, Flyer, 0.3f);
			Spawn("EliteSpawn", t, 8f, kTileFloorTop + 2f, VariableContent.eContentCategory.EliteEnemySpawn, Elite, 0.15f);
		}
		Spawn("TreasureSpawn", t, 5f, kTileFloorTop + 4f, VariableContent.eContentCategory.RidiculousTreasure, Treasure, 0.2f);

		if (wingRoot)
		{
			g.AddComponent<WingRoot>();
			g.AddComponent<WingCreation>();
			// The cap's south arm leads to the cell below.
			GameObject arm = Scene.Make("armSouth", t);
			arm.transform.localPosition = new Vector3(0f, -10f, 0f);
			g.AddComponent<WingCapComponent>().armSouth = arm;
		}
		return g;
	}

	static GameObject KeyPrefab(SelectivelyDestructibleBlock.eTriggerType type)
	{
		// Picked up by touch; the holder's shots open the lock of its type.
		GameObject g = Scene.Prefab("Key" + type, typeof(LockAndKeyData), typeof(BoinkComponent));
		g.GetComponent<LockAndKeyData>().correspondingLock = type;
		Scene.Sprite(g, 0.6f, 0.6f);
		Scene.Box(g, 0.6f, 0.6f, true);
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		return g;
	}

	static GameObject LockPrefab(SelectivelyDestructibleBlock.eTriggerType type)
	{
		// A solid cage round a key; shooting it pings it with the shooter's keys, and the right
		// one breaks it (a hint shows for the wrong ones).
		GameObject g = Scene.Prefab("Lock" + type, typeof(DamagableComponent), typeof(SelectivelyDestructibleBlock));
		g.GetComponent<DamagableComponent>().initialBaseHealth = 1f;
		Scene.Sprite(g, 2f, 2f);
		Scene.Box(g, 2f, 2f);
		SelectivelyDestructibleBlock block = g.GetComponent<SelectivelyDestructibleBlock>();
		block.m_triggerType = type;
		block.m_hint = Scene.Sprite(Scene.Make("Hint", g.transform), 1f, 1f);
		return g;
	}
}
