/*
 * Tracks health and an optional shield, and reports results to the object's IDamagable. Damage
 * hits the shield if one is up and health otherwise, then notifies the owner and handles a kill at
 * zero. Objects with a SelectivelyDestructibleBlock take no damage and only pass the attacker's
 * held keys to the block.
 */
using UnityEngine;

public class DamagableComponent : MonoBehaviour {
	public float initialBaseHealth;
	
	private float _health;
	
	public float challengeLevelScalar;

	public float initialHealth
	{
		get
		{
			if (!LevelAssembler.staticReference)
			{
				return initialBaseHealth;
			}
			// Base 100, challengeLevelScalar 0.5 and difficulty 2 give 100 + 100 = 200.
			return initialBaseHealth + (initialBaseHealth * challengeLevelScalar * LevelAssembler.staticReference.difficultyScalar);
		}
	}

	public float health
	{
		get
		{
			return _health;
		}
	}
	
	public int lootCount;

	IDamagable _owner;
	IDamagable owner {
		get {
			if (_owner == null) {
				_owner = GetComponent<IDamagable>();
			}
			return _owner;
		}
	}

	DamageFlash flashComponent;

	public float outHealth;

	// Use this for initialization
	protected void Start () {
		_health = initialHealth;
		outHealth = _health;
		flashComponent = GetComponent<DamageFlash>();
	}
	
	public System.Action shieldDamageCallback;

	public System.Action shieldBreakCallback;

	bool isShielded = false;
	float shieldHealth = 0;
	public void Damage(float amount, GameObject source, bool ignoreAttack = false, bool suppressFeedback = false) {
		SelectivelyDestructibleBlock block = GetComponent<SelectivelyDestructibleBlock>();
		if (block) {
			Character visitor = source.GetComponent<Character>();
			if (visitor) {
				foreach (SelectivelyDestructibleBlock.eTriggerType trigger in visitor.m_heldKeys) {
					block.Pinged(trigger);
				}
			}
			return;
		}
		// A dead target or a non-positive amount is ignored, so further hits do not repeat Killed.
		if (_health <= 0.0f || amount <= 0.0f) {
			return;
		}
		bool ignoreShields = false;
		Character character = source.GetComponent<Character>();
		if (character && character.isGhost) {
			ignoreShields = true;
		}
		if (isShielded && !ignoreShields) {
			// Armor piercing adds only to shield damage. Damage past the shield's remaining health
			// is not carried over to health.
			float shieldDamage = amount;
			Gun sourceGun = source.GetComponentInChildren<Gun>();
			if (sourceGun != null) {
				shieldDamage += sourceGun.GetGunProperties(Loot.eLootTypes.ArmorPiercing);
			}
			shieldHealth -= shieldDamage;
			if (shieldHealth <= 0f) {
				shieldHealth = 0f;
				isShielded = false;
				if (shieldBreakCallback != null) {
					shieldBreakCallback();
				}
			} else {
				if (shieldDamageCallback != null) {
					shieldDamageCallback();
				}
			}
		} else {
			_health -= amount;
			outHealth = _health;
		}

		// The owner is told the full amount even when the shield absorbed it.
		owner.Damaged(amount, source, ignoreAttack, false);

		if (health <= 0.0f) {
			owner.Killed(source, false);
			IDamagable sourceDamagable = source.GetComponent(typeof(IDamagable)) as IDamagable;
			if (sourceDamagable != null) {
				sourceDamagable.YouKilled(owner);
			}
		}
		else if (!ignoreAttack) {
			flashComponent.IncrementFlashCount(true);
		}
	}
	
	public void Heal(float amount, GameObject healer, bool suppressFeedback = false) {
		if (amount <= 0.0f || health >= initialHealth) {
			return;
		}
		
		_health += amount;
		// Caps health at the maximum: 90 plus 25 with a maximum of 100 gives 100. The owner still
		// receives the requested amount.
		_health = health < initialHealth ? health : initialHealth;

		owner.Healed(amount, healer, suppressFeedback);
	}
	
	public void Haunted(float amount, GameObject haunter) {
		// Passing ignoreAttack skips the damage flash.
		Damage(amount, haunter, true, true);
		owner.Haunted(haunter);
	}

	[RPC]
	public void Suicide()
	{
		// The source is this object, so YouKilled goes to its own IDamagable. A shield is dropped
		// first, so the damage reaches health.
		isShielded = false;
		Damage(initialHealth,gameObject);

		Vector3 averagePosition = TrackingCamera.mainCamera.AveragePosition(gameObject);

		if (averagePosition.magnitude >0)
		{
			transform.position = averagePosition;
		}
	}

	public void SetShielded() {
		isShielded = true;
		// Shield health equals initialHealth at the moment of the call.
		shieldHealth = initialHealth;
	}

	public bool GetShielded() {
		return isShielded;
	}
}
