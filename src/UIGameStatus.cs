/*
 * Drives the shared multiplayer HUD: five stacked player panels with respawn prompts and timed
 * alert text, quest notifications arriving as RPCs, and a host/join screen that parses server
 * settings and browses the master server's host list. Init sizes the panel grid from the screen
 * and publishes the static styles and staticReference that other UI reads, so it must run before
 * any drawing or player call. _Update polls the pending host search, routes summed controller
 * input to the server selector, and spawns pending local players while spawning is allowed. Button
 * callbacks only set flags, which HostOrJoin consumes on its next call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UIGameStatus : MonoBehaviour {

    public static Rect hudSpace;

    public string activeHeadingSkinName;
    public string inactiveHeadingSkinName;
    public static GUIStyle activeHeadingSkin;
    public static GUIStyle inactiveHeadingSkin;

    public string activeBodyTextSkinName;
    public string inactiveBodyTextSkinName;
    public static GUIStyle activeBodyTextSkin;
    public static GUIStyle inactiveBodyTextSkin;

    public Texture defaultSliderTexture;
    public Texture defaultCaretTexture;
    public Texture defaultSliderStopTexture;

    public static UIGameStatus staticReference;

    public GUISkin defaultSkin;
    
    public bool isEnabled;
    public List<PlayerPanel> panels;

    int selectorHeight;
    int selectorWidth;

    public Texture PlayerPanelTexture;
    public Texture SelectedElementTexture;
    public Texture UnselectedElementTexture;

    public Texture CaretTexture;

    bool isSearchingForSessions;

    public bool isSpawningAllowed {
        get {
            return _isSpawningAllowed;
        }
    }

    bool _isSpawningAllowed;

    HostData[] foundSessions;

    Rect hostInfoPanelRect;

    UIElementRangedSelector serverSelector;

    float serverSelectorItemHeight = 20;

    Rect statusBarExtents;

    public EnhancedUIScene attachedUIScene;

    public WorldSpaceExtents hostButtonExtentObject;
    public WorldSpaceExtents hostPanelExtents;
    public WorldSpaceExtents joinPanelExtents;
    Rect joinSelectorExtents;

	int HostButtonPressed;
	bool SearchButtonPressed;
	int JoinButtonPressed;

    bool questSelectionUIActive;

    string gameName = "an unnamed GunBuds game";
    string port = "25012";
    string maxPlayer = "128";

    public void Start() {

        // Init runs here only when no object named NetworkManager exists in the scene.
        if (GameObject.Find("NetworkManager") == null) {
            Init();
        }
    }
    public void Init() {
        // Set first so code reached from the later steps can already use staticReference.
        staticReference = this;

        _isSpawningAllowed = true;
        panels = new List<PlayerPanel>();
        // One column per loot type plus one for the panels; for example, a 1920-pixel screen with
        // five loot types gives 1920 / 6 = 320.
        selectorWidth = Screen.width / (1 + System.Enum.GetValues(typeof(Loot.eLootTypes)).Length);
        // Five rows, one per local player slot, so 1080 / 5 = 216 on a 1080-pixel screen.
        selectorHeight = Screen.height / 5;
        // panels must exist and the selector sizes must already be set, because each panel's
        // rectangles are computed from them.
        SetupDefaultPlayerPanels();
        CreateServerSelector();

        activeHeadingSkin = defaultSkin.GetStyle(activeHeadingSkinName);
        inactiveHeadingSkin = defaultSkin.GetStyle(inactiveHeadingSkinName);
        activeBodyTextSkin = defaultSkin.GetStyle(activeBodyTextSkinName);
        inactiveBodyTextSkin = defaultSkin.GetStyle(inactiveBodyTextSkinName);
        // MakeRoomForQuestUI and ReclaimQuestUISpace later halve and double this height.
        hudSpace = new Rect(0, 0, Screen.width, Screen.height);

        int smallFontSize = 12;
        int largeFontSize = 18;
        smallFontSize = 30;
        largeFontSize = 30;

        if (Screen.width < 1000) {            
            activeHeadingSkin.fontSize = smallFontSize;
            inactiveHeadingSkin.fontSize = smallFontSize;
            activeBodyTextSkin.fontSize = smallFontSize;
            inactiveBodyTextSkin.fontSize = smallFontSize;
        } else {
            activeHeadingSkin.fontSize = largeFontSize;
            inactiveHeadingSkin.fontSize = largeFontSize;
            activeBodyTextSkin.fontSize = largeFontSize;
            inactiveBodyTextSkin.fontSize = largeFontSize;
        }

        UIElementSlider.defaultCaretTexture = defaultCaretTexture;
        UIElementSlider.defaultSliderTexture = defaultSliderTexture;
        UIElementSlider.defaultSliderStopTexture = defaultSliderStopTexture;
    }
    void _Update() {

        if (!isEnabled) {
            return;
        }
        // While a search is pending, selector input is ignored; the first non-empty poll ends the
        // search and feeds the hosts to the selector as its labels.
        if (isSearchingForSessions) {
            if (MasterServer.PollHostList().Length > 0) {
                isSearchingForSessions = false;
                foundSessions = MasterServer.PollHostList();
                serverSelector.SetTextAlias(foundSessions);
            }
        } else {
            if (serverSelector != null) {
               
                // The selector takes input only while the scene's right-hand choice is highlighted
                // and there is at least one host to pick.
                if (attachedUIScene.activeChoice == EnhancedUIScene.eButtonChoice.right && !serverSelector.isListEmpty()) {
                    serverSelector.isActive = true;
                } else {
                    serverSelector.isActive = false;
                }
                if (serverSelector.isActive && !attachedUIScene.isHidden) {
                    // All five left sticks are summed and scaled, so any player can scroll the
                    // list.
                    serverSelector.Scroll(AggregateAxisMotion("L_YAxis"));

                    int triggerIndex = IsAnyonePressing("A");
                    // A value of 0 means no controller pressed A this frame; 1 to 5 name the first
                    // one that did.
                    if (triggerIndex > 0) {
                        attachedUIScene.setHidden(true);
                        // currentValue indexes foundSessions, the same array the selector was
                        // given as labels.
                        Network.Connect(foundSessions[serverSelector.currentValue]);
                        RevealBase();
                    }
                }
            }
        }

        if (isSpawningAllowed) {
            NetworkManager.staticManager.SpawnPendingLocalPlayer();
        }

        CheckHelpfulModeToggle();
	}

    void CheckHelpfulModeToggle() {
        if (IsAnyonePressing("Back") != 0) {
            NetworkManager.staticManager.ToggleHelpfulMode();
        }
    }

    void SetupDefaultPlayerPanels() {
        // Slots 1 to 5 are stored at list positions 0 to 4, the order AddPlayer and RemovePlayer
        // rely on.
        for (int i = 1; i <= 5; i++) {
            PlayerPanel newPanel = new PlayerPanel();
            newPanel.extents = ComputePlayerPanelExtents(i);
            // The alert area sits right of the panel column and is two columns wide; with 320 by
            // 216 cells, slot 3 gets x 320, y 432, width 640.
            newPanel.alertTextExtents = new Rect(selectorWidth, (i - 1) * selectorHeight, selectorWidth * 2, selectorHeight);
            panels.Add(newPanel);
        }
    }
    public void AddPlayer(Character newPlayer) {
        // A panel already showing this player is reused; otherwise the fixed slot for the index is
        // taken, so localPlayerIndex must be 1 to 5 or the list lookup throws.
        PlayerPanel p = getPlayerPanelByPlayerIndex(newPlayer.localPlayerIndex);
        if (p == null) {                   
            p = panels[newPlayer.localPlayerIndex - 1];
        }
        p.target = newPlayer;               
        p.alertText = string.Empty;
        
    }
    public void RemovePlayer(Character player) {
        PlayerPanel p = getPlayerPanelByPlayerIndex(player.localPlayerIndex);
        if (p == null) {
            p = panels[player.localPlayerIndex - 1];
        }
        p.target = null;
        p.alertText = string.Empty;   
    }
    Rect ComputePlayerPanelExtents(int playerIndex) {
        // Slot 1 starts at y 0 and each later slot is one selectorHeight lower.
        return new Rect(0, (playerIndex - 1) * selectorHeight, selectorWidth, selectorHeight);
    }
	void _OnGUI () {
    }
    void DEBUG_ShowSeed() {
        Rect r = new Rect(Screen.width / 4f, Screen.height / 4, Screen.width / 4, Screen.height / 4);
        GUI.Label(r, NetworkedRandom.seed.ToString(), staticReference.defaultSkin.GetStyle("GB_LegibleTextDark"));
    }
    static void RevealBase() {
        NetworkManager.ToggleLoadingIndicator(false);

        GameObject staticMidground = GameObject.Find("StaticMidground");
        if (staticMidground) {
            GoboComponent.FadeTo(staticMidground.GetComponent<Renderer>(), new Color(1,1,1,0), 2.5f, 0.0f);
        }
    }
    public void DrawPlayerPanels() {
        foreach (PlayerPanel currentPanel in panels) {

            // Panels with no player are only considered while spawning is allowed, but the respawn
            // prompt below still needs a ghost target that may respawn.
            if (currentPanel.target || isSpawningAllowed) {

                if (currentPanel.target && currentPanel.target.isGhost && currentPanel.target.isAllowedToRespawn) {
                    GUI.DrawTexture(currentPanel.alertTextExtents, SelectedElementTexture);
                    GUILayout.BeginArea(currentPanel.alertTextExtents);
                    GUILayout.Label("  Press jump to respawn!", activeHeadingSkin);
                    GUILayout.EndArea();

                }
            }

            // Alert text is drawn for every panel, whether or not it has a player.
            DrawAlertText(currentPanel);
        }
    }
    void DrawAlertText(PlayerPanel p) {
        // The timer advances by Time.deltaTime on each draw; once it passes alertDuration the text
        // is cleared and the timer reset for the next alert.
        if (p.alertText != string.Empty) {
            p.alertTimer += Time.deltaTime;
            if (p.alertTimer > p.alertDuration) {
                p.alertText = string.Empty;
                p.alertTimer = 0.0f;
            } else {
                GUI.DrawTexture(p.alertTextExtents, SelectedElementTexture);
                GUILayout.BeginArea(p.alertTextExtents);
                GUILayout.Label(p.alertText, activeHeadingSkin);
                GUILayout.EndArea();
            }
        }
    }
    [RPC]
    public void QuestStarted(string newQuestName) {
        // The quest name is not used; every QuestStatus in the scene is notified.
        foreach (QuestStatus status in FindObjectsOfType<QuestStatus>()) {
            status.NotifyQuestStarted();
        }
    }
    [RPC]
    public void QuestProgressed(int eventType, int newAmount, int remaining) {
        // The break ends the loop after the first panel, so at most that panel receives the update
        // text.
        foreach (PlayerPanel p in panels) {
            if (!p.DEPRECATED_ignoreQuestUpdates) {
                // eventType is cast to QuestManager.eQuestEvent, so its enum name appears in the
                // message.
                p.alertText = "    update:\n    " + (QuestManager.eQuestEvent)eventType + " (" + newAmount + " remaining)";
            }
            break;
        }
    }

    [RPC]
    public void QuestCompleted(string questName) {
        foreach (PlayerPanel p in panels) {
            // Only panels with a player are touched; the quest name is added to that player's
            // completed list once, even if the RPC repeats.
            if (p.target) {
                QuestProgressionTracker t = p.target.GetComponent<QuestProgressionTracker>();
                if (!p.DEPRECATED_ignoreQuestUpdates) {
                    p.alertText = "quest complete!";
                    if (!t.completedQuests.Contains(questName)) {
                        t.completedQuests.Add(questName);
                    }

                    // Completing the quest named as the final quest also advances the player's
                    // new-game counter.
                    if (QuestManager.staticReference.finalQuest && questName == QuestManager.staticReference.finalQuest.name) {
                        t.AdvanceNewGameCounter();
                    }
                }
                // The character is saved even when the panel ignores quest updates.
                p.target.SaveCharacter();
            }
        }
    }

    void HostOrJoin() {
        Rect errorRect = hostInfoPanelRect;

        // Moving xMin keeps the right edge fixed, and the width increase then extends it; a rect
        // at x 100, width 200 becomes x 90, width 220, giving 10 pixels on each side and, by the
        // same steps, 30 above and below.
        errorRect.xMin -= 10;
        errorRect.width += 10;

        errorRect.yMin -= 30;
        errorRect.height += 30;

        GUI.DrawTexture(errorRect, SelectedElementTexture);

        if (isShowingServerError) {
            GUI.Label(hostInfoPanelRect, "Could not start server!\n\nPlease check your network and make sure\nyou are not already running a server\non this port", activeBodyTextSkin);
        } else {
            GUILayout.BeginArea(hostInfoPanelRect);
            GUILayout.Label("game name", activeBodyTextSkin);
            gameName = GUILayout.TextArea(gameName, 255, activeHeadingSkin);

            GUILayout.Label("port", activeBodyTextSkin);
            port = GUILayout.TextArea(port, 255, activeHeadingSkin);

            GUILayout.Label("max players", activeBodyTextSkin);
            maxPlayer = GUILayout.TextArea(maxPlayer, 255, activeHeadingSkin);

            GUILayout.EndArea();
        }

        int serverPort = 25012;
        bool isPortValid = true;
        
        int serverMaxPlayers = 128;
        bool isMaxPlayersValid = true;
        // int.Parse throws on empty or non-numeric text, which marks the field invalid instead of
        // escaping.
        try {
            serverPort = int.Parse(port);
        } catch (System.Exception) {
            isPortValid = false;
        }
        try {
            serverMaxPlayers = int.Parse(maxPlayer);
        } catch (System.Exception) {
            isMaxPlayersValid = false;
        }

        // HostButtonPressed holds the 1-based index of the player who pressed host, or 0 when no
        // request is pending.
        bool isServerStarting = HostButtonPressed > 0;

        if (isServerStarting) {
            if (gameName == string.Empty) {
                gameName = "an unnamed game";
            }
            if (!isPortValid) {
                serverPort = 25012;
            }
            if (!isMaxPlayersValid) {
                serverMaxPlayers = 128;
            }

            // The request is cleared only when both fields parse, so an invalid entry leaves it
            // pending and it is retried on every call.
            if (isPortValid && isMaxPlayersValid) {          
                NetworkManager.staticManager.CreateAndRegisterServer(HostButtonPressed, serverMaxPlayers, serverPort, gameName);
                HostButtonPressed = 0;

                // If the create call did not leave this peer running as a server, the error text
                // replaces the form for errorOnscreenDuration seconds.
                if (!Network.isServer) {
                    ShowServerError();
                }
                
            }
        }

        if (IsAnyonePressing("B") > 0) {
            SearchButtonPressed = true;
        }

        // A search starts on B, or on a join request while no hosts are known; both flags are
        // cleared so one request is sent per press.
        if (SearchButtonPressed || (JoinButtonPressed > 0 && foundSessions == null)) {
            foundSessions = null;
            MasterServer.RequestHostList(NetworkManager.staticManager.gameNetworkId);
            isSearchingForSessions = true;
            SearchButtonPressed = false;
            JoinButtonPressed = 0;
        }
        if (serverSelector != null) {
            serverSelector.Draw();
        }
    }
    void CreateServerSelector() {
        serverSelector = new UIElementRangedSelector(joinSelectorExtents, "Available games", foundSessions);
    }

    public void ToggleSpawning_TEMP(bool flag) {
    }


    /// <summary>
    /// Returns the lowest controller slot (1 to 5) whose button was pressed this frame, or held
    /// when allowNonSimultaneous is true, and 0 if none.
    /// </summary>
    static int IsAnyonePressing(string controllerButton, bool allowNonSimultaneous = false) {
        for (int i = 1; i <= 5; i++) {
            string fullControllerString = controllerButton + "_" + i;

            if (allowNonSimultaneous) {
                if (Input.GetButton(fullControllerString)) {
                    return i;
                }
            } else if (Input.GetButtonDown(fullControllerString)) {
                return i;
            }
        }
        return 0;
    }
    static float AggregateAxisMotion(string axis) {
        float result = 0;
        for (int i = 1; i <= 5; i++) {
            string fullControllerString = axis + "_" + i;

            result  += Input.GetAxis(fullControllerString);
        }

        // Five axes are summed but divided by 4, so two sticks fully up give (1 + 1) / 4 = 0.5.
        return result / 4f;
    }
    public IEnumerator HostButtonWasPressed(int pressingPlayerIndex) {
        // The flag is set only after the current frame ends, so the press is acted on by a later
        // HostOrJoin call.
        yield return new WaitForEndOfFrame();
        HostButtonPressed = pressingPlayerIndex;
    }

    public void JoinButtonWasPressed(int pressingPlayerIndex) {
        JoinButtonPressed = pressingPlayerIndex;
    }

    public void MakeRoomForQuestUI() {

        hudSpace.height /= 2;

        // Integer division drops odd remainders: 217 becomes 108, and ReclaimQuestUISpace restores
        // it to 216.
        selectorHeight /= 2;

        RecomputePlayerPanelExtents();

        NotifyPerPlayerUIOfResize();
    }
    public void ReclaimQuestUISpace() {

        hudSpace.height *= 2;
        selectorHeight *= 2;

        RecomputePlayerPanelExtents();

        NotifyPerPlayerUIOfResize();
    }

    void NotifyPerPlayerUIOfResize() {

        // Every local character must carry UIVending and UIWardrobe components, or GetComponent
        // returns null and the call throws.
        foreach (Character c in NetworkManager.staticManager.localCharacterList) {
            c.GetComponent<UIVending>().UpdateSelectorExtents();
            c.GetComponent<UIWardrobe>().UpdateExtents();
        }
    }
    void RecomputePlayerPanelExtents() {
        // Assumes exactly five panels, as SetupDefaultPlayerPanels creates.
        for (int i = 0; i < 5; i++) {
            Rect oldExtents = panels[i].extents;

            panels[i].extents = ComputePlayerPanelExtents(i + 1);

            // A panel switches to the compact view when it shrinks and back when it grows or stays
            // the same size.
            if (panels[i].extents.height < oldExtents.height) {
                panels[i].usingCompactView = true;
            } else {
                panels[i].usingCompactView = false;
            }
        }
    }


    public PlayerPanel getPlayerPanelByPlayerIndex(int i) {
        foreach (PlayerPanel p in panels) {
            // Matches only panels with a player, so an empty slot is never returned; the result is
            // null when no panel shows this index.
            if (p.target && p.target.localPlayerIndex == i) {
                return p;
            }
        }
        return null;
    }
        
    public float errorOnscreenDuration;

    bool isShowingServerError;
    bool isShowingPasswordError;

    public void ShowServerError() {
        isShowingServerError = true;
        // Invoke calls HideServerError by name after the delay, so renaming that method breaks the
        // timeout.
        Invoke("HideServerError", errorOnscreenDuration);
    }

    public void HideServerError() {
        isShowingServerError = false;
    }

    public void EnableSpawning() {
        _isSpawningAllowed = true;
    }
    public void DisableSpawning() {
        _isSpawningAllowed = false;

    }

    public QuestStatus questStatus;

    public float ALPHAHACK_quitTimer;
    public float ALPHAHACK_quitThreatDuration;
    public int ALPHAHACK_whoIsTryingToQuit = -1;
}
