// The scene's small campaign: a hub with two minor quests, a quest unlocked after them and the
// final quest. Together they use every quest event; their texts are in the localization file.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the campaign's five quests as children of the QuestManager's object and wires them into
/// that manager. Build calls Make once for each quest. Each quest gets fresh empty lists and text
/// keys taken from its name. Build then links the hub's minor quests and the unlock chain from hub
/// to cave to final. Last, it sets the manager's initial, final and machine-unlock quests. Loc
/// wraps a key in a LocalizableText.
/// </summary>
public static class Campaign
{
	public static LocalizableText Loc(string key)
	{
		return new LocalizableText { m_key = key };
	}

	/// <summary>
	/// The events are read in pairs, event then count, so requiredEvents and requiredEventsQty stay
	/// index-aligned; an odd count makes events[i + 1] throw.
	/// </summary>
	static Quest Make(QuestManager manager, string name, LevelChunk.eTileSet tileSet, float challenge, params object[] events)
	{
		Quest q = Scene.Make(name, manager.transform).AddComponent<Quest>();
		q.tileSet = tileSet;
		q.challengeLevel = challenge;
		q.minorQuests = new List<Quest>();
		q.questsUnlockedUponCompletion = new List<Quest>();
		q.requiredEvents = new List<QuestManager.eQuestEvent>();
		q.requiredEventsQty = new List<int>();
		for (int i = 0; i < events.Length; i += 2)
		{
			q.requiredEvents.Add((QuestManager.eQuestEvent)events[i]);
			q.requiredEventsQty.Add((int)events[i + 1]);
		}
		// For "q_forest" the keys become q_forest_option, q_forest_flavor and q_forest_return.
		q.unlocalizedQuestName = name;
		q.unlocalizedFlavorText = name + "_flavor";
		q.m_optionText = Loc(name + "_option");
		q.m_flavorText = Loc(name + "_flavor");
		q.m_returnText = Loc(name + "_return");
		q.ridiculousTreasureOverridePrefabs = new List<GameObject>();
		q.nonEliteEnemyOverridePrefabs = new List<GameObject>();
		q.eliteEnemyOverridePrefabs = new List<GameObject>();
		q.destructibleOverridePrefabs = new List<GameObject>();
		return q;
	}

	public static void Build(QuestManager manager)
	{
		Quest hub = Make(manager, "q_hub", LevelChunk.eTileSet.Forest, 1f);
		Quest forest = Make(manager, "q_forest", LevelChunk.eTileSet.Forest, 1f, QuestManager.eQuestEvent.EnemyKilled, 3);
		Quest desert = Make(manager, "q_desert", LevelChunk.eTileSet.Desert, 1f, QuestManager.eQuestEvent.SmashedDestructible, 2, QuestManager.eQuestEvent.GunFired, 20);
		Quest cave = Make(manager, "q_cave", LevelChunk.eTileSet.Cave, 2f, QuestManager.eQuestEvent.FoundRiduclousTreasure, 1, QuestManager.eQuestEvent.EliteKilled, 1);
		Quest final = Make(manager, "q_final", LevelChunk.eTileSet.CaveMaze, 3f, QuestManager.eQuestEvent.EnemyKilled, 5);
		// The hub is given no events, so it requires none itself.
		hub.minorQuests.Add(forest);
		hub.minorQuests.Add(desert);
		hub.questsUnlockedUponCompletion.Add(cave);
		cave.questsUnlockedUponCompletion.Add(final);
		cave.isDark = true;

		manager.initialQuest = hub;
		manager.finalQuest = final;
		manager.VendingUnlockQuest = forest;
		manager.FlagUnlockQuest = desert;
		manager.WardrobeUnlockQuest = cave;
		manager.unlockDelay = 1f;
		manager.darkFogOfWarColor = new Color(0f, 0f, 0f, 0.8f);
	}
}
