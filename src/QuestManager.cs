/*
 * Tracks one active quest as a map from each required event to its remaining count, counts it down
 * as gameplay events arrive through the static BroadcastQuestEvent, and handles the two endings:
 * the map emptying, or every character being a ghost. Init has to run first, because it sets the
 * static reference, derives the NG+ multiplier from the save and resolves each quest's runtime
 * parent across the whole graph reachable from initialQuest. Both endings start a celebration that
 * triggers the camera teleport and register a level-destruction callback. Once the level is gone,
 * OnLevelUnloadComplete_Internal saves progress and either picks the next quest or rolls the
 * credits. Vending, flag and wardrobe unlocks are only queued as flags, and a delayed coroutine
 * applies them later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Kinds of gameplay event a quest can require; the integer value of the enum is what gets
    /// passed to UIGameStatus.QuestProgressed.
    /// </summary>
    public enum eQuestEvent
    {
        EnemyKilled,
        EliteKilled,
        GunFired,
        FoundRiduclousTreasure,
        SmashedDestructible,
        None
    }

    /// <summary>
    /// Set by Init. Until then it is null, and BroadcastQuestEvent drops every event with a
    /// warning.
    /// </summary>
    public static QuestManager staticReference;

    public Quest initialQuest;
    public Quest finalQuest;
    /// <summary>
    /// Set by BeginQuest and cleared on failure. Its requiredEvents and requiredEventsQty lists are
    /// read in parallel by index.
    /// </summary>
    public Quest activeQuest;
    /// <summary>
    /// Remaining count for each required event of the active quest. An entry is removed when it
    /// reaches zero, so an empty map means every objective is met; while the map is null,
    /// HandleQuestEvent ignores all events.
    /// </summary>
    Dictionary<eQuestEvent, int> activeQuestProgress;

    public GameObject successBanner;
    /// <summary>
    /// Seconds ExecuteQueuedUnlocks waits before applying the queued unlocks, unless it is called
    /// with immediate set.
    /// </summary>
    public float unlockDelay;
    public Quest VendingUnlockQuest;
    public Quest FlagUnlockQuest;
    public Quest WardrobeUnlockQuest;
    /// <summary>
    /// Each flag is set by QueueUnlocks when its matching quest finishes, or always in the demo,
    /// and is applied and then cleared by ExecuteQueuedUnlocks.
    /// </summary>
    bool queueVendingUnlock;
    bool queueFlagUnlock;
    bool queueWardrobeUnlock;

    /// <summary>
    /// Multiplies every quest's challenge level. Set in Init, and raised by
    /// QuestProgressionTracker.AdvanceNewGameCounter.
    /// </summary>
    public int cachedNGPlusStatus;

    /// <summary>
    /// Fog colour that BeginQuest fades to for quests marked isDark; all other quests fade to
    /// opaque black.
    /// </summary>
    public Color darkFogOfWarColor;
    private static string kTriggerCreditsKey = "TriggerCredits";

    public GameObject m_creditsPrefab;
    private GameObject m_credits;
    /// <summary>
    /// Set by ShowCredits. While it is true, FixedUpdate polls for the A button.
    /// </summary>
    private bool m_areCreditsRunning = false;

    /// <summary>
    /// Makes ShowCredits play the mean ending music instead of the nice one.
    /// </summary>
    public bool m_useMeanEnding = false;

    // big static function bank:

    static Utility.NullGuardedAction<BoinkComponent> SuccessBannerBoinkIn = b => { b.BoinkIn(); };
    /// <summary>
    /// Banner actions applied through Utility.NullGuard. BeginCelebration uses the boink-in and
    /// loading-gobo pair, and EndCelebration uses the boink-out and gobo-stop pair.
    /// </summary>
    static Utility.NullGuardedAction<GoboComponent> SuccessBannerGoboLoading = c => { c.StartGobo(GoboComponent.eType.loading); };
    static Utility.NullGuardedAction<BoinkComponent> SuccessBannerBoinkOut = b => { b.BoinkOut(); };
    static Utility.NullGuardedAction<GoboComponent> SuccessBannerGoboStop = c => { c.StopGoboOnNextCycle(); };

    public void Init()
    {
        staticReference = this;

        // Starts at 1 because it multiplies the challenge level; with 0, every quest's difficulty
        // would come out as 0. Each finished run (the save's ng+) adds one.
        cachedNGPlusStatus = 1 + SaveGame.sInstance.m_saveData[SaveGame.kNgPlusKey].AsInt;

        BuildHierarchy();

        // this demo also has to handle unlocks on its own since it has no campaign. this is a bit gross.
        if (NetworkManager.staticManager.isDemo)
        {
            // In the demo, QueueUnlocks sets all three flags whatever quest it is given, and the
            // unlock coroutine runs now because there is no campaign completion to start it.
            QueueUnlocks((Quest)null);
            StartCoroutine(ExecuteQueuedUnlocks());
        }
    }

    /// <summary>
    /// Collects every quest reachable from initialQuest, then points each minor quest's
    /// runTimeParent at the quest that lists it. If a quest is listed as minor by two parents, the
    /// one later in the list wins.
    /// </summary>
    void BuildHierarchy()
    {

        List<Quest> list = new List<Quest>();
        list.Add(initialQuest);

        AddChildrenAndUnlocks(initialQuest, list);

        // resolve runtime parents
        foreach (Quest q in list)
        {
            foreach (Quest q2 in q.minorQuests)
            {
                q2.runTimeParent = q;

            }
        }

        string savedCurrentQuest = (string)SaveGame.sInstance.m_saveData["currentQuest"];
        // An empty saved name starts at initialQuest. A saved name that matches no collected quest
        // makes Find return null, and that null is what NewQuestBegun receives.
        Quest startQuest = string.IsNullOrEmpty(savedCurrentQuest) ? initialQuest : list.Find(q => q.name == savedCurrentQuest);
        QuestBuddyUI.NewQuestBegun(startQuest, false);
    }

    /// <summary>
    /// Depth-first walk over both the minor quests and the completion unlocks. The Contains check
    /// adds each quest once and stops cycles; for example, if A has minor quest B and unlock C, and
    /// C unlocks A again, the list ends as A, B, C. Null entries are skipped in the unlock list.
    /// </summary>
    void AddChildrenAndUnlocks(Quest q, List<Quest> list)
    {


        foreach (Quest q2 in q.minorQuests)
        {
            if (!list.Contains(q2))
            {
                list.Add(q2);
                AddChildrenAndUnlocks(q2, list);
            }
        }

        foreach (Quest q3 in q.questsUnlockedUponCompletion)
        {
            if (q3 != null)
            {
                if (!list.Contains(q3))
                {
                    list.Add(q3);
                    AddChildrenAndUnlocks(q3, list);
                }
            }
        }
    }

    /// <summary>
    /// Fails the quest once no local or remote character is left alive.
    /// </summary>
    public void CheckForFailure()
    {
        if (IsEveryoneDead())
        {
            FailQuest(true);
        }
    }

    /// <summary>
    /// During the credits, any player pressing A resets the menu state and reloads the base scene.
    /// </summary>
    void FixedUpdate()
    {
        if (m_areCreditsRunning)
        {
            if (Utility.IsAnyonePressing("A", false) > 0)
            {
                MenuStar.GameHasBeenReset();
                Application.LoadLevel("gunbuds_base_noship");
            }
        }
    }

    /// <summary>
    /// Replacing the progress map with an empty one makes every later event miss ContainsKey. The
    /// celebration runs without the banner, and the rest of the failure is deferred to
    /// OnLevelUnloadCompleteQuestFail once the rule set has finished destroying the level.
    /// </summary>
    void FailQuest(bool serverRequested = false)
    {
        activeQuestProgress = new Dictionary<eQuestEvent, int>();

        BeginCelebration(false);
        LevelAssemblerRuleSetBase adventureRules = UnityEngine.Object.FindObjectOfType<LevelAssemblerRuleSetBase>();
        adventureRules.m_destructionCompleteCallback += OnLevelUnloadCompleteQuestFail;
    }

    /// <summary>
    /// Immediate failure path: clears the quest, closes barriers and spawning, then fades the fog
    /// to black and sends each local character back to base.
    /// </summary>
    void _FailQuest(bool serverRequested)
    {
        // close out quest
        activeQuest = null;
        activeQuestProgress = new Dictionary<eQuestEvent, int>();

        // shut down all spawns
        NetworkManager.staticManager.ToggleBarriers(true, true);
        UIGameStatus.staticReference.ToggleSpawning_TEMP(true);

        bool calledUnload = false;
        foreach (Character c in NetworkManager.staticManager.localCharacterList)
        {
            // the FogOfWar material's color will fade to blacked out with a lerp cycle
            CharacterMovement movement = c.GetComponent<CharacterMovement>();
            StartCoroutine(FadeFogOfWar(new Color(0, 0, 0, 1), movement.returnToBaseDelay));

            // move back to base
            StartCoroutine(movement.ReturnToBase());

            // Only the first local character ends the music and schedules UnloadLevel, so the
            // level is unloaded once even with several local players; that character's
            // returnToBaseDelay sets the timing.
            if (calledUnload == false)
            {
                calledUnload = true;
                LevelAssembler.staticReference.EndMusic();
                Invoke("UnloadLevel", movement.returnToBaseDelay);
            }
        }
    }

    /// <summary>
    /// Reached both through Invoke and as a camera pop-in callback. It removes itself from the
    /// pop-in callbacks so that a later teleport does not unload again.
    /// </summary>
    void UnloadLevel()
    {
        TrackingCamera.mainCamera.m_popInCallbacks -= UnloadLevel;
        EndCelebration();
        LevelAssembler.staticReference.UnloadLevel();
    }

    /// <summary>
    /// The remote list is checked only when every local character is a ghost. With no characters at
    /// all in either list, the result is true.
    /// </summary>
    public bool IsEveryoneDead()
    {
        bool bWipeOut = true;
        foreach (Character c in NetworkManager.staticManager.localCharacterList)
        {
            if (!c.isGhost)
            {
                bWipeOut = false;
                break;
            }
        }

        if (bWipeOut)
        {
            foreach (Character c in NetworkManager.staticManager.remoteCharacterList)
            {
                if (!c.isGhost)
                {
                    bWipeOut = false;
                    break;
                }
            }
        }

        return bWipeOut;
    }

    /// <summary>
    /// Counts one occurrence of e against the active quest. Events the quest does not require, or
    /// whose objective is already finished, are ignored.
    /// </summary>
    public void HandleQuestEvent(eQuestEvent e)
    {
        if (activeQuestProgress == null)
        {
            return;
        }

        if (!activeQuestProgress.ContainsKey(e))
        {
            return;
        }

        activeQuestProgress[e]--;

        QuestProgressTextSource progressSource = FindObjectOfType<QuestProgressTextSource>();
        if(progressSource && e == activeQuest.requiredEvents[0])
        {
            // The progress line follows the first required event (QuestBuddyUI inits it with that
            // one). Example: qty 10, remaining 7, shows 3.
            progressSource.UpdateCompletedAmount(activeQuest.requiredEventsQty[0] - activeQuestProgress[e]);
        }

        // Still outstanding: the UI gets the remaining count and the total, which is looked up at
        // the event's first position in requiredEvents.
        if (activeQuestProgress[e] > 0)
        {
            int eventIdx = activeQuest.requiredEvents.IndexOf(e);
            UIGameStatus.staticReference.QuestProgressed((int)e, activeQuestProgress[e], activeQuest.requiredEventsQty[eventIdx]);
        }
        else
        {
            // Removing the finished entry turns later copies of this event into no-ops and lets
            // Count reach zero once every objective is done.
            activeQuestProgress.Remove(e);

            // All objectives are done: name the quest complete, queue its unlocks and start the
            // success celebration.
            if (activeQuestProgress.Count == 0)
            {
                UIGameStatus.staticReference.QuestCompleted(activeQuest.name);

                QueueUnlocks(activeQuest);

                BeginCelebration();

                // check if this completes the parent quest, if there is one
                if ( activeQuest.runTimeParent )
                {
                    // The parent is complete when every sibling has a nonzero playersCompleted.
                    // The active quest is skipped, since it has only just finished.
                    bool parentComplete = true;
                    foreach( Quest q in activeQuest.runTimeParent.minorQuests )
                    {
                        if ( q != activeQuest && q.playersCompleted == 0 )
                        {
                            parentComplete = false;
                        }
                    }

                    if ( parentComplete )
                    {
                        UIGameStatus.staticReference.QuestCompleted( activeQuest.runTimeParent.name );

                        QueueUnlocks(activeQuest.runTimeParent);
                    }
                }

                LevelAssemblerRuleSetBase adventureRules = UnityEngine.Object.FindObjectOfType<LevelAssemblerRuleSetBase>();
                // Saving and choosing the next quest wait for OnLevelUnloadCompleteQuestSuccess,
                // which runs after the level has been destroyed.
                adventureRules.m_destructionCompleteCallback += OnLevelUnloadCompleteQuestSuccess;
                
            }
        }
    }

    // attach this delegate to your pre destruction event callback in RuleSet
    public void OnLevelUnloadCompleteQuestSuccess()
    {
        OnLevelUnloadComplete_Internal(true);
    }

    // attach this delegate to your pre destruction event callback in RuleSet
    public void OnLevelUnloadCompleteQuestFail()
    {
        OnLevelUnloadComplete_Internal(false);
    }

    /// <summary>
    /// Runs after the level is destroyed. It resets the camera, records success, and then either
    /// starts the credits or hands a quest to the buddy UI.
    /// </summary>
    private void OnLevelUnloadComplete_Internal(bool pIsQuestSuccess)
    {
        TrackingCamera.mainCamera.HackBackToStart(new Vector2(-1000.0f, -1000.0f));

        int numCompleteMinorComplete = 0; // the quest will teleport to next at N+1 where N is this variable value
        if (pIsQuestSuccess)
        {

            // save progress every time some quests get completed
            if (NetworkManager.staticManager.m_isStoryMode) // Don't save in adventure mode!
            {
                SaveGame.sInstance.m_saveData["completedQuests"][activeQuest.name] = "true";
            }
            // The save is written in every mode; only the completion record above is limited to
            // story mode.
            SaveGame.DoSave();

            // count completed minor quests to determine starting point if player quits midway
            if (activeQuest.runTimeParent != null)
            {
                // Counts the siblings recorded as complete in the save, including the one written
                // just above.
                foreach (Quest q in activeQuest.runTimeParent.minorQuests)
                {
                    bool bComplete = IsQuestComplete(q);
                    if (bComplete)
                    {
                        ++numCompleteMinorComplete;
                    }
                }
            }
        }


        // With no active quest there is nothing to continue from, so the buddy UI is left as it
        // is.
        if (!activeQuest)
        {
            return;
        }
        // The default target resumes the parent, or the same quest when it has no parent. Failures
        // and unfinished sets of non-choice minor quests keep this value.
        Quest nextQuest = (activeQuest.runTimeParent == null) ? activeQuest : activeQuest.runTimeParent;

        // we exit out of manager here if the story mode isn't done
        if (pIsQuestSuccess)
        {
            // Advances only when the quest stands alone, is one pick among choice minor quests,
            // completes its parent's whole set, or play is outside story mode. Example: a parent
            // with 3 non-choice minor quests, 2 of them recorded complete, stays on the parent.
            if (
                (activeQuest.runTimeParent == null) ||
                (activeQuest.runTimeParent.areMinorQuestsChoices == true) ||
                (numCompleteMinorComplete >= activeQuest.runTimeParent.minorQuests.Count) ||
                !NetworkManager.staticManager.m_isStoryMode
                )
            {

                // root quest or elective subquest
                if ((activeQuest.runTimeParent == finalQuest) || 
                    (activeQuest == finalQuest) ||
                    !NetworkManager.staticManager.m_isStoryMode)
                {
                    // Finishing the final quest or one of its minor quests, or any quest outside
                    // story mode, creates the credits. ShowCredits is deferred to the camera's
                    // pop-in after the teleport, and the method returns without giving the buddy
                    // UI a new quest.
                    m_credits = Instantiate(m_creditsPrefab) as GameObject;
                    m_credits.transform.position = new Vector3(0.0f, 0.0f, -100.0f);
                            
                    TrackingCamera.mainCamera.m_popInCallbacks += ShowCredits;
                    TrackingCamera.mainCamera.GetComponent<Animator>().SetTrigger("TriggerTeleport");
                    return;
                }
                else
                {
                    // A root quest moves on to its first unlock. A choice minor quest moves to its
                    // own first unlock, and a completed non-choice set moves to the parent's first
                    // unlock. The chosen name is saved as currentQuest, so BuildHierarchy resumes
                    // there.
                    if (activeQuest.runTimeParent == null)
                    {
                        nextQuest = activeQuest.questsUnlockedUponCompletion[0];
                    }
                    else
                    {
                        nextQuest = (activeQuest.runTimeParent.areMinorQuestsChoices) ? activeQuest.questsUnlockedUponCompletion[0] : activeQuest.runTimeParent.questsUnlockedUponCompletion[0];
                    }

                    SaveGame.sInstance.m_saveData["currentQuest"] = nextQuest.name;
                    SaveGame.DoSave();
                }
            }
        }
        // A failed quest is no longer active, so the buddy begins it again.
        if (!pIsQuestSuccess) activeQuest = null;
        QuestBuddyUI.NewQuestBegun(nextQuest, true);
    }

    /// <summary>
    /// Runs as a pop-in callback. It switches the music, disables the tracking camera, starts the
    /// credits animation and resets story progress while keeping the other save keys. ng+ is
    /// written as "1", so the next Init yields a multiplier of 2.
    /// </summary>
    public void ShowCredits()
    {
        AudioManager.eMusicState state = m_useMeanEnding ? AudioManager.eMusicState.MeanEnding : AudioManager.eMusicState.NiceEnding;
        AudioManager.sInstance.SetMusicState(state);

        TrackingCamera.mainCamera.GetComponent<Camera>().enabled = false;
        m_credits.GetComponentInChildren<Animator>().SetTrigger(kTriggerCreditsKey);

        // reset save file
        SaveGame.sInstance.m_saveData.Remove("completedQuests");
        SaveGame.sInstance.m_saveData["ng+"] = "1";
        SaveGame.sInstance.m_saveData.Remove("currentQuest");
        SaveGame.DoSave();

        m_areCreditsRunning = true;
    }

    /// <summary>
    /// Removes the credits object if there is one and stops FixedUpdate from polling for A.
    /// </summary>
    public void DestroyCredits()
    {
        if ( m_credits )
        {
            Destroy(m_credits);
        }
        m_areCreditsRunning = false;
    }

    public void DebugForceCompleteActiveQuest()
    {
        if (activeQuestProgress == null)
        {
            return;
        }

        // send every remaining required event, as if it had happened, until the quest completes
        foreach (eQuestEvent e in new List<eQuestEvent>(activeQuestProgress.Keys))
        {
            // The key list was copied beforehand because HandleQuestEvent removes entries during
            // this loop. Each pass lowers the count by one, and the loop ends when the entry is
            // removed at zero or below.
            while (activeQuestProgress.ContainsKey(e))
            {
                HandleQuestEvent(e);
            }
        }
    }

    /// <summary>
    /// Makes newQuest active: fades the fog, fills the progress map, scales the level difficulty,
    /// tells the UI and generates the level.
    /// </summary>
    public void BeginQuest(Quest newQuest)
    {
        Debug.LogError("beginning new quest " + newQuest);
        activeQuest = newQuest;

        if (activeQuest.isDark)
        {
            StartCoroutine(FadeFogOfWar(darkFogOfWarColor, 1.0f));
        }
        else
        {
            StartCoroutine(FadeFogOfWar(new Color(0, 0, 0, 1), 1.0f));
        }

        activeQuestProgress = new Dictionary<eQuestEvent, int>();
        for (int i = 0; i < activeQuest.requiredEvents.Count; ++i)
        {
            // requiredEventsQty must be at least as long as requiredEvents, and a repeated event
            // makes Dictionary.Add throw.
            activeQuestProgress.Add(activeQuest.requiredEvents[i], activeQuest.requiredEventsQty[i]);
        }
        // Example: a challengeLevel of 3 with cachedNGPlusStatus at 2 gives a difficultyScalar of
        // 6.
        LevelAssembler.staticReference.difficultyScalar = GetAdjustedChallengeLevelForNGPlus(activeQuest);

        UIGameStatus.staticReference.QuestStarted(newQuest.name);

        QuestBuddyUI.NewQuestBegun(newQuest, false);

        NetworkManager.staticManager.GenerateLevel();
    }

    /// <summary>
    /// Lerps the material colour of the object named FogOfWar toward fadeColor, one step per frame.
    /// It stops at once if there is no such object or the colour already matches. Example: with
    /// fadeTime 1, at 0.5 s elapsed the colour is halfway between the two.
    /// </summary>
    public static IEnumerator FadeFogOfWar(Color fadeColor, float fadeTime)
    {
        GameObject g = GameObject.Find("FogOfWar");
        if (g != null)
        {
            Color initialColor = g.GetComponent<Renderer>().material.color;
            if (initialColor == fadeColor)
            {
                yield break;
            }

            float t = 0;
            do
            {
                g.GetComponent<Renderer>().material.color = Color.Lerp(initialColor, fadeColor, t / fadeTime);
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
            } while (t < fadeTime);
        }
    }

    /// <summary>
    /// Static entry point, so event sources need no reference to the manager.
    /// </summary>
    public static void BroadcastQuestEvent( eQuestEvent e )
    {
        if ( staticReference != null )
        {
		    staticReference.HandleQuestEvent( e );
        }
        else
        {
            Debug.LogWarning( "Skipping quest event broadcast because QuestManager.staticReference is null" );
        }
	}

    /// <summary>
    /// Shared by success and failure; bIsGoodNews set to false skips the banner. The callbacks are
    /// registered on the camera before the teleport trigger is set.
    /// </summary>
    public void BeginCelebration(bool bIsGoodNews=true)
    { 
        // make sure no one is currently in the crafting window
        UICrafting.CloseAll();

        // Show the success banner
        if ( bIsGoodNews )
        {
            Utility.NullGuard(successBanner, SuccessBannerBoinkIn);
            Utility.NullGuard(successBanner, SuccessBannerGoboLoading);
        }
        
        // forbid quest abandoning
        QuestAbandoner.Disallow();

        LevelAssembler.staticReference.EndMusic();

        LevelAssemblerRuleSetBase adventureRules = UnityEngine.Object.FindObjectOfType<LevelAssemblerRuleSetBase>();
        if (adventureRules)
        {
            if (LevelAssemblerRuleSetBase.IsAdventureMode())
            {
                // Assigning null drops every earlier pop-in callback, so CloseAdventureLevel is
                // the only one left.
                TrackingCamera.mainCamera.m_popInCallbacks = null;
                TrackingCamera.mainCamera.m_popInCallbacks += LockAndKeyData.CloseAdventureLevel;
            } else
            {
                TrackingCamera.mainCamera.m_popInCallbacks += UnloadLevel; // This calls the virtual "OnLevelUnloadComplete", and results in the quest manager "OnLevelUnloadComplete" being called
                TrackingCamera.mainCamera.m_popInCallbacks += ClearOnGroundState;

                QuestBuddyUI.QueueHideBackground();
            }
        }

        TrackingCamera.mainCamera.GetComponent<Animator>().SetTrigger("TriggerTeleport");
    }

    /// <summary>
    /// Clears airborne status on every ground sensor in the scene.
    /// </summary>
    public void ClearOnGroundState()
    {
        var onGroundSensors = FindObjectsOfType<OnGroundSensor>();
        foreach ( var sensor in onGroundSensors )
        {
            sensor.ClearAirborneStatus();
        }
    }

    /// <summary>
    /// RPC variant that sends local characters back to base and schedules UnloadLevel and
    /// EndCelebration together.
    /// </summary>
    [RPC]
    void BeginCelebration_old()
    {
        Utility.NullGuard(successBanner, SuccessBannerGoboLoading);

        // shut down all spawns
        NetworkManager.staticManager.ToggleBarriers(true, true);
        UIGameStatus.staticReference.ToggleSpawning_TEMP(true);

        NetworkManager.staticManager.isCelebration = true;

        float celebrationDuration = 0.1f;
        foreach (Character c in NetworkManager.staticManager.localCharacterList)
        {
            CharacterMovement movement = c.GetComponent<CharacterMovement>();
            // Each iteration overwrites the duration, so the last local character's return delay
            // plus warp time is used. With no local characters the duration stays at 0.1 s.
            celebrationDuration = movement.returnToBaseDelay + c.GetComponentInChildren<WarpInComponent>().warpDuration;
            StartCoroutine(movement.ReturnToBase());
        }

        LevelAssembler.staticReference.EndMusic();

        Invoke("UnloadLevel", celebrationDuration);
        Invoke("EndCelebration", celebrationDuration);
    }

    void EndCelebration()
    {
        // Compared with a squared length, so characters farther than 5 units are pulled to 5 units
        // from the camera.
        float fiveSQ = 5.0f * 5.0f;
        foreach (Character c in NetworkManager.staticManager.localCharacterList)
        {
            Vector2 delta = c.rootRigidbody2D.transform.position - TrackingCamera.mainCamera.transform.position;
            if (delta.sqrMagnitude > fiveSQ)
            {
                // Example: a character at offset (6, 8) from the camera, a length of 10, is moved
                // to offset (3, 4).
                c.rootRigidbody2D.transform.position = (Vector2)TrackingCamera.mainCamera.transform.position + delta.normalized * 5.0f;
            }

            c.GetComponent<CharacterMovement>().ForceSlide();
            c.rootRigidbody2D.velocity = Vector2.zero;
        }

        Utility.NullGuard(successBanner, SuccessBannerBoinkOut);
        Utility.NullGuard(successBanner, SuccessBannerGoboStop);

        StartCoroutine( ExecuteQueuedUnlocks() );
        NetworkManager.staticManager.isCelebration = false;
    }

    /// <summary>
    /// Matches by name so that quests stored as strings can trigger unlocks.
    /// </summary>
    public void QueueUnlocks(string questName)
    {
        // In the demo every condition passes, so all three unlocks are queued whatever the name.
        // An unset unlock field skips the name comparison.
        if ((VendingUnlockQuest && questName == VendingUnlockQuest.name) || NetworkManager.staticManager.isDemo )
        {
            QueueUnlocks(VendingUnlockQuest);
        }
        if ((WardrobeUnlockQuest && questName == WardrobeUnlockQuest.name) || NetworkManager.staticManager.isDemo )
        {
            QueueUnlocks(WardrobeUnlockQuest);
        }
        if ((FlagUnlockQuest && questName == FlagUnlockQuest.name) || NetworkManager.staticManager.isDemo )
        {
            QueueUnlocks(FlagUnlockQuest);
        }
    }

    /// <summary>
    /// Compares q by reference against the three unlock quests; in the demo all three flags are set
    /// whatever q is.
    /// </summary>
    public void QueueUnlocks(Quest q)
    {
        // This function is used for both unlocking based on current quest and queue unlock on spawn. Need to be aware of where it's
        // being called from before making any modifications to this function.
        if (q == VendingUnlockQuest || NetworkManager.staticManager.isDemo)
        {
            queueVendingUnlock = true;
        }
        if (q == WardrobeUnlockQuest || NetworkManager.staticManager.isDemo)
        {
            queueWardrobeUnlock = true;
        }
        if (q == FlagUnlockQuest || NetworkManager.staticManager.isDemo)
        {
            queueFlagUnlock = true;
        }
    }

    /// <summary>
    /// Waits unlockDelay seconds unless immediate is set, then reveals each queued station found in
    /// the scene through its own ShowAndEnable coroutine. All three flags are cleared afterward
    /// even when the object was missing, so an unlock whose object is absent is dropped.
    /// </summary>
    public IEnumerator ExecuteQueuedUnlocks(bool immediate = false)
    {
        if ( !immediate )
        {
            yield return new WaitForSeconds(unlockDelay);
        }

        if (queueVendingUnlock)
        {
            FrobVendor vendingMachine = FindObjectOfType<FrobVendor>();
            if (vendingMachine)
            {
                StartCoroutine(vendingMachine.ShowAndEnable(false));
            }
        }

        if (queueFlagUnlock)
        {
            FrobLootPreference flagPile = FindObjectOfType<FrobLootPreference>();
            if (flagPile)
            {
                StartCoroutine(flagPile.ShowAndEnable(false));
            }
        }

        if (queueWardrobeUnlock)
        {
            FrobWardrobe wardrobe = FindObjectOfType<FrobWardrobe>();
            if (wardrobe)
            {
                StartCoroutine(wardrobe.ShowAndEnable(false));
            }
        }

        queueVendingUnlock = false;
        queueFlagUnlock = false;
        queueWardrobeUnlock = false;
    }

    /// <summary>
    /// Returns 0 for finished objectives, for events the quest does not require, and before any
    /// quest has begun.
    /// </summary>
    public int GetQuestEventsRemaining(eQuestEvent e)
    {
        if (activeQuestProgress == null || !activeQuestProgress.ContainsKey(e))
        {
            return 0;
        }
        else
        {
            return activeQuestProgress[e];
        }
    }

    /// <summary>
    /// Lowest newGamePlusCounter among local characters; for example, counters 2 and 1 give 1. With
    /// no local characters the result is int.MaxValue.
    /// </summary>
    [RPC]
    public int EvaluateLocalNGPlusLevel()
    {
        int smallest = int.MaxValue;
        foreach (Character c in NetworkManager.staticManager.localCharacterList)
        {
            var tracker = c.GetComponent<QuestProgressionTracker>();
            smallest = tracker.newGamePlusCounter >= smallest ? smallest : tracker.newGamePlusCounter;
        }
        return smallest;
    }

    public float GetAdjustedChallengeLevelForNGPlus(Quest q)
    {
        if (!q)
        {
            // A null quest has no difficulty.
            return 0;
        }

        return q.challengeLevel * cachedNGPlusStatus;
    }

    public static bool IsQuestComplete( Quest q )
    {
        return IsQuestComplete( q.name );
    }

    /// <summary>
    /// A quest reads as complete only when completedQuests has entries and the value stored under s
    /// renders as non-empty. While completedQuests is empty, every name reads as incomplete.
    /// </summary>
    public static bool IsQuestComplete( string s )
    {
        bool bIsIn = SaveGame.sInstance.m_saveData["completedQuests"].Count != 0;
        string entry = bIsIn? SaveGame.sInstance.m_saveData["completedQuests"][s].ToString() : "";
        return !string.IsNullOrEmpty(entry);
    }

}
