/*
 * Drives one local player's character. It reads that player's buttons, runs short and long
 * interactions with nearby objects, mirrors health from the attached DamagableComponent and moves
 * between the living and ghost states. It also runs an offscreen countdown that ends in a teleport
 * to the camera, loads a saved character file, and applies camo and clothing. Start must run
 * before anything else because it builds the callback lists, child references and sprite list that
 * the other methods use. The fields _isGhost, _isAllowedToRespawn and _healthAlias are shared by
 * Update, Healed, Killed and Respawn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Character : MonoBehaviour, IDamagable, IFrobbable {
	/// <summary>
	/// Appended to every input name, so with index 1 the button "Y" is read as the input "Y_1".
	/// </summary>
	public int localPlayerIndex;

	public TextMesh playerInfo;

	private Elevator _touchingElevator;
	/// <summary>
	/// SetTransitElevator sets this and the touching elevator together, while SetTouchedElevator
	/// changes only the touching one.
	/// </summary>
	private Elevator _transitElevator;
	public Elevator touchingElevator {
		get { return this._touchingElevator; }
	}
	public Elevator transitElevator {
		get { return this._transitElevator; }
	}

	/// <summary>
	/// Temporary bool that blocks any input to allow landing animation
	/// to fully initiate. As it is a temporary solution, please add a
	/// comment if this ever needs to be connected with another system.
	/// </summary>
	public bool isLandingAnimLocked = false;

	/// <summary>
	/// Found by child name in Start and may stay null; Killed, Respawn and LoadCharacter check it
	/// before use, SetFlag does not.
	/// </summary>
	private GameObject flag;
	public Loot.eLootTypes flagType;
	public bool flagIsSet = false;

	private UIVending vendingUI;
	private IFrobbable lastTouchedFrobbable;

	// Remember to set this through Respawn() and Killed() only
	private bool _isGhost = false;
	public bool isGhost {
		get { return this._isGhost; }
	}
	private bool _isAllowedToRespawn = false;
	public bool isAllowedToRespawn {
		get { return this._isAllowedToRespawn; }
	}

	private DamagableComponent damageComponent;
	//healthAlias is no longer a threshold system.  It's a simple sync variable here to handle serialization and respawn alout.
	private float _healthAlias;
	public float healthAlias {
		get { return this._healthAlias; }
	}
	public int bulletCount;
	public int maxBulletCount;

	/// <summary>
	/// Multiplied by the initial health in Start; with an initial health of 100 this gives 25, the
	/// health a ghost needs before the A button can respawn it.
	/// </summary>
	private float normalizedRespawnHealthThreshold = 0.25f;
	private float respawnHealthThreshold;

	public Vector2 m_deathForce;
	public GameObject m_corpsePrefab;

	public TouchList m_hauntCollider;

	private bool _isInGunmud = false;
	public bool isInGunmud {
		get { return this._isInGunmud; }
	}

	public InGameNotification inGameNotify;

	public NetworkPlayer player;

	private CharacterSerializationData saveLoadData;

	public OffscreenCountdown offscreenCountdown;
	private EnhancedUIOnscreenIndicator offscreenIndicator;
	/// <summary>
	/// Mathf.NegativeInfinity means no countdown is running; Update only counts down while the
	/// value is above it.
	/// </summary>
	private float _offscreenTimeRemaining;
	public float offscreenTimeRemaining {
		get { return this._offscreenTimeRemaining; }
	}

	private float _defaultGravityScale;
	public float defaultGravityScale {
		get { return this._defaultGravityScale; }
	}

	private Vector2 serverIndicatedPosition;

	private GameObject armNear;

	private List<DamageNotify> damagedDelegates;
	private List<HealNotify> healedDelegates;


	private Color _baseColor = Color.white;
	public Color baseColor {
		get { return this._baseColor; }
	}

	public List<PlayerLoadedNotify> playerLoadedDelegates;
	public delegate void PlayerLoadedNotify();


	public List<PlayerCreatedNotify> playerCreatedDelegates;
	public delegate void PlayerCreatedNotify();

	public string camoHandle = "NoCamo";

	private HealthMonitor healthMonitor;

	public Rigidbody2D rootRigidbody2D;

	/// <summary>
	/// Grows while Y is held and is compared with sLongFrobTime on release, so holding for 1 second
	/// or more makes a long frob.
	/// </summary>
	private float frobTime = 0f;
    private static float sLongFrobTime = 1f;

    public WearableCamo m_currentCamo { get; private set; }

    /// <summary>
    /// Starts with the None trigger type already in the set.
    /// </summary>
    public HashSet<SelectivelyDestructibleBlock.eTriggerType> m_heldKeys =
        new HashSet<SelectivelyDestructibleBlock.eTriggerType>{ SelectivelyDestructibleBlock.eTriggerType.None };

	void Start() {
		// The parent object must carry the Rigidbody2D; gravity changes and teleports all go
		// through it.
		rootRigidbody2D = this.transform.parent.GetComponent<Rigidbody2D>();

		// A child that has a TextMesh becomes playerInfo before its name is checked, so a child
		// named "flag" with a TextMesh would not become the flag.
		foreach( Transform child in this.transform ) {
			TextMesh t = child.GetComponent<TextMesh>();
			if(t) {
				playerInfo = t;
			} else if (child.name == "flag") {
				flag = child.gameObject;
			} else if (child.name == "ArmNear") {
				armNear = child.gameObject;
			}
		}

		vendingUI = GetComponent<UIVending>();

		damageComponent = GetComponent<DamagableComponent>();
		// The health alias and the respawn threshold both come from initialHealth, so they must be
		// set before Healed or Damaged runs.
		_healthAlias = damageComponent.initialHealth;
		respawnHealthThreshold = healthAlias * normalizedRespawnHealthThreshold;
		UpdateHealthAliasFromServer(healthAlias);

		_offscreenTimeRemaining = Mathf.NegativeInfinity;

		_defaultGravityScale = rootRigidbody2D.gravityScale;
		damagedDelegates = new List<DamageNotify>();
		healedDelegates = new List<HealNotify>();
		playerLoadedDelegates = new List<PlayerLoadedNotify>();
		playerCreatedDelegates = new List<PlayerCreatedNotify>();

		// Taken from the parent's children and may be null; ApplyNewCamo copes with that by
		// retrying later.
		healthMonitor = transform.parent.GetComponentInChildren<HealthMonitor>();

        //gather list of all sprite renderers that can get clothing on
        m_subspriteList = new List<SpriteRenderer>( GetComponentsInChildren<SpriteRenderer>(true) );

		// The player's other scripts hear that it was created once they have all started.
		Invoke("NotifyPlayerCreated", 0f);
	}

	/// <summary>
	/// Only delegates added before this deferred call runs will hear of the creation.
	/// </summary>
	void NotifyPlayerCreated() {
		foreach (var playerCreatedDel in playerCreatedDelegates) {
			playerCreatedDel();
		}
	}

	/// <summary>
	/// Polls input and the offscreen countdown each frame; Y is timed while held and resolved as a
	/// frob on the frame it is released.
	/// </summary>
	void Update() {
		if(GetPlayerButton("Y")) {
			frobTime += Time.deltaTime;
		}

		if(GetPlayerButtonJustReleased("Y")) {
			Frob();
		}

		// A only respawns a ghost that Healed has already marked as allowed.
		if(GetPlayerButtonDown("A") && isGhost && isAllowedToRespawn) {
			Respawn();
		}

		if (offscreenTimeRemaining > Mathf.NegativeInfinity) {
			// Once the time reaches zero or less, the penalty runs once and resets the timer to
			// NegativeInfinity. For example, with 3 seconds left the penalty fires on the first
			// frame after the total of deltaTime reaches 3.
			if (offscreenTimeRemaining <= 0.0f) {
				PerformOffscreenPenalty();
			} else {
				_offscreenTimeRemaining -= Time.deltaTime;
				offscreenCountdown.UpdateRemainingTime(_offscreenTimeRemaining);
			}
		}
	}

	public float GetPlayerAxis(string axis) {
		string inputString = axis+"_"+localPlayerIndex;
		return( Input.GetAxis(inputString) );
	}

	public bool GetPlayerButtonDown(string button) {
		string inputString = button+"_"+localPlayerIndex;
		return( Input.GetButtonDown(inputString) );
	}

	public bool GetPlayerButton(string button) {
		string inputString = button+"_"+localPlayerIndex;
		return( Input.GetButton(inputString) );
	}

	public bool GetPlayerButtonJustReleased(string button) {
		string inputString = button+"_"+localPlayerIndex;
		return( Input.GetButtonUp(inputString) );
	}

	public void SetPlayerInfo(string newText){
		if(playerInfo) {
			playerInfo.text = newText;
		}
	}

	/// <summary>
	/// Negates the x scale, so calling it twice restores the original facing; the notification is
	/// flipped only when playerInfo exists.
	/// </summary>
	public void FlipPlayerInfo(){
		if(playerInfo) {
			Vector3 scale = playerInfo.transform.localScale;
			scale.x *= -1;
			playerInfo.transform.localScale = scale;
			inGameNotify.Flip();
		}
	}

	// call with null to set null.
	public void SetTouchedElevator(Elevator e) {
		this._touchingElevator = e;
	}
	// call with null to set null.
	public void SetTransitElevator(Elevator e) {
		this._transitElevator = e;
		this.SetTouchedElevator(e);
	}

	/// <summary>
	/// Touches only its own renderer and its direct children, replacing the whole color, and logs
	/// an error on every call.
	/// </summary>
	public void FadeTo(Color c){
		Debug.LogError("FadeTo should be iterating through all sprites!");
		if(GetComponent<Renderer>()) {
			GetComponent<Renderer>().material.color = c;
		}
		foreach(Transform child in transform) {
			if(child.GetComponent<Renderer>()) {
				child.GetComponent<Renderer>().material.color = c;
			}
		}
	}
    /// <summary>
    /// Uses the sprite list gathered in Start, which includes inactive children; only alpha
    /// changes, and red, green and blue are kept.
    /// </summary>
    public void FadeToAlpha(float alpha)
    {
        foreach (SpriteRenderer sprite in m_subspriteList)
        {
            Color col = sprite.material.color;
            col.a = alpha;
            sprite.material.color = col;
        }
    }

    private List<SpriteRenderer> m_subspriteList;



	/// <summary>
	/// Maps each currency argument to its loot type (spread goes to Accuracy) and hands the table
	/// to the gun with false. An int cast to uint in an unchecked context wraps, so -1 would become
	/// 4294967295.
	/// </summary>
	[RPC]
	public void RequestGunCreation(
			int apCurrency,
			int damageCurrency,
			int burstCurrency,
			int magSizeCurrency,
			int rofCurrency,
			int spreadCurrency,
            bool isPreview=false){
		Gun g = this.GetComponent<Gun>();
		if (!g) return;
        Dictionary<Loot.eLootTypes, uint> cost = new Dictionary<Loot.eLootTypes, uint>();
        cost.Add(Loot.eLootTypes.ArmorPiercing	, (uint)apCurrency	);
        cost.Add(Loot.eLootTypes.BulletDamage	, (uint)damageCurrency);
        cost.Add(Loot.eLootTypes.Burst		, (uint)burstCurrency);
        cost.Add(Loot.eLootTypes.MagazineSize	, (uint)magSizeCurrency);
        cost.Add(Loot.eLootTypes.RateOfFire	, (uint)rofCurrency);
        cost.Add(Loot.eLootTypes.Accuracy		, (uint)spreadCurrency);
        g.PurchaseGun(cost, false);
	}

    /// <summary>
    /// Credits the vending UI, then adds the amount to the saved "gunbucks" total, stores it back
    /// as text and saves at once; nothing is saved when no vending UI is present.
    /// </summary>
    public void CollectCurrency(Loot.eLootTypes currencyType, uint amount)
    {
        if (!vendingUI)
            return;
        vendingUI.AddCurrency(currencyType, amount);
        long sum = SaveGame.sInstance.m_saveData["gunbucks"].AsInt + amount;
        SaveGame.sInstance.m_saveData["gunbucks"] = "" + sum;
        SaveGame.DoSave();
    }

    /// <summary>
    /// Sums the vending UI's count for every value of the loot type enum, so it needs vendingUI to
    /// be set.
    /// </summary>
    public uint GetCurrencyTotal()
    {
        uint currencyCount = 0;
        foreach (Loot.eLootTypes type in System.Enum.GetValues(typeof(Loot.eLootTypes)))
        {
            currencyCount += vendingUI.GetCurrencyCount(type);
        }
        return currencyCount;
    }

	[RPC]
	public void SetFlag(int newFlagIndex) {
		flagIsSet = true;
		flagType = (Loot.eLootTypes)newFlagIndex;
		// The color table is built on first use so that a flag set before any pinata exists still
		// gets a color.
		if(LootPinataComponent.lootColorTable == null) {
			LootPinataComponent.SetFlagColors();
		}
		flag.GetComponent<Renderer>().material.color = LootPinataComponent.lootColorTable[flagType];
	}

	public void DoFrobbedAction(GameObject frobbedBy) {}
	public void DoLongFrobbedAction(GameObject frobbedBy) {}

	/// <summary>
	/// Only the latest frobbable is remembered; a new one replaces the old and shows the indicator
	/// again.
	/// </summary>
	public void AllowFrob(IFrobbable frobbable) {
		lastTouchedFrobbable = frobbable;
		this.transform.parent.GetComponentInChildren<FrobIndicator>().
			GetComponent<BoinkComponent>().BoinkIn();
	}

	public void DisallowFrob(IFrobbable frobbable) {
		// Clears only if the leaving object is the one remembered, so leaving an older object does
		// not hide the indicator for a newer one.
		if(lastTouchedFrobbable == frobbable) {
			lastTouchedFrobbable = null;
			this.transform.parent.GetComponentInChildren<FrobIndicator>().
				GetComponent<BoinkComponent>().BoinkOut();
		}
	}

	/// <summary>
	/// Held 1.2 seconds gives a long frob and 0.4 seconds a short one; the timer resets even when
	/// nothing is being touched.
	/// </summary>
	public void Frob() {
		bool isLongFrob = (frobTime >= sLongFrobTime);
		if(lastTouchedFrobbable != null) {
			if(isLongFrob) {
				lastTouchedFrobbable.DoLongFrobbedAction(this.gameObject);
			} else {
				lastTouchedFrobbable.DoFrobbedAction(this.gameObject);
			}
		}
		frobTime = 0f;
	}

	public void ToggleMenuControlState () {
		GetComponent<CharacterMovement>().ToggleMenuControlState();
	}

	/// <summary>
	/// Re-reads health from the component, then notifies listeners and updates the ghost state.
	/// With an initial health of 100, a ghost healed to 30 is allowed to respawn, and healed to 100
	/// it respawns at once; both can happen in one call.
	/// </summary>
	public void Healed(float amount, GameObject healer, bool suppressFeedback = false) {
		DamagableComponent nDamageComponent = GetComponent<DamagableComponent>();
		_healthAlias = nDamageComponent.health;
		UpdateHealthAliasFromServer(healthAlias);
		foreach(HealNotify del in this.healedDelegates) {
			del(amount, healer, suppressFeedback);
		}

		if(isGhost && healthAlias >= respawnHealthThreshold && !isAllowedToRespawn) {
			_isAllowedToRespawn = true;
			AllowRespawn();
		}

		if(isGhost && healthAlias >= nDamageComponent.initialHealth) {
			Respawn();
		}
	}

	[RPC]
	void AllowRespawn() {
		_isAllowedToRespawn = true;
	}

	/// <summary>
	/// Only mirrors the new health and forwards the hit to listeners; death is handled by Killed,
	/// not here.
	/// </summary>
	public void Damaged(float amount, GameObject attacker, bool ignoreAttack=false, bool suppressFeedback = false) {
		_healthAlias = GetComponent<DamagableComponent>().health;
		UpdateHealthAliasFromServer(healthAlias);
		foreach(DamageNotify del in this.damagedDelegates) {
			del(amount, attacker, ignoreAttack, suppressFeedback);
		}
	}

	[RPC]
	void UpdateHealthAliasFromServer(float newHealthAlias) {
		_healthAlias = newHealthAlias;
	}

	/// <param name="pKiller">The enemy that killed this player</param>
	/// <param name="serverRequested">
	/// If the Killed() method was called directly because the game state
	/// changed (e.g becasue the arena was closing in), set this to true
	/// </param>
	public void Killed(GameObject pKiller, bool serverRequested = false) {
		// Turns the character into a ghost that floats with zero gravity and an upward velocity of
		// 2, on layer 12, at half alpha, with damage flashing off. Only the corpse launch uses
		// pKiller, so it is needed only when a corpse prefab is set.
		GetComponent<CharacterMovement>().ClearElevatorStatus();
		GetComponent<Animator>().SetTrigger("deathTriggered");

		this._isGhost = true;
		ToggleGhostBottom(this._isGhost);

		rootRigidbody2D.gravityScale = 0.0f;
		Vector2 gravityOppose = new Vector2(0.0f, 2.0f);
		rootRigidbody2D.velocity = Vector2.zero + gravityOppose;

		MoveToLayer(12);
		ExitedGunmud();

		DamageFlash flasher = GetComponent<DamageFlash>();
		if(flasher) {
			flasher.enabled = false;
		}
		FadeToAlpha(0.5f);

		// The flag keeps its loot color but is drawn at half alpha, matching the ghost's fade.
		if(flag && LootPinataComponent.lootColorTable != null) {
			flag.GetComponent<Renderer>().material.color =
				new Color(LootPinataComponent.lootColorTable[flagType].r, 
					  LootPinataComponent.lootColorTable[flagType].g,
					  LootPinataComponent.lootColorTable[flagType].b, 0.5f);
		}

		if(QuestManager.staticReference) {
			QuestManager.staticReference.CheckForFailure();
		}

		if(m_corpsePrefab) {
			GameObject corpse = NetworkManager.InstansiateAsTransient(m_corpsePrefab,
					this.transform.position, Quaternion.identity, 0) as GameObject;
			// The death force is scaled by a sign chosen from whether the killer is left of this
			// character.
			Vector2 force = m_deathForce * Utility.Sign(pKiller.transform.position.x < this.transform.position.x);
			// HACK - should get real direction that this ded guy was facing
			Corpse launchTo = corpse.GetComponentInChildren<Corpse>();
			if(launchTo) {
				launchTo.Launch(force);
			}
		}
	}

	/// <summary>
	/// Shows the ghost bottom and hides both legs and the gun for a ghost; Respawn calls it with
	/// false to reverse each of these.
	/// </summary>
	private void ToggleGhostBottom(bool pIsGhost) {
		var ghostBottom = this.transform.FindChild("newTorso/GhostBottom");
		Utility.NullGuard<SpriteRenderer>(ghostBottom, sr => {
			sr.enabled = pIsGhost;
		});

		var legNear = this.transform.FindChild("newTorso/LegNear");
		Utility.NullGuard<SpriteRenderer>(legNear, sr => {
			sr.enabled = !pIsGhost;
		});

		var legFar = this.transform.FindChild("newTorso/LegFar");
		Utility.NullGuard<SpriteRenderer>(legFar, sr => {
			sr.enabled = !pIsGhost;
		});

		var gun = this.transform.FindChild("newTorso/ArmNear/gun");
		Utility.NullGuard<SpriteRenderer>(gun, sr => {
			sr.enabled = !pIsGhost;
		});
	}

	public void Haunted(GameObject pHaunter) {
	}

	/// <param name="refillHealth">
	/// Also fill health to normal values.
	/// Used for actual respawn (not by check point)
	/// </param>
	public void Respawn(bool refillHealth = false) {
		_isGhost = false;
		ToggleGhostBottom(this._isGhost);
		_isAllowedToRespawn = false;
		rootRigidbody2D.gravityScale = defaultGravityScale;

		MoveToLayer(8);

		DamageFlash flasher = GetComponent<DamageFlash>();
		if(flasher) {
			flasher.enabled = true;
		}
		FadeToAlpha(1.0f);

		if(flag != null && LootPinataComponent.lootColorTable != null) {
			flag.GetComponent<Renderer>().material.color =
				new Color(LootPinataComponent.lootColorTable[flagType].r,
					  LootPinataComponent.lootColorTable[flagType].g,
					  LootPinataComponent.lootColorTable[flagType].b);
		}

		// Refilling heals up to initialBaseHealth, while the ghost thresholds in Healed use
		// initialHealth.
		if(refillHealth){
			HealToFull();
		}
	}

    /// <summary>
    /// Heals by the missing amount; for a base of 100 and health of 40, it heals 60.
    /// </summary>
    public void HealToFull()
    {
		damageComponent.Heal(damageComponent.initialBaseHealth - damageComponent.health, this.gameObject);
    }

	void MoveToLayer(int newLayer) {
		this.gameObject.layer = newLayer;
	}

	public void EnteredGunmud() {
		_isInGunmud = true;
	}

	public void ExitedGunmud() {
		_isInGunmud = false;
	}

    public void SaveCharacter()
    {
    }

	/// <summary>
	/// Reads a line-based .gbc file whose sections are "ng", "currency", "wearables", "gun
	/// properties", "flag" and "completed quests". Each section is optional but must come in this
	/// order, because each check only looks at the line left by the section before it. Returns null
	/// when the file does not exist.
	/// </summary>
	public CharacterSerializationData GetSerializationDataFromSave(string fileName) {
		CharacterSerializationData data = new CharacterSerializationData();
		if(!File.Exists(fileName+".gbc")) {
			return(null);
		}
		StreamReader reader = new StreamReader(fileName+".gbc");
		string line = reader.ReadLine();
		if(line == "ng") {
			// For example, the lines "ng", "2", "currency", "500" give a new game plus counter of
			// 2 and 500 gunbucks.
			data.newGamePlusCounter = int.Parse(reader.ReadLine());
			line = reader.ReadLine();
		}
		if(line == "currency") {
			data.gunbucks = int.Parse(reader.ReadLine());
			line = reader.ReadLine();
		}
		if(line == "wearables") {
			data.wearables = new List<string>();
			line = reader.ReadLine();
			// The wearables list ends at the "gun properties" line or the end of the file.
			while(line != "gun properties" && line != null) {
				data.wearables.Add( line.Trim() );

				line = reader.ReadLine();
			}
		}
		if(line == "gun properties") {
			data.gunProperties = new List<float>();
			line = reader.ReadLine();
			// This is a do-while, so the first line after the header is always parsed as a float.
			// The loop stops at "flag", "completed quests" or the end of the file.
			do {
				data.gunProperties.Add(float.Parse(line));
				line = reader.ReadLine();
			} while(line != "flag" && line != "completed quests" && line != null);
		}
		if(line == "flag") {
			line = reader.ReadLine();
			data.flagType = (Loot.eLootTypes)int.Parse(line);
			// Reading a flag section marks this character's flag as set, not only the returned
			// data.
			flagIsSet = true;
			line = reader.ReadLine();
		}
		if(line == "completed quests") {
			data.completedQuests = new List<string>();
			line = reader.ReadLine();
			do {
				data.completedQuests.Add(line);
				// Each completed quest also queues its unlocks, which LoadCharacter later runs.
				QuestManager.staticReference.QueueUnlocks(line);
				line = reader.ReadLine();
			} while (line != null);
		}
		reader.Close();

		return(data);
	}

	/// <summary>
	/// Renames the GameObject to the file name even when no save exists, then applies currency, gun
	/// properties, flag, bullets, quests and wearables. It fires the loaded callbacks last.
	/// </summary>
	public void LoadCharacter(string fileName) {
		saveLoadData = GetSerializationDataFromSave(fileName);
		this.name = fileName;
		if(saveLoadData == null) {
			return;
		}
		vendingUI.SetCurrency(saveLoadData.gunbucks);

		Gun gun = GetComponent<Gun>();
		gun.SetGunPropertiesFromDeserializedData(saveLoadData.gunProperties);
		if(flag) {
			if(!flagIsSet) {
				flag.GetComponent<Renderer>().material.color =
					new Color(0.0f, 0.0f, 0.0f, 0.0f);
			} else {
				SetFlag((int)(saveLoadData.flagType));
			}
		}
		// Index 4 of the gun properties is used as the magazine size, so the file needs at least
		// five gun property values.
		bulletCount = (int)(saveLoadData.gunProperties[4]);
		maxBulletCount = (int)(saveLoadData.gunProperties[4]);

		GetComponent<QuestProgressionTracker>().completedQuests = saveLoadData.completedQuests;
		GetComponent<QuestProgressionTracker>().newGamePlusCounter = saveLoadData.newGamePlusCounter;

		if(saveLoadData.wearables != null) {
			foreach(var item in saveLoadData.wearables) {
					WardrobeManager.Wear(this.transform, item);
				
			}
		}
		// Runs only after the quest tracker has been filled from the save.
		StartCoroutine(QuestManager.staticReference.ExecuteQueuedUnlocks(true));

        foreach (var playerLoadedDel in playerLoadedDelegates)
        {
            playerLoadedDel();
        }
	}

	/// <summary>
	/// Needs SetOffscreenIndicator to have been called first, since the indicator is shown without
	/// a check.
	/// </summary>
	public void BeginOffscreenCountdown(float maxOffscreenTime) {
        offscreenIndicator.SetVisible(true);
		_offscreenTimeRemaining = maxOffscreenTime;
	}

	/// <summary>
	/// Stops the countdown, hides the indicator and asks the camera to pop. It subscribes the
	/// teleport to the camera's pop-in callbacks so that the teleport happens when the pop-in runs.
	/// </summary>
	private void PerformOffscreenPenalty() {
        offscreenIndicator.SetVisible(false);
		_offscreenTimeRemaining = Mathf.NegativeInfinity;
		offscreenIndicator.gameObject.SetActive(false);
        TrackingCamera.mainCamera.m_popInCallbacks += TeleportToCameraCenter;
        TrackingCamera.TriggerPop();
	}
    // popin callback
    public void TeleportToCameraCenter()
    {
        // Unsubscribes itself first, so each penalty teleports only once.
        TrackingCamera.mainCamera.m_popInCallbacks -= TeleportToCameraCenter;
        StartCoroutine(TeleportTo((Vector2)TrackingCamera.mainCamera.transform.position).GetEnumerator());
    }

    /// <summary>
    /// Returns IEnumerable, so callers must start it through GetEnumerator. It waits for the next
    /// physics step before moving the rigidbody and reactivating the indicator.
    /// </summary>
    public IEnumerable TeleportTo(Vector2 pNewPosition)
    {
        yield return new WaitForFixedUpdate();

        //start tween back to normal scale
        offscreenIndicator.gameObject.SetActive(true);

        //do code teleport instead of tweened serverside teleport
        rootRigidbody2D.position = pNewPosition;
    }

	public void HaltOffscreenCountdown() {
		// Without an indicator there is nothing to hide, and the countdown value is left as it is.
		if(!offscreenIndicator) {
			return;
		}

        offscreenIndicator.SetVisible(false);
		_offscreenTimeRemaining = Mathf.NegativeInfinity;
	}

	// Do something special when the character kills their target??
	public void YouKilled(IDamagable victim) {

	}

    public void RemoveClothing(WearableSocket.eClothingSocket socket)
    {
        Transform wearSocket = WardrobeManager.FindSocket(transform, socket);
        // Does nothing if the socket is missing or empty.
        if (!wearSocket || wearSocket.transform.childCount == 0)
            return;
        foreach (Transform cosmetic in wearSocket)
        {
            // Only children with a Wearable component are destroyed; other children of the socket
            // stay.
            if (cosmetic.GetComponent<Wearable>())
                Destroy(cosmetic.gameObject);
        }
    }

	[RPC]
    public void NetworkWear(string itemHandle)
    {
        WardrobeManager.Wear(transform, itemHandle);
    }

    public void SetOffscreenIndicator(EnhancedUIOnscreenIndicator indicator) {
        offscreenIndicator = indicator;
        // The indicator starts hidden until a countdown begins.
        offscreenIndicator.SetVisible(false);
    }

    public void SetOffscreenIndicatorMaterial(Material m) {
        // Camo components under the health monitor are updated even when no offscreen indicator
        // has been set.
        var camos = healthMonitor.GetComponentsInChildren<CamoflaugeComponent>();
        foreach(var camo in camos) {
            camo.SetCamo(m);
        }

        if(!offscreenIndicator) {
            return;
        }

        offscreenIndicator.GetComponent<Renderer>().material = m;
    }

    public void SetOffscreenIndicatorColor(Color c) {
        // Camo components under the health monitor are updated even when no offscreen indicator
        // has been set.
        var camos = healthMonitor.GetComponentsInChildren<CamoflaugeComponent>();
        foreach(var camo in camos) {
            camo.SetColor(c);
        }

        if(!offscreenIndicator) {
            return;
        }

        offscreenIndicator.GetComponent<Renderer>().material.color = c;
    }

	public void EventDeathAnimComplete() {}

	public float GetHealth() {
		return healthAlias;
	}

	/// <summary>
	/// A callback registered before Start has built the list is dropped without any message.
	/// </summary>
	public void RegisterDamageCallback(DamageNotify f) {
		if(f == null) {
			Debug.LogError("Null DamageNotify, object will not be damageable");
		} else if(this.damagedDelegates == null) {
			return;
		} else {
			damagedDelegates.Add(f);
		}
	}

	/// <summary>
	/// As with damage callbacks, a callback registered before Start is dropped without any message.
	/// </summary>
	public void RegisterHealCallback(HealNotify f) {
		if(f == null) {
			Debug.LogError("Null HealNotify, object will not be damageable");
		} else if(this.healedDelegates == null) {
			return;
		} else {
			healedDelegates.Add(f);
		}
	}

	public void SetBaseColor(Color newBaseColor) {
		this._baseColor = newBaseColor;
	}

	/// <summary>
	/// Sets the camo material and color on every CamoflaugeComponent in the children and remembers
	/// pCamo. It passes the camo to the health monitor now or after a short delay, and records the
	/// handle for this player in the crafting UI.
	/// </summary>
	public void ApplyNewCamo(WearableCamo pCamo) {
        CamoflaugeComponent[] camoComps = GetComponentsInChildren<CamoflaugeComponent>();
		foreach(CamoflaugeComponent camo in camoComps) {
            camo.SetCamo(pCamo.camoMat);
            camo.SetColor(pCamo.camoColor);
        }
        m_currentCamo = pCamo;
        if (healthMonitor == null)
        {
            StartCoroutine( DeferredHealthMonitorCamoUpdate() );
        }
        else
        {
            healthMonitor.ApplyCamoToIndicators(pCamo);
        }
        UICrafting.SetCamo(pCamo.handle, localPlayerIndex);
	}

    /// <summary>
    /// Tries once after 0.1 seconds; if the monitor is still null, the indicators keep their old
    /// camo.
    /// </summary>
    IEnumerator DeferredHealthMonitorCamoUpdate()
    {
        //HACK - give initialization one cycle to setup before looking for healthmonitor
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        yield return wait;
        if (healthMonitor == null)
        {
            yield break;
        }
        healthMonitor.ApplyCamoToIndicators(m_currentCamo);
        yield break;
    }

    /// <summary>
    /// Finds menu stars.  If one belongs to this player, it applies current camo selection to the
    /// character
    /// </summary>
    public void ApplySelectedCamo()
    {
        MenuStar[] stars = FindObjectsOfType<MenuStar>();
        foreach (MenuStar star in stars)
        {
            // The first star whose index matches this player wins; if none matches, nothing
            // changes.
            if (star.m_playerIndex == localPlayerIndex)
            {
                star.SetSubject(this);
                CamoflaugeComponent[] sprites = GetComponentsInChildren<CamoflaugeComponent>();
                foreach (CamoflaugeComponent cam in sprites)
                {
                    cam.ApplyCamo(star.GetCurrentCamo());
                }
                m_currentCamo = star.GetCurrentCamo();
                return;
            }
        }
        return;
    }

	/// <summary>
	/// Holds the values parsed from a save file; a list stays null when its section is absent from
	/// the file.
	/// </summary>
	public class CharacterSerializationData {
		public string characterName;
		public int newGamePlusCounter;
		public Dictionary<Loot.eLootTypes, uint> currency;
		public int gunbucks;
		public List<float> gunProperties;
		public List<string> completedQuests;
		public Loot.eLootTypes flagType;

		public List<string> wearables;
	}

    public void ReapplyCamo_Hack()
    {
        // Needs m_currentCamo to be set, because ApplyNewCamo reads its material and color.
        ApplyNewCamo(m_currentCamo);
    }

	public void Despawn() {

	}
}
