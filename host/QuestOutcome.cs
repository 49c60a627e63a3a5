// The quest progress line of the HUD: QuestProgressTextSource writes it into its SimpleUiText.
// The objective hint (a message box at the top right) and the quest recap (bottom left), both on
// the camera, show the active quest's objectives.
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

		// The message box pops in and out (BoinkComponent) and has a border mesh to thicken.
		GameObject messageBox = Root("WorldUIElementManager").GetComponent<WorldUIElementManager>().messageBoxPrefab;
		messageBox.AddComponent<MeshFilter>();
		messageBox.AddComponent<BoinkComponent>();
		messageBox.GetComponent<AdjustableBoxBorder>().borderThickness = 0.9f;

		// The hint starts after WorldUIElementManager (it takes the message box from it), so it is a
		// top-level object made after it; its box goes onto the camera by itself.
		Transform camera = Root("GameplayCamera").transform;
		GameObject hint = Make("ObjectiveHintPanel");
		Extents(hint.transform, "TextExtents", 7f, 7.5f, 14f, 4.5f);
		hint.AddComponent<ObjectiveHintPanel>();

		GameObject recap = Make("QuestRecapPanel", camera);
		recap.transform.localPosition = new Vector3(-11f, -4.5f, 10f);
		Transform view = Make("RecapExtents", camera).transform;
		view.localPosition = new Vector3(0f, 0f, 10f);
		Sprite(recap, 6f, 6f);
		QuestRecapPanel panel = recap.AddComponent<QuestRecapPanel>();
		panel.summaryExtents = Extents(view, "SummaryExtents", -14f, -1.5f, -8f, -3f);
		panel.objectivesExtents = Extents(view, "ObjectivesExtents", -14f, -3f, -8f, -5.5f);
		panel.descriptionExtents = Extents(view, "DescriptionExtents", -14f, -5.5f, -8f, -7.5f);
	}

	// A WorldSpaceExtents with its two corners at these local x/y (on the camera: its starting view).
	internal static WorldSpaceExtents Extents(Transform parent, string name, float left, float top, float right, float bottom)
	{
		GameObject g = Make(name, parent);
		GameObject upperLeft = Make("UpperLeft", g.transform);
		upperLeft.transform.localPosition = new Vector3(left, top, 0f);
		GameObject lowerRight = Make("LowerRight", g.transform);
		lowerRight.transform.localPosition = new Vector3(right, bottom, 0f);
		WorldSpaceExtents extents = g.AddComponent<WorldSpaceExtents>();
		extents.upperLeft = upperLeft;
		extents.lowerRight = lowerRight;
		return extents;
	}
}
