/*
 * Lets one player pick a camo colour on the front end and confirm it. Update runs a small state
 * machine on that player's A, B and Start buttons and left stick. The stick moves a fractional
 * scroll position, and each change in its rounded value picks a camo from the wardrobe list.
 * ApplyCamo then sends that camo to every listed camouflage component and to UICrafting.
 * TransitionToState bounces the BoinkComponent in or out and, on reaching RequestingStart, asks
 * the NetworkManager to close the title, while DrawGuiContent draws the prompt for the current
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndColorSelector : MonoBehaviour, IUiElementContent {

    /// <summary>
    /// PlayerKeyboard takes the value 5 and, like the others, is cast to int as the player number
    /// for input and for UICrafting.
    /// </summary>
    public enum ePlayerIndex { Player1 = 1, Player2 = 2, Player3 = 3, Player4 = 4, PlayerKeyboard }

    public ePlayerIndex m_playerIndex;

    public List<CamoflaugeComponent> m_camoComponents;


    protected BoinkComponent m_boink;

    private enum eState { BoinkedOut, ColorSelection, ShowingConfirmation, RequestingStart }
    private eState state = eState.BoinkedOut;

    /// <summary>
    /// Relies on the enum order, so both ShowingConfirmation and RequestingStart count as ready;
    /// reordering eState changes what this returns.
    /// </summary>
    public bool IsReady { get { return state >= eState.ShowingConfirmation; } }
    protected float m_scrollPosition = 0f;
    const float kScrollAmount = 2f;
    const float kDeadZone = 0.01f;


    //UI

    const string kUiPickColorString = "Pick a color with {0}!";
    const string kUiSelectedColorIndex = "{0}/{1}";
    const string kUiReady = "Ready to go!";
    protected UiElementContainer m_container = null;

    protected List<Wearable> m_camoList;

    protected WearableCamo m_lastAppliedCamo;

    // Use this for initialization
    void Start() {
        m_boink = GetComponent<BoinkComponent>();
        // Without a BoinkComponent the selector starts in colour selection, and TransitionToState
        // skips the bounce.
        state = m_boink == null || !m_boink.startBoinkedOut ? eState.ColorSelection : eState.BoinkedOut;

        m_container = GetComponentInChildren<UiElementContainer>();

        m_camoList = WardrobeManager.GetWearables(WearableSocket.eClothingSocket.camo);

        // Shows the first camo at once so the model has a colour before any input arrives.
        if(m_camoList.Count > 0)
            ApplyCamo(m_camoList[0]);
    }

    // Update is called once per frame
    void Update() {
        switch (state) {
            case eState.BoinkedOut:
                if (Utility.GetPlayerButtonDown("A", (int)m_playerIndex))
                    TransitionToState(eState.ColorSelection);
            break;
            case eState.ColorSelection:
                if (Utility.GetPlayerButtonDown("B", (int)m_playerIndex)) {
                    TransitionToState(eState.BoinkedOut);
                } else if (Utility.GetPlayerButtonDown("A", (int)m_playerIndex)) {
                    TransitionToState(eState.ShowingConfirmation);
                } else {
                    float yAxis = Utility.GetPlayerAxis("L_YAxis", (int)m_playerIndex);
                        
                    // Scales the stick to at most two entries per second; at full tilt with a
                    // 0.016 s frame the position moves 0.032 per frame. Subtracting means positive
                    // axis values scroll towards lower indices.
                    yAxis *= kScrollAmount * Time.deltaTime;
                    float origPos = m_scrollPosition;
                    m_scrollPosition -= yAxis;



                    // Camo is applied only when the rounded index changes, so it is not reapplied
                    // every frame; for example moving from 0.49 to 0.52 turns index 0 into 1 and
                    // calls ScrollTo(1).
                    if (Mathf.RoundToInt(origPos) != Mathf.RoundToInt(m_scrollPosition))
                        ScrollTo(Mathf.RoundToInt(m_scrollPosition));
                }
            break;
            case eState.ShowingConfirmation:
                if (Utility.GetPlayerButtonDown("B", (int)m_playerIndex))
                    TransitionToState(eState.ColorSelection);
                else if (Utility.GetPlayerButtonDown("Start", (int)m_playerIndex))
                    TransitionToState(eState.RequestingStart);
            break;
        }
    }

    /// <summary>
    /// Reapplies the camo at the current rounded position and returns it; with an empty list
    /// nothing is applied and the camo last applied is returned.
    /// </summary>
    public WearableCamo ReApplyCamo() {
        Debug.LogError("reapplying camo");
        ScrollTo(Mathf.RoundToInt(m_scrollPosition));
        return m_lastAppliedCamo;
    }

    protected void ApplyCamo(Wearable pWearable) {
        Debug.LogError("applying camo");
        foreach (CamoflaugeComponent lCamo in m_camoComponents) {
            lCamo.SetCamo((pWearable as WearableCamo).camoMat);
            lCamo.SetColor((pWearable as WearableCamo).camoColor);

        }
        // Kept so ReApplyCamo can hand back the camo currently shown.
        m_lastAppliedCamo = pWearable as WearableCamo;
        UICrafting.SetCamo(m_lastAppliedCamo.handle, (int)m_playerIndex);
    }

    public void ScrollTo(int pIndex) {
        Debug.LogError("scrolling");
        // Abs after the modulo wraps negative positions too. For example -1 with 4 camos gives
        // index 1, not 3. With no camos there is nothing to apply.
        if (m_camoList.Count == 0) return;
        int lIndex = Mathf.Abs(pIndex % m_camoList.Count);
        ApplyCamo(m_camoList[lIndex]);
    }

    private void TransitionToState(eState pNewState) {
        if (pNewState == eState.RequestingStart)
            NetworkManager.staticManager.TitleCloseRequested();

        // Leaving BoinkedOut bounces the model in; returning to BoinkedOut bounces it out and
        // shows the first camo again.
        if (state == eState.BoinkedOut && pNewState != eState.BoinkedOut)
            Utility.NullGuard<BoinkComponent>(this, b => b.BoinkIn());
        else if (state != eState.BoinkedOut && pNewState == eState.BoinkedOut) {
            Utility.NullGuard<BoinkComponent>(this, b => b.BoinkOut());
            ScrollTo(0);
        }

        state = pNewState;
    }

    public void DrawGuiContent(Rect pBounds) {
        GUILayout.BeginArea(pBounds);
        switch (state) {
            case eState.ColorSelection:
                GUILayout.Label(string.Format(kUiPickColorString,
                    m_playerIndex == ePlayerIndex.PlayerKeyboard ? "space" : "A"),
                    UIGameStatus.activeBodyTextSkin);
                GUILayout.Label(string.Format(kUiSelectedColorIndex, (int)m_scrollPosition, m_camoList.Count - 1), UIGameStatus.activeBodyTextSkin);
                break;
            case eState.ShowingConfirmation:
                GUILayout.Label(kUiReady, UIGameStatus.activeBodyTextSkin);
                break;
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// Unlike IsReady, this turns false once RequestingStart has been reached.
    /// </summary>
    public bool ReadyToStart() {
        return state == eState.ShowingConfirmation;
    }
}
