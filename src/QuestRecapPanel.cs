/*
 * Shows the active quest's name with its NG+-adjusted difficulty, its objective progress and its
 * flavour text, using IMGUI labels placed in screen rectangles taken from three world-space
 * extents. Any player pressing Back toggles the panel. Hiding it disables the panel's own sprite
 * and every child sprite.
 */
using UnityEngine;

public class QuestRecapPanel : MonoBehaviour
{
    public bool startHidden = false;
    private bool _isHidden;
    /// <summary>
    /// Always the inverse of the last value passed to SetVisible.
    /// </summary>
    public bool isHidden { get { return _isHidden; } }

    public WorldSpaceExtents summaryExtents;
    public WorldSpaceExtents objectivesExtents;
    public WorldSpaceExtents descriptionExtents;

    private Rect summaryExtentsRect;
    private Rect objectivesExtentsRect;
    private Rect descriptionExtentsRect;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        // The rectangles are computed once here and are not refreshed afterward.
        summaryExtentsRect = summaryExtents.extentsAsScreenSpace();
        objectivesExtentsRect = objectivesExtents.extentsAsScreenSpace();
        descriptionExtentsRect = descriptionExtents.extentsAsScreenSpace();

        spriteRenderer = GetComponent<SpriteRenderer>();

        SetVisible(!startHidden);
    }

    void Update()
    {
        // Each press of Back flips the state.
        if (Utility.IsAnyonePressing("Back") > 0)
        {
            SetVisible(isHidden);
        }
    }

    public void SetVisible( bool flag )
    {
        spriteRenderer.enabled = flag;
        _isHidden = !flag;

        // hide all children sprites
        SpriteRenderer[] spriteChildren = GetComponentsInChildren<SpriteRenderer>();
        foreach( SpriteRenderer sprite in spriteChildren )
        {
            sprite.enabled = flag;
        }
    }

    void OnGUI()
    {
        // Draws only while a quest is active and the panel is shown, and it needs the quest
        // manager's static reference to be set.
        if (QuestManager.staticReference.activeQuest && !isHidden)
        {
            GUI.skin = UIGameStatus.staticReference.defaultSkin;
            GUI.Label(summaryExtentsRect, GetSummaryText(), UIGameStatus.activeBodyTextSkin);
            GUI.Label(objectivesExtentsRect, GetObjectivesText(), UIGameStatus.activeBodyTextSkin);
            GUI.Label(descriptionExtentsRect, GetDescriptionText(), UIGameStatus.activeBodyTextSkin);
        }
    }

    private string GetSummaryText()
    {
        Quest q = QuestManager.staticReference.activeQuest;
        if ( !q )
        {
            return string.Empty;
        }

        return q.name + "\n(difficulty " + QuestManager.staticReference.GetAdjustedChallengeLevelForNGPlus(q) + ")";
    }

    private string GetObjectivesText()
    {
        Quest q = QuestManager.staticReference.activeQuest;
        if (!q)
        {
            return "test";
        }

        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append( "Objectives:\n" );
        for (int i = 0; i < q.requiredEvents.Count; ++i)
        {
            builder.Append( q.requiredEvents[i].ToString() );
            builder.Append( ": " );
            // Done equals quantity minus remaining. A finished objective has no map entry, so it
            // reads as 0 remaining and shows as full. Example: quantity 10 with 4 remaining shows
            // 6/10.
            builder.Append( q.requiredEventsQty[i] - QuestManager.staticReference.GetQuestEventsRemaining(q.requiredEvents[i]) );
            builder.Append( "/" );
            builder.Append( q.requiredEventsQty[i] );
            builder.Append( "\n" );
        }

        return builder.ToString();
    }

    private string GetDescriptionText()
    {
        return QuestManager.staticReference.activeQuest.unlocalizedFlavorText;
    }
}
