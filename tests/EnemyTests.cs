using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	static int LootCount() { return Object.FindObjectsOfType<Loot>().Length; }

	// Job 9: an enemy beside a player attacks it through its animation event; killed in a
	// quest it pays out loot and counts down the quest's EnemyKilled.
	[Fact]
	public void EnemyAttacksAPlayerAndPaysOutWhenKilled()
	{
		Character c = PlayerTests.Join(1, 2);
		GameObject enemy = PlayerTests.Spawn("Enemy", c.transform.position + new Vector3(1f, 0f, 0f));
		Run.Wait(2f);
		Assert.True(c.GetComponent<DamagableComponent>().health < 4f);

		QuestManager quests = QuestManager.staticReference;
		quests.BeginQuest(quests.GetComponentsInChildren<Quest>(true).First(q => q.name == "q_forest"));
		var progress = (Dictionary<QuestManager.eQuestEvent, int>)typeof(QuestManager)
			.GetField("activeQuestProgress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(quests);
		int left = progress[QuestManager.eQuestEvent.EnemyKilled];
		enemy.GetComponent<DamagableComponent>().Damage(100f, c.gameObject);
		Assert.False(enemy.GetComponent<Collider2D>().enabled);
		Assert.Equal(3, LootCount());
		Assert.Equal(left - 1, progress[QuestManager.eQuestEvent.EnemyKilled]);
		Run.Wait(1.5f);
		Assert.True(enemy == null);
	}

	// Job 10: a player touching loot collects it: the save's gunbucks grow by its value, on disk
	// too, and the gunbuck counter shows the total.
	[Fact]
	public void CollectingLootRaisesTheSavedGunbucks()
	{
		Character c = PlayerTests.Join();
		Assert.Equal(5, SaveGame.sInstance.m_saveData["gunbucks"].AsInt);
		PlayerTests.Spawn("Enemy", new Vector3(-20f, 3f, 0f)); // a pinata fills the loot colours
		Run.Wait(0.1f);
		GameObject loot = PlayerTests.Spawn("Loot", c.transform.position + new Vector3(0f, 1f, 0f));
		loot.transform.localScale = Vector3.one * 0.1f;
		loot.GetComponent<Loot>().SetProperties(Loot.eLootTypes.Burst, 3);
		Run.Wait(0.5f);
		Assert.True(loot == null);
		Assert.Equal(8, SaveGame.sInstance.m_saveData["gunbucks"].AsInt);
		Assert.Equal(8, SimpleJSON.JSONNode.LoadFromFile(SaveGame.sInstance.m_saveFileName)["gunbucks"].AsInt);
		Object.FindObjectOfType<GunbuckCounterTextSource>().BoinkIn();
		Run.Wait(0.1f);
		Assert.Contains("8.00", GUI.LastPassTexts);
	}

	// Enemy:61: the elite shield roll `value < 1 + chance` shielded every elite.
	[Fact]
	public void ElitesAreShieldedAtTheShieldChance()
	{
		PlayerTests.Join();
		List<GameObject> elites = new List<GameObject>();
		for (int i = 0; i < 20; i++) elites.Add(PlayerTests.Spawn("EliteEnemy", new Vector3(-20f + i, 30f, 0f)));
		Run.Wait(0.05f);
		Assert.True(elites.Count(e => e.GetComponent<DamagableComponent>().GetShielded()) < 20);

		// DamagableComponent.Suicide on a shielded elite: the shield took it all and it lived.
		DamagableComponent shielded = elites[0].GetComponent<DamagableComponent>();
		shielded.SetShielded();
		shielded.Suicide();
		Assert.True(shielded.health <= 0f);
	}

	// WallCrawlerEnemy.Killed: base.Killed pays out, and it paid out a second time.
	[Fact]
	public void KilledWallCrawlerPaysOutOnce()
	{
		Character c = PlayerTests.Join();
		GameObject crawler = PlayerTests.Spawn("WallCrawler", new Vector3(-15f, 1.55f, 0f));
		Run.Wait(0.1f);
		crawler.GetComponent<DamagableComponent>().Damage(100f, c.gameObject);
		Assert.Equal(3, LootCount());
	}

	// DamageTrigger:65-79: the melee test area was the centre plus/minus the full box size, twice
	// the hitbox: a player 0.15 clear of a walker's hitbox still got hit.
	[Fact]
	public void MeleeHitsOnlyWhatTouchesTheHitbox()
	{
		Character c = PlayerTests.Join(1, 2);
		GameObject walker = PlayerTests.Spawn("Enemy", c.transform.position - new Vector3(1.55f, 0f, 0f));
		Engine.Frame();
		walker.GetComponent<Enemy>().EventEnableMeleeHitbox();
		Assert.Equal(4f, c.GetComponent<DamagableComponent>().health);
		walker.transform.position += new Vector3(0.3f, 0f, 0f);
		walker.GetComponent<Enemy>().EventEnableMeleeHitbox();
		Assert.Equal(3f, c.GetComponent<DamagableComponent>().health);
	}

	// WallCrawlerEnemy:127/131: the floor and front probes had equal priorities, the floor came
	// first, and a crawler walking into a wall never turned up it.
	[Fact]
	public void WallCrawlerTurnsUpAWall()
	{
		PlayerTests.Join();
		GameObject wall = new GameObject("TestWall");
		wall.transform.position = new Vector3(-16f, 3f, 0f);
		wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
		GameObject crawler = PlayerTests.Spawn("WallCrawler", new Vector3(-14f, 1.55f, 0f));
		Run.Wait(3f);
		Assert.True(crawler.transform.position.y > 2f);
	}

	// Utility.SweptCircleCheck: a thin box 2 to the side of a sweep of radius 2 is hit; the side
	// lines lay 1 to the side whatever the radius, and missed it.
	[Fact]
	public void SweptCircleReachesItsRadius()
	{
		Run.Start();
		GameObject box = new GameObject("TestBox");
		box.transform.position = new Vector3(-12f, 12f, 0f);
		box.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.2f);
		Engine.Frame();
		RaycastHit2D hit = Utility.SweptCircleCheck(new Vector2(-16f, 10f), new Vector2(-8f, 10f), 1 << LayerMask.NameToLayer("Default"), 2f);
		Assert.True(hit.collider == box.GetComponent<BoxCollider2D>());
	}

	// EnemyFlyer.Start: a flyer that starts at the ceiling snaps up to it. The ray is infinite,
	// so its fraction is 0, and testing the fraction left the flyer in mid-air.
	[Fact]
	public void CeilingFlyerSnapsToTheCeiling()
	{
		PlayerTests.Join();
		GameObject ceiling = new GameObject("TestCeiling");
		ceiling.transform.position = new Vector3(-12f, 14f, 0f);
		ceiling.AddComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
		GameObject flyer = PlayerTests.Spawn("EnemyFlyer", new Vector3(-12f, 10f, 0f));
		flyer.GetComponent<EnemyFlyer>().startAtCeiling = true;
		Run.Wait(0.05f);
		Assert.True(flyer.transform.position.y > 12.5f);
	}
}
