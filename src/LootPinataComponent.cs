/*
 * Scatters loot when its DamagableComponent owner pays out. It first has about a 10% chance of
 * dropping a wearable, then spawns lootCount × challengeLevelScalar × 5 loot items of random type,
 * each flung with random force and torque and given a random scale. Each item's value is the quest
 * manager's NG+-adjusted challenge level, or 1 when no quest manager exists. Start fills the
 * shared color table that Loot needs.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootPinataComponent : MonoBehaviour {
	
	public GameObject lootPrefab;
	
	private DamagableComponent owner;
	
	private float maximumLootForce = 1000.0f;
	private float maximumLootTorque = 100.0f;
	
	private float minimumScale = 0.05f;
	private float maximumScale = 0.1f;

	public static Dictionary<Loot.eLootTypes, Color> lootColorTable;

	// Use this for initialization
	void Start () 
    {
		owner = GetComponent<DamagableComponent>();
		if (lootColorTable == null)
			SetFlagColors();
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
	
	public void Payout()
	{
		SpawnLocalLoot();
	}
	
	[RPC]
	void SpawnLocalLoot()
	{
		if (Random.value > 0.9f)
			WardrobeManager.DropWearable(transform.position);

		// The bound is recomputed on each pass; for example, a lootCount of 2 and a scalar of 1.5
		// give 15 items.
		for (int i = 0; i < owner.lootCount * owner.challengeLevelScalar * 5; i++)
		{
			SpawnAndConfigureLootItem();
        }

        // Disabling only stops Unity's callbacks; calling Payout again still spawns more loot.
        enabled = false;
    }

	void SpawnAndConfigureLootItem()
	{
		// Random.Range with integer bounds excludes the maximum, so this picks one of the six
		// types, from 0 to 5.
		Loot.eLootTypes forcedType = (Loot.eLootTypes)Random.Range(0, System.Enum.GetValues(typeof(Loot.eLootTypes)).Length);

		SpawnAndConfigureLootItem(forcedType);
	}

	void SpawnAndConfigureLootItem(Loot.eLootTypes typeOverride)
	{
		GameObject currencyInstance = Instantiate(this.lootPrefab, this.transform.position, Quaternion.identity) as GameObject;
		
		// The X force falls in [-1000, 1000) and the Y force in [0, 2000), so loot always pops
		// upward and spreads sideways.
		currencyInstance.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.value * this.maximumLootForce * 2.0f - this.maximumLootForce, Random.value * this.maximumLootForce * 2.0f));
		currencyInstance.GetComponent<Rigidbody2D>().AddTorque(Random.value * this.maximumLootTorque);
		
		// The uniform scale falls between 0.05 and 0.1.
		currencyInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * ((Random.value * (this.maximumScale - this.minimumScale)) + this.minimumScale);

		if (QuestManager.staticReference != null)
		{
			currencyInstance.GetComponent<Loot>().SetProperties(typeOverride, (uint)QuestManager.staticReference.GetAdjustedChallengeLevelForNGPlus(QuestManager.staticReference.activeQuest));
		}
		else
		{
			currencyInstance.GetComponent<Loot>().SetProperties(typeOverride, 1u);
			Debug.LogWarning("Could not determine NG+ level because QuestManager static instance not found");
		}
	}

	public static void SetFlagColors()
	{
		// Once the table is built, later calls, one from each component's Start, return here.
		if (lootColorTable != null) return;

		lootColorTable = new Dictionary<Loot.eLootTypes, Color>();
		lootColorTable.Add(Loot.eLootTypes.ArmorPiercing, Color.gray);
		lootColorTable.Add(Loot.eLootTypes.BulletDamage, Color.red);
		lootColorTable.Add(Loot.eLootTypes.Burst, Color.blue);
		lootColorTable.Add(Loot.eLootTypes.MagazineSize, Color.green);
		lootColorTable.Add(Loot.eLootTypes.RateOfFire, Color.magenta);
		lootColorTable.Add(Loot.eLootTypes.Accuracy, Color.yellow);
	}

}
