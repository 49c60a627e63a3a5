using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InteractionTests
{
	static void Frob()
	{
		Input.SetButton("Y_1", true); Engine.Frame();
		Input.SetButton("Y_1", false); Engine.Frame();
	}

	static void Stick(string axis, float value, float seconds)
	{
		Input.SetAxis(axis, value); Run.Wait(seconds);
		Input.SetAxis(axis, 0f); Run.Wait(0.1f);
	}

	/// <summary>The exceptions the engine logs while the action runs.</summary>
	static List<string> Exceptions(System.Action action)
	{
		var logged = new List<string>();
		System.Action<string> sink = Debug.Sink;
		Debug.Sink = line => { if (line.StartsWith("Exception:")) logged.Add(line); };
		try { action(); } finally { Debug.Sink = sink; }
		return logged;
	}

	// Job 11: the vending unlock quest shows the hidden machine; frobbing it opens the vending
	// screen, and moving the rate-of-fire slider spends gunbucks on a faster gun.
	[Fact]
	public void UnlockedVendorSellsAFasterGun()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1);
		FrobVendor vendor = Object.FindObjectOfType<FrobVendor>();
		Assert.False(vendor.GetComponent<SpriteRenderer>().enabled);
		QuestManager quests = QuestManager.staticReference;
		quests.QueueUnlocks(quests.VendingUnlockQuest);
		quests.StartCoroutine(quests.ExecuteQueuedUnlocks(true));
		Run.Wait(5f);
		Assert.True(vendor.isUnlocked);
		Assert.True(vendor.GetComponent<SpriteRenderer>().enabled);

		Character c = Scene.Manager.localCharacterList[0];
		c.CollectCurrency(Loot.eLootTypes.RateOfFire, 45); // 50 gunbucks, 45 unspent after the E-Z gun
		c.rootRigidbody2D.transform.position = vendor.transform.position;
		Run.Wait(0.5f);
		Frob();
		Run.Wait(0.2f);
		Assert.Contains(GUI.LastPassTexts, t => t.StartsWith("unspent: 45"));
		float rate = c.GetComponent<Gun>().GetGunProperties(Loot.eLootTypes.RateOfFire);
		Stick("L_XAxis_1", 1f, 0.25f);
		Assert.Contains(GUI.LastPassTexts, t => t.StartsWith("unspent: 30"));
		Assert.True(c.GetComponent<Gun>().GetGunProperties(Loot.eLootTypes.RateOfFire) > rate);

		// A save read back with fewer gunbucks than the sliders hold leaves nothing unspent.
		UIVending vending = c.GetComponent<UIVending>();
		vending.SetCurrency(10);
		Run.Wait(0.1f);
		Assert.Contains(GUI.LastPassTexts, t => t.StartsWith("unspent: 0"));
		// One rate-of-fire point on no other spending: sqrt(1) / 2.
		Assert.Equal(0.5f, vending.GetGunbuckRatio(Loot.eLootTypes.RateOfFire));
	}

	// Job 12: the crafting panel moves gunbucks from armor piercing to burst, and A builds the gun
	// from that split of the save's gunbucks.
	[Fact]
	public void CraftingBuildsTheGunFromTheAllocation()
	{
		Run.Start();
		Run.Wait(0.2f);
		SaveGame.sInstance.m_saveData[SaveGame.kGunbucksKey] = "50";
		Run.JoinAndCloseTitle(1);
		Gun gun = Scene.Manager.localCharacterList[0].GetComponent<Gun>();
		Stick("L_XAxis_1", -1f, 0.5f); // armor piercing's fifth back to the pool
		Stick("L_YAxis_1", -1f, 0.15f); // down to burst
		Stick("L_XAxis_1", 1f, 0.5f); // the pool into burst: 20 of 50 gunbucks
		Run.Press("A_1");
		Assert.Equal(0f, gun.GetGunProperties(Loot.eLootTypes.ArmorPiercing));
		Assert.Equal(2f, gun.GetGunProperties(Loot.eLootTypes.Burst));
	}

	// Job 12: a pad that leaves (F12) and drops in again mid-level gets its panel's sliders once.
	[Fact]
	public void RejoinedPadGetsThePanelSlidersOnce()
	{
		ElevatorTests.StartForestLevel();
		Run.Press("A_1");
		Run.Wait(3f);
		Input.PressKey(KeyCode.F12);
		Run.Wait(0.1f);
		Run.Press("A_1");
		Run.Wait(0.5f);
		Assert.Single(Scene.Manager.localCharacterList);
		Assert.Equal(5, UICrafting.sCraftingUiCollection[1].GetComponentsInChildren<UICraftingSlider>(true).Length);
	}

	// Job 2: a colour selector without a bounce and without camos takes the stick, B and A.
	[Fact]
	public void ColorSelectorWithoutBounceOrCamos()
	{
		Run.Start();
		Run.Wait(0.2f);
		Object.FindObjectOfType<WardrobeManager>().clothingList.RemoveAll(w => w.socket == WearableSocket.eClothingSocket.camo);
		FrontEndColorSelector selector = Scene.Make("ColorSelector", null, typeof(FrontEndColorSelector)).GetComponent<FrontEndColorSelector>();
		selector.m_playerIndex = FrontEndColorSelector.ePlayerIndex.Player4;
		selector.m_camoComponents = new List<CamoflaugeComponent>();
		Run.Wait(0.1f);
		Assert.Empty(Exceptions(() =>
		{
			Stick("L_YAxis_4", -1f, 0.5f);
			Run.Press("B_4");
			Run.Press("A_4");
		}));
		Assert.False(selector.IsReady);
	}
}
