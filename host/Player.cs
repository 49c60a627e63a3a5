// The player prefab (a root with the Rigidbody2D, a child "_root" with the Character and everything
// Character, CharacterMovement, Gun and the per-player UIs read) and the wardrobe's wearables.
using System.Collections.Generic;
using UnityEngine;

public static class PlayerPrefab
{
	/// <summary>Builds the player prefab under Scene.Prefabs (NetworkManager.playerPrefab).</summary>
	public static GameObject Build()
	{
		// Root: the body. Named so `show Character` finds the player; never flips.
		GameObject root = Scene.Prefab("Character", typeof(Rigidbody2D));
		root.GetComponent<Rigidbody2D>().gravityScale = 2f;

		// "_root": Frobject only offers itself to a collider of this name, and reads the IFrobbable
		// (the Character) on it. Its box is the solid body the floor holds and enemies hit.
		// Component order is Start order: Character first (others read it), Gun before UIVending
		// (whose E-Z gun, bought from the save's gunbucks, is the one kept).
		GameObject body = Scene.Make("_root", root.transform, typeof(Character), typeof(CharacterMovement), typeof(Gun),
			typeof(UIVending), typeof(UILootPreference), typeof(UIWardrobe), typeof(DamagableComponent), typeof(DamageFlash),
			typeof(QuestProgressionTracker), typeof(Animator), typeof(AudioSource), typeof(NetworkView), typeof(WearableSocket));
		Scene.Box(body, 0.8f, 1.8f);
		body.GetComponent<WearableSocket>().socket = WearableSocket.eClothingSocket.camo; // camo applies to the Character itself
		body.GetComponent<QuestProgressionTracker>().completedQuests = new List<string>();
		DamagableComponent damagable = body.GetComponent<DamagableComponent>();
		damagable.initialBaseHealth = 4f; // four health pips; a ghost may respawn at 1

		// The sprites; CamoflaugeComponent on those the camo recolours. FindChild paths
		// "newTorso/LegNear", "newTorso/ArmNear/gun"... are Character's ghost toggles.
		GameObject torso = Part("newTorso", body, 0f, 0.2f, 0.8f, 0.9f, true);
		// The gun at the body's centre height: level shots hit an enemy (1.2 high) on the same floor.
		GameObject armNear = Part("ArmNear", torso, 0.1f, -0.2f, 0.5f, 0.15f, true);
		GameObject gun = Part("gun", armNear, 0.45f, 0f, 0.5f, 0.2f, false); // bullets start here
		Part("muzzleFlash", gun, 0.35f, 0f, 0.3f, 0.3f, false); // Gun: gunSprite's first child
		Part("ArmFar", torso, -0.1f, -0.2f, 0.5f, 0.15f, true);
		Part("LegNear", torso, 0.15f, -0.75f, 0.25f, 0.6f, true);
		Part("LegFar", torso, -0.15f, -0.75f, 0.25f, 0.6f, true);
		Part("GhostBottom", torso, 0f, -0.75f, 0.8f, 0.6f, true).GetComponent<SpriteRenderer>().enabled = false;
		GameObject eye = Part("Eye", torso, 0.2f, 0.25f, 0.3f, 0.3f, false); // enemies make it look at them
		eye.AddComponent<LookAtComponent>();
		Part("PupilNear", eye, 0f, 0f, 0.08f, 0.08f, false);
		Part("PupilFar", eye, 0f, 0f, 0.08f, 0.08f, false);
		Socket("HeadSocket", torso, 0f, 0.55f, WearableSocket.eClothingSocket.head);
		Socket("EyeSocket", torso, 0.2f, 0.25f, WearableSocket.eClothingSocket.eyes);
		Socket("TorsoSocket", torso, 0f, 0f, WearableSocket.eClothingSocket.torso);
		Socket("BeltSocket", torso, 0f, -0.4f, WearableSocket.eClothingSocket.belt);

		// Direct children Character.Start looks up: "flag" (loot preference) and the TextMesh (gun stats).
		GameObject flag = Part("flag", body, -0.5f, 0.9f, 0.3f, 0.4f, false);
		Scene.Make("playerInfo", body.transform, typeof(TextMesh)).transform.localPosition = new Vector3(0f, -1.3f, 0f);

		// Feet and hands: a thin trigger under the body (standing, jumping) and one at the upper
		// front (ledge hang).
		GameObject feet = Scene.Make("GroundSensor", body.transform, typeof(OnGroundSensor));
		feet.transform.localPosition = new Vector3(0f, -0.9f, 0f);
		Scene.Box(feet, 0.6f, 0.1f, true);
		GameObject hands = Scene.Make("LedgeSensor", body.transform, typeof(OnGroundSensor));
		hands.transform.localPosition = new Vector3(0.5f, 0.7f, 0f);
		Scene.Box(hands, 0.2f, 0.2f, true);

		// Ghost reach: enemies a ghost's trigger haunts, and what it drains health from.
		GameObject haunt = Scene.Make("HauntZone", body.transform, typeof(TouchList));
		haunt.GetComponent<TouchList>().m_filter = "Enemy";
		haunt.AddComponent<CircleCollider2D>().radius = 1.5f;
		haunt.GetComponent<CircleCollider2D>().isTrigger = true;
		GameObject drain = Scene.Make("GhostDrain", body.transform, typeof(GhostDrain));
		drain.AddComponent<CircleCollider2D>().radius = 1f;
		drain.GetComponent<CircleCollider2D>().isTrigger = true;
		GameObject tendril = Scene.Prefab("DrainTendril");
		Scene.Sprite(tendril, 1f, 0.1f);
		drain.GetComponent<GhostDrain>().drainTendrilsPrefab = tendril;

		// "Reload needed/in progress" over the head; the warp effect of the return to base
		// (CharacterMovement.ReturnToBase needs one); the quest abandon spinner (Back held).
		GameObject notify = Part("Notification", body, 0f, 2.6f, 1f, 0.3f, false);
		InGameNotification notification = notify.AddComponent<InGameNotification>();
		notification.rampUpDuration = 0.25f;
		notification.reloadNeededSprite = Scene.Blank(1f, 0.3f);
		notification.reloadInProgressSprite = Scene.Blank(1f, 0.3f);
		GameObject warp = Part("Warp", body, 0f, 0f, 1.2f, 2f, false);
		warp.AddComponent<WarpInComponent>().warpDuration = 1f;
		GameObject abandoner = Scene.Make("QuestAbandoner", body.transform, typeof(QuestAbandoner), typeof(BoinkComponent));
		abandoner.transform.localPosition = new Vector3(0f, 3f, 0f);
		abandoner.GetComponent<BoinkComponent>().startBoinkedOut = true;
		GameObject spinner = Part("Spinner", abandoner, 0f, 0f, 0.5f, 0.5f, false);
		spinner.AddComponent<SimpleAnimator>().m_rotationRate = 360f;

		// Character: the ghost's haunt trigger and the corpse left at death.
		Character character = body.GetComponent<Character>();
		character.m_hauntCollider = haunt.GetComponent<TouchList>();
		character.m_deathForce = new Vector2(3f, 3f);
		character.m_corpsePrefab = CorpsePrefab();

		// CharacterMovement: walk, jump and slide (the slide material goes on the body's box).
		CharacterMovement movement = body.GetComponent<CharacterMovement>();
		movement.jumpForce = 700f;
		movement.walkAccelerationScalar = 0.2f;
		movement.maxWalkSpeed = 6f;
		movement.walkAnimScalar = 0.2f;
		movement.returnToBaseDelay = 1f;
		movement.onGroundSensor = feet.GetComponent<OnGroundSensor>();
		movement.ledgeHangSensor = hands.GetComponent<OnGroundSensor>();
		movement.slidePhysMat = new PhysicsMaterial2D("Slide");
		movement.slideCollider = body;

		// Animation event: the slide recovery clip (isSliding back to false) ends the slide.
		body.GetComponent<Animator>().AddEvent("isSliding", "EventSlideRecoveryComplete", 0.25f, false);

		// Gun: raycast range, tracer and hit effect, sounds. Stats are bought at Start.
		Gun g = body.GetComponent<Gun>();
		g.maxBulletRange = 20f;
		g.autoReloadDelay = 0.5f;
		g.gunSprite = gun;
		g.tracerPrefab = Effect("Tracer", 1f, 0.05f, 0.1f);
		g.bulletSpang = Effect("BulletSpang", 0.3f, 0.3f, 0.2f);
		g.gunshotInteriorNear = g.gunshotExteriorNear = Scene.Clip("gunshot_near", 0.3f);
		g.gunshotInteriorFar = g.gunshotExteriorFar = Scene.Clip("gunshot_far", 0.3f);
		g.dryFire = Scene.Clip("dry_fire", 0.1f);
		g.reloadBegin = Scene.Clip("reload_begin", 0.3f);
		g.reloadComplete = Scene.Clip("reload_complete", 0.3f);

		// UIVending needs its box prefab; DamageFlash leaves the flag and the warp their colours.
		UIVending vending = body.GetComponent<UIVending>();
		vending.UIBoxPrefab = VendingBox();
		vending.purchaseSound = Scene.Clip("purchase", 0.5f);
		body.GetComponent<DamageFlash>().recursiveFadeExceptions = new List<GameObject> { flag, warp };

		// Over the player, not flipping with it: health pips, bullet counter, frob hint,
		// offscreen indicator (which detaches itself and follows).
		GameObject monitor = Scene.Make("HealthMonitor", root.transform, typeof(HealthMonitor));
		monitor.transform.localPosition = new Vector3(0f, 1.3f, 0f);
		monitor.GetComponent<HealthMonitor>().observed = character;
		monitor.GetComponent<HealthMonitor>().indicatorPrefab = HealthPip();

		GameObject counter = Scene.Make("BulletCounter", root.transform, typeof(BulletCounter));
		counter.transform.localPosition = new Vector3(0f, 1.8f, 0f);
		BulletCounter bullets = counter.GetComponent<BulletCounter>();
		bullets.m_header = Part("BULLETS", counter, 0f, 0f, 0.8f, 0.25f, false).transform;
		bullets.m_digitPool = new List<Sprite>();
		for (int i = 0; i < 10; i++) bullets.m_digitPool.Add(Scene.Blank(0.2f, 0.25f));

		GameObject frob = Part("FrobIndicator", root, 0f, 2.2f, 0.4f, 0.4f, false);
		frob.AddComponent<FrobIndicator>();
		frob.AddComponent<BoinkComponent>().startBoinkedOut = true;

		// The name plate over the head, within its extents' corners (it detaches itself and follows).
		Scene.Extents(body.transform, "NamePlate", -1f, 4f, 1f, 3.2f).gameObject.AddComponent<NamePlate>();

		GameObject offscreen = Part("OffscreenIndicator", root, 0f, 0f, 0.6f, 0.6f, false);
		offscreen.AddComponent<EnhancedUIOnscreenIndicator>();
		GameObject countdown = Scene.Make("OffscreenCountdown", offscreen.transform, typeof(TextMesh), typeof(OffscreenCountdown));
		character.offscreenCountdown = countdown.GetComponent<OffscreenCountdown>();

		SetLayer(root.transform, LayerMask.NameToLayer("Allies")); // Killed/Respawn move "_root" to 12 and back to 8

		// Not part of the prefab: the scene's gunbuck total (the save's "gunbucks"), shown while a
		// level is played (QuestBuddyUI boinks it in and out).
		GameObject gunbucks = Scene.Make("GunbuckCounter", null, typeof(BoinkComponent), typeof(SimpleUiText), typeof(GunbuckCounterTextSource));
		gunbucks.GetComponent<SimpleUiText>().m_rect = new Rect(20, 20, 300, 40);
		return root;
	}

