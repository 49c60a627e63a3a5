using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LevelAssembler : MonoBehaviour
{
    #region level assembly data

    public GameObject wordBalloonPrefab;
    private List<LoadingConvo> loadConversations;
    private WordBalloon tempWordBalloon;

	public string convoFilePath = "conversations";

    public static LevelAssembler staticReference;
    public bool levelCreationQueued = false;

    public bool DEBUG_disableEnemyBrains = false;

    // the rule set currently being used to assemble a world. This might be null if the player has just launched the game and has not selected anything yet
    private LevelChunk.eTileSet currentTileSet;

    private int worldGridIndexX;
    private int worldGridIndexY;

	public float difficultyScalar = 1.0f;

    /// <summary>
    /// the rule sets that we have created inside our game
    /// </summary>
    public List<GameObject> ruleSetPrefabs;

    public GameObject exploreModePrefab;

    /// <summary>
    /// The currently active rule set that we are using to generate
    /// a level
    /// </summary>
    private LevelAssemblerRuleSetBase activeRuleSet;

    private List<Vector2> openExits;

    public enum eAssemblerState
    {
        WaitingToAssemble,
        Assembling,
        AssemblyComplete,
        Destroying,
        DestructionComplete
    }

    public bool isInteriorLevel
    {
        get
        {
            //this may need to become a bit more complex.
            if (activeRuleSet)
            {
                return activeRuleSet.isInteriorLevel;
            }
            return false;
        }
    }

    #endregion level assembly data

    #region update methods

    public void Init()
    {
        LevelAssembler.staticReference = this;

        // Separators in the path are normalized to the ones used by the running platform.
        convoFilePath = convoFilePath.Replace('\\',Path.DirectorySeparatorChar);
    }

    private void Update()
    {
        if (levelCreationQueued)
        {
            if (!activeRuleSet)
            {
                GenerateLevel();
            }

            // A queued level is built only after the previous level has finished being destroyed.
            if (activeRuleSet.state == eAssemblerState.DestructionComplete)
            {
                GenerateLevel();
            }
        }

        if (tempWordBalloon)
        {
            // this is the logic that clears the loading text
            if (activeRuleSet.state == eAssemblerState.AssemblyComplete)
            {
                DestroyTempLoadingChatter();
            }
        }
    }

    #endregion update methods

    #region level generation methods

    private void DestroyTempLoadingChatter()
    {
        tempWordBalloon.CloseBalloon();
    }

    /// <summary>
    /// Destroy all content that is currently loaded into the world grid,
    /// if any. This is called, for example, when we are loading a new level,
    /// or when we've died and we're going back to the Landing page.
    /// </summary>
    public void UnloadLevel()
    {
        if (activeRuleSet)
        {
            LoadingIndicator.Show();
            activeRuleSet.DestroyLevel();
        }
    }

    public void EndMusic()
    {
        if (activeRuleSet)
            activeRuleSet.EndMusic();
    }

    /// <summary>
    /// One this is hit, the next Update tick it will always generate
    /// </summary>
    public void GenerateLevelRequested()
    {
        if (activeRuleSet != null)
        {
            CreateTempLoadingChatter();
            activeRuleSet.DestroyLevel();
        }

        levelCreationQueued = true;
    }

    /// <summary>
    /// This method generates a new level. If a level already exists,
    /// it'll remove it.
    /// </summary>
    public void GenerateLevel()
    {
        LoadingIndicator.Show();

        if (!tempWordBalloon)
        {
            CreateTempLoadingChatter();
        }

        // Clears the queue so that Update does not build the level a second time.
        levelCreationQueued = false;
        // this is the set of all "exits" where new chunks
        // could be added, anchored at 0,0
        openExits = new List<Vector2>();
        openExits.Add(new Vector2(0, 0));

        GameObject ruleSetGameObject = null;

        if (NetworkManager.staticManager.m_isStoryMode)
        {
            currentTileSet = QuestManager.staticReference.activeQuest.tileSet;
            // Prefabs are indexed by the tile set's enum value, so the order of ruleSetPrefabs
            // must follow the enum.
            ruleSetGameObject = (GameObject)Instantiate(ruleSetPrefabs[(int)currentTileSet]);
        }
        else
        {
            ruleSetGameObject = (GameObject)Instantiate(exploreModePrefab);
        }

        activeRuleSet = ruleSetGameObject.GetComponent<LevelAssemblerRuleSetBase>();
    }

    public void CreateTempLoadingChatter()
    {
        if (loadConversations == null)
        {
            loadConversations = LoadingConvo.BuildConversationList(convoFilePath);
        }

        List<Character> speakers = new List<Character>(FindObjectsOfType<Character>());
        if (loadConversations.Count == 0 || speakers.Count == 0 || !wordBalloonPrefab)
        {
            return;
        }

        // the chatter is local, so it draws from Random and leaves the level's seeded sequence alone
        LoadingConvo convo = loadConversations[Random.Range(0, loadConversations.Count)];
        convo.StartConvo(speakers);

        GameObject speaker = convo.GetCurrentSpeaker().gameObject;
        GameObject balloon = (GameObject)Instantiate(wordBalloonPrefab, speaker.transform.position + new Vector3(0, 3.0f, 0), Quaternion.identity);
        tempWordBalloon = balloon.GetComponent<WordBalloon>();
        tempWordBalloon.speaker = speaker;
        tempWordBalloon.SetText(convo.GetCurrentLine());
    }

    #endregion level generation methods

    #region static debug functions

    public static bool IsInTransitionState()
    {
        // Returns false, not in transition, when there is no assembler or rule set.
        if (staticReference == null)
        {
            return false;
        }

        if (staticReference.activeRuleSet == null)
        {
            return false;
        }

        return staticReference.activeRuleSet.state == eAssemblerState.Assembling
                || staticReference.activeRuleSet.state == eAssemblerState.Destroying;
    }

    public static eAssemblerState GetRuleSetState()
    {
        // With nothing active this logs an error and reports WaitingToAssemble.
        if (staticReference == null || staticReference.activeRuleSet == null)
        {
            Debug.LogError("attempted to get ruleset state when none exists");
            return eAssemblerState.WaitingToAssemble;
        }

        return staticReference.activeRuleSet.state;
    }

    #endregion static debug functions
}
