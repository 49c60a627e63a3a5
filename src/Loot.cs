/*
 * A currency pickup with a type and a value of at least 1, colored from LootPinataComponent's
 * table. When a Character's collider touches it while a NetworkManager exists, every local
 * character collects its type and value, optional effects play, and the object is destroyed.
 * Static tables map each type to a localization key and a unit descriptor. DestroyLoot removes all
 * loot, one item per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loot : MonoBehaviour {
	public enum eLootTypes
	{
		BulletDamage,
		RateOfFire,
		MagazineSize,
		Accuracy,
		Burst,
		ArmorPiercing
	}

	public GameObject pickupVfxPrefab = null;
	public AudioClip pickupSound;
	public static Dictionary<eLootTypes, string> LootTypeLocKeys = new Dictionary<eLootTypes, string>()
	{
		{eLootTypes.Accuracy, "LootTypeAccuracy"},
		{eLootTypes.ArmorPiercing, "LootTypeArmorPiercing"},
		{eLootTypes.BulletDamage, "LootTypeDamage"},
		{eLootTypes.Burst, "LootTypeBurst"},
		{eLootTypes.MagazineSize, "LootTypeMagazineSize"},
		{eLootTypes.RateOfFire, "LootTypeRof"}
	};

    private static Dictionary<eLootTypes, string> weaponPropertyDescriptors;

	public static string GetPropertyDescriptor(eLootTypes type)
	{
		if (weaponPropertyDescriptors == null)
		{
			weaponPropertyDescriptors = new Dictionary<eLootTypes, string>();

			weaponPropertyDescriptors.Add(eLootTypes.BulletDamage, "ouches");
			weaponPropertyDescriptors.Add(eLootTypes.RateOfFire, "shots/sec");
			weaponPropertyDescriptors.Add(eLootTypes.MagazineSize, "rounds");
			weaponPropertyDescriptors.Add(eLootTypes.Accuracy, "%");
			weaponPropertyDescriptors.Add(eLootTypes.Burst, "rounds");
			weaponPropertyDescriptors.Add(eLootTypes.ArmorPiercing, "ignored");
		}

		// The table is built on the first call and covers all six enum values.
		return weaponPropertyDescriptors[type];
	}

	private eLootTypes _type;
	public eLootTypes type
	{
		get
		{
			return _type;
		}
	}
	
	private uint _value;
	public uint value
	{
		get
		{
			return _value;
		}
	}

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

	public void SetProperties(eLootTypes newType, uint newValue)
	{
		this._type = newType;
		// A value of 0 is clamped to 1, so loot is never worth nothing.
		this._value = (newValue >= 1u) ? newValue : 1u;

		// lootColorTable must already be filled, as LootPinataComponent.SetFlagColors does.
		this.GetComponent<Renderer>().material.color = LootPinataComponent.lootColorTable[type];
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Transform owningGameObject = Utility.GetProgenitor(other.transform);

		if (owningGameObject.gameObject == null) return;

		// The Character is looked up under the touched collider itself, not under the top-level
		// object found above.
		Character player = other.GetComponentInChildren<Character>();

		if (player && NetworkManager.staticManager != null)
		{
			foreach (Character c in NetworkManager.staticManager.localCharacterList)
			{
				// The reward goes to every local character, not only the one that touched the
				// loot.
				c.CollectCurrency(this.type, this.value);
			}

			if (this.pickupVfxPrefab)
				Instantiate(this.pickupVfxPrefab, transform.position, Quaternion.identity);

			Destroy(this.gameObject);

			// The sound plays on the player's AudioSource, so it is unaffected by this object
			// being destroyed.
			player.GetComponent<AudioSource>().PlayOneShot(pickupSound, 0.25f);
		}
	}

	public static IEnumerator DestroyLoot()
	{
		Loot[] lootItems = FindObjectsOfType<Loot>();
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		foreach (Loot l in lootItems)
		{
			if (l && l.gameObject)
			{
				Destroy(l.gameObject);
			}
			// Yielding after each item spreads the destruction over frames, so this must be run as
			// a coroutine.
			yield return wait;
		}
	}
}
