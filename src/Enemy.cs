/*
 * Drives a 2D enemy that looks for a character on the "Allies" layer, chases it with lerped
 * rigidbody velocity, attacks through animator triggers, and wanders when it has no target. Update
 * counts down a think timer and calls Think. Think either acquires a target through SelectTarget,
 * or checks attack range and turns to face the target. FixedUpdate then moves toward, away from or
 * without the target. The shared target field is set by SelectTarget and Damaged and cleared by
 * YouKilled and Haunted. Animation events spawn and throw projectiles, apply melee damage and
 * destroy the corpse; a throw only happens after a spawn has left a projectile held.
 */
using UnityEngine;
using System;

public class Enemy : MonoBehaviour,IDamagable {

	public GameObject target;
	public Vector3 targetingOffset=Vector3.zero;
	public float timeBetweenThoughts;
	/// <summary>
	/// Counts down in Update. Think resets it to timeBetweenThoughts, except while fleeing or with
	/// brains disabled, where it stays at or below zero so Think runs every frame.
	/// </summary>
	float timeToNextThought;
	protected Animator animator;

	public float maxVelocity;
	public float maxFlightVelocity;
	public float attackRange;
	protected LootPinataComponent loot;
	protected DamagableComponent damageableComponent;

	public bool isElite = false;
	public bool isMelee = false;
	/// <summary>
	/// Set once when the network manager reports a celebration; nothing in this class clears it.
	/// </summary>
	bool isFleeing = false;
	
	public float accelerationScalar;

	float wanderMoveScalar;
	/// <summary>
	/// Starts at zero, so wanderMoveScalar stays zero and the enemy stands still until the first
	/// full wanderDuration has passed.
	/// </summary>
	float wanderMoveTimer;
	public float wanderDuration;
	protected bool isFacingRight;
	public DamageTrigger meleeDamageTrigger;
	public GameObject projectileOrigin;
	Projectile heldProjectile;
	public float projectileThrowVelocity;

	public float detectionRadius;
	public float detectionFrontBias;

	public Material shieldMaterial;
	/// <summary>
	/// Holds the material of the last child renderer visited in AffixShield; DestroyShield puts
	/// this single material back on every child renderer.
	/// </summary>
	Material previousMaterial;
	public float eliteShieldChance = 0.1f;
	public ParticleSystem shieldBreakEffect;

	// Use this for initialization
	protected void Start () {
		// Flip toggles this flag together with the sign of localScale.x, so the two must stay in
		// step.
		isFacingRight=true;
		timeToNextThought = 0;
		animator = GetComponent<Animator>();
		loot = GetComponent<LootPinataComponent>();
		damageableComponent = GetComponent<DamagableComponent>();

		if (isElite) {
			transform.localScale *= 2;
			// Range grows by half the challenge scalar times itself, e.g. range 2 with scalar 1
			// gives 2 + 2*1/2 = 3.
			attackRange += attackRange * damageableComponent.challengeLevelScalar / 2f;

			if (shieldMaterial != null) {
				// Random.value lies in [0,1], so with the default 0.1 roughly one elite in ten
				// gets a shield.
				if (UnityEngine.Random.value < eliteShieldChance) {
					AffixShield();
				}
			}
		}
	}

