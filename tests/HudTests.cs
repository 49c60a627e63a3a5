using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
	static QuestManager Quests { get { return QuestManager.staticReference; } }
	static string Screen { get { return string.Join(" | ", GUI.LastPassTexts); } }
	static string ProgressLine { get { return GameObject.Find("QuestProgress").GetComponent<SimpleUiText>().m_unlocalizedString; } }

	// From the title to the desert level (2 crates, 20 shots) on a level seed with no crate in the
	// landing chunk, so the first shots hit none.
	static void StartDesert()
	{
		Environment.SetEnvironmentVariable("QUEST", "q_desert");
		Environment.SetEnvironmentVariable("SEED", "4");
		try
		{
			Run.Start();
			Run.JoinAndCloseTitle(1);
			Run.Wait(5f);
			for (int i = 0; i < 4; i++) Run.Press("A_1");
			Run.Wait(7f);
		}
		finally
		{
			Environment.SetEnvironmentVariable("QUEST", null);
			Environment.SetEnvironmentVariable("SEED", null);
		}
		Assert.Equal("q_desert", Quests.activeQuest.name);
	}

	// Job 13: during the quest the objective hint (in its popped-in message box) and the recap
	// show the objectives; everyone holding Back abandons: the player dies, the quest fails and
	// is begun again.
	[Fact]
	public void ObjectivesShowAndHoldingBackAbandons()
	{
		StartDesert();
		Assert.Equal(2, GUI.LastPassTexts.Count(t => t == "SmashedDestructible: 0/2\nGunFired: 0/20\n" || t == "Objectives:\nSmashedDestructible: 0/2\nGunFired: 0/20\n"));
		Assert.Contains("q_desert\n(difficulty 1)", Screen);
		Assert.NotEqual(Vector3.zero, GameObject.Find("MessageBox(Clone)").transform.localScale);
		// A hint panel that starts while the quest is on pops its box in as well.
		UnityEngine.Object.Instantiate(GameObject.Find("ObjectiveHintPanel"));
		Run.Wait(1f);
		Assert.NotEqual(Vector3.zero, UnityEngine.Object.FindObjectOfType<AdjustableBoxBorder>().transform.localScale);

		Character player = NetworkManager.staticManager.localCharacterList[0];
		Input.SetButton("Back_1", true);
		Run.Wait(1.5f);
		Input.SetButton("Back_1", false);
		Assert.True(player.isGhost);
		Assert.Equal(0, Quests.GetQuestEventsRemaining(QuestManager.eQuestEvent.SmashedDestructible));
		Run.Wait(20f);
		Assert.Equal("q_desert", Quests.activeQuest.name);
		Assert.Equal(2, Quests.GetQuestEventsRemaining(QuestManager.eQuestEvent.SmashedDestructible));
	}

	// QuestManager:268: the HUD line counts the quest's first event (crates) only; shots count in
	// the objective panels, not on the crate line.
	[Fact]
	public void ProgressLineCountsItsOwnEvent()
	{
		StartDesert();
		Input.SetAxis("Triggers_1", -1f);
		Run.Wait(0.5f);
		Input.SetAxis("Triggers_1", 0f);
		Assert.InRange(Quests.GetQuestEventsRemaining(QuestManager.eQuestEvent.GunFired), 1, 19);
		Assert.StartsWith("Smash Crate: 0/2", ProgressLine);
		QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.SmashedDestructible);
		Run.Wait(0.1f);
		Assert.StartsWith("Smash Crate: 1/2", ProgressLine);
		Assert.Contains("SmashedDestructible: 1/2\n", Screen);
	}

	// QuestRecapPanel:37: a press of Back hides the recap however many frames it is held; the
	// next press shows it again.
	[Fact]
	public void BackPressTogglesTheRecapOnce()
	{
		StartDesert();
		QuestRecapPanel recap = UnityEngine.Object.FindObjectOfType<QuestRecapPanel>();
		Assert.False(recap.isHidden);
		Input.SetButton("Back_1", true);
		for (int i = 0; i < 6; i++) Engine.Frame();
		Input.SetButton("Back_1", false);
		Run.Wait(0.1f);
		Assert.True(recap.isHidden);
		Assert.DoesNotContain("q_desert\n(difficulty 1)", Screen);
		Run.Press("Back_1");
		Assert.False(recap.isHidden);
	}
}
