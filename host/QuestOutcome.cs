// The quest progress line of the HUD: QuestProgressTextSource writes it into its SimpleUiText.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildQuestOutcome()
	{
		GameObject progress = Make("QuestProgress");
		progress.AddComponent<SimpleUiText>().m_rect = new Rect(20, 20, 600, 40);
		QuestProgressTextSource source = progress.AddComponent<QuestProgressTextSource>();
		source.m_format = Campaign.Loc("progress_format");
		source.m_nonEliteKillPrompt = Campaign.Loc("progress_kill");
		source.m_eliteKillPrompt = Campaign.Loc("progress_elite");
		source.m_destroyPrompt = Campaign.Loc("progress_destroy");
		source.m_recoverPrompt = Campaign.Loc("progress_recover");
		source.m_adventurePrompt = Campaign.Loc("progress_adventure");
	}
}
