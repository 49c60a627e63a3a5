/*
 * Builds a one-line quest progress string and writes it into the SimpleUiText on the same object.
 * Init stores the target count, object and event, then renders the text with 0 completed.
 * UpdateCompletedAmount re-renders it with a new count, and Clear empties both the fields and the
 * text.
 */
using UnityEngine;

public class QuestProgressTextSource : MonoBehaviour {
    public LocalizableText m_format;
    public LocalizableText m_nonEliteKillPrompt;
    public LocalizableText m_eliteKillPrompt;
    public LocalizableText m_destroyPrompt;
    public LocalizableText m_recoverPrompt;
    public LocalizableText m_adventurePrompt;

    int m_completedAmount = 0;
    int m_targetAmount = 0;
    string m_targetObject;
    QuestManager.eQuestEvent m_targetEvent = QuestManager.eQuestEvent.GunFired;

    public void Init(int pTargetAmount, string pTargetObject, QuestManager.eQuestEvent pTargetEvent)
    {
        m_targetAmount = pTargetAmount;
        m_targetObject = pTargetObject;
        m_targetEvent = pTargetEvent;
        UpdateCompletedAmount(0);
    }

    public void UpdateCompletedAmount(int pAmount)
    {
        m_completedAmount = pAmount;
        SetUiText(GenerateUiText());
    }

    public void Clear()
    {
        m_completedAmount = 0;
        m_targetAmount = 0;
        m_targetObject = string.Empty;
        m_targetEvent = QuestManager.eQuestEvent.GunFired;
        SetUiText(string.Empty);
    }

    void SetUiText(string pString)
    {
        SimpleUiText uiText = GetComponent<SimpleUiText>();
        // Without a SimpleUiText on this object, the text is silently dropped.
        if(!uiText)
        {
            return;
        }
        uiText.m_unlocalizedString = pString;
    }

    string GenerateUiText()
    {
        string eventStr = string.Empty;
        // The event chooses which prompt fills the first format slot. Events not listed fall back
        // to the adventure prompt.
        switch(m_targetEvent)
        {
        case QuestManager.eQuestEvent.EliteKilled:
            eventStr = m_eliteKillPrompt;
            break;
        case QuestManager.eQuestEvent.EnemyKilled:
            eventStr = m_nonEliteKillPrompt;
            break;
        case QuestManager.eQuestEvent.FoundRiduclousTreasure:
            eventStr = m_recoverPrompt;
            break;
        case QuestManager.eQuestEvent.SmashedDestructible:
            eventStr = m_destroyPrompt;
            break;
        case QuestManager.eQuestEvent.GunFired:
        case QuestManager.eQuestEvent.None:
        default:
            eventStr = m_adventurePrompt;
            break;
        }
        // m_format receives the prompt as {0}, the target object as {1}, the completed count as
        // {2} and the target amount as {3}.
        string text = string.Format(m_format, eventStr, m_targetObject, m_completedAmount, m_targetAmount);
        // Development builds append the active quest, the random seed, and an OVERRIDE marker when
        // the seed override is on.
        if(Debug.isDebugBuild)
        {
            if(QuestManager.staticReference != null && QuestManager.staticReference.activeQuest != null)
            {
                text += " (" + QuestManager.staticReference.activeQuest + ")";
            }
            text += " [" + NetworkedRandom.seed + "]";
            if(NetworkManager.staticManager && NetworkManager.staticManager.DEBUG_seedOverrideActive)
            {
                text += " OVERRIDE";
            }
        }
        return text;
    }
}
