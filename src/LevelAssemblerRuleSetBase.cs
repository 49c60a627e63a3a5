/*
 * Holds the state shared by level assemblers and the spawning done once a level is built. Start
 * sizes tileGrid from levelExtents, resets the cursor and the static transientObjects list, and
 * builds the static quest-event-to-content map once. A subclass fills tileGrid, advances the
 * cursor, and then calls FinalizeAndPopulate. That method spawns quest treasure, regular enemies,
 * elites, destructibles and a vending machine, marks assembly complete, lowers the barriers and
 * starts the level's music. Spawn points are direct children of grid chunks that carry
 * VariableContent and PrefabInstansiator, filtered by floor through the overridable
 * IsFloorAccessible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public abstract class LevelAssemblerRuleSetBase : MonoBehaviour {
	/// <summary>
	/// Integer grid coordinate; as a struct, each assignment makes an independent copy.
	/// </summary>
	public struct iVector2 {
		public int x;
		public int y;
		
		public iVector2(int newX, int newY) {
			this.x = newX;
			this.y = newY;
		}
		
		public iVector2(iVector2 other) {
			this.x = other.x;
			this.y = other.y;
		}
		
		/// <summary>
		/// Rounds each axis, e.g. a maze cell's world position divided by 10 back to its cell.
		/// </summary>
		public iVector2(Vector3 position) {
			this.x = Mathf.RoundToInt(position.x);
			this.y = Mathf.RoundToInt(position.y);
		}
		
		public override string ToString ()
		{
			return string.Format ("({0},{1})", this.x, this.y);
		}
		
	}
	
	public bool isInteriorLevel;
	/// <summary>
	/// Inclusive maximum column and row indexes, not counts: extents (4,3) give a 5 by 4 grid.
	/// </summary>
	public Vector2 levelExtents;
	public Color bgColor;
	public Sprite background;
	
	protected LevelAssembler.eAssemblerState _state;
	
	public string bgmTitle;
	
	/// <summary>
	/// Built on the first Start and shared by all instances; indexing it with an event other than
	/// the four added throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<QuestManager.eQuestEvent, VariableContent.eContentCategory> questEventToVariableContentCategoryMap = null;
	/// <summary>
	/// Static, so every assembler shares one list, and each Start replaces it with a new empty one.
	/// </summary>
	public static List<GameObject> transientObjects;
	
	/// <summary>
	/// Indexed [column, row]; a null cell has no chunk and is skipped by every spawn pass.
	/// </summary>
	protected GameObject[,] tileGrid;
	protected Vector2 cursor;
	
	public System.Action m_destructionCompleteCallback;
	
	protected CuedLoopAudio music;
	
	public List<GameObject> m_adventureModeEnemies;
	
	/// <summary>
	/// Searches the scene by name on every call, including once per spawned item in
	/// SpawnVariableContentByChance.
	/// </summary>
	public static bool IsAdventureMode()
	{
		return GameObject.Find("AdventureModeOrigin(Clone)") != null;
	}
	
	public LevelAssembler.eAssemblerState state{
		get{ 
			return _state;
		}
	}
	
	/// <summary>
	/// Becomes true once the cursor moves past the top row, which happens only after the last
	/// column of row levelExtents.y is handled.
	/// </summary>
	public bool isCompleted{
		get{
			return cursor.y > levelExtents.y;
		}
	}
	
	/// <summary>
	/// Clearing music makes any later call do nothing.
	/// </summary>
	public void EndMusic()
	{
		if (music)
		{
			music.RequestOutro();
			music = null;
		}
	}
	
	protected virtual bool IsFloorAccessible(int floorIndex)
	{
		return true;
	}
	
	protected virtual void Start () {
		cursor = new Vector2(0, 0);
		tileGrid = new GameObject[(int)levelExtents.x+1, (int)levelExtents.y+1];
		
		_state = LevelAssembler.eAssemblerState.WaitingToAssemble;
		
		transientObjects = new List<GameObject>();
		
		if (questEventToVariableContentCategoryMap == null)
		{
			questEventToVariableContentCategoryMap = new Dictionary<QuestManager.eQuestEvent, VariableContent.eContentCategory>();
			
			questEventToVariableContentCategoryMap.Add(QuestManager.eQuestEvent.EliteKilled, VariableContent.eContentCategory.EliteEnemySpawn);
			questEventToVariableContentCategoryMap.Add(QuestManager.eQuestEvent.EnemyKilled, VariableContent.eContentCategory.NonEliteEnemySpawn);
			questEventToVariableContentCategoryMap.Add(QuestManager.eQuestEvent.FoundRiduclousTreasure, VariableContent.eContentCategory.RidiculousTreasure);
			questEventToVariableContentCategoryMap.Add(QuestManager.eQuestEvent.SmashedDestructible, VariableContent.eContentCategory.Destructible);
		}
	}
	
	/// <summary>
	/// Quest treasure is spawned only when the quest requires it; there is no by-chance treasure
	/// pass. Setting AssemblyComplete here is what stops the per-frame assembly in
	/// LevelAssemblerRuleSet's Update.
	/// </summary>
	protected void FinalizeAndPopulate()
	{
		if (QuestManager.staticReference && QuestManager.staticReference.activeQuest != null)
		{
			if (QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.FoundRiduclousTreasure))
			{
				SpawnVariableContentByAmount(QuestManager.eQuestEvent.FoundRiduclousTreasure);
			}
		}
		
		SetupRegularSpawns();
		
		SetupEliteSpawns();

		SetupDestructibles();

		SpawnVending();
		
		_state = LevelAssembler.eAssemblerState.AssemblyComplete;
		
		LoadingIndicator indicator = GameObject.FindObjectOfType<LoadingIndicator>();
		
		if(indicator)
		{
			indicator.NullGuard((BoinkComponent b)=>{
				b.BoinkOut();
			});
		}
		else
		{
			Debug.LogWarning("loading indicator not found");
		}
		
		if(NetworkManager.staticManager)
		{
			NetworkManager.staticManager.ToggleBarriers(false, true);
			NetworkManager.staticManager.ToggleInterDimensionalVoid(false, true);
		}
		
		GameObject bgmObject = GameObject.Find(bgmTitle);
		
		if(bgmTitle != null && bgmObject)
		{
			music = bgmObject.GetComponent<CuedLoopAudio>();
			if(music)
			{
				music.Play();
			}
		}
		
		// Hides the indicator through its static method even when no instance was found above.
		LoadingIndicator.Hide();
	}
	
	protected void SpawnVending()
	{
		if (QuestManager.staticReference && QuestManager.staticReference.activeQuest)
		{
			// Don't spawn a vending machine too early in the tutorial, it's a noob trap!
			if (QuestManager.staticReference.activeQuest.name == "Q001_01" ||
				QuestManager.staticReference.activeQuest.name == "Q001_02" ||
				QuestManager.staticReference.activeQuest.name == "Q013")
			{
				return;
			}
		}
		
		// The vending machine borrows a non-elite enemy spawn point; with no reachable one, no
		// machine is placed.
		List<PrefabInstansiator> locationPool = BuildPoolOfQuestSpawnLocations(VariableContent.eContentCategory.NonEliteEnemySpawn);
		
		PrefabInstansiator spawnLocation = NetworkedRandom.RandomFrom(locationPool);
		
		if (NetworkManager.staticManager && spawnLocation)
		{
			NetworkManager.InstansiateAsTransient(NetworkManager.staticManager.m_vendingPrefab, spawnLocation.transform.position, Quaternion.identity, 0);
		}
	}
	
	/// <summary>
	/// Spawns exactly the quest's quantity for this event, read from requiredEventsQty at the same
	/// index the event has in requiredEvents.
	/// </summary>
	protected void SpawnVariableContentByAmount(QuestManager.eQuestEvent questEvent)
	{
		int questIndex = QuestManager.staticReference.activeQuest.requiredEvents.IndexOf(questEvent);
		int requiredTargetQty = QuestManager.staticReference.activeQuest.requiredEventsQty[questIndex];
		
		VariableContent.eContentCategory contentCategory = questEventToVariableContentCategoryMap[questEvent];
		
		List<PrefabInstansiator> locationPool = BuildPoolOfQuestSpawnLocations(contentCategory);
		
		bool varConIsPrimaryEvent = QuestManager.staticReference.activeQuest
											&& QuestManager.staticReference.activeQuest.requiredEvents[0] == questEvent;
		
		// A short pool is fatal only when this event is the quest's first required event;
		// otherwise the loop below still runs with the pool as it is, and an empty pool spawns
		// nothing.
		if (locationPool.Count < requiredTargetQty && varConIsPrimaryEvent)
		{
			Debug.LogError("Soft crash - cannot spawn enough: " + questEvent + " (had "+locationPool.Count+", needed " + requiredTargetQty + ")");
			
			Debug.Log(locationPool.Count);
			
			NetworkManager.staticManager.LevelHasGoneBusto(1);
			
			return;
		}
		
		// Nothing here removes a chosen location from the pool, so the same location can be picked
		// more than once.
		for (int i = 0; i < requiredTargetQty && locationPool.Count > 0; i++)
		{
			PrefabInstansiator spawnLocation = NetworkedRandom.RandomFrom(locationPool);
			
			spawnLocation.InstansiatePrefab(contentCategory);
		}
	}
	
	/// <summary>
	/// Collects PrefabInstansiators from direct children of each chunk on accessible floors whose
	/// category matches. A child is kept only if its minimumChallengeLevel is strictly below the
	/// quest's adjusted challenge level, which is taken as 1 when there is no QuestManager; at
	/// level 3, a minimum of 3 is left out and 2 is kept.
	/// </summary>
	private List<PrefabInstansiator> BuildPoolOfQuestSpawnLocations(VariableContent.eContentCategory type)
	{
		List<PrefabInstansiator> locationPool = new List<PrefabInstansiator>();
		
		for (int y = 0; y <= levelExtents.y; y++)
		{
			if (!IsFloorAccessible(y))
				continue;
			
			for (int x = 0; x <= levelExtents.x; x++)
			{
				if (tileGrid[x,y])
				{
					foreach (Transform child in tileGrid[x,y].transform)
					{
						VariableContent variableContent = child.GetComponent<VariableContent>();
						
						if (variableContent)
						{
							float qLvl = (QuestManager.staticReference == null) ? 1 : QuestManager.staticReference.GetAdjustedChallengeLevelForNGPlus(QuestManager.staticReference.activeQuest);
							
							if (variableContent.minimumChallengeLevel < qLvl)
							{
								if (variableContent.contentCategory == type)
								{
									PrefabInstansiator loc = child.GetComponent<PrefabInstansiator>();
									
									if (loc)
									{
										locationPool.Add(loc);
									}
								}
							}
						}
					}
				}
			}
		}
		
		return locationPool;
	}

	/// <summary>
	/// Gives each matching spawn point on an accessible floor its own roll against oddsOfAppearing;
	/// unlike the pool builder, it does not check minimumChallengeLevel. A roll is drawn only for
	/// children of the matching category, since the &amp;&amp; stops before it otherwise.
	/// </summary>
	protected void SpawnVariableContentByChance(QuestManager.eQuestEvent questEvent)
	{
		VariableContent.eContentCategory contentCategory = questEventToVariableContentCategoryMap[questEvent];
		
		for (int y = 0; y <= levelExtents.y; y++)
		{
			if (!IsFloorAccessible(y))
				continue;
			
			for (int x = 0; x <= levelExtents.x; x++)
			{
				if (tileGrid[x,y])
				{
					foreach (Transform child in tileGrid[x,y].transform)
					{
						VariableContent variableContent = child.GetComponent<VariableContent>();
						
						if (variableContent)
						{
							if (variableContent.contentCategory == contentCategory && NetworkedRandom.NextFloat() <= variableContent.oddsOfAppearing)
							{
								PrefabInstansiator location = child.GetComponent<PrefabInstansiator>();
								
								if (location)
								{
									// In adventure mode, the assembler's own enemy list is passed
									// to the spawner.
									if(IsAdventureMode())
									{
										location.InstansiatePrefab(contentCategory, m_adventureModeEnemies.ToArray());
									}
									else
									{
										location.InstansiatePrefab(contentCategory);
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Searches every descendant of the given tile, not only its direct children, and skips the
	/// floor and challenge-level checks.
	/// </summary>
	public void SpawnVariableContentOnTile(MazeTile pTile, QuestManager.eQuestEvent pQuestEvent, GameObject pPrefabOverride = null)
	{
		// Similar to the method above, except we've supplied the map chunk to search.
		// Will only ever spawn the thing ONCE, no rolling dice.
		VariableContent.eContentCategory contentCategory = questEventToVariableContentCategoryMap[pQuestEvent];
		
		VariableContent[] varcons = pTile.GetComponentsInChildren<VariableContent>();
		foreach (VariableContent var in varcons)
		{
			if (var.contentCategory == contentCategory)
			{
				if (pPrefabOverride)
				{
					// This is for prefabs that DON'T have PrefabInstansiators. Makes for smaller prefabs maybe?
					NetworkManager.InstansiateAsTransient(pPrefabOverride, var.transform.position, Quaternion.identity, 0);
				}
				else
				{
					PrefabInstansiator location = var.GetComponent<PrefabInstansiator>();
					
					if (location)
					{
						location.InstansiatePrefab();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Subclasses decide how each content kind is spawned; FinalizeAndPopulate calls them in the
	/// order regular, elite, destructible.
	/// </summary>
	protected abstract void SetupRegularSpawns();
	protected abstract void SetupEliteSpawns();
	protected abstract void SetupDestructibles();
	
	/// <summary>
	/// Subclasses tear down the level built here.
	/// </summary>
	public abstract void DestroyLevel();
}
