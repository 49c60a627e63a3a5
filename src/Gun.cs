/*
 * Turns trigger input into hitscan shots and manages the magazine, reloads and gun stats. Update
 * gates firing on the trigger axis, the reload state and refireTimer. Fire then either haunts
 * nearby objects for a ghost owner, dry-fires and schedules a reload on an empty magazine, or
 * spends one round and passes each spread angle to FireBullet, which raycasts, deals damage and
 * draws a tracer. Stats flow from loot currency through GetProjectedGunProperties and
 * SetGunProperties into properties, which Start fills before Update reads it. Ammo changes are
 * mirrored to the owner and announced through AmmoChangedCallback, and an active GunRhythmHack
 * overrides the refire delay and magazine size.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Gun : MonoBehaviour
{
    /// <summary>
    /// Character and movement components on the same GameObject, cached in Start; the owner also
    /// supplies input axes, ghost state and the ammo counters this gun keeps in sync.
    /// </summary>
    private Character owner;
    private CharacterMovement ownerMovement;

    public GameObject bulletSpang;
    //Used when spawning bullets
    private Vector2 aimVector;

    /// <summary>
    /// Seconds until the trigger may fire again; Update sets it when a shot is accepted and counts
    /// it down each frame.
    /// </summary>
    private float refireTimer;

    /// <summary>
    /// Length of both raycasts in FireBullet, and the full tracer length when nothing is hit.
    /// </summary>
    public float maxBulletRange;

    public GameObject gunSprite;
    /// <summary>
    /// First child of gunSprite; enabled per shot and hidden by Update once muzzleFlashTimer drops
    /// below zero.
    /// </summary>
    private SpriteRenderer muzzleFlashSprite;
    private float muzzleFlashTimer;
    /// <summary>
    /// 0.2 / 6 gives about 0.033 seconds of flash per shot.
    /// </summary>
    public float maxMuzzleFlashTime = (0.200f / 6f);

    public AudioClip gunshotInteriorNear;
    public AudioClip gunshotInteriorFar;
    public AudioClip gunshotExteriorNear;
    public AudioClip gunshotExteriorFar;
    public AudioClip dryFire;
    public AudioClip reloadBegin;
    public AudioClip reloadComplete;

    public GameObject tracerPrefab;

    /// <summary>
    /// Read-only view of _isReloading, which only Reload, ReloadComplete and PurchaseGun change.
    /// </summary>
    public bool isReloading
    {
        get { return this._isReloading; }
        //can't set; only a gun can be reloading
    }
    private bool _isReloading = false;

    /// <summary>
    /// Rounds left; one is spent per burst, not per bullet, and it is refilled by ReloadComplete,
    /// SetGunProperties and deserialization.
    /// </summary>
    private int bulletsInMagazine;

    /// <summary>
    /// Invoked with no arguments after a shot, a completed reload or a purchase; null means no
    /// listener.
    /// </summary>
    public Action AmmoChangedCallback;

	private GunProperties properties;
	/// <summary>
	/// Seconds Fire waits on an empty magazine before AutoReload checks whether to start a reload.
	/// </summary>
	public float autoReloadDelay; //temporary, see Fire()
    private float aimX = 0;
    private float aimY = 0;
    public Dictionary<Loot.eLootTypes, int> creationCurrency;
    /// <summary>
    /// While the owner is a ghost, a trigger pull haunts nearby objects at most once per
    /// m_hauntRefire seconds, tracked by m_hauntTimer counting down in Update.
    /// </summary>
    public float m_hauntRefire = 3.0f;
    private float m_hauntTimer = 0;
    public SelectivelyDestructibleBlock.eTriggerType m_specialDamageType;

    /// <summary>
    /// Stats of the current gun; the field defaults apply only where SetGunProperties or
    /// deserialization do not overwrite them.
    /// </summary>
    private class GunProperties
    {
        public float spinDownTime = .1f;
        public float refireDelay = .5f;
        public uint magazineSize = 12;
        public int seed;
        public int burstSize = 1;
        public float fullReloadTime = 1.5f;
        public float bulletDamage = 1.0f;
        public float spinUpTime;
        public float spreadAngle = 0;
        public bool usePerBulletReload = false;
        public float armorPiercingValue = 0;

        public GunProperties()
        {

        }

        public GunProperties(int _seed)
        {
            seed = _seed;
        }
    }

    private enum eFiringState
    {
        ReadyToFire,
        SpinningUp,
        Firing,
        AwaitingRefire,
        SpinningDown
    }

    /// <summary>
    /// Caches components, then buys a starting gun so properties exists before the first Update
    /// reads it.
    /// </summary>
    void Start()
    {
        owner = this.GetComponent<Character>();
        ownerMovement = this.GetComponent<CharacterMovement>();

        //! temporary
        Dictionary<Loot.eLootTypes, uint> startingCurrency = new Dictionary<Loot.eLootTypes, uint>();
        foreach (Loot.eLootTypes val in Enum.GetValues(typeof(Loot.eLootTypes)))
        {
            startingCurrency.Add(val, 5);
        }
        // With 5 of every loot type the projected stats are damage about 2.24, rof about 1.12,
        // magazine 2 (stored as 4), spread about 4.0 degrees and burst 1, giving a refire delay of
        // about 0.236 seconds.
        PurchaseGun(startingCurrency, false);

        aimVector = new Vector2(1f, 0f);
        owner.inGameNotify = Utility.GetProgenitor(this.transform).GetComponentInChildren<InGameNotification>();

        muzzleFlashSprite = gunSprite.transform.GetChild(0).GetComponent<SpriteRenderer>();
        muzzleFlashSprite.enabled = false;
    }

    void Update()
    {
        if( m_hauntTimer >= 0.0f ) { m_hauntTimer -= Time.deltaTime; }

        // The trigger counts as pulled below -0.1 on the Triggers axis; the reload and timer
        // checks allow one shot per refire delay.
        if ((owner.GetPlayerAxis("Triggers") < -.1f) && !isReloading && refireTimer <= 0)
        {
            // The rhythm mode advances its shot counter on every GetDelay call, so it is asked
            // once per accepted pull.
            if( GunRhythmHack.s_isActive )
            {
                refireTimer = GunRhythmHack.GetDelay();
            }
            else
            {
                refireTimer = properties.refireDelay;
            }
			// The timer is still reset for an elevator passenger, so holding the trigger there
			// keeps the cadence but fires nothing.
			if (!this.GetComponent<CharacterMovement>().isElevatorPassenger) {
            	Fire();
			}
        }

        // The decrement also runs in the frame of a fresh reset, so the first wait is refireDelay
        // minus one frame's deltaTime.
        if (refireTimer > 0)
        {
            refireTimer -= Time.deltaTime;
        }

        // Manual reload on RB is ignored when the magazine is already full or a reload is running.
        if (owner.GetPlayerButtonDown("RB") && !isReloading && bulletsInMagazine < properties.magazineSize) //ie, is not full
        {
            Reload();
        }

        muzzleFlashTimer -= Time.deltaTime;
        if (muzzleFlashTimer < 0 && muzzleFlashSprite.enabled)
        {
            muzzleFlashSprite.enabled = false;
        }

    }

    /// <summary>
    /// Starts reload audio and the in-progress notice, marks the gun as reloading so Update blocks
    /// firing and further reloads, and schedules ReloadComplete after fullReloadTime.
    /// </summary>
    void Reload()
    {
        StartCoroutine(PlayReloadAudio());
        StartCoroutine(owner.inGameNotify.Notify(owner.inGameNotify.reloadInProgressSprite));

        _isReloading = true;
        Invoke("ReloadComplete", properties.fullReloadTime);
    }

    IEnumerator PlayReloadAudio()
    {
        GetComponent<AudioSource>().PlayOneShot(reloadBegin);
        // Plays the completion clip 0.25 seconds before the reload finishes; with the default 1.5
        // seconds that is at 1.25 seconds.
        yield return new WaitForSeconds(properties.fullReloadTime - .25f);
        GetComponent<AudioSource>().PlayOneShot(reloadComplete);
    }

    void ReloadComplete()
    {
        // Refills to the rhythm override (100 for the halving mode) when GunRhythmHack is active,
        // else to magazineSize.
        bulletsInMagazine = GunRhythmHack.s_isActive ? GunRhythmHack.GetMagazineSize() : (int)properties.magazineSize;

        if (AmmoChangedCallback != null)
        {
            AmmoChangedCallback();
        }
        // Shrinks away the notice shown by Reload or by an empty magazine.
        StartCoroutine(owner.inGameNotify.SuppressNotify());
        owner.bulletCount = bulletsInMagazine;
        _isReloading = false;

        // Restarts the rhythm delay sequence with the new magazine.
        if( GunRhythmHack.s_isActive )
        {
            GunRhythmHack.ResetShotCounter();
        }
    }

    /// <summary>
    /// Spends one round per Fire call whatever the burstSize, updates listeners and the owner,
    /// shakes the camera, and shows the reload-needed notice when the magazine empties.
    /// </summary>
    void BurstSuccessfullyFired()
    {
        bulletsInMagazine--;
        if (AmmoChangedCallback != null)
        {
            AmmoChangedCallback();
        }
        // Shake grows by 0.05 per bullet in the burst, capped at 10; a burst of 3 gives a random
        // offset of up to 0.15 for 0.1 seconds.
        float screenShakeAmount = Mathf.Clamp(properties.burstSize * .05f, 0, 10);
        TrackingCamera.SetScreenShake(UnityEngine.Random.insideUnitCircle * screenShakeAmount, 0.1f);
        owner.bulletCount = bulletsInMagazine;

        if (bulletsInMagazine == 0)
        {
            StartCoroutine(owner.inGameNotify.Notify(owner.inGameNotify.reloadNeededSprite));
        }
    }

    void PlayDryFireSound()
    {
        GetComponent<AudioSource>().PlayOneShot(dryFire);
    }

    void AutoReload()
    {
        // Rechecks the magazine because the player may have reloaded during the delay; repeated
        // dry fires queue several calls, but only the first one starts a reload.
        if (bulletsInMagazine <= 0 && !isReloading)
        {
            Reload();
        }
    }

    [RPC]
    void Fire() {
       
        // A ghost owner never shoots; instead, at most once per m_hauntRefire seconds, it haunts
        // the DamagableComponent of each collider in owner.m_hauntCollider.m_touching.
        if (owner.isGhost) {
            if(m_hauntTimer <= 0) {
                m_hauntTimer = m_hauntRefire;
                foreach(Collider2D c in owner.m_hauntCollider.m_touching) {
                       // Entries can be null when touching objects were destroyed.
                       if(c == null) { continue; }
                       DamagableComponent dc = c.GetComponent<DamagableComponent>();
                       if(dc) { dc.Haunted( 0.25f, owner.gameObject ); }
                }
            }
            return;
        }

        // Empty magazine: a dry-fire click, then an immediate reload in helpful mode or a delayed
        // AutoReload otherwise.
        if (bulletsInMagazine <= 0)
        {
            PlayDryFireSound();
            if( NetworkManager.staticManager && NetworkManager.staticManager.isInHelpfulMode ) {
                Reload();
            }
            else {
                Invoke("AutoReload", autoReloadDelay);
            }
            return;
        }

        // With no aim input, the shot goes straight along the facing given by the sign of
        // localScale.x.
        if (aimX == 0f && aimY == 0f)
        {
            this.aimVector = new Vector2(this.transform.localScale.x < 0 ? -1 : 1, 0f);
        }
        else
        {
            this.aimVector = new Vector2(aimX, aimY);
        }

        // Layers the damaging ray can stop on: enemies, flying enemies, destructible enemy
        // projectiles and Default geometry.
        int raycastTargetingLayers = 1 << LayerMask.NameToLayer("Enemies") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("DestructibleEnemyProjectiles") | 1 << LayerMask.NameToLayer("FlyingEnemies");
        BurstSuccessfullyFired();

        //batch up the shots
        Dictionary<float, int> angleQueue = new Dictionary<float, int>(); //key = angle, value = shots at that angle
        for (int i = 0; i < properties.burstSize; i++)
        {
			// Uniform offset within plus or minus half of spreadAngle, converted to radians; a
			// spread of 4 gives -2 to +2 degrees.
			float coneAngle =  (UnityEngine.Random.value - .5f) * properties.spreadAngle * Mathf.Deg2Rad;
            // Shots that land on exactly the same angle share one raycast and multiply its damage;
            // with spread 0 every shot is at angle 0, so a burst of 3 becomes one ray dealing
            // three times bulletDamage.
            if (angleQueue.ContainsKey(coneAngle))
            {
                angleQueue[coneAngle]++;
            }
            else
            {
                angleQueue.Add(coneAngle, 1);
            }
        }

        foreach (KeyValuePair<float, int> fireCommand in angleQueue)
        {
            FireBullet(gunSprite.transform.position, raycastTargetingLayers, fireCommand.Key, fireCommand.Value);
        }
        
    }

    /// <summary>
    /// Fires one ray along aimVector rotated by angleOffset: plays flash, sound and kick, damages
    /// the first hit on aggressiveMask, stretches a tracer to that hit, then destroys destructibles
    /// along the full range up to the first non-damagable blocker.
    /// </summary>
    private void FireBullet(Vector2 bulletOrigin, int aggressiveMask, float angleOffset, int batchedDamage = 1)
    {
        ShowMuzzleFlash(true);
        if( LevelAssembler.staticReference != null) {
            PlayGunshotSound(LevelAssembler.staticReference.isInteriorLevel);
        }
        else {
            Debug.LogWarning( "skipping gunshot audio because LevelAssembler.staticRefernce is null" );
        }
		float coneAngle = angleOffset;

        Vector2 bulletDirection;
        bulletDirection = new Vector2();
        // Standard 2D rotation of the normalized aim by coneAngle radians.
        bulletDirection.x = (this.aimVector.normalized.x * Mathf.Cos(coneAngle) - this.aimVector.normalized.y * Mathf.Sin(coneAngle));
        bulletDirection.y = (this.aimVector.normalized.x * Mathf.Sin(coneAngle) + this.aimVector.normalized.y * Mathf.Cos(coneAngle));
        // Kick pushes the owner back along the unrotated aim at half its length.
        Vector2 kickOffset = -aimVector * 0.5f;
        ownerMovement.SetWeaponKickOffset(kickOffset.x, kickOffset.y);

        // Forward stays on +z while the up vector is bulletDirection turned 90 degrees, which
        // lines the tracer's local x axis up with the shot, so scaling x later lengthens it along
        // the path.
        Quaternion tracerOffsetRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), new Vector3(-bulletDirection.y, bulletDirection.x, 0f));
        GameObject tracer = Instantiate(tracerPrefab, bulletOrigin, tracerOffsetRotation) as GameObject;
        //we don't want to hit triggers with bulletspangs
        bool hitTriggerStatus = Physics2D.queriesHitTriggers;
        // queriesHitTriggers is a global setting, so its previous value is restored right after
        // this raycast.
        Physics2D.queriesHitTriggers = false;
        RaycastHit2D spang = Physics2D.Raycast(bulletOrigin, bulletDirection.normalized, this.maxBulletRange, aggressiveMask);
        Physics2D.queriesHitTriggers = hitTriggerStatus;

        float raycastLength = maxBulletRange;
        // A miss reports fraction 0; otherwise the tracer is cut at the hit, e.g. range 40 and
        // fraction 0.25 give a 10 unit tracer.
        if (spang.fraction != 0.0f)
        {
            raycastLength *= spang.fraction;
            NetworkManager.InstansiateAsTransient(bulletSpang, spang.point, spang.transform.rotation, 0);

			
            DamagableComponent damagable = spang.collider.gameObject.GetComponent<DamagableComponent>();

			// Celebration mode triples damage; bulletDamage 2.24 with 2 batched shots deals 4.48,
			// or 13.44 in celebration.
			float difficultyMultiplier=(NetworkManager.staticManager != null && NetworkManager.staticManager.isCelebration)?3f:1f;

			float damageAmount = properties.bulletDamage * difficultyMultiplier * batchedDamage;

            if (damagable)
            {
				damagable.Damage (damageAmount, this.gameObject);
            }

            // Checked separately, so an object carrying both components receives both Damage
            // calls.
            TargetDummyDamagableComponent target = spang.collider.gameObject.GetComponent<TargetDummyDamagableComponent>();

            if (target)
            {
                target.Damage(damageAmount, this.gameObject);
            }
        }

        //start bullet animation
        tracer.transform.localScale = new Vector3(raycastLength, 1f, 1f);

        QuestManager.BroadcastQuestEvent( QuestManager.eQuestEvent.GunFired );

        // Destroy destructibles along the bullet path
        int damagableLayers = 1 << LayerMask.NameToLayer("Destructibles") | 1 << LayerMask.NameToLayer("Default");

        // Enemy layers are not in this mask, so the enemy hit by the first ray does not stop this
        // one.
        RaycastHit2D[] raycastHits = Physics2D.RaycastAll(bulletOrigin, bulletDirection.normalized, maxBulletRange, damagableLayers);

        foreach (RaycastHit2D hit in raycastHits)
        {
            DamagableComponent damagable = hit.collider.gameObject.GetComponent<DamagableComponent>();
            if (damagable)
            {
                damagable.Damage(float.MaxValue, this.gameObject);
            }
            else
            {
                // RaycastAll returns hits ordered by distance, so the first hit without a
                // DamagableComponent, such as a wall, stops destruction beyond it.
                break;
            }
        }
    }

    void ShowMuzzleFlash(bool isServerRequested)
    {
        if (muzzleFlashSprite)
        {
            muzzleFlashSprite.enabled = true;
            muzzleFlashTimer = maxMuzzleFlashTime;
        }
    }

    /// <summary>
    /// Stored raw; Fire treats (0, 0) as no aim, and FireBullet normalizes the rest.
    /// </summary>
    public void SetAim(float x, float y)
    {
		aimX = x; aimY = y;
	}

    /// <summary>
    /// Maps the currency spent per loot type to stats through square roots, so quadrupling a spend
    /// only doubles its stat; every loot type read below must be a key, or the lookup throws.
    /// </summary>
    public Dictionary<Loot.eLootTypes, float> GetProjectedGunProperties( Dictionary<Loot.eLootTypes, uint> purchasePrice)
    {
		float damage = Mathf.Sqrt( purchasePrice[Loot.eLootTypes.BulletDamage] );
		float rof = Mathf.Sqrt( purchasePrice[Loot.eLootTypes.RateOfFire] ) / 2f;
        int magSize = (int)Mathf.Sqrt( purchasePrice[Loot.eLootTypes.MagazineSize] );
        // Spread grows with the square of damage times rate of fire and shrinks with accuracy
        // spend, clamped to 0..89 degrees.
        float spread = Mathf.Pow(damage * rof , 2 ) - Mathf.Sqrt( purchasePrice[Loot.eLootTypes.Accuracy] );
        spread = spread < 0f ? 0f : spread;
        spread = spread > 89f ? 89f : spread;

        // Burst spend is offset by damage times rate of fire and truncated, with a floor of 1; 5
        // in each gives (int)(2.24 - 2.5) = 0, raised to 1.
        int burstSize = (int)(Mathf.Sqrt( purchasePrice[Loot.eLootTypes.Burst] ) - (damage * rof ) ); 
        burstSize = burstSize < 1 ? 1 : burstSize ;

        float armorPiercing = Mathf.Sqrt( purchasePrice[Loot.eLootTypes.ArmorPiercing] );

        Dictionary<Loot.eLootTypes, float> gunProperties = new Dictionary<Loot.eLootTypes,float>();

        gunProperties.Add( Loot.eLootTypes.BulletDamage, damage );
        gunProperties.Add( Loot.eLootTypes.RateOfFire, rof );
        gunProperties.Add( Loot.eLootTypes.MagazineSize, magSize );
        gunProperties.Add( Loot.eLootTypes.Accuracy, spread );
        gunProperties.Add( Loot.eLootTypes.Burst, burstSize );
        gunProperties.Add( Loot.eLootTypes.ArmorPiercing, armorPiercing );

        return gunProperties;
    }

    /// <summary>
    /// Clears reload and refire so the new gun can fire at once, applies the projected stats, which
    /// refills the magazine, then notifies listeners.
    /// </summary>
    public void PurchaseGun(Dictionary<Loot.eLootTypes, uint> purchasePrice, bool pShouldPlayAudio = false)
    {
        _isReloading = false;
        refireTimer = 0f;
		Dictionary<Loot.eLootTypes, float> gp = GetProjectedGunProperties( purchasePrice );
        SetGunProperties( gp[Loot.eLootTypes.BulletDamage],
			gp[Loot.eLootTypes.RateOfFire],
			gp[Loot.eLootTypes.MagazineSize],
			gp[Loot.eLootTypes.Accuracy],
			gp[Loot.eLootTypes.Burst],
            gp[Loot.eLootTypes.ArmorPiercing]);
        if (AmmoChangedCallback != null)
        {
            AmmoChangedCallback();
        }
    }

    private void SetGunProperties(float damage, float rof, float magazineSize, float spread, float burst, float ap)
    {
        if (properties == null)
        {
            properties = new GunProperties();
        }
        properties.bulletDamage = damage;
        // A higher rof means a shorter delay: rof 1.12 gives 1 / 2.12 / 2, about 0.236 seconds,
        // and rof 0 gives 0.5 seconds.
        properties.refireDelay = (1 / (rof + 1)) / 2f ;
		// The +2 keeps at least two rounds even with no magazine spend; the info text below still
		// shows the value before this addition.
		properties.magazineSize = (uint)magazineSize + 2;
        properties.spreadAngle = spread;
        properties.burstSize = (int)burst;
        properties.armorPiercingValue = ap;

        bulletsInMagazine = (int)properties.magazineSize;
        // Fetched here because this can run before Start has cached owner.
        if( ! owner )
        {
            owner = this.GetComponent<Character>();
        }
        owner.bulletCount = bulletsInMagazine;
        owner.maxBulletCount = bulletsInMagazine;
        owner.SetPlayerInfo("damage: " + damage + "\nrof: " + rof + "\nmag: " + magazineSize + "\nspread: " + spread + "\nburst: " + burst + "\nap: " + ap);
    }

	
    /// <summary>
    /// Picks the far clip beyond 20 units from the main camera, in interior or exterior variants,
    /// at half volume.
    /// </summary>
    [RPC]
    void PlayGunshotSound(bool isInterior)
    {
        float distance = (TrackingCamera.mainCamera.transform.position - this.transform.position).magnitude;
        AudioClip audioClip;
        float volume = 0.5f;

        if (isInterior)
        {
            audioClip = (distance > 20.0f) ? gunshotInteriorFar : gunshotInteriorNear;
        }
        else
        {
            audioClip = (distance > 20.0f) ? gunshotExteriorFar : gunshotExteriorNear;
        }

        GetComponent<AudioSource>().PlayOneShot(audioClip, volume);
    }

    /// <summary>
    /// Flattens properties into ten floats in a fixed order that
    /// SetGunPropertiesFromDeserializedData reads back by index; the bool becomes 1 or 0.
    /// </summary>
    public List<float> RetrieveGunPropertiesForSerialization()
    {
        List<float> returnList = new List<float>();

        returnList.Add(properties.armorPiercingValue);
        returnList.Add(properties.bulletDamage);
        returnList.Add(properties.burstSize);
        returnList.Add(properties.fullReloadTime);
        returnList.Add(properties.magazineSize);
        returnList.Add(properties.refireDelay);
        returnList.Add(properties.spinDownTime);
        returnList.Add(properties.spinUpTime);
        returnList.Add(properties.spreadAngle);
        returnList.Add(properties.usePerBulletReload? 1 : 0);

        return returnList;
    }

    /// <summary>
    /// Rebuilds properties from the list written by RetrieveGunPropertiesForSerialization and fills
    /// the magazine; the list needs at least ten entries.
    /// </summary>
    public void SetGunPropertiesFromDeserializedData(List<float> newData)
    {
        properties = new GunProperties();

        properties.armorPiercingValue = newData[0];
        properties.bulletDamage = newData[1];
        properties.burstSize = (int)newData[2];
        properties.fullReloadTime = newData[3];
        properties.magazineSize = (uint)newData[4];
        properties.refireDelay = newData[5];
        properties.spinDownTime = newData[6];
        properties.spinUpTime = newData[7];
        properties.spreadAngle = newData[8];
        properties.usePerBulletReload = ! (newData[9] == 0);

        bulletsInMagazine = (int)properties.magazineSize;
    }

    public float GetGunProperties( Loot.eLootTypes query )
    {
        // Stays -1 for any loot type not matched below.
        float returnVal = -1;
        if (query == Loot.eLootTypes.ArmorPiercing)
        {
            returnVal = properties.armorPiercingValue;
        }
        if (query == Loot.eLootTypes.BulletDamage)
        {
            returnVal = properties.bulletDamage;
        }
        if (query == Loot.eLootTypes.Burst)
        {
            returnVal = properties.burstSize;
        }
        if (query == Loot.eLootTypes.MagazineSize)
        {
            returnVal = properties.magazineSize;
        }
        if (query == Loot.eLootTypes.RateOfFire)
        {
            // Reported as shots per second, 1 / refireDelay, not the rof value used at purchase; a
            // 0.236 second delay reads as about 4.24.
            returnVal = 1f / properties.refireDelay;
        }
        if (query == Loot.eLootTypes.Accuracy)
        {
            returnVal = properties.spreadAngle;
        }

        return returnVal;
    }

    public int GetBulletsInMag()
    {
        return bulletsInMagazine;
    }
}