	/// <summary>Fills the wardrobe: one item per socket UIWardrobe offers, three camos, and the pickup.</summary>
	public static void BuildWearables(WardrobeManager wardrobe)
	{
		wardrobe.clothingList = new List<Wearable> {
			Wear("TopHat", WearableSocket.eClothingSocket.head, 0.5f, 0.4f),
			Wear("Shades", WearableSocket.eClothingSocket.eyes, 0.4f, 0.1f),
			Wear("Vest", WearableSocket.eClothingSocket.torso, 0.8f, 0.6f),
			Wear("Belt", WearableSocket.eClothingSocket.belt, 0.8f, 0.1f),
			Camo("Woodland", new Color(0.3f, 0.5f, 0.2f)),
			Camo("Desert", new Color(0.8f, 0.7f, 0.4f)),
			Camo("Arctic", new Color(0.9f, 0.95f, 1f)),
		};

		// A dropped wearable: falls and rests on the floor, frobbed through its trigger. Off the
		// Default layer so it blocks neither bullets nor enemy sight.
		GameObject pickup = Scene.Prefab("WardrobePickup", typeof(Rigidbody2D), typeof(WardrobePickup));
		pickup.GetComponent<Rigidbody2D>().mass = 3f; // a toss of a few units from the wardrobe's force
		Scene.Sprite(pickup, 0.5f, 0.5f);
		Scene.Box(pickup, 0.5f, 0.5f);
		Scene.Box(pickup, 1f, 1f, true);
		pickup.GetComponent<WardrobePickup>().isUnlocked = true;
		pickup.layer = LayerMask.NameToLayer("Ignore Raycast");
		wardrobe.m_pickupPrefab = pickup;
	}

