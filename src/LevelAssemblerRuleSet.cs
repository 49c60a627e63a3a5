/*
 * Builds a tiled level one grid cell per frame, then decorates and populates it. Update drives the
 * inherited state: WaitingToAssemble becomes Assembling, and AddChunk then places one chunk per
 * frame. The cursor walks left to right along a row, then moves up a row. Once the cursor leaves
 * the top row, FinalizeAssembly sets the backdrop, lets each chunk pick its variance, adds
 * elevator shafts and trees, and hands off to the base class's FinalizeAndPopulate. The elevator
 * map filled by AddElevators decides which floors count as reachable when spawns are placed.
 * DestroyLevel deactivates every transient object at once, and IterateDestruction then destroys
 * them one per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelAssemblerRuleSet : LevelAssemblerRuleSetBase{

	/// <summary>
	/// When set, every chunk is lowered by levelExtents.y * LevelChunk.safeSize, so the top row
	/// sits at the height row 0 would otherwise have; with 3 rows above row 0 and safeSize 10, row
	/// 3 moves from 30 down to 0.
	/// </summary>
	public bool startFromTop;

	/// <summary>
	/// AddChunk picks one of these nine lists by cursor position: Left for column 0, Right for
	/// column levelExtents.x and Fill between, crossed with Bottom for row 0, Top for row
	/// levelExtents.y and Middle between. Column 0 is tested first, so a one-column level uses only
	/// the Left lists.
	/// </summary>
	public List<GameObject> TopFillTiles;
	public List<GameObject> TopLeftTiles;
	public List<GameObject> TopRightTiles;
	
	public List<GameObject> MiddleFillTiles;
	public List<GameObject> MiddleLeftTiles;
	public List<GameObject> MiddleRightTiles;
	
	public List<GameObject> BottomFillTiles;
	public List<GameObject> BottomLeftTiles;
	public List<GameObject> BottomRightTiles;
	
	public GameObject elevatorPrefab;
	
	/// <summary>
	/// Shaft endpoints are stored in pairs, with a bottom at an even index and its top at the next
	/// odd index; the field is null until AddElevators runs.
	/// </summary>
	private List<iVector2> elevatorMap;
	
	/// <summary>
	/// Running sum of the ascents of chunks already placed in the current row; it is reset to zero
	/// when the cursor wraps to the next row.
	/// </summary>
	private float currentTileBaseHeight = 0.0f;
	
	public GameObject swayingTreePrefab;
	
	public float averageTreesPerTile;
	
	/// <summary>
	/// Scales the random spread added to each tile's tree count by (1 - this value), so 1 removes
	/// the spread and 0 gives the widest.
	/// </summary>
	public float varianceFromAverageTreeDensity;
	
	/// <summary>
	/// Playback speed given to every animation state on each spawned tree.
	/// </summary>
	public float swayAnimScalar = 1.0f;
	
	private List<GameObject> swayingTrees;

	protected override void Start(){
		base.Start();
	}
	
	/// <summary>
	/// Only one step runs per frame, so assembly takes one frame per grid cell plus one, and
	/// destruction takes one frame per transient object.
	/// </summary>
	void Update(){
		if(state == LevelAssembler.eAssemblerState.WaitingToAssemble){
			_state = LevelAssembler.eAssemblerState.Assembling;
		} else if(state == LevelAssembler.eAssemblerState.Assembling)
		{
			AddChunk();
		}
		else if(state == LevelAssembler.eAssemblerState.Destroying)
		{
			IterateDestruction();
		}
	}

	/// <summary>
	/// Places the chunk for the current cursor cell, then advances the cursor. A null pick from the
	/// chosen list leaves that cell empty, but the cursor still advances.
	/// </summary>
	public void AddChunk(){
		GameObject newChunk;
		
		if(cursor.x == 0){
			if(cursor.y == 0){
				newChunk = NetworkedRandom.RandomFrom(BottomLeftTiles);
			}else if(cursor.y == levelExtents.y){
				newChunk = NetworkedRandom.RandomFrom(TopLeftTiles);
			}else{
				newChunk = NetworkedRandom.RandomFrom(MiddleLeftTiles);
			}
		}else if(cursor.x == levelExtents.x){
			if(cursor.y == 0){
				newChunk = NetworkedRandom.RandomFrom(BottomRightTiles);
			}else if(cursor.y == levelExtents.y){
				newChunk = NetworkedRandom.RandomFrom(TopRightTiles);
			}else{
				newChunk = NetworkedRandom.RandomFrom(MiddleRightTiles);
			}
		}else{
			if(cursor.y == 0){
				newChunk = NetworkedRandom.RandomFrom(BottomFillTiles);
			}else if(cursor.y == levelExtents.y){
				newChunk = NetworkedRandom.RandomFrom(TopFillTiles);
			}else{
				newChunk = NetworkedRandom.RandomFrom(MiddleFillTiles);
			}
		}
		if(newChunk){
			// cursor is a Vector2, so z is 0; with safeSize 10, cell (2,1) starts at (20,10)
			// before the ascent and startFromTop shifts are applied.
			Vector3 pos = cursor * LevelChunk.safeSize;

			// Each chunk sits on the previous column's accumulated ascent, so slopes chain left to
			// right. The sum starts again at each row.
			if (cursor.x >= 1)
			{
				GameObject toBeSupplanted = tileGrid[(int)cursor.x-1, (int)cursor.y];
				
				if(toBeSupplanted)
				{
					TileAscentIndicator ruler = toBeSupplanted.GetComponentInChildren<TileAscentIndicator>();
						
					if(ruler)
					{
						currentTileBaseHeight += ruler.ascent;
					}
				}
			}

			pos.y += currentTileBaseHeight;

			if(startFromTop)
			{
				pos.y -= (levelExtents.y * LevelChunk.safeSize);
			}

			// Storing the chunk in tileGrid lets the next cell in the row read its ascent. It also
			// lets FinalizeAssembly, AddTrees and the spawn pools reach the chunk later.
			tileGrid[(int)cursor.x, (int)cursor.y] = NetworkManager.InstansiateAsTransient(newChunk, pos, Quaternion.identity, 0) as GameObject;
		}
		
		// Advancing past the last column of the top row makes cursor.y exceed levelExtents.y,
		// which is what isCompleted tests, so finalization runs in the same call that places the
		// last chunk.
		cursor.x ++;
		
		if(cursor.x > levelExtents.x){
			cursor.x = 0;
			cursor.y ++;
			currentTileBaseHeight = 0.0f;
		}

		if(isCompleted){
			FinalizeAssembly();
		}
	}

	/// <summary>
	/// Runs once, after the last cell. FinalizeAndPopulate comes last because its spawn pools call
	/// IsFloorAccessible, which reads the elevatorMap that AddElevators has just filled. It also
	/// sets the state to AssemblyComplete, which stops Update from calling AddChunk.
	/// </summary>
	void FinalizeAssembly(){

		// Looks the backdrop object up by name; assigning a null sprite clears whatever the
		// previous level left on it.
		GameObject background = GameObject.Find("bg");
		
		if(background)
		{
			if(this.background)
			{
				background.GetComponent<SpriteRenderer>().sprite = this.background;

			}
			else
			{
				background.GetComponent<SpriteRenderer>().sprite = null;
			}
		}
		else
		{
			Debug.LogWarning ("bakgroundObject missing");
		}

		TrackingCamera.mainCamera.GetComponent<Camera>().backgroundColor = bgColor;

		for (int x = 0; x <= levelExtents.x; x ++)
		{
			for (int y = 0; y <= levelExtents.y; y++)
			{
				GameObject currentChunk = tileGrid[x, y];
			
				if(currentChunk)
				{
					LevelChunk chunk = currentChunk.GetComponent<LevelChunk>();
				
					if(chunk)
					{
						chunk.DetermineVariance();
					}
				}
			}
		}
		
		if (elevatorPrefab)
		{
			AddElevators();
		}

		if (swayingTreePrefab)
		{
			// Runs as a coroutine that yields after each cell, so trees keep appearing over later
			// frames after FinalizeAndPopulate has already marked assembly complete.
			StartCoroutine(AddTrees());
		}
		
		FinalizeAndPopulate();
	}
	
	private IEnumerator AddTrees()
	{
		// Covers rows 0 to levelExtents.y - 1 and columns 0 to levelExtents.x - 1.
		for (int y = 0; y < levelExtents.y; y++)
		{
			for (int x = 0; x < levelExtents.x; x++)
			{
				// The count is a base of (int)(r * average) plus a spread of average * (r - 0.5) *
				// (1 - variance), truncated toward zero. With average 4, variance 0.5 and rolls
				// 0.6 then 0.9, this gives 2 + (int)0.8 = 2. A total of zero or less spawns no
				// tree.
				int treeCount = (int)(NetworkedRandom.NextFloat() * averageTreesPerTile);
								
				treeCount += (int)(averageTreesPerTile * (NetworkedRandom.NextFloat()-0.5f) * (1.0f-varianceFromAverageTreeDensity));
				
				while (treeCount > 0 && tileGrid[x,y])
				{
					// x is random within this column's width. y follows the chunk's actual height,
					// ascent included, lowered by 2 and then by up to one more unit. z is set to
					// safeSize.
					float xOffset = (x*LevelChunk.safeSize)+(NetworkedRandom.NextFloat()*(float)(LevelChunk.safeSize));
					
					Vector3 offset = tileGrid[x,y].transform.position;

					Vector3 spawnLoc = new Vector3(xOffset, offset.y -2.0f, LevelChunk.safeSize);
					spawnLoc.y -= NetworkedRandom.NextFloat(); // Variance
					
					GameObject swayingTree = NetworkManager.InstansiateAsTransient(swayingTreePrefab, spawnLoc, Quaternion.identity, 0) as GameObject;
					
					float minScale = 0.8f;
					// NextFloat divided by about 5, plus 0.8, gives a uniform scale from 0.8 up to
					// 1.0 for rolls from 0 up to 1.
					Vector3 scaleAddition = Vector3.one * (NetworkedRandom.NextFloat() / (1.0f/(1.0f-minScale)) + minScale);
					
					swayingTree.transform.localScale = scaleAddition;
					
					// Three times the fractional part of the spawn x, so start times spread over 0
					// to 3 seconds and neighbouring trees do not sway in step; a tree at x 12.25
					// starts 0.75 s into its animation.
					float overlyComplicatedDelay = 3.0f * (spawnLoc.x - (Mathf.Floor(spawnLoc.x)));
					
					foreach (AnimationState state in swayingTree.GetComponent<Animation>())
					{
						state.time = overlyComplicatedDelay;
						state.speed = swayAnimScalar;
					}

					treeCount--;
				}
				
				// Yields once per cell, whether or not it has a chunk, spreading tree creation
				// over frames.
				yield return new WaitForEndOfFrame();
			}
		}
	}
	
	IEnumerator DelaySwayAnim(GameObject g, float delay)
	{
		yield return new WaitForSeconds(delay);
		
			
		foreach (AnimationState state in g.GetComponent<Animation>())
		{
			state.speed = swayAnimScalar;
		}
			
		g.GetComponent<Animation>().Play();
	}
	
	/// <summary>
	/// Chains shafts upward from floor 0. Each shaft starts on the floor where the previous one
	/// ended, climbs Next(3) + 1 floors clamped to levelExtents.y, and sits in a column other than
	/// 0 and other than the previous shaft's. With levelExtents.y 5 and climbs of 2 then 3,
	/// elevatorMap ends as [(a,0),(a,2),(b,2),(b,5)].
	/// </summary>
	private void AddElevators()
	{
		elevatorMap = new List<iVector2>();
		
		Vector2 spawnLocation = Vector2.zero;
		
		float newFloorAscents = NetworkedRandom.Next (3) + 1; // "0" breaks loop, "1" breaks spawning
		int lastX = -1;
		int newX = -1;
		
		int newY = 0;
		
		while(newY < levelExtents.y){
			
			do // This do...while makes sure we don't cheat with 2 elevator shafts overlapping
			{
				// Next(extents.x+1) with column 0 rejected gives columns 1..extents.x, so the loop
				// never ends when extents.x is 1 or less and a second shaft is needed.
				newX = NetworkedRandom.Next ((int)levelExtents.x+1);
				
			} while(newX == lastX || newX == 0);
			
			// Shafts stand 0.7 of a chunk into their column and 0.175 of a chunk above the floor's
			// base; the escape shafts use the same offsets.
			spawnLocation = new Vector2((newX*LevelChunk.safeSize)+LevelChunk.safeSize*0.7f, (newY*LevelChunk.safeSize)+LevelChunk.safeSize*0.175f);
			
			GameObject bottomElevator = NetworkManager.InstansiateAsTransient(elevatorPrefab, spawnLocation, Quaternion.identity, 0) as GameObject;
			
			
			elevatorMap.Add(new iVector2(newX, newY));
			
			// The clamp below stops the top end from going past levelExtents.y.
			newY += NetworkedRandom.Next(3)+1;
			
			if(newY <= levelExtents.y)
			{
				newFloorAscents = newY;
			}
			else
			{
				newFloorAscents = levelExtents.y;
			}
			
			spawnLocation.y = (newFloorAscents*LevelChunk.safeSize)+LevelChunk.safeSize*0.175f;
			GameObject topElevator = NetworkManager.InstansiateAsTransient(elevatorPrefab, spawnLocation, Quaternion.identity, 0) as GameObject;
			
			elevatorMap.Add(new iVector2(newX, (int)newFloorAscents));
			
			Elevator bottom = bottomElevator.GetComponent<Elevator>();
			Elevator top = topElevator.GetComponent<Elevator>();
			
			bottom.JoinElevators(top);
			
			lastX = newX;
			// Starting the next shaft on this top floor is what chains the shafts; once the top
			// reaches levelExtents.y, the loop ends.
			newY = (int)newFloorAscents;
		}
		
		AddEscapeElevators();
	}

	/// <summary>
	/// Each step pairs a shaft's top (mapIndex) with the next shaft's bottom (mapIndex + 1), which
	/// lie on the same floor. For every floor the shaft passes without stopping, it adds a shaft
	/// from that floor to the shared floor. Only shafts followed by another shaft are visited: in
	/// [(a,0),(a,2),(b,2),(b,5)], floor 1 gets a shaft to floor 2, while floors 3 and 4 get none.
	/// </summary>
	private void AddEscapeElevators()
	{
		for (int mapIndex = 1; mapIndex < elevatorMap.Count-1; mapIndex+=2)
		{
			// We always have a normal shaft between 2 given points from A to simply get onto the given floor.
			// Sometimes, we want better choices. This bit adds more options.
			
			// The intent is that we do X spawns per floor, where X == range (indexB - IndexA)
			//We record the X coordinates of existing spawns so we don't create overlapping spawn shafts for fun and profit.
			
			List<int> existingCoordinates = new List<int>();
			
			// Add existing locations
			existingCoordinates.Add(elevatorMap[mapIndex].x);
			if (!existingCoordinates.Contains(elevatorMap[mapIndex+1].x)) { existingCoordinates.Add(elevatorMap[mapIndex+1].x); }
			
			// For each floor IndexA to IndexB, we need one escape elevator
			for (int floor = elevatorMap[mapIndex-1].y+1; floor < elevatorMap[mapIndex].y; floor++)
			{
				// Find a location we're not going to overlap with previous spawns
				
				// Number of floors to traverse before next elevator, serves as a limit on the number of experienced levels to not overlap
				int floorInterval = (elevatorMap[mapIndex].y - floor);
				
				// Overlay between levels may be necessary. if so PANIC.
				if (levelExtents.x - existingCoordinates.Count < floorInterval)
				{
					// Returning leaves the whole method, so no later floor or shaft pair gets an
					// escape shaft either.
					Debug.LogError ("ERROR: No available X for escape elevator - make sure LevelExtents.x > elevator stride");
					return;
				}
				
				// Get next X for eleevator
				int spawnX = NetworkedRandom.Next((int)levelExtents.x-1) + 1; // Subtract one so we don't spawn this shaft ON a gateway.
				
				// Reject proposed shaft if overlap occurs, select next one in queue
				int errorCatchdecrement = 1000;
				while (existingCoordinates.Contains(spawnX) || spawnX == 0) // ...or on the entry shaft
				{
					errorCatchdecrement--;
					// Steps through columns 1 to levelExtents.x - 1 in a cycle; with
					// levelExtents.x 5, 3 becomes 4 and 4 becomes 1.
					spawnX = (spawnX % ((int)levelExtents.x-1))+1;
					
					if (errorCatchdecrement <= 0)
					{
						Debug.LogError ("overrun detected at "+floor+", aborting");
						foreach (int c in existingCoordinates)
						{
							Debug.Log(c);
						}
						// After 1000 rejections the loop gives up, and the shaft below is still
						// placed at the current spawnX.
						break;
					}
				}
				
				Vector2 upperLocation = new Vector2((spawnX*LevelChunk.safeSize)+LevelChunk.safeSize*0.7f, (floor*LevelChunk.safeSize)+LevelChunk.safeSize*0.175f);
				
				GameObject upperEscape = NetworkManager.InstansiateAsTransient(elevatorPrefab, upperLocation, Quaternion.identity, 0) as GameObject;
				
				Vector2 lowerLocation = new Vector2((spawnX*LevelChunk.safeSize)+LevelChunk.safeSize*0.7f, (elevatorMap[mapIndex+1].y*LevelChunk.safeSize)+LevelChunk.safeSize*0.175f);
				
				GameObject lowerEscape = NetworkManager.InstansiateAsTransient(elevatorPrefab, lowerLocation, Quaternion.identity, 0) as GameObject;
				
				Elevator upper = upperEscape.GetComponent<Elevator>();
				Elevator lower = lowerEscape.GetComponent<Elevator>();
				
				upper.JoinElevators(lower);
				
				// Recording the column keeps later floors of this pair out of it.
				existingCoordinates.Add (spawnX);
			}
		}
	}
	
	/// <summary>
	/// A floor counts only if a shaft starts or ends on it; floors a shaft passes through,
	/// including those given escape shafts, do not count. This reads elevatorMap, so with a prefab
	/// set it must not run before AddElevators.
	/// </summary>
	public bool isFloorCritPath(int floorIndex)
	{
		if(elevatorPrefab == null){
			return true;
		}
		
		foreach(iVector2 vector in elevatorMap){
			if(vector.y == floorIndex){
				return true;
			}
		}

		return false;
	}

	private void RecursivePrefabSearch(Transform parent, List<PrefabInstansiator> existingList, VariableContent.eContentCategory type)
	{
		foreach (Transform child in parent)
		{
			VariableContent vc = child.GetComponent<VariableContent>();
			
			if (vc)
			{
				Debug.Log ("found some VC");
			}
			
			if (vc && vc.contentCategory == type)
			{
				if (type == VariableContent.eContentCategory.Destructible)
				{
					Debug.Log("found destructible content "+vc.gameObject.name);
				}
				
				PrefabInstansiator pi = child.GetComponent<PrefabInstansiator>();

				if (pi)
				{
					existingList.Add(pi);
				}

				// Recursive
				RecursivePrefabSearch(child, existingList, type);
			}
		}
	}
	
	/// <summary>
	/// Each of these three setups spawns the exact quest quantity when the active quest requires
	/// the matching event; otherwise every spawn point rolls its own odds.
	/// </summary>
	protected override void SetupEliteSpawns()
	{
		if (QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.EliteKilled))
		{
			SpawnVariableContentByAmount(QuestManager.eQuestEvent.EliteKilled);
		}
		else
		{
			SpawnVariableContentByChance(QuestManager.eQuestEvent.EliteKilled);
		}
	}
	
	protected override void SetupRegularSpawns()
	{
		if (QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.EnemyKilled))
		{
			SpawnVariableContentByAmount(QuestManager.eQuestEvent.EnemyKilled);
		}
		else
		{
			SpawnVariableContentByChance(QuestManager.eQuestEvent.EnemyKilled);
		}
	}

	protected override void SetupDestructibles()
	{
		if (QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.SmashedDestructible))
		{
			SpawnVariableContentByAmount(QuestManager.eQuestEvent.SmashedDestructible);
		}
		else
		{
			SpawnVariableContentByChance(QuestManager.eQuestEvent.SmashedDestructible);
		}
	}
	
	/// <summary>
	/// Takes the last listed transient object off the list and destroys it if it still exists. Once
	/// the list is empty, it fires the completion callback once and clears it; an empty list
	/// completes on the first call.
	/// </summary>
	private void IterateDestruction()
	{
		if (LevelAssemblerRuleSetBase.transientObjects.Count > 0)
		{
			GameObject iObject = LevelAssemblerRuleSetBase.transientObjects[LevelAssemblerRuleSetBase.transientObjects.Count-1];
			
			LevelAssemblerRuleSetBase.transientObjects.Remove(iObject);
			
			if (iObject)
			{
				GameObject.Destroy(iObject);
			}
		}
		
		if (LevelAssemblerRuleSetBase.transientObjects.Count == 0)
		{
			_state = LevelAssembler.eAssemblerState.DestructionComplete;
			
			if (m_destructionCompleteCallback != null)
			{
				m_destructionCompleteCallback();
			}
			
			m_destructionCompleteCallback = null;
			
			LoadingIndicator.Hide();
		}
	}
	
	/// <summary>
	/// Callable as a remote procedure through the required NetworkView. Objects are only hidden
	/// here; Update destroys them one per frame while the state is Destroying.
	/// </summary>
	[RPC]
	public override void DestroyLevel()
	{
		NetworkManager.staticManager.ToggleBarriers(true, true);
		NetworkManager.staticManager.ToggleInterDimensionalVoid(true, true);
		
		foreach (GameObject transientObject in LevelAssemblerRuleSetBase.transientObjects)
		{
			if (transientObject != null)
				transientObject.SetActive(false);
		}
		
		_state = LevelAssembler.eAssemblerState.Destroying;
	}

	/// <summary>
	/// Whenever elevators are used, this limits the base class's spawn passes to floors where a
	/// shaft stops.
	/// </summary>
	protected override bool IsFloorAccessible(int floorIndex)
	{
		return (elevatorPrefab == null || isFloorCritPath(floorIndex));
	}
}
