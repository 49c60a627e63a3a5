using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
	// Job 3: after the title the buddy tells the hub's lines, A advances, A or B picks a minor
	// quest, which begins and queues its level. B reaches the buddy only once the title's menu
	// stars have closed with it. The hub arriving again (forced) while the buddy still waits for
	// players is told once: X, a third option, is not offered.
	[Theory]
	[InlineData("A_1", "q_forest")]
	[InlineData("B_1", "q_desert")]
	public void BriefingChoiceBeginsTheChosenQuest(string button, string quest)
	{
		Run.Start();
		Run.Wait(0.5f);
		QuestBuddyUI.NewQuestBegun(QuestManager.staticReference.initialQuest, true);
		Run.JoinAndCloseTitle(1);
		Run.Wait(5f);
		Assert.Contains("Welcome to the base, buds!", GUI.LastPassTexts);
		for (int i = 0; i < 3; i++) Run.Press("A_1");
		Run.Wait(0.5f);
		Assert.Contains("A: Clear the forest\n\nB: Smash the desert junk\n\n", GUI.LastPassTexts);
		Run.Press("X_1");
		Run.Press(button);
		Run.Wait(5f);
		Assert.Equal(quest, QuestManager.staticReference.activeQuest.name);
		Assert.True(LevelAssembler.staticReference.levelCreationQueued || Object.FindObjectOfType<LevelAssemblerRuleSetBase>() != null);
	}

	// Job 17: the bundled English text, then a file in the save folder wins, escapes and all;
	// DoUpdate writes the table back there.
	[Fact]
	public void LocalizationFileInSaveFolderOverridesBundledText()
	{
		Run.Start();
		LocalizableText.RefreshLoc(SystemLanguage.English);
		Assert.Equal("Elite", LocalizableText.GetLocalizedText("enemy_eliteName"));
		Assert.Contains("\n", LocalizableText.GetLocalizedText("q_hub_flavor"));

		string file = LocalizableText.GetLocFilePath(SystemLanguage.English);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, "{ \"enemy_eliteName\": \"Big\\nboss \\\"A\\\"\" }");
		LocalizableText.RefreshLoc(SystemLanguage.English);
		Assert.Equal("Big\nboss \"A\"", LocalizableText.GetLocalizedText("enemy_eliteName"));

		LocalizableText.DoUpdate();
		LocalizableText.RefreshLoc(SystemLanguage.English);
		Assert.Equal("Big\nboss \"A\"", LocalizableText.GetLocalizedText("enemy_eliteName"));
	}

	// Job 19: the loading chatter's conversations are named by their files, without folder or
	// suffix.
	[Fact]
	public void ConversationHandlesAreTheFileNames()
	{
		var convos = LoadingConvo.BuildConversationList(Path.Combine(Resources.Root, "conversations"));
		Assert.Equal(new[] { "are_we_there", "gunbucks" }, convos.Select(c => c.handle).OrderBy(h => h));
	}
}
