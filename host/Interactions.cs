// The home area's machines: the vending machine, the loot flag pile and the wardrobe (locked, so
// hidden until their unlock quests), a wardrobe pickup, the director, and the crafting panels'
// elements.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	static partial void BuildInteractions()
	{
		// DEMO=1 in the environment: the scene's demo setting, whose own path unlocks every machine,
		// and each player wears its pad's camo (the wardrobe's three, in turn).
		if (System.Environment.GetEnvironmentVariable("DEMO") == "1")
		{
			Manager.isDemo = true;
			DemoAssignedPlayerColor colors = Manager.playerPrefab.transform.Find("_root").gameObject.AddComponent<DemoAssignedPlayerColor>();
			List<Wearable> clothes = Root("WardrobeManager").GetComponent<WardrobeManager>().clothingList;
			colors.defaultCamoMap = new List<WearableCamo>();
			for (int i = 0; i <= 5; i++) colors.defaultCamoMap.Add((WearableCamo)clothes[4 + i % 3]);
		}

		// The home floor spans x -22..0 with its top at y 1.5; players spawn around x -11.
		// A wall at the floor's left end, so nobody walks off it.
		GameObject wall = Make("HomeWallLeft");
		wall.transform.position = new Vector3(-22.5f, 6f, 0f);
		Box(wall, 1f, 10f);
		Sprite(wall, 1f, 10f);

		Machine("HomeVendingMachine", typeof(FrobVendor), -16f, 1.5f, 2.5f, 4f);
		GameObject flags = Machine("FlagPile", typeof(FrobLootPreference), -5f, 1.5f, 1f, 3f);
		// One tinted flag per loot type on the pile.
		foreach (Loot.eLootTypes type in System.Enum.GetValues(typeof(Loot.eLootTypes)))
		{
			GameObject flag = Make("Flag" + type, flags.transform, typeof(AutoTintFlagColor));
			flag.transform.localPosition = new Vector3(-0.6f + 0.25f * (int)type, 0.7f, 0f);
			Sprite(flag, 0.2f, 0.3f);
			flag.GetComponent<AutoTintFlagColor>().flag = type;
		}
		Machine("Wardrobe", typeof(FrobWardrobe), -20.5f, 1.5f, 2.5f, 2f);

		// A dropped camo on the floor: frobbing it wears it and drops the camo the player wore.
		GameObject pickup = Make("HomeWardrobePickup", null, typeof(Rigidbody2D), typeof(WardrobePickup));
		pickup.transform.position = new Vector3(-8f, 1.75f, 0f);
		pickup.GetComponent<Rigidbody2D>().mass = 3f;
		Sprite(pickup, 0.5f, 0.5f);
		Box(pickup, 0.5f, 0.5f);
		Box(pickup, 1f, 1f, true);
		pickup.layer = LayerMask.NameToLayer("Ignore Raycast");
		WardrobePickup camo = pickup.GetComponent<WardrobePickup>();
		camo.isUnlocked = true;
		camo.Init(Root("WardrobeManager").GetComponent<WardrobeManager>().clothingList[6]); // Arctic

		// The director, at the home floor's far end: shot down, he falls apart (his parts' bodies
		// drop) and the credits play the mean ending.
		GameObject director = Make("Director", null, typeof(DamagableComponent), typeof(DestructibleComponent), typeof(Animator), typeof(DirectorBud));
		director.transform.position = new Vector3(-18.5f, 2.5f, 0f);
		director.GetComponent<DamagableComponent>().initialBaseHealth = 1f;
		Box(director, 1f, 2f, true);
		director.layer = LayerMask.NameToLayer("Destructibles");
		for (int i = 0; i < 2; i++)
		{
			GameObject part = Make(i == 0 ? "DirectorHead" : "DirectorBody", director.transform, typeof(Rigidbody2D));
			part.transform.localPosition = new Vector3(0f, 0.7f - i, 0f);
			part.GetComponent<Rigidbody2D>().isKinematic = true;
			Sprite(part, 0.8f, 0.6f);
			Box(part, 0.8f, 0.6f);
			part.layer = LayerMask.NameToLayer("Ignore Raycast");
		}

		// Crafting panels: a gunbuck count row, then a label and a slider per gun property, in the
		// order of UICrafting's labels (armor piercing, burst, magazine, rate of fire, accuracy).
		GameObject slider = CraftingSlider();
		for (int i = 1; i <= 5; i++)
		{
			UICrafting crafting = Root("CraftingHelp").transform.Find("CraftingPanel" + i).GetComponent<UICrafting>();
			crafting.m_extents = new Rect((i - 1) * 256 + 8, 120, 240, 480);
			crafting.m_elements = new List<GameObject> { null, null, null, slider, null, slider, null, slider, null, slider, null, slider };
			crafting.m_currency = Campaign.Loc("currency");
			crafting.m_armorPiercing = Campaign.Loc("stat_armorPiercing");
			crafting.m_burst = Campaign.Loc("stat_burst");
			crafting.m_magazineSize = Campaign.Loc("stat_magazineSize");
			crafting.m_rateOfFire = Campaign.Loc("stat_rateOfFire");
			crafting.m_accuracy = Campaign.Loc("stat_accuracy");
		}
	}

	/// <summary>A locked machine standing on the home floor: sprite, a frob trigger reach wide, and
	/// the warp child its unlock plays (Frobject.ShowAndEnable).</summary>
	static GameObject Machine(string name, System.Type frobject, float x, float width, float height, float reach)
	{
		GameObject g = Make(name, null, frobject);
		g.transform.position = new Vector3(x, 1.5f + height / 2f, 0f);
		Sprite(g, width, height);
		Box(g, reach, height, true);
		g.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject warp = Make("Warp", g.transform, typeof(WarpInComponent));
		Sprite(warp, width + 0.5f, height + 0.5f);
		warp.GetComponent<WarpInComponent>().warpDuration = 1f;
		return g;
	}

	/// <summary>A crafting slider: end markers, the pin moving between them, and the highlight.</summary>
	static GameObject CraftingSlider()
	{
		GameObject g = Prefab("CraftingSlider", typeof(UICraftingSlider));
		Sprite(g, 2f, 0.1f);
		UICraftingSlider s = g.GetComponent<UICraftingSlider>();
		s.m_range = new Vector2(0f, 1f);
		s.m_min = Make("Min", g.transform).transform;
		s.m_min.localPosition = new Vector3(-1f, 0f, 0f);
		s.m_max = Make("Max", g.transform).transform;
		s.m_max.localPosition = new Vector3(1f, 0f, 0f);
		s.m_pin = Make("Pin", g.transform).transform;
		Sprite(s.m_pin.gameObject, 0.2f, 0.3f);
		s.m_highlight = Make("Highlight", g.transform).transform;
		Sprite(s.m_highlight.gameObject, 2.2f, 0.4f);
		s.m_highlight.gameObject.SetActive(false);
		return g;
	}
}