	// ---- parts ----

	/// <summary>A sprite child at a local position, optionally recoloured by camo.</summary>
	static GameObject Part(string name, GameObject parent, float x, float y, float w, float h, bool camo)
	{
		GameObject g = Scene.Make(name, parent.transform);
		g.transform.localPosition = new Vector3(x, y, 0f);
		// Camo before the renderer: components are destroyed in order, and its OnDestroy reads the renderer.
		if (camo) g.AddComponent<CamoflaugeComponent>();
		Scene.Sprite(g, w, h);
		return g;
	}

	static void Socket(string name, GameObject parent, float x, float y, WearableSocket.eClothingSocket socket)
	{
		GameObject g = Scene.Make(name, parent.transform, typeof(WearableSocket));
		g.transform.localPosition = new Vector3(x, y, 0f);
		g.GetComponent<WearableSocket>().socket = socket;
	}

	static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t) SetLayer(child, layer);
	}

	/// <summary>A short-lived sprite that fades and destroys itself (tracer, bullet hit).</summary>
	static GameObject Effect(string name, float w, float h, float seconds)
	{
		GameObject g = Scene.Prefab(name, typeof(FadeAndDestroy));
		Scene.Sprite(g, w, h);
		g.GetComponent<FadeAndDestroy>().fadeDuration = seconds;
		return g;
	}

	/// <summary>The body left where a player died: launched (Corpse), falls to the floor and fades.
	/// Off the Default layer so it blocks neither bullets nor enemy sight.</summary>
	static GameObject CorpsePrefab()
	{
		GameObject g = Scene.Prefab("Corpse", typeof(Rigidbody2D), typeof(Corpse), typeof(FadeAndDestroy));
		Scene.Sprite(g, 0.8f, 0.5f);
		Scene.Box(g, 0.8f, 0.5f);
		g.GetComponent<FadeAndDestroy>().fadeDuration = 3f;
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		return g;
	}

	/// <summary>One health pip of the HealthMonitor: boinks out when lost, wears the camo.</summary>
	static GameObject HealthPip()
	{
		GameObject g = Scene.Prefab("HealthPip", typeof(BoinkComponent), typeof(CamoflaugeComponent));
		Scene.Sprite(g, 0.25f, 0.25f);
		return g;
	}

	/// <summary>A bordered UI box (AdjustableBoxBorder) of the vending screen.</summary>
	static GameObject VendingBox()
	{
		GameObject g = Scene.Prefab("VendingBox", typeof(MeshFilter), typeof(MeshRenderer), typeof(AdjustableBoxBorder), typeof(BoinkComponent));
		g.GetComponent<BoinkComponent>().startBoinkedOut = true;
		return g;
	}

	static Wearable Wear(string handle, WearableSocket.eClothingSocket socket, float w, float h)
	{
		GameObject g = Scene.Prefab(handle, typeof(Wearable));
		Scene.Sprite(g, w, h);
		Wearable wearable = g.GetComponent<Wearable>();
		wearable.handle = handle;
		wearable.socket = socket;
		return wearable;
	}

	static Wearable Camo(string handle, Color color)
	{
		WearableCamo camo = Scene.Prefab(handle, typeof(WearableCamo)).GetComponent<WearableCamo>();
		camo.handle = handle;
		camo.socket = WearableSocket.eClothingSocket.camo;
		camo.camoMat = new Material(Shader.Find("Sprites/Default"));
		camo.applyColor = true;
		camo.camoColor = color;
		return camo;
	}
}
