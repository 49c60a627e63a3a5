/*
 * Runs the title screen, local player spawning and level setup for the scene, and holds the state
 * those steps share. Start sets up the scene's managers, then either skips straight to the game
 * view or starts the title sequence. Closing the title waits a moment and calls EndCascade, which
 * spawns each registered input index and turns on camera tracking; ResetToTitle undoes this
 * through ReOpenTitle. SpawnPlayer and PurgeReferencesToAndDestroy keep activeLocalPlayers,
 * localCharacterList and the cameras' tracked objects in step. GenerateLevel seeds NetworkedRandom
 * before the level is built, and the state set by LevelHasGoneBusto drives a full-screen message
 * in _OnGUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour {
	const string kSpawnMapping = "A";
	const string kSplashAnchorName = "splashAnchor";
	const string kTransitionName = "TransitionStars";
	const string kWhiteBgName = "WhiteBg";
	const string kHelpTextName = "helpText";

	/// <summary>
	/// Start assigns this to the instance being started, and static callers reach the manager
	/// through it.
	/// </summary>
	public static NetworkManager staticManager;
	public bool DEBUG_shouldAutoStartServer;
	public GameObject playerPrefab;
	public GameObject spawner;
	public int connectionCount;
	public List<Character> localCharacterList;
	public List<Character> remoteCharacterList;
	public bool doFastStart;
	public bool isDemo;
	public bool DEBUG_seedOverrideActive;
	public int DEBUG_seedOverride;
	public bool DEBUG_spawnAnytimeWhenNoClientsConnected;

	public bool isCelebration;
	public Animator spawnDoor;

	public bool startInHelpfulMode;

	public Rect m_versionRect;
	public int m_versionFontSizeOverride;
	/// <summary>
	/// Input indices that EndCascade spawns, in set order, when the title closes. Start replaces it
	/// with a new empty set.
	/// </summary>
	public HashSet<int> m_registeredPlayers;
	public GameObject m_vendingPrefab;

	public Quest m_debugQuest;

	int maxClientCount = 32;
	int port = 25012;
	
	public float version = 0.02f;
	/// <summary>
	/// Start appends version to this, so a version of 0.02 gives "GunBuds v0.02".
	/// </summary>
	public string gameNetworkId = "GunBuds v";

	public bool m_isStoryMode = true;

	GUIStyle m_versionStyle;
	List<MenuStar> m_menuStars;
	GameObject m_startHintObject;

	GameObject m_splashAnchor;
	GameObject m_transition;
	GameObject m_whiteBg;
	GameObject m_helpText;
	GameObject m_forwardOperatingBase;

	/// <summary>
	/// Index the server sends to this instance through SetConnectionIndex. It tags the quest data
	/// passed on in ServerRequestClientQuestData.
	/// </summary>
	int _myConnectionIndex;
	int _connectionCount;
	UIGameStatus gameStatus;
	/// <summary>
	/// Input indices (1 to 5 from the spawn buttons) that currently own a character. SpawnPlayer
	/// refuses any index that is already in this list.
	/// </summary>
	List<int> activeLocalPlayers;
	LevelAssembler levelAssembler;

	/// <summary>
	/// Stays None until LevelHasGoneBusto stores another value, and isBusto reads it.
	/// </summary>
	NetworkManager.eBustoState bustoState;
	int hostPlayerIndex;

	bool _isInHelpfulMode;
	List<HelpfulModeToggledCallback> helpfulModeToggleDelegates;

	void Start() {
		staticManager = this;
		gameNetworkId += version;
		activeLocalPlayers = new List<int>();
		localCharacterList = new List<Character>();
		levelAssembler = GameObject.Find("LevelAssembler").GetComponent<LevelAssembler>();
		gameStatus = this.GetComponent<UIGameStatus>();

		SaveGame loader = new SaveGame();

		FindObjectOfType<QuestBuddyUI>().Init();
		gameStatus.Init();
    	levelAssembler.Init();
    	FindObjectOfType<QuestManager>().Init();

		// initialize
		helpfulModeToggleDelegates = new List<HelpfulModeToggledCallback>();
		// The delegate list must exist before ToggleHelpfulMode runs, since that method walks it.
		// At this point the list is still empty, so no callback fires.
		if (startInHelpfulMode && !isInHelpfulMode) {
			ToggleHelpfulMode();
		}

		// TitleCloseRequested only starts a coroutine, so EndCascade runs a second later. By then
		// the rest of Start has found the splash, transition and help objects that EndCascade
		// uses.
		if (DEBUG_shouldAutoStartServer) {
			TitleCloseRequested();
		}

		m_registeredPlayers = new HashSet<int>();

		m_splashAnchor = GameObject.Find(kSplashAnchorName);
		m_transition = GameObject.Find(kTransitionName);
		m_whiteBg = GameObject.Find(kWhiteBgName);
		m_helpText = GameObject.Find(kHelpTextName);

		m_menuStars = new List<MenuStar>(FindObjectsOfType<MenuStar>());
		m_startHintObject = GameObject.Find("Start");

		// Fast start only turns on the static backdrop and the status UI. The title path also sets
		// the title music and hides the fob object.
		if (doFastStart) {
			SkipTitles();
		} else {
			StartCoroutine(StartTitles());
		}
	}

	void SkipTitles() {

		GameObject.Find("StaticBackground").GetComponent<SpriteRenderer>().enabled = true;
		GameObject.Find("StaticMidground").GetComponent<SpriteRenderer>().enabled = true;
    	gameStatus.isEnabled = true;
	}

	/// <summary>
	/// Although this is a coroutine, it finishes in one step: it sets the title music, hides fob if
	/// it exists, enables the status UI and ends.
	/// </summary>
	IEnumerator StartTitles() {
    	AudioManager.sInstance.SetMusicState(AudioManager.eMusicState.TitleScreen);

		m_forwardOperatingBase = GameObject.Find("fob");
		if (m_forwardOperatingBase != null) {
			m_forwardOperatingBase.SetActive(false);
		}

    	gameStatus.isEnabled = true;
    	yield break;
	}

	public bool isInHelpfulMode {
		get {
			return _isInHelpfulMode;
		}
	}
    public bool isBusto {
        get { 
            return (bustoState != NetworkManager.eBustoState.None);
        }
    }

	
	void Update() {
		// F12 purges every local character. The list is copied first because
		// PurgeReferencesToAndDestroy removes entries from localCharacterList, and changing a list
		// during a foreach over it throws.
		if (Input.GetKeyDown(KeyCode.F12)) {

			List<Character> list = new List<Character>();
            foreach (Character c in localCharacterList) {
                list.Add(c);
            }

            foreach (Character c in list) {
            	// The character's parent is passed because that is the object the cameras track
            	// when the Character sits directly under the spawned prefab root.
            	PurgeReferencesToAndDestroy(c.transform.parent.gameObject);
            }
		}

		// The start hint shows while at least one menu star reports that it is ready.
		bool canStart = false;
		foreach (MenuStar m in m_menuStars) {
			if (m.isReady) {
				canStart = true;
			}
		}

		m_startHintObject.SetActive(canStart);
	}

	void FixedUpdate() {
		// Spawning by button only happens while quest abandoning is allowed and there are at least
		// as many joystick names as local characters. Inputs 1 to 5 are polled on each physics
		// step. A press from an index with no character spawns one, which is given a camo picked
		// at random from the camo wardrobe.
		if (QuestAbandoner.IsQuestAbandoningAllowed() && Input.GetJoystickNames().Length >= localCharacterList.Count) {
			for (int i = 1; i <= 5; ++i) {
				if (Utility.GetPlayerButtonDown(kSpawnMapping, i) && !activeLocalPlayers.Contains(i)) {
					Character playerCharacter = SpawnPlayer(i);
					List<Wearable> wearables = WardrobeManager.GetWearables(WearableSocket.eClothingSocket.camo);
					// Random.Range with ints leaves out the upper bound, so any index from 0 to
					// Count-1 can be picked.
					playerCharacter.ApplyNewCamo(wearables[Random.Range(0, wearables.Count)] as WearableCamo);
				}
			}
		}
	}

	/// <summary>
	/// Spawns for every input index 1 to 5 whose A button is held. SpawnPlayer skips any index that
	/// already has a character.
	/// </summary>
	public void SpawnPendingLocalPlayer() {
		for (int i = 1; i <= 5; ++i) {
			if (Input.GetButton("A_" + i)) {
				SpawnPlayer(i);
			}
		}
	}
	
	public void CreateAndRegisterServer(int playerIndex, int clientCount, int serverPort, string gameName) {
	}

	/// <summary>
	/// Returns null if the index already has a character. The default index -1 still creates a
	/// character, but that character is not registered as a local player, tracked by the cameras or
	/// given UI.
	/// </summary>
	public Character SpawnPlayer(int inputIndex = -1) {
		if (activeLocalPlayers.Contains(inputIndex)) {	
			return null;
		}
		Vector3 pos = spawner.transform.position;
		// Random.value is between 0 and 1, so the x offset lies between -2.5 and 2.5; for example,
		// 0.2 gives 0.2*5-2.5 = -1.5. The y offset lies between 0 and 2.5.
		pos.x += Random.value * 5f - 2.5f;
		pos.y += Random.value * 2.5f;
		// z is pinned to 0, so every spawn sits on the z=0 plane whatever the spawner's depth.
		pos.z = 0f;
		GameObject newGuy = Instantiate(playerPrefab, pos, Quaternion.identity) as GameObject;
		Character c = newGuy.GetComponentInChildren<Character>();
		if (inputIndex >= 0) {
			activeLocalPlayers.Add (inputIndex);
			localCharacterList.Add(c);

			c.localPlayerIndex = inputIndex;

			TrackingCamera cam = GetComponentInChildren<TrackingCamera>();
			TrackingCamera[] cams = FindObjectsOfType<TrackingCamera>();
			// Only cameras flagged as the main camera add the new root to their tracked objects.
			// PurgeReferencesToAndDestroy later removes it from every camera.
			foreach (TrackingCamera m in cams) {
				if (m.m_isMainCamera) {
					m.AddToTrackedObjects(newGuy.transform);
				}
			}

			gameStatus.AddPlayer(c);
			c.ApplySelectedCamo();
			UICrafting.BindCharacter(c);

			// randomize sliding units
			Utility.NullGuard<CharacterMovement>(c, m => m.ForceSlide(Random.value > 0.5f));
		}

		UpdateSpawnNotification();

		return c;
	}

	void UpdateSpawnNotification() {
	}

	/// <summary>
	/// Spawns the host's own character on the input index held in hostPlayerIndex.
	/// </summary>
	void OnServerInitialized() {
		SpawnPlayer(hostPlayerIndex);
	}

	public void GenerateLevel() {
		// The seed is scaled from Random.value across 0 to int.MaxValue; a value of 0.5 gives
		// about 1.07 billion. The debug override replaces it so a level can be built again.
		// NetworkedRandom is seeded before the build is requested, so anything that draws from it
		// while the level is built sees the new sequence.
		int seed = (int)(Random.value * int.MaxValue);
		if (DEBUG_seedOverrideActive) {
			seed = DEBUG_seedOverride;
		}
		NetworkedRandom.Initialize(seed);
		levelAssembler.GenerateLevelRequested();
	}

	void OnConnectedToServer() {
	}

	void OnPlayerConnected(NetworkPlayer player) {
		connectionCount++;
		// Indices start at 1 and grow per connection; unlike the count, they are never handed
		// back on disconnect, so a joiner never gets an index already in use.
		_connectionCount++;
		// The RPC goes only to the joining player, where SetConnectionIndex stores the value as
		// myConnectionIndex.
		GetComponent<NetworkView>().RPC("SetConnectionIndex", player, _connectionCount);
	}

	void OnPlayerDisconnected(NetworkPlayer departingPlayer) {
		connectionCount--;
		// Destroys every remote character owned by the departing player.
		foreach (Character c in remoteCharacterList) {
			if (c.player == departingPlayer) {
				Destroy(c.gameObject);
			}
		}
	}

	public int myConnectionIndex {
		get {
			return _myConnectionIndex;
		}
	}

	[RPC]
	void SetConnectionIndex(int newIndex) {
		_myConnectionIndex = newIndex;
	}

	void OnMasterServerEvent(MasterServerEvent mse) {
	}

	[RPC]
	void AddFloatToRandomHistory(float f) {
		NetworkedRandom.AddFloatToRandomHistory(f);
	}

	[RPC]
	void SetSeedForNetworkedRandom(int i) {
		NetworkedRandom.Initialize(i);
	}

	/// <summary>
	/// Runs the quest-data step as a direct local call rather than as an RPC.
	/// </summary>
	public void RequestClientQuestData ()
	{
		ServerRequestClientQuestData ();
	}
	
	[RPC]
	void ServerRequestClientQuestData ()
	{
		// Builds a string separated by pipes. It starts with the result of
		// EvaluateLocalNGPlusLevel, followed by one segment per local character: its input index,
		// then its completed quest names separated by spaces. For example, 2 with player 1 holding
		// quests q1 and q2 gives "2|1 q1 q2|".
		string data = QuestManager.staticReference.EvaluateLocalNGPlusLevel() + "|";

		foreach (Character character in localCharacterList) {
			data += character.localPlayerIndex.ToString();
			QuestProgressionTracker characterProgressionTracker = character.GetComponent<QuestProgressionTracker>();
			foreach (string s in characterProgressionTracker.completedQuests) {
				data += " " + s;
			}
			data += "|";
		}

		UIQuestSelector.staticReference.ClientProvidesClientQuestData(myConnectionIndex, data);
	}

	/// <summary>
	/// Instantiates the prefab and, when the level assembler's transient list exists, records the
	/// instance there so it is tracked with the level.
	/// </summary>
	public static UnityEngine.Object InstansiateAsTransient (UnityEngine.Object prefab, Vector3 position, Quaternion rotation, int networkViewIndex = 0)
	{
		Object o = Object.Instantiate(prefab, position, rotation);
		if (LevelAssemblerRuleSetBase.transientObjects != null) {
			LevelAssemblerRuleSetBase.transientObjects.Add(o as GameObject);
		}
		return o;
	}

	/// <summary>
	/// With no network play, the instance is made here and tracked with the level like any transient.
	/// </summary>
	public GameObject InstansiateRPC(Object prefab, Vector3 position, Quaternion rotation)
	{
		return InstansiateAsTransient(prefab, position, rotation) as GameObject;
	}

	public void LevelHasGoneBusto (int bustoStateAsInt, bool serverRequested = false)
	{
		// The int is cast straight to eBustoState: 0 clears the state, and 1 and 2 select the two
		// failure reasons.
		bustoState = (eBustoState)bustoStateAsInt;
	}

	/// <summary>
	/// Rebuilds the version style on each call from the active body skin, if there is one. While
	/// busto, a full-screen button shows the failure reason, the seed and the active quest. On the
	/// server, a click clears the state and force-completes the quest.
	/// </summary>
	void _OnGUI() {
		if (UIGameStatus.activeBodyTextSkin != null) {
			m_versionStyle = new GUIStyle(UIGameStatus.activeBodyTextSkin);
			m_versionStyle.fontSize = m_versionFontSizeOverride;
		}

		if (isBusto){ 
			string text = "Whoops! I've ruined your mission and I'm terribly sorry!\n\nPlease email feedback@studio.example with the info that follows:\n\nGunBudsv" + staticManager.version;
			if (bustoState == NetworkManager.eBustoState.NotEnoughElites) {
				text += "\nThe level was unable to spawn enough Elite monsters for the quest.";
			} else if (bustoState == NetworkManager.eBustoState.NotEnoughTreasure) {
				text += "\nThe level was unable to spawn enough treasure for the quest.";
			} else {
				text += "\nActually, something must have gone terribly wrong because I'm not sure what the reason is. It's gone THAT poorly.";
			}
			// The seed shown is the one last passed to NetworkedRandom.Initialize.
			text += "\nthe level seed is: " + NetworkedRandom.seed + " (please make sure server and clients have the same number here!";
			text += "\nThe quest was: " + QuestManager.staticReference.activeQuest.name +"\n\nPlease press this massive button to complete the quest, then carry on as though this never happened.";
			Rect clickableArea = new Rect(0f, 0f, Screen.width, Screen.height);
			GUI.skin = UIGameStatus.staticReference.defaultSkin;
			if (GUI.Button(clickableArea, text, GUI.skin.GetStyle("GB_SelectedCategory")) && Network.isServer) {
				LevelHasGoneBusto(0);
				QuestManager.staticReference.DebugForceCompleteActiveQuest();
			}
		}

		// With a debug quest assigned and no quest active, keys 1 to 4 set its tile set to index
		// 0, 1, 4 and 2 and begin the quest. If several keys are pressed in one frame, the later
		// check wins.
		if (m_debugQuest && QuestManager.staticReference.activeQuest == null) {
			int indexHACK = -1;
			if (Input.GetKeyDown(KeyCode.Alpha1)) {
				indexHACK = 0;
			}
			if (Input.GetKeyDown(KeyCode.Alpha2)) {
				indexHACK = 1;
			}
			if (Input.GetKeyDown(KeyCode.Alpha3)) {
				indexHACK = 4;
			}
			if (Input.GetKeyDown(KeyCode.Alpha4)) {
				indexHACK = 2;
			}

			if (indexHACK >= 0) {
				Debug.LogError("overriding quest");
				m_debugQuest.tileSet = (LevelChunk.eTileSet)indexHACK;
				QuestManager.staticReference.BeginQuest(m_debugQuest);
			}
		}
	}

	[RPC]
	public void ToggleBarriers (bool flag, bool serverRequested = false)
	{
		// A true flag fades the starfield in and closes the right barrier. A false flag fades the
		// starfield out, opens the barrier and disables spawning unless the debug flag allows
		// spawning anyway.
		GameObject f = GameObject.Find("starfield");
		if (!flag) {
			f.NullGuard<ColorFadeChildren>(c => c.FadeOut(1));
		} else {
			f.NullGuard<ColorFadeChildren>(c => c.FadeIn(1));
		}
		GameObject g = GameObject.Find("barrierRight");
		if (g != null) {
			g.GetComponent<Animator>().SetBool("open", (flag == false));
		}
		if (flag == false) {
			Debug.LogWarning("was quest status deprecated? investigate!");
			if (!DEBUG_spawnAnytimeWhenNoClientsConnected) {
	            UIGameStatus.staticReference.DisableSpawning();
			}
		}
	}

	public void ToggleInterDimensionalVoid (bool flag, bool serverRequested = false)
	{
		// Only warms up the chromatic aberration camera, and only if one exists.
		ChromaticAberrationCamera c = Object.FindObjectOfType<ChromaticAberrationCamera>();
		if (c) {
			StartCoroutine(c.WarmUp());
		}
	}

    public void PurgeReferencesToAndDestroy (GameObject g)
    {
		// Removes the object from every TrackingCamera (SpawnPlayer adds it to each main one), then
		// frees its input slot so that button can spawn again.
		foreach (TrackingCamera m in FindObjectsOfType<TrackingCamera>()) {
			m.RemoveFromTrackedObjects(g.transform);
		}
		// Slot bookkeeping only applies when a Character is found under g. Other objects are just
		// removed from tracking and destroyed.
		Character c = g.GetComponentInChildren<Character>();
		if (c) {
			activeLocalPlayers.Remove(c.localPlayerIndex);
			localCharacterList.Remove(c);
			UpdateSpawnNotification();
		}
		Destroy(g);
    }

    public bool isPlayingSolo() {
    	// True only when there is exactly one local character.
    	return (localCharacterList.Count == 1);
	}

	public static void ToggleLoadingIndicator(bool flag) {
		// Looks up the savefile object on every call, so that object must exist in the scene.
		SpriteRenderer px = GameObject.Find("savefile").GetComponent<SpriteRenderer>();
		px.enabled = flag;
	}

	public void AddHelpfulModeToggledCallback(HelpfulModeToggledCallback f) {
		helpfulModeToggleDelegates.Add(f);
	}

	/// <summary>
	/// The flag flips before the callbacks run, so each callback reads the new isInHelpfulMode.
	/// </summary>
	public void ToggleHelpfulMode() {
		_isInHelpfulMode = !_isInHelpfulMode;
		foreach (HelpfulModeToggledCallback f in helpfulModeToggleDelegates) {
			f();
		}
	}

	/// <summary>
	/// The reverse of TitleCloseRequested: the help text and menu stars pop back in after random
	/// delays of up to 0.75 s, the transition particles run, and ReOpenTitle finishes the work
	/// after 2 s.
	/// </summary>
	public void ResetToTitle() {
	   	GameObject helpText = GameObject.Find(kHelpTextName);
	   	helpText.NullGuard<BoinkComponent>(b => b.Invoke("BoinkIn", Random.value * 0.75f));
		foreach (MenuStar ms in FindObjectsOfType<MenuStar>()) {
			ms.gameObject.NullGuard<BoinkComponent>(b => b.Invoke("BoinkIn", Random.value * 0.75f));
		}
    	GameObject.Find(kTransitionName).GetComponent<ParticleSystem>().emissionRate = 100;

    	StartCoroutine(ReOpenTitle());
	}

	IEnumerator ReOpenTitle() {
    	// Waits the same 2 s as a normal title close before tearing the game down.
    	yield return new WaitForSeconds(2.0f);
		QuestManager.staticReference.DestroyCredits();



		if (m_helpText) {
			m_helpText.GetComponent<SpriteRenderer>().enabled = true;
		}
		if (m_whiteBg) {
			m_whiteBg.SetActive(true);
		}
		if (m_forwardOperatingBase) {
			m_forwardOperatingBase.SetActive(false);
		}
		
		TrackingCamera cam = TrackingCamera.mainCamera;

		// Each local character is removed from tracking and the status UI, despawned, and its
		// parent root is destroyed. The lists are cleared after the loop rather than inside it,
		// because removing entries during a foreach throws.
		foreach (Character c in localCharacterList) {
			cam.RemoveFromTrackedObjects(c.transform.parent);
			gameStatus.RemovePlayer(c);
			c.Despawn();
			c.gameObject.SetActive(false);
			Destroy(c.gameObject.transform.parent.gameObject);
		}
		localCharacterList.Clear();
		activeLocalPlayers.Clear();

		if (m_splashAnchor) {
			m_splashAnchor.SetActive(true);
		}

		if (m_transition) {
			m_transition.GetComponent<ParticleSystem>().emissionRate = 0;
		}

		// Tracking is turned off for the title, the opposite of EndCascade turning it on.
		TrackingCamera.mainCamera.m_enableTracking = false;
		MenuStar.GameHasBeenReset();
    	AudioManager.sInstance.SetMusicState(AudioManager.eMusicState.TitleScreen);
	}


	/// <summary>
	/// The help text and menu stars pop out after random delays of up to 0.75 s, the transition
	/// particles start at rate 100, and TitleEndSequence then calls EndCascade.
	/// </summary>
	public void TitleCloseRequested() {
		GameObject helpText = GameObject.Find(kHelpTextName);
		helpText.NullGuard<BoinkComponent>(b => b.Invoke("BoinkOut", Random.value * 0.75f));
		foreach (MenuStar ms in FindObjectsOfType<MenuStar>()) {
			ms.gameObject.NullGuard<BoinkComponent>(b => b.Invoke("BoinkOut", Random.value * 0.75f));
		}
    	GameObject.Find(kTransitionName).GetComponent<ParticleSystem>().emissionRate = 100;

    	StartCoroutine(TitleEndSequence());
	}

	IEnumerator TitleEndSequence() {
		// Auto start waits 1 s before EndCascade, and a normal close waits 2 s.
		if (DEBUG_shouldAutoStartServer) {
			yield return new WaitForSeconds(1.0f);
			EndCascade();
		} else {
	    	yield return new WaitForSeconds(2.0f);
			EndCascade();
		}
	}

	public void StartSwitchToGameplayCam() {
		StartCoroutine(SwitchToGameplayCam());
	}

	/// <summary>
	/// After 1 s, disables every camera found and then enables only the one on GameplayCamera.
	/// </summary>
	public IEnumerator SwitchToGameplayCam() {
		yield return new WaitForSeconds(1.0f);
		Camera[] allCams = FindObjectsOfType<Camera>();
		foreach (Camera c in allCams) {
			c.enabled = false;
		}
		GameObject.Find("GameplayCamera").GetComponent<Camera>().enabled = true;
	}

	/// <summary>
	/// Switches the title scene into play: it clears the music, hides the help text and white
	/// background, shows fob, spawns each registered index, hides the splash, stops the transition
	/// and enables camera tracking. Indices that already own a character are skipped by
	/// SpawnPlayer.
	/// </summary>
	void EndCascade() {
    	AudioManager.sInstance.SetMusicState(AudioManager.eMusicState.None);

		if (m_helpText) {
			m_helpText.GetComponent<SpriteRenderer>().enabled = false;
		}
		if (m_whiteBg) {
			m_whiteBg.SetActive(false);
		}
		if (m_forwardOperatingBase) {
			m_forwardOperatingBase.SetActive(true);
		}

		foreach (int i in m_registeredPlayers) {
			SpawnPlayer(i);
		}

		if (m_splashAnchor) {
			m_splashAnchor.SetActive(false);
		}

		if (m_transition) {
			m_transition.GetComponent<ParticleSystem>().emissionRate = 0;
		}

		TrackingCamera.mainCamera.m_enableTracking = true;
	}

	/// <summary>
	/// Reads the transition's emission rate. TitleCloseRequested and ResetToTitle set it to 100,
	/// and EndCascade and ReOpenTitle set it to 0.
	/// </summary>
	public static float GetCascadeRate() {
    	return GameObject.Find(kTransitionName).GetComponent<ParticleSystem>().emissionRate;
	}

	/// <summary>
	/// Shows or hides every renderer under each HealthMonitor. The default is to show them.
	/// </summary>
	public void ShowPlayerHealthDisplay(bool pFlag = true) {
		foreach (HealthMonitor hm in FindObjectsOfType<HealthMonitor>()) {
			foreach (Renderer r in hm.GetComponentsInChildren<Renderer>()) {
				r.enabled = pFlag;
			}
		}
    }

	/// <summary>
	/// Ghost characters respawn and living ones heal to full. Every local character then clears its
	/// elevator status and runs ExitedGunmud.
	/// </summary>
	public void RespawnAll() {
		foreach (Character c in localCharacterList) {
			if (c.isGhost) {
    			c.Respawn(true);
    		} else {
    			c.HealToFull();
    		}
    		c.GetComponent<CharacterMovement>().ClearElevatorStatus();
			c.ExitedGunmud();
		}
	}

	public delegate void HelpfulModeToggledCallback();
	/// <summary>
	/// Values travel as ints through LevelHasGoneBusto, and _OnGUI passes 0 to clear the state, so
	/// None must stay 0.
	/// </summary>
	public enum eBustoState {
		None = 0,
		NotEnoughElites,
		NotEnoughTreasure
	}
}