	/// <summary>
	/// Marks the damage component shielded and registers DestroyShield as the break callback, so
	/// the sprite materials are restored when the shield breaks.
	/// </summary>
	private void AffixShield()
	{
		damageableComponent.SetShielded();
		damageableComponent.shieldBreakCallback = DestroyShield;
		
		SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sr in srs)
		{
			previousMaterial = sr.material;
			sr.material = shieldMaterial;
		}
	}

	private void DestroyShield()
	{
		// Clearing both callbacks means later shield events no longer reach this enemy.
		damageableComponent.shieldBreakCallback = null;
		damageableComponent.shieldDamageCallback = null;

		ParticleSystem ps = (ParticleSystem)Instantiate(shieldBreakEffect);
		ps.transform.position = transform.position;
		ps.Play();

		SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sr in srs)
		{
			sr.material = previousMaterial;
		}
		previousMaterial = null;
	}

	// Update is called once per frame
	protected void Update ()
	{
		// Dead enemies stop thinking and animating here; FixedUpdate has the same guard so corpses
		// stop steering.
		if (damageableComponent.health <= 0f)
			return;

		timeToNextThought -= Time.deltaTime;

		if (NetworkManager.staticManager != null)
		{
			if (NetworkManager.staticManager.isCelebration && !isFleeing)
			{
				isFleeing = true;
				// Zeroing the timer makes Think run this same frame with the new fleeing
				// behaviour.
				timeToNextThought = 0f;
			}
		}

		if (timeToNextThought<=0)
		{
			Think();
		}

		float currentVelocity = GetComponent<Rigidbody2D>().velocity.x;
		
		if (animator)
		{
			// The absolute value lets left and right movement drive the same speed parameter.
			animator.SetFloat("speed", Mathf.Abs(currentVelocity));
		}
	}

	protected void FixedUpdate () {
		if (damageableComponent.health <= 0f)
			return;

		// Unity's GameObject truth test treats a destroyed target as absent, so the enemy falls
		// back to wandering.
		if (target)
		{
			if (isFleeing)
			{
				FleeFromTarget();
			}
			else
			{
				MoveToTarget();
			}
		}
		else
		{
			Wander();
		}
	}

	void Think()
	{
		// This only happens when the level editor is being used.
		// DEBUG ONLY.
		if (LevelAssembler.staticReference  != null &&
			LevelAssembler.staticReference.DEBUG_disableEnemyBrains)
			return;

		if (isFleeing)
		{
			SelectTarget();
			return;
		}
		
		timeToNextThought = timeBetweenThoughts;
		if (!target)
		{
			SelectTarget();
		}
		else
		{
			// This hits any collider on the Allies layer within attackRange, not only the current
			// target; the collider it returns is validated before attacking.
			Collider2D attackHit = Physics2D.OverlapCircle(transform.position, attackRange, (1 << LayerMask.NameToLayer("Allies")));
			if (attackHit)
			{
				if (isValidTarget(attackHit.gameObject))
				{
					PerformAttack();
				}
			}
			
			// Facing is corrected toward the target on every thought, even when nothing is in
			// attack range.
			Vector2 targetDirection = (Vector2)(target.transform.position - transform.position);
			if ( (targetDirection.x > 0 && !isFacingRight) || (targetDirection.x < 0 && isFacingRight))
			{
				Flip();
			}
		}
	}

	protected bool CanSee(GameObject g)
	{
		int blockingLayermask = 1 << LayerMask.NameToLayer("Default");
		RaycastHit2D hitInfo = Physics2D.Linecast(transform.position, g.transform.position, blockingLayermask);
		// With no blocker on the Default layer the returned hit is empty and its fraction is 0, so
		// the target counts as seen; a blocker partway along gives a positive fraction.
		return (hitInfo.fraction == 0f);
	}

	protected virtual void SelectTarget()
	{
		Vector2 viewingOrigin = transform.position;
		// Shifts the detection circle forward, e.g. bias 0.5 and radius 4 while facing left puts
		// its centre 2 units to the left, so more is seen ahead than behind.
		viewingOrigin.x += detectionFrontBias * detectionRadius * (isFacingRight ? 1 : -1);

		int targetableLM = 1 << LayerMask.NameToLayer("Allies");
		Collider2D[] nearbyAllies = Physics2D.OverlapCircleAll(viewingOrigin, detectionRadius, targetableLM);
		foreach (Collider2D ally in nearbyAllies)
		{
			// The first ally in the overlap results that is valid and visible becomes the target;
			// the rest are not examined.
			if (isValidTarget(ally.gameObject) && CanSee(ally.gameObject) )
			{
				target = (Utility.GetProgenitor(ally.gameObject.transform)).gameObject;
				SetPassiveAnimState(false);
				return;
			}
		}
	}

	protected void SetPassiveAnimState(bool flag, bool serverRequested=false)
	{
		if(!animator)
			return;

		animator.SetBool("passive", flag);
		// Leaving the passive state asks the target's LookAtComponent, when it has one, to look at
		// this enemy.
		if (!flag)
		{
			if (target!=null){
				LookAtComponent LAC = (LookAtComponent)target.GetComponentInChildren(typeof(LookAtComponent));
				if (LAC)
				{
					LAC.SetLookAtTarget(this.transform);
				}
			}

		}
	}

	protected virtual bool isValidTarget(GameObject o)
	{
		bool isValid=false;

		// Valid when a Character on the object or its parents is not a ghost and is not riding an
		// elevator; otherwise the direct parent is checked the same way. The Character's object
		// must carry a CharacterMovement.
		Character objectCharacter = o.GetComponentInParent<Character>();
		if ( objectCharacter && 
			!objectCharacter.isGhost && 
			!objectCharacter.GetComponent<CharacterMovement>().isElevatorPassenger )
		{
			isValid = true;
		}
		else if( o.transform.parent )
		{
			Character parentCharacter = o.transform.parent.GetComponent<Character>();
			if ( parentCharacter && 
				!parentCharacter.isGhost && 
				!o.transform.parent.GetComponent<CharacterMovement>().isElevatorPassenger )
			{
				isValid = true;
			}
		}

		return isValid;
	}

	protected virtual void MoveToTarget()
	{
		// targetingOffset displaces the point being steered toward from the target's own position.
		Vector2 trueTargetPosition = (Vector2)(target.transform.position - transform.position + targetingOffset);
		float directionX = trueTargetPosition.x;
		float directionY = trueTargetPosition.y;

		short signX = Utility.Sign(directionX);
		short signY = Utility.Sign(directionY);

		// Accelerate horizontally.
		float aggregateX = Mathf.Lerp(GetComponent<Rigidbody2D>().velocity.x, signX * maxVelocity, accelerationScalar);
		// Each axis moves accelerationScalar of the way toward full speed, e.g. vx 0, maxVelocity
		// 4, scalar 0.25 gives 1 after one step, then 1.75.
		float aggregateY = Mathf.Lerp(GetComponent<Rigidbody2D>().velocity.y, signY * maxFlightVelocity, accelerationScalar);

		// With zero flight speed the rigidbody keeps its own vertical velocity, so gravity still
		// governs ground enemies.
		if (maxFlightVelocity == 0)
		{
			aggregateY = GetComponent<Rigidbody2D>().velocity.y;
		}

		// Accelerate vertically.
		GetComponent<Rigidbody2D>().velocity = new Vector2(aggregateX, aggregateY);

		if ( (signX > 0 && !isFacingRight) || (signX<0 && isFacingRight))
		{
			Flip();
		}
	}

	private void FleeFromTarget()
	{
		float directionX = target.transform.position.x - transform.position.x;

		// Negating the offset makes the enemy accelerate horizontally away from the target while
		// its vertical velocity is left as is.
		short signX = Utility.Sign(-directionX);
		
		// Accelerate horizontally.
		float aggregateX = Mathf.Lerp(GetComponent<Rigidbody2D>().velocity.x, signX * maxVelocity, accelerationScalar);
		
		GetComponent<Rigidbody2D>().velocity = new Vector2(aggregateX, GetComponent<Rigidbody2D>().velocity.y);
		
		if ( (signX > 0 && !isFacingRight) || (signX<0 && isFacingRight))
		{
			Flip();
		}
	}
	
	protected virtual void Wander()
	{
		// A zero duration turns wandering off entirely and leaves the velocity untouched.
		if (wanderDuration == 0f)
		{
			return;
		}
		
		if (wanderMoveTimer >= wanderDuration)
		{
			// Ceil(value*3) is 1, 2 or 3 for values in (0,1/3], (1/3,2/3] and (2/3,1], giving
			// -0.15, 0 or 0.15; a value of exactly 0 gives -0.3.
			wanderMoveScalar = (Mathf.Ceil(UnityEngine.Random.value*3) - 2)*0.15f;
			wanderMoveTimer = 0f;
		}
		
		if ((wanderMoveScalar > 0 && !isFacingRight) || (wanderMoveScalar<0 && isFacingRight))
		{
			Flip();
		}
		
		// Uses fixedDeltaTime because Wander runs from FixedUpdate.
		wanderMoveTimer += Time.fixedDeltaTime;
		
		float velocity = wanderMoveScalar*maxVelocity;
		GetComponent<Rigidbody2D>().velocity = new Vector2(velocity, GetComponent<Rigidbody2D>().velocity.y);
	}
	
	public void EventEnableMeleeHitbox()
	{
		if (meleeDamageTrigger)
		{
			meleeDamageTrigger.PerformDamage();			
		}
	}

	void PerformAttack(bool serverRequested = false)
	{
		// Only starts the animation; damage and throws come from the animation events below.
		animator.SetTrigger("attackTriggered");
	}

	public void Healed(float amount, GameObject healer, bool suppressFeedback = false)
	{

	}

	public void Damaged(float amount, GameObject attacker, bool ignoreAttack = false, bool suppressFeedback = false) {
		// This only happens when the level editor is being used.
		// DEBUG ONLY.
		if (LevelAssembler.staticReference != null &&
			LevelAssembler.staticReference.DEBUG_disableEnemyBrains)
			return;

	   	// A null attacker is logged and also clears the target, so the enemy goes back to
	   	// wandering.
	   	if (!ignoreAttack)
		{
			if (attacker == null)
				Debug.LogWarning("Enemy.Damaged(...) attacker == null - did this preceed a crash?");
			target = attacker;
			SetPassiveAnimState(false);
		}
	}

	/// <summary>
	/// Plays the death animation, drops any held projectile straight down at speed 1, disables the
	/// collider, pays out loot and reports quest events. The object itself is removed later by the
	/// EventCleanupDeath animation event.
	/// </summary>
	public virtual void Killed(GameObject pKiller, bool serverRequested=false)
	{
		if(animator)
		{
			animator.SetTrigger("deathTriggered");
		}

		if (heldProjectile)
		{
			heldProjectile.Launch(new Vector2(0, -1), 1f);
		}

		GetComponent<Collider2D>().enabled = false;
		loot.Payout();

		QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.EnemyKilled);
		if (isElite)
		{
			QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.EliteKilled);
		}
	}

	public void Haunted(GameObject pHaunter)
	{
		float haunterDir = pHaunter.transform.position.x - this.transform.position.x;
		// Example: facing right with the haunter to the left (haunterDir < 0), the enemy drops its
		// target and turns toward the haunter.
		if (isFacingRight && haunterDir < 0 || !isFacingRight && haunterDir >= 0)
		{
			target = null; // Cannot see attacker.
			Flip();
		}
	}

	public void EventCleanupDeath()
	{
		CleanupDeath();
	}

	void CleanupDeath(bool serverRequested = false)
	{
		Destroy(gameObject);
	}
	
	void Flip()
	{
		Vector2 flippedScale = transform.localScale;
		// Negating the x scale mirrors the whole object, children included.
		flippedScale.x *= -1;
		transform.localScale = flippedScale;
		
		isFacingRight = !isFacingRight;
	}

	public void YouKilled(IDamagable victim)
	{
		if (!target)
			return;

		target = null;
		SetPassiveAnimState(true);
	}

	/// <summary>
	/// Animation event that spawns a projectile from projectileOrigin's PrefabInstansiator, but
	/// only when none is already held. The projectile is made kinematic so physics leaves it in
	/// place until it is thrown.
	/// </summary>
	public void EventSpawnThrownProjectile()
	{
		if (heldProjectile)
			return;
		if (!projectileOrigin)
			return;
		if (!projectileOrigin.GetComponent<PrefabInstansiator>())
			return;

		GameObject spawnedHeldObject = (GameObject)projectileOrigin.GetComponent<PrefabInstansiator>().InstansiatePrefab();
		this.heldProjectile = spawnedHeldObject.GetComponent<Projectile>();
		this.heldProjectile.thrower = this.projectileOrigin;
		heldProjectile.GetComponent<Rigidbody2D>().isKinematic = true;
	}
	
	public void EventThrowProjectile()
	{
		if (!heldProjectile)
			return;
		if (!target)
			return;

		// Detach from parent.
		heldProjectile.transform.parent = null;

		// Launch speed is projectileThrowVelocity scaled by the projectile's mass.
		float vel = projectileThrowVelocity*heldProjectile.GetComponent<Rigidbody2D>().mass;
		float p1 = Mathf.Pow(vel, 2);
		float p2 = Mathf.Pow(vel, 4);
		float g = Mathf.Abs(Physics2D.gravity.y);

		Vector2 targetDirection = target.transform.position - heldProjectile.transform.position;

		// Solved using quadratic math of:
		// change_in_X^2 = 2 * Velocity^2 * theta/g * cos^2(theta) * (sin(theta) /cos(theta) - change_in_y / change_in_x).
		float h1 = g*targetDirection.x;
		float h2 = g*Mathf.Pow(targetDirection.x, 2);
		float h3 = targetDirection.y * Mathf.Pow(vel, 2);

		// These are the two roots of tanθ = (v² ± sqrt(v⁴ − g(gx² + 2yv²))) / (gx). A negative
		// discriminant means the target is out of reach at this speed and gives NaN.
		float rad1 = Mathf.Atan((p1+Mathf.Sqrt(p2 -g*(h2 + 2*h3) ) )/(h1));
		float rad2 = Mathf.Atan((p1-Mathf.Sqrt(p2 -g*(h2 + 2*h3) ) )/(h1));

		float tan1 = Mathf.Tan(rad1);
		float tan2 = Mathf.Tan(rad2);

		// Choose the smaller of the parabolic results for more reasonable throws.
		float targetTan = tan2;
		if (float.IsNaN(targetTan))
		{
			targetTan = tan1;
		}

		// When no real angle exists nothing is launched and heldProjectile stays set.
		if (!float.IsNaN(targetTan))
		{
			Vector2 launchVector = new Vector2(1, targetTan);
			// The vector follows the enemy's facing rather than the target's side, so facing left
			// mirrors the throw leftward.
			if (!isFacingRight)
			{
				launchVector *= -1;
			}

			heldProjectile.Launch(launchVector.normalized, vel);
			heldProjectile = null;
		}
	}

	public float GetHealth()
	{
		return -1f;
	}

	public void RegisterDamageCallback(DamageNotify f)
	{
		return;
	}
	
	public void RegisterHealCallback(HealNotify f)
	{
		return;
	}
}
