/*
 * Presents a two-level quest picker to one character at a time: a list of major quests found by
 * walking the quest graph, the minor quests of the highlighted one, and a description panel.
 * BuildMajorQuestList starts from QuestManager's initial quest and uses per-player completion
 * records in questData to decide what appears. The underscore methods draw with immediate-mode GUI
 * and fill questData from network replies through ClientProvidesClientQuestData. Toggle, Update
 * and StartQuest instead fill it from the local save and hand drawing and input to m_screen after
 * a camera lerp. Both paths begin a quest through QuestManager.BeginQuest and then close the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  building of the quest selector, per the following design paradimgs:
/// 1. List of major quests (must complete, unlocks other quests, basically just hitting goals on the metaquest graph)
/// 2. If you have more than one major quest available, it lets you pick one
/// 3. If the major quest has un-fulfilled sub-quests, you must do one of those instead of the major quest
/// 4. Once the major quests in the list are completed, anything that they unlock becomes available at the next level of the list
/// </summary>

public class UIQuestSelector : MonoBehaviour
{
    /// start inner classes and misc setup variables
    public static UIQuestSelector staticReference;
    /// <summary>
    /// Flipped by both _Toggle and Toggle; while it is false the update and GUI methods return at
    /// once.
    /// </summary>
    public bool isActive = false;

    /// <summary>
    /// Completion record for one player: the names of the quests they finished, matched against
    /// Quest.name when playersCompleted is counted.
    /// </summary>
    class PlayerQuestData
    {
        public int connectionIndex;
        public int playerIndex;

        public List<string> completedQuests;
        public PlayerQuestData(int _connectionIndex, int _playerIndex)
        {
            connectionIndex = _connectionIndex;
            playerIndex = _playerIndex;
            completedQuests = new List<string>();
        }
    }

    // start gui selector box setup and running

    bool isInitialized = false; // after the local gamedata XML and all other players have chimed in on quest data
    bool hasAllQuestData = false;

    /// <summary>
    /// The major selector lists majorQuestList, and the minor selector is rebuilt from the
    /// highlighted major quest's minorQuests. Only the selector with isActive set receives
    /// scrolling.
    /// </summary>
    UIElementRangedSelector majorQuestSelector;
    UIElementRangedSelector minorQuestSelector;
    
    Rect uninitializedWarningExtents;

    string questDescription;
    Rect questDescriptionBoxExtents;
    Rect questDescriptionTextExtents;
    
    /// <summary>
    /// Null while closed; while it is set, toggle calls from any other character are ignored.
    /// </summary>
    Character user; // the character using this vendor

    public EnhancedUIBoxTemplate template;
    AdjustableBoxBorder majorQuestBox, minorQuestBox, questDescriptionBox; // references to the ui boxes generated for the quest selector

	// Use this for initialization
	void Start()
	{
        uninitializedWarningExtents = new Rect(Screen.width / 2, Screen.height / 2, 100, 100);

        // The description box fills the right third of the bottom half. At 1920x1080 that is x
        // 1267.2, y 540, 640 wide and 540 tall, and the text rect is inset 5 pixels on each side
        // and 20 at top and bottom.
        questDescriptionBoxExtents = new Rect(Screen.width * 0.66f, Screen.height / 2, Screen.width / 3, Screen.height / 2);

        questDescriptionTextExtents = questDescriptionBoxExtents;
        int padding = 5;
        questDescriptionTextExtents.xMin += padding;
        questDescriptionTextExtents.xMax -= padding;
        questDescriptionTextExtents.yMin += padding * 4;
        questDescriptionTextExtents.yMax -= padding * 4;

        staticReference = this;

        // Three separate copies of the shared message box prefab, one per column laid out by
        // UpdateBoxSizes.
        majorQuestBox = Instantiate(WorldUIElementManager.staticReference.messageBoxPrefab).GetComponent<AdjustableBoxBorder>();
        minorQuestBox = Instantiate(WorldUIElementManager.staticReference.messageBoxPrefab).GetComponent<AdjustableBoxBorder>();
        questDescriptionBox = Instantiate(WorldUIElementManager.staticReference.messageBoxPrefab).GetComponent<AdjustableBoxBorder>();
    }
	void _Update()
	{
        // Confirm and back are polled only while a user is set. A goes from major to minor or
        // starts a quest, and B steps back or closes.
        if (user && user.GetPlayerButtonDown("A")) ConfirmSelection();
        if (user && user.GetPlayerButtonDown("B")) DenySelection();
	}
	void _FixedUpdate()
	{
        // The selectors exist only after the quest list is built, so nothing runs until
        // isInitialized is true.
        if (!isActive || !isInitialized) return;

        // Values are captured before scrolling so that a change can be detected afterwards. Only
        // the active selector gets the stick, scaled by 1/8, so a full deflection passes 0.125 to
        // Scroll.
        int majorSelBeforeAction = majorQuestSelector.currentValue;
        int minorSelBeforeAction = minorQuestSelector.currentValue;
        if (majorQuestSelector.isActive) majorQuestSelector.Scroll(user.GetPlayerAxis("L_YAxis") / 8.0f);
        else if (minorQuestSelector.isActive) minorQuestSelector.Scroll(user.GetPlayerAxis("L_YAxis") / 8.0f);

        // A new major highlight makes the old minor list stale. It is rebuilt before the
        // description, which indexes into the new minor list.
        if (majorSelBeforeAction != majorQuestSelector.currentValue)
        {
            CreateMinorSelector();
            SetQuestDescription();
        }
        else if (minorSelBeforeAction != minorQuestSelector.currentValue) SetQuestDescription();
        // update as we scroll
	}
    void SetQuestDescription()
    {
        // Minor-quest fields are read first even when the major selector is active. This works
        // because BuildMajorQuestList admits only quests that have at least one minor quest, and
        // the minor selector is rebuilt whenever the major index changes.
        string flavorText = majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue].unlocalizedFlavorText;
        if (majorQuestSelector.isActive) flavorText = majorQuestList[majorQuestSelector.currentValue].unlocalizedFlavorText;

        // Turns literal backslash-n pairs in the stored text into real line breaks.
        flavorText = flavorText.Replace("\\n", "\n");

        string objectiveText = "Objectives:\n" + Quest.QuestObjectiveText(majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue]);
        if (majorQuestSelector.isActive) objectiveText = string.Empty;

        // questData.Count is the number of player records, so two records with one completion read
        // "(1/2 players ...)". playersCompleted holds the result of the last BuildMajorQuestList
        // run.
        string playerProgressText = "(" + majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue].playersCompleted + "/" + questData.Count + " players have already completed this quest)";
        if (majorQuestSelector.isActive) playerProgressText = string.Empty;

        // tile set and adjusted challenge level...
        string tileSet = majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue].tileSet.ToString();
        // The difficulty shown is QuestManager's NG+ adjusted level for the minor quest, not a
        // value stored on the quest.
        string destinationParameters = "difficulty rating " +
         QuestManager.staticReference.GetAdjustedChallengeLevelForNGPlus(majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue]);
        // With the major selector active, only the major quest's flavor text is shown. Otherwise
        // the text is tile set and difficulty, then objectives, flavor text and player progress,
        // separated by blank lines.
        if (majorQuestSelector.isActive) questDescription = flavorText;
        else questDescription = tileSet + " - " + destinationParameters + "\n" + objectiveText + "\n\n" + flavorText + "\n\n" + playerProgressText;
    }
	void _OnGUI()
	{
        if (!isActive) return;

        GUI.skin = UIGameStatus.staticReference.defaultSkin;
        
        // Until a network reply leads to BuildMajorQuestList, only a waiting label is drawn near
        // the screen centre.
        if (!isInitialized)
        {
            GUILayout.BeginArea(uninitializedWarningExtents);
            GUILayout.Label("Gathering quest data from other players...");
            GUILayout.EndArea();
        }
        else
        {
            majorQuestSelector.Draw();
            minorQuestSelector.Draw();
            // The description is drawn into the text bounds of the right-hand box placed by
            // UpdateBoxSizes.
            GUI.Label(questDescriptionBox.GetTextBounds(), questDescription, UIGameStatus.activeBodyTextSkin);
        }

    }
    
    /// <summary>
    /// Network-driven open and close. Only the current user, or anyone while no user is set, can
    /// toggle. Opening lays out the boxes and pauses spawning; if no list is built yet, it creates
    /// an empty questData and asks the other players for theirs, and the list is built when their
    /// replies arrive. Closing drops questData and clears isInitialized, so the next opening
    /// rebuilds from fresh data.
    /// </summary>
    public void _Toggle(Character frobber)
	{
        if (user && user != frobber) return;

        isActive = !isActive;
        frobber.ToggleMenuControlState();

        if (isActive)
        {
            UpdateBoxSizes();
            UIGameStatus.staticReference.ToggleSpawning_TEMP(false);

            user = frobber;

            if (!isInitialized)
            {
                questData = new List<PlayerQuestData>();
                NetworkManager.staticManager.RequestClientQuestData(); // ask all the other players for quest data with which to build this selection list...
            }

            // All three boxes take the user's camo from WardrobeManager, so they match the
            // character who opened the menu.
            WearableCamo character_camo = WardrobeManager.GetWearable(user.camoHandle) as WearableCamo;

            EnableAndApplyCamoTo(majorQuestBox, character_camo);
            EnableAndApplyCamoTo(minorQuestBox, character_camo);
            EnableAndApplyCamoTo(questDescriptionBox, character_camo);

            UIGameStatus.staticReference.MakeRoomForQuestUI();
        }
        else
        {
            UIGameStatus.staticReference.ToggleSpawning_TEMP(true);

            user = null; // empty it now

            questData = null;
            isInitialized = false; // need to rebuild quest selector with updated data on next use
            hasAllQuestData = false;

            majorQuestBox.SetEnabled(false);
            minorQuestBox.SetEnabled(false);
            questDescriptionBox.SetEnabled(false);

            UIGameStatus.staticReference.ReclaimQuestUISpace();
        }
    }

    /// <summary>
    /// Splits the bottom half of the screen into three equal columns: major, minor and description.
    /// At 1920x1080 each is 640 by 540, at x 0, 640 and 1280 and y 540. Integer division drops any
    /// leftover pixels.
    /// </summary>
    void UpdateBoxSizes()
    {
        int width = Screen.width / 3; // word wrap length
        int height = Screen.height / 2;

        majorQuestBox.TransformToWorld(new Rect(0.0f, height, width, height));
        minorQuestBox.TransformToWorld(new Rect(width, height, width, height));
        questDescriptionBox.TransformToWorld(new Rect(width * 2, height, width, height));
    }

    void EnableAndApplyCamoTo(AdjustableBoxBorder adjustableBoxBorder, WearableCamo camo)
    {
        adjustableBoxBorder.ApplyCamo(camo);
        adjustableBoxBorder.SetEnabled(true);
    }

    /// <summary>
    /// Focus starts on the major selector. The minor selector is built for the first highlighted
    /// major quest before the description is set, since SetQuestDescription reads both selectors.
    /// </summary>
    void CreateSelectors()
    {
        Rect majorExtents = majorQuestBox.GetTextBounds();
        majorQuestSelector = new UIElementRangedSelector(majorExtents, "--> Major quest <--", majorQuestList);

        CreateMinorSelector();

        majorQuestSelector.isActive = true;
        minorQuestSelector.isActive = false;

        SetQuestDescription();
    }

    /// <summary>
    /// Replaces the minor selector entirely, so its earlier position is discarded each time the
    /// major highlight moves.
    /// </summary>
    void CreateMinorSelector()
    {
        Rect minorExtents = new Rect(Screen.width * 0.33f, Screen.height / 2, Screen.width / 3, Screen.height / 2);
        minorExtents = minorQuestBox.GetTextBounds();
        minorQuestSelector = new UIElementRangedSelector(minorExtents, "minor quest", majorQuestList[majorQuestSelector.currentValue].minorQuests);
    }

    /// <summary>
    /// Replaced wholesale by BuildMajorQuestList; GetMajorQuests returns this same list object.
    /// </summary>
    List<Quest> majorQuestList = new List<Quest>();

    /// <summary>
    /// Walks the quest graph from QuestManager's initial quest, always taking quests from the front
    /// of a work list. For each quest it recounts playersCompleted from questData. If not every
    /// player finished the quest, its minor quests are queued, and if at least one did, the quests
    /// it unlocks are queued. A quest is listed only if it has minor quests, not every player
    /// completed it, and it is not listed yet. For example, with two records where only one
    /// finished A, A's minors and unlocks are all queued.
    /// </summary>
    void BuildMajorQuestList()
    {
        List<Quest> workingQuestList = new List<Quest>();

        List<Quest> resultMajorQuestList = new List<Quest>();

        workingQuestList.Add(QuestManager.staticReference.initialQuest);

        while (workingQuestList.Count > 0)
        {
            Quest thisQuest = workingQuestList[0];

            // each player is represented by their quest info (which holds which quests they have completed). how many of them have finished this one?
            thisQuest.playersCompleted = 0;

            bool bAddMinorQuestsToTheWorkingList = true;
            foreach (PlayerQuestData playerQuestData in questData)
            {
                if (playerQuestData.completedQuests.Contains(thisQuest.name)) thisQuest.playersCompleted++;
                else // dbg only
                {
                    string noNameMessage = thisQuest.name + " does not occur in this list: ";
                    foreach (string questUserHasntAttemptedYet in playerQuestData.completedQuests) noNameMessage += questUserHasntAttemptedYet + ",";
                }
            }

            // With an empty questData both counts are 0, so every quest counts as completed. No
            // minors are queued, nothing is unlocked, and the result is empty.
            if (thisQuest.playersCompleted != questData.Count)
            {
                foreach (Quest minorQuest in thisQuest.minorQuests) workingQuestList.Add(minorQuest);
            }
            else bAddMinorQuestsToTheWorkingList = false;

            if (thisQuest.playersCompleted > 0)
            {
                foreach (Quest unlockedQuest in thisQuest.questsUnlockedUponCompletion) workingQuestList.Add(unlockedQuest);
            }

            // thisQuest sits at index 0, so Remove takes it from the front. A quest reached by
            // several paths is processed again, and the Contains check keeps it listed only once.
            workingQuestList.Remove(thisQuest);

            if (thisQuest.minorQuests.Count != 0 && bAddMinorQuestsToTheWorkingList && !resultMajorQuestList.Contains(thisQuest)) resultMajorQuestList.Add(thisQuest);
        }

        majorQuestList = resultMajorQuestList;

        // _FixedUpdate and _OnGUI switch from the waiting label to the selectors based on this
        // flag.
        isInitialized = true;
        hasAllQuestData = false;
    }
    /// <summary>
    /// Receives one connection's data, for example "2|0 A B|1 C". The leading number is that
    /// client's NG+ level, and each "|" segment is a player index followed by space-separated
    /// completed quest names. Here the cached NG+ status drops to 2 if it was higher, and two
    /// records are added: player 0 with A and B, and player 1 with C. questData must already exist
    /// from an opening toggle. Each reply rebuilds the major list from all the records received so
    /// far.
    /// </summary>
    [RPC]
    public void ClientProvidesClientQuestData(int connectionIndex, string assembledQuestData)
    {
        int delimiter = assembledQuestData.IndexOf('|');
        int theirNGplus = int.Parse(assembledQuestData.Substring(0, delimiter));
        assembledQuestData = assembledQuestData.Substring(delimiter + 1);
        if (theirNGplus < QuestManager.staticReference.cachedNGPlusStatus) QuestManager.staticReference.cachedNGPlusStatus = theirNGplus;

        string[] playerDatasOnFlat = assembledQuestData.Split("|".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string playerData in playerDatasOnFlat)
        {
            // The first token is the player index. It is added along with the names and then
            // dropped by RemoveAt(0).
            string[] questNamesOnFlat = playerData.Trim('|').Split(' ');
            int playerIndex = int.Parse(questNamesOnFlat[0]);
            PlayerQuestData newPlayerQuestData = new PlayerQuestData(connectionIndex, playerIndex);
            foreach (string questName in questNamesOnFlat)
            {
                newPlayerQuestData.completedQuests.Add(questName.Trim());
            }
            newPlayerQuestData.completedQuests.RemoveAt(0);
            questData.Add(newPlayerQuestData);
        }
        hasAllQuestData = true;

        BuildMajorQuestList();
        Debug.LogError("quest list built");
    }
    /// <summary>
    /// On the major selector, when minor quests exist, A only moves focus to the minor selector.
    /// Otherwise the quest begun is the major quest itself if it has no minors, or else the
    /// highlighted minor quest. Then the loading indicator shows and Toggle closes the menu.
    /// </summary>
    void ConfirmSelection()
    {
        if (majorQuestSelector.isActive && majorQuestList[majorQuestSelector.currentValue].minorQuests.Count != 0)
        {
            majorQuestSelector.isActive = false;
            minorQuestSelector.isActive = true;
            SetQuestDescription();
        }
        else
        {
            // beginning the quest should actually take place on the actual server's version of the questmanager's major quest list
            Quest chosenQuest;
            if (majorQuestList[majorQuestSelector.currentValue].minorQuests.Count == 0) chosenQuest = majorQuestList[majorQuestSelector.currentValue];
            else chosenQuest = majorQuestList[majorQuestSelector.currentValue].minorQuests[minorQuestSelector.currentValue];

            QuestManager.staticReference.BeginQuest(chosenQuest);
            FindObjectOfType<LoadingIndicator>().SetVisible(true);
            Toggle(user);

            // Spawning stays paused after the menu closes while the quest loads.
            UIGameStatus.staticReference.ToggleSpawning_TEMP(false); // temporary...
        }
    }
    /// <summary>
    /// B backs out one level: from the minor selector to the major one, and from the major selector
    /// out of the menu.
    /// </summary>
    void DenySelection()
    {
        if (minorQuestSelector.isActive)
        {
            minorQuestSelector.isActive = false;
            majorQuestSelector.isActive = true;
            SetQuestDescription();
        }
        else if (majorQuestSelector.isActive) Toggle(user);
    }

    // GUI stuff above^^

    // toggles, whatever

    List<PlayerQuestData> questData;


    /// <summary>
    /// Local-save way of opening. Only the current user, or anyone while none is set, may toggle.
    /// Opening builds the major list from this machine's save alone, hides the health display,
    /// disables the tracking camera and lerps the regular camera to the UI camera. Closing tears
    /// down m_screen and lerps the camera back, with ReEnableTrackingCam registered for the end of
    /// that move.
    /// </summary>
    public void Toggle(Character frobber) {
        if (user && user != frobber)
            return;

        isActive = !isActive;
        frobber.ToggleMenuControlState();

        if (isActive) {
            user = frobber;
            questData = new List<PlayerQuestData>(); // was 'requestcquestdata'...

            BuildAvailableMajorQuests(); // was 'build and set current major quest'...

            NetworkManager.staticManager.ShowPlayerHealthDisplay(false);

            Utility.NullGuard(m_regularCamera, (TrackingCamera c) => { c.enabled = false; });
            Utility.NullGuard(m_regularCamera, (CameraLerper c) => {
                    // EnableScreen is registered as the lerp-complete callback, so m_screen.Init
                    // runs after the camera arrives rather than right away.
                    c.LerpCompleteCallback = EnableScreen;
                    c.LerpTo(m_uiCamera, m_lerpTime);
                });
        } else {
            user = null;

            m_screen.Uninit();
            Utility.NullGuard(m_regularCamera, (CameraLerper c) => {
                    c.LerpCompleteCallback += ReEnableTrackingCam;
                    c.UnLerp(m_lerpTime);
                });
        }
    }

    /// <summary>
    /// Unsubscribes itself first, so later lerps, such as the return on closing, do not initialize
    /// the screen again.
    /// </summary>
    private void EnableScreen() {
        // stop listening for anything else
        m_regularCamera.GetComponent<CameraLerper>().LerpCompleteCallback -= EnableScreen;
        m_screen.Init();
    }

    /// <summary>
    /// Unsubscribes itself so that the next opening's lerp does not fire it, then restores the
    /// health display and the tracking camera.
    /// </summary>
    private void ReEnableTrackingCam() {
        // stop listening for anything else
        m_regularCamera.GetComponent<CameraLerper>().LerpCompleteCallback -= ReEnableTrackingCam;

        NetworkManager.staticManager.ShowPlayerHealthDisplay(true);

        Utility.NullGuard(m_regularCamera, (TrackingCamera tc) => { tc.enabled = true; });
    }

    /// <summary>
    /// Because BuildMajorQuestList swaps in a new list object, a caller holding this result keeps
    /// the old list until it calls again.
    /// </summary>
    public IEnumerable<Quest> GetMajorQuests() {
        return majorQuestList;
    }

    private static Utility.NullGuardedAction<TrackingCamera> disableTrackingCamera;
        
    private static Utility.NullGuardedAction<TrackingCamera> enableTrackingCamera;

    /// <summary>
    /// Input for the m_screen path. Scrolling scales the stick by frame time and m_scrollSpeed, so
    /// at the default speed a full deflection moves about one unit per second. A starts the
    /// selection only when m_screen.Confirm returns true, and B closes only when m_screen.Deny
    /// returns true.
    /// </summary>
    private void Update() {
        if (!isActive) return;

        m_screen.ScrollSelectorBy(user.GetPlayerAxis("L_YAxis") * Time.deltaTime * m_scrollSpeed);
        if (user && user.GetPlayerButtonDown("A") && m_screen.Confirm()) {
            StartQuest(m_screen.GetQuestSelection());
        }
        if (user && user.GetPlayerButtonDown("B") && m_screen.Deny()) Toggle(user);
    }

    /// <summary>
    /// Begins the quest and shows the loading indicator if the scene has one, then closes the menu.
    /// Spawning is switched off after closing so that it stays paused.
    /// </summary>
    private void StartQuest(Quest pNewQuest) {
        QuestManager.staticReference.BeginQuest(pNewQuest);

        LoadingIndicator li = FindObjectOfType<LoadingIndicator>();
        if (li) {
            li.SetVisible(true);
        } else {
            Debug.LogWarning("LoadingIndicator missing");
        }

        Toggle(user);

        UIGameStatus.staticReference.ToggleSpawning_TEMP(false); // temporary...
    }

    /// <summary>
    /// Builds a single record, with indices 0 and 0, from the keys of the save's completed-quest
    /// object. questData.Count is then 1, so a quest counts as fully completed as soon as this save
    /// has it.
    /// </summary>
    private void BuildAvailableMajorQuests() {
        questData.Clear();

        // just build a local player quest data from the save GA
        PlayerQuestData playerQuestData = new PlayerQuestData(0, 0);
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> quest in SaveGame.sInstance.m_saveData[SaveGame.kCompletedQuestKey].AsObject) {
            playerQuestData.completedQuests.Add(quest.Key);
        }
        questData.Add(playerQuestData);

        BuildMajorQuestList();
    }

    public Camera m_regularCamera;
    public Camera m_uiCamera;
    public UiQuestSelectorScreen m_screen;

    /// <summary>
    /// Seconds taken by the camera move in both directions.
    /// </summary>
    public float m_lerpTime = 0.25f;
    public float m_scrollSpeed = 1.0f;
}
