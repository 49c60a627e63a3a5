/*
 * Draws m_unlocalizedString in m_rect with immediate-mode GUI, transformed by TrackingCamera's GUI
 * matrix, unless hidden through Show or while an enclosing boink animation is not settled.
 */
using UnityEngine;

public class SimpleUiText : MonoBehaviour {
    public string m_unlocalizedString;
    public Rect m_rect;

    #region boildown
    GUIStyle m_hackyLightText;

    public void Start()
    {
        m_hackyLightText = new GUIStyle(UIGameStatus.activeBodyTextSkin);
        m_hackyLightText.normal.textColor = Color.white;
    }

    bool isShowing = true;
    public void Show(bool pFlag = true)
    {
        isShowing = pFlag;
    }

    public void OnGUI()
    {
        // If the grandparent has a BoinkComponent, nothing is drawn while it is scaled to zero or
        // not idle, so the text appears only once that animation settles.
        if(this.transform.parent && this.transform.parent.parent)
        {
            BoinkComponent boinker = this.transform.parent.parent.GetComponent<BoinkComponent>();
            if(boinker)
            {
                if(boinker.transform.localScale.sqrMagnitude <= 0f
                   || boinker.state != BoinkComponent.eBoinkState.Idle)
                {
                    return;
                }
            }
        }
        if(!isShowing)
        {
            return;
        }
        // The matrix is set on every call, before either label is drawn.
        GUI.matrix = TrackingCamera.guiMatrix;

        // Special case brown text in underground
        if(QuestManager.staticReference && QuestManager.staticReference.activeQuest
            && (QuestManager.staticReference.activeQuest.tileSet == LevelChunk.eTileSet.CaveMaze
                || QuestManager.staticReference.activeQuest.tileSet == LevelChunk.eTileSet.BigCaveMaze))
        {
            GUI.Label(m_rect, m_unlocalizedString, UIGameStatus.inactiveBodyTextSkin);
        }
        else
        {
            GUI.Label(m_rect, m_unlocalizedString, UIGameStatus.activeBodyTextSkin);
        }

    }
    #endregion boildown
}
