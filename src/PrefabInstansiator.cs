/*
 * Spawns its prefab on demand, or at Start when spawnOnStart is set, as a networked transient
 * instance at its own pose, then deactivates itself. The overload that takes a content category
 * may first replace the prefab. It picks at random from the active quest's override list for that
 * category, or from the supplied options when no quest is active.
 */
using UnityEngine;

public class PrefabInstansiator : MonoBehaviour 
{
	public GameObject prefab;
	public bool inheritScale;
	public bool spawnOnStart;
	public GameObject lowChallengePrefab;

	private void Start () 
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		// Its own sprite is hidden so only the spawned instance shows.
		if (sr)
			sr.enabled = false;
		
		if (spawnOnStart)
		{
			InstansiatePrefab();
		}
			
	}
	
	private void Update () 
	{

	}
	
	public UnityEngine.Object InstansiatePrefab(VariableContent.eContentCategory overrideCategory, GameObject[] spawnOptions = null)
	{
		GameObject prefabOverride = null;
		
		// Without an active quest the caller's spawnOptions are the only source. With one,
		// spawnOptions are ignored, and categories not listed below keep the current prefab.
		if (!QuestManager.staticReference || !QuestManager.staticReference.activeQuest)
		{
			// if this is not part of a quest and there are no options directly assigned
			// if no spawnOptions are provided, we shall error this out now:
			if (spawnOptions == null || spawnOptions.Length == 0)
			{
				Debug.LogError("no quest or spawnOptions for override, cannot determine what to spawn for object " + name);
				return null;
			}

			prefabOverride = NetworkedRandom.RandomFrom<GameObject>(spawnOptions);
		}
		else if (overrideCategory == VariableContent.eContentCategory.RidiculousTreasure)
		{
			prefabOverride = NetworkedRandom.RandomFrom<GameObject>(QuestManager.staticReference.activeQuest.ridiculousTreasureOverridePrefabs);
		}
		else if (overrideCategory == VariableContent.eContentCategory.NonEliteEnemySpawn)
		{ 
			prefabOverride = NetworkedRandom.RandomFrom<GameObject>(QuestManager.staticReference.activeQuest.nonEliteEnemyOverridePrefabs);
		}
		else if (overrideCategory == VariableContent.eContentCategory.EliteEnemySpawn)
		{
			prefabOverride = NetworkedRandom.RandomFrom<GameObject>(QuestManager.staticReference.activeQuest.eliteEnemyOverridePrefabs);
		}
		else if (overrideCategory == VariableContent.eContentCategory.Destructible)
		{
			prefabOverride = NetworkedRandom.RandomFrom<GameObject>(QuestManager.staticReference.activeQuest.destructibleOverridePrefabs);
		}
		
		// The override is written into the prefab field, so later plain calls spawn the same
		// choice.
		if (prefabOverride != null)
			prefab = prefabOverride;
		
		return InstansiatePrefab();
	}
	
	public Object InstansiatePrefab()
	{
		Object spawned = NetworkManager.InstansiateAsTransient(prefab, transform.position, transform.rotation, 0);
		GameObject spawnedGO = spawned as GameObject;
		
		if (inheritScale)
			spawnedGO.transform.localScale = transform.localScale;
		
		// turn off my gameobject so i don't take part in the game
		gameObject.SetActive(false);
		
		return spawned;
	}
	
	public void OnDrawGizmos()
	{
	
	}
}
