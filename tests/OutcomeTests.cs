using UnityEngine;
using Xunit;

public class OutcomeTests
{
	static QuestManager Quests { get { return QuestManager.staticReference; } }
	static SimpleJSON.JSONNode Save { get { return SaveGame.sInstance.m_saveData; } }

	// From the title to the forest level (the hub's first option), through its briefing's two
	// pages, until the players land.
	static void StartForest(params int[] pads)
	{
		Run.Start();
		Run.JoinAndCloseTitle(pads);
		Run.Wait(5f);
		for (int i = 0; i < 4; i++) { Run.Wait(1f); Run.Press("A_1"); }
		Run.Wait(6f);
		Run.Press("A_1");
		Run.Wait(3f);
		Run.Press("A_1");
		Run.Wait(4f);
	}

	// Job 13: the forest's kills complete it: the save records it and the hub offers the other
	// quest; the desert (Backspace) completes the hub, so the save names the cave as the next
	// quest, and unlocks the flag pile; a wipe in the cave fails it and the cave is begun again.
	[Fact]
	public void EventsCompleteQuestsAndAWipeFailsOne()
	{
		StartForest(1);
		Assert.Equal("q_forest", Quests.activeQuest.name);
		for (int i = 0; i < 3; i++) QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.EnemyKilled);
		Run.Wait(12f);
		Assert.True(QuestManager.IsQuestComplete("q_forest"));
		Run.Press("A_1");
		Run.Wait(0.5f);
		Assert.Contains("B: Smash the desert junk", string.Join("", GUI.LastPassTexts));

		Run.Press("A_1");	// the only option left, in the first slot
		Run.Wait(7f);
		Assert.Equal("q_desert", Quests.activeQuest.name);
		Input.PressKey(KeyCode.Backspace);
		Run.Wait(12f);
		Assert.True(QuestManager.IsQuestComplete("q_desert"));
		Assert.Equal("q_cave", (string)Save["currentQuest"]);
		Assert.Equal("q_cave", Quests.activeQuest.name);
		Assert.True(Object.FindObjectOfType<FrobLootPreference>().isUnlocked);

		foreach (Character c in NetworkManager.staticManager.localCharacterList) c.Killed(c.gameObject);
		Run.Wait(25f);
		Assert.False(QuestManager.IsQuestComplete("q_cave"));
		Assert.Equal("q_cave", Quests.activeQuest.name);
		Assert.True(LevelAssembler.staticReference.levelCreationQueued || Object.FindObjectOfType<LevelAssemblerRuleSetBase>().state != LevelAssembler.eAssemblerState.DestructionComplete);
	}

	// Mended EndCelebration threshold: players 2 units either side of the camera are left where
	// they are as the celebration ends (they were pulled out to 5 units); only farther ones are
	// pulled in to 5.
	[Fact]
	public void CelebrationLeavesPlayersNearTheCameraInPlace()
	{
		StartForest(1, 2);
		var players = NetworkManager.staticManager.localCharacterList;
		players[1].rootRigidbody2D.position = players[0].rootRigidbody2D.position + new Vector2(4f, 0f);
		Run.Wait(0.5f);
		for (int i = 0; i < 3; i++) QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.EnemyKilled);
		Run.Wait(1.5f);
		Assert.Equal(4f, players[1].rootRigidbody2D.position.x - players[0].rootRigidbody2D.position.x, 1);
	}

	// The final quest, saved as the current one, begun from the title (atHome runs in the base
	// before it) and finished.
	static void FinishFinalQuest(System.Action atHome = null)
	{
		Run.Start();
		Run.Wait(0.1f);
		Save["currentQuest"] = "q_final";
		Save["completedQuests"]["q_cave"] = "true";
		SaveGame.DoSave();
		Application.LoadLevel(0);
		Run.JoinAndCloseTitle(1);
		if (atHome != null) atHome();
		Run.Wait(8f);
		Assert.Equal("q_final", Quests.activeQuest.name);
		Input.PressKey(KeyCode.Backspace);
		Run.Wait(15f);
	}

	// Job 13: the final quest ends in the credits: the save keeps only ng+, A reloads the title,
	// and the next run reads ng+ (its quests are harder).
	[Fact]
	public void FinalQuestRollsCreditsAndSetsNgPlus()
	{
		FinishFinalQuest();
		Assert.Equal("1", (string)Save[SaveGame.kNgPlusKey]);
		Assert.Null((string)Save["currentQuest"]);
		Assert.Equal(0, Save["completedQuests"].Count);
		Assert.Equal("niceEnding", GameObject.Find("ContextMusic").GetComponent<AudioSource>().clip.name);

		for (int i = 0; i < 3 && GameObject.Find("Credits(Clone)") != null; i++) { Run.Press("A_1"); Run.Wait(1f); }
		Assert.Null(GameObject.Find("Credits(Clone)"));
		Assert.Equal(2, Quests.cachedNGPlusStatus);
	}

	// Jobs 13 and 18: a player who shoots the director in the base makes the credits play the
	// mean ending.
	[Fact]
	public void ShootingTheDirectorMakesTheEndingMean()
	{
		FinishFinalQuest(() =>
		{
			Character c = NetworkManager.staticManager.localCharacterList[0];
			c.rootRigidbody2D.position = (Vector2)GameObject.Find("Director").transform.position + new Vector2(4f, 0f);
			Input.SetAxis("L_XAxis_1", -1f);
			Run.Wait(0.1f);
			Input.SetAxis("L_XAxis_1", 0f);
			Input.SetAxis("Triggers_1", -1f);
			Run.Wait(0.3f);
			Input.SetAxis("Triggers_1", 0f);
		});
		Assert.Equal("meanEnding", GameObject.Find("ContextMusic").GetComponent<AudioSource>().clip.name);
	}
}
