using UnityEngine;
using Rand = NetworkedRandom;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// The goal of this script is to ease the pain of creating maze levels. Using a ruleset to outline
/// how mazes can be made, distinct tilings and connecting tiles should be reusable.
/// </summary>
public class LevelAssemblerRuleSetMaze : LevelAssemblerRuleSetBase
{
	// The center of the entire level - basically a position offset that ignores rotation.
	// e.g. tile orientation changes how the level is built, but the level is still up and to the right
	public Vector3 levelOffset;

	// build an entry tile in order to prefab it and save it for later use
	public GameObject initialTile;

	// track global parent to all created tiles for easy destruction
	GameObject m_parent;

	// provide mazetile mapping back to vector, and check for viability of vector positions (technically, exit rules as well)
	Dictionary<MazeTile.eExitDirection, Vector2> exitVector = new Dictionary<MazeTile.eExitDirection, Vector2>() {
		{ MazeTile.eExitDirection.Up, new Vector2(0,1) },
		{ MazeTile.eExitDirection.Down, new Vector2(0,-1) },
		{ MazeTile.eExitDirection.Left, new Vector2(-1,0) },
		{ MazeTile.eExitDirection.Right, new Vector2(1,0) }
	};

	// tiles to choose from
	public List<GameObject> tiles;

	// A* pathfinding
	GenericAStar<iVector2> pather;

	public List<GameObject> keyPrefabs;
	public List<GameObject> lockPrefabs;

	// a node is a grid position still to be filled, and the direction it was reached from
	private struct MazeNode
	{
		public Vector2 origin;
		public MazeTile.eExitDirection travelDirection;

		public static MazeNode Create(Vector2 _origin, MazeTile.eExitDirection _travelDirection)
		{
			return new MazeNode() { origin = _origin, travelDirection = _travelDirection };
		}
	}

	public struct BranchInfo
	{
		public wingEntryCandidate entry;
		public iVector2 terminus;
	}

	public struct wingEntryCandidate
	{
		public iVector2 loc;
		public List<MazeTile.eExitDirection> directions;
	}

	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{
		if (state == LevelAssembler.eAssemblerState.WaitingToAssemble)
		{
			_state = LevelAssembler.eAssemblerState.Assembling;
			StartCoroutine(BuildLevel());
		}
		else if (state == LevelAssembler.eAssemblerState.Destroying)
		{
			IterateDestruction();
		}
	}

	List<MazeTile.eExitDirection> GetOptionalExits(MazeNode pNode, Rect pBounds)
	{
		List<MazeTile.eExitDirection> resultExits = new List<MazeTile.eExitDirection>();

        //check each potential exit of this node's origin tile
        foreach (MazeTile.eExitDirection exit in System.Enum.GetValues(typeof(MazeTile.eExitDirection)))
		{
			// check proposed location of next tile against validity within bounds and openness in grid
			Vector2 proposedLocation = pNode.origin + exitVector[exit];

			// IsWithinBounds includes xMax and yMax, so a Rect of width 6 from x=3 allows columns
			// 3 through 9.
			if ( IsWithinBounds(proposedLocation, pBounds) && tileGrid[(int)proposedLocation.x,(int)proposedLocation.y] == null )
			{
				// if valid, add to list
				resultExits.Add(exit);
			}
		}

		return resultExits;
	}

	// meat of level generation. Moves outward from a starting point and selects tiles that have exits pointing to
	// all remaining open space
	IEnumerator IterateBranchCreation(iVector2 pStartLocation, MazeTile.eExitDirection pStartEntrance, Rect pBounds, bool pAddEntry = false, float pMinSize = 0.25f, float pMaxSize = 1.0f)
	{
		int tilesAdded = 0;

		// don't worry bout it
		float startTime = Time.realtimeSinceStartup;

		// the branch's first tile, parent of its later tiles
		GameObject branchRoot = m_parent;

		// database for tracking free nodes
		List<MazeNode> options = new List<MazeNode>();
		options.Add(MazeNode.Create(new Vector2(pStartLocation.x,pStartLocation.y), pStartEntrance));

		// spread the work over fixed updates
		WaitForFixedUpdate wait = new WaitForFixedUpdate();

		// populate the level space
		do
		{
			// yield once a fixed timestep worth of time has been spent building
			if (Time.realtimeSinceStartup - startTime >= Time.fixedDeltaTime * .95f)
			{
				startTime = Time.realtimeSinceStartup;
				yield return wait;
			}

			// pop last node off the stack
			MazeNode thisNode = options[options.Count - 1];
			// Remove drops the first equal struct, not necessarily the last entry; this is fine
			// only because origins in options are kept unique below.
			options.Remove(thisNode);

			// require set of exits needed for this new tile
			List<MazeTile.eExitDirection> optionalExits = GetOptionalExits(thisNode, pBounds);

			// we need at least this exit entry
			List<MazeTile.eExitDirection> requiredExits = new List<MazeTile.eExitDirection>();
			// The opposite side comes from bitwise complement of the travel direction, so the enum
			// values must be laid out so that ~Up equals Down and ~Left equals Right; plain
			// ordinal values would produce an undefined direction.
			requiredExits.Add((MazeTile.eExitDirection)~(int)thisNode.travelDirection);
			// a cell queued from one neighbour may since have been pointed at by another placed tile
			foreach (MazeTile.eExitDirection exit in exitVector.Keys)
			{
				Vector2 neighbour = thisNode.origin + exitVector[exit];
				if (IsWithinBounds(neighbour, pBounds) && tileGrid[(int)neighbour.x, (int)neighbour.y] != null && !requiredExits.Contains(exit) && tileGrid[(int)neighbour.x, (int)neighbour.y].GetComponent<MazeTile>().exits.Contains((MazeTile.eExitDirection)~(int)exit))
					requiredExits.Add(exit);
			}

			// Only the first tile of a branch started with pAddEntry uses initialTile; the branch's
			// later tiles go under it, and a wing's first tile goes under m_parent, the level's
			// first tile, so m_parent stays the parent of every tile.
			bool isEntryTile = pAddEntry && tilesAdded == 0;
			GameObject maybeTile = null;
			uint runawayTracker = 1000;
            // loop while the picked tile is a dead end although open exits remain and less than pMinSize of the bounds is populated,
            // unless this is the first tile in this branch
            do
			{
				// FindTile may return null when no tile fits the exits, and .gameObject then
				// throws; the tile list must cover every exit combination the bounds can demand.
				maybeTile = isEntryTile ? initialTile : FindTile(optionalExits, requiredExits).gameObject;
				--runawayTracker;
			}while (!isEntryTile && optionalExits.Count > 0 && tilesAdded < (pBounds.width * pBounds.height) * pMinSize && runawayTracker > 0 && maybeTile.GetComponent<MazeTile>().exits.Count == 1);

			// Grid cells are 10 world units apart, so cell (3,4) is placed at (30,40).
			GameObject tileObject = NetworkManager.InstansiateAsTransient(maybeTile, thisNode.origin * 10f, Quaternion.identity) as GameObject;

			if (!isEntryTile)
				tileObject.transform.parent = branchRoot.transform;
			else if (m_parent != null)
				tileObject.transform.parent = m_parent.transform;
			else
				m_parent = tileObject;
			if (isEntryTile)
				branchRoot = tileObject;

			tileObject.name += "_wing_" + thisNode.origin;

			HandleVisualVariance(ref tileObject);

			try
			{
				// add tile to 2d array for easy touch/emptiness checks; a wing's first tile takes
				// the place of the main path tile that the wing's entry leads into (a wing root
				// already there, the level's first tile or an earlier wing's, stays)
				GameObject placedTile = tileGrid[(int)thisNode.origin.x, (int)thisNode.origin.y];
				if (placedTile != null && placedTile.GetComponent<WingRoot>() == null)
					ReplaceGridTile(new iVector2(thisNode.origin), tileObject);
				else
					tileGrid[(int)thisNode.origin.x, (int)thisNode.origin.y] = tileObject;
			}
			catch (Exception)
			{
                Debug.LogError(string.Format("origin {0} outside of range {1}", thisNode.origin, levelExtents));
                throw;
			}

			++tilesAdded;

			MazeTile newTile = tileObject.GetComponent<MazeTile>();

            // propagate add other portals that this tile exits to as new origins for further exploration
			foreach (MazeTile.eExitDirection exit in newTile.exits)
			{
				Vector2 proposedLocation = thisNode.origin + exitVector[exit];

				// An entry tile is placed without FindTile, so its exits may point out of bounds;
				// those lead nowhere.
				if (IsWithinBounds(proposedLocation, pBounds) && tileGrid[(int)proposedLocation.x, (int)proposedLocation.y] == null)
				{
					bool isUnique = true;

					foreach (MazeNode mn in options)
					{
						if (mn.origin == proposedLocation)
						{
							isUnique = false;
							break;
						}
					}

					// Skipping origins already queued keeps one node per cell, so a cell is never
					// filled twice from two neighbours.
					if (isUnique)
					{
						options.Add(MazeNode.Create(proposedLocation, exit));
					}
				}
			}
		} while (options.Count > 0);
	}


    int targetWingCount = 4;
    int wingVariant = -1;

	void HandleVisualVariance(ref GameObject pG)
	{
        SpriteRenderer[] visuals = pG.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < visuals.Length; i++)
        {
            HandleVisualVariance(ref visuals[i]);
        }
	}

	void HandleVisualVariance(ref SpriteRenderer pSr)
	{
		switch (wingVariant)
		{
		case 0:
            if (pSr.material.name == "WorldSpaceCaveWallMat (Instance)")
            {
                pSr.material.color = new Color(71 / 255f, 1, 71 / 255f);
            }
            if (pSr.material.name == "WorldSpaceCaveFloorMat (Instance)")
            {
                pSr.material.color = Color.yellow;
            }
			break;

		case 1:
            if (pSr.material.name == "WorldSpaceCaveWallMat (Instance)")
            {
                pSr.material.color = new Color(71 / 255f, 71 / 255f, 205 / 255f);
            }
            if (pSr.material.name == "WorldSpaceCaveFloorMat (Instance)")
            {
                pSr.material.color = new Color(255 / 255f, 43 / 255f, 255 / 255f);
            }
			break;

		case 2:
            if (pSr.material.name == "WorldSpaceCaveWallMat (Instance)")
            {
                pSr.material.color = new Color(0, 160 / 255f, 255 / 255f);
            }
            if (pSr.material.name == "WorldSpaceCaveFloorMat (Instance)")
            {
                pSr.material.color = new Color(0, 67 / 255f, 255 / 255f);
            }
			break;

		case 3:
            if (pSr.material.name == "WorldSpaceCaveWallMat (Instance)")
            {
                pSr.material.color = new Color(45/255f,77/255f,69/255f);
            }
            if (pSr.material.name == "WorldSpaceCaveFloorMat (Instance)")
            {
                pSr.material.color = new Color(45/255f,113/255f,69/255f);
            }
			break;
		}
	}

	IEnumerator BuildLevel()
	{ 
		// find center

		// in maze world, midpoint of edge in grid
		int midpoint = (int)levelExtents.x / 2;

		if (IsAdventureMode())
		{
			// Adventure mode limits the main path to a six-column strip around the middle so the
			// side areas stay empty for wings.
			yield return StartCoroutine(IterateBranchCreation(new iVector2(midpoint, (int)levelExtents.y - 1), MazeTile.eExitDirection.Right, new Rect(midpoint - 3, 0, 6, levelExtents.y - 1), true));
		}
		else
		{
			yield return StartCoroutine(IterateBranchCreation(new iVector2(midpoint, (int)levelExtents.y - 1), MazeTile.eExitDirection.Right, new Rect(0, 0, levelExtents.x - 1, levelExtents.y - 1), true));
		}

		WaitForEndOfFrame wait = new WaitForEndOfFrame();


		if (IsAdventureMode())
		{
            yield return StartCoroutine(BuildWings());
		}

        FinalizeAndPopulate();

		// Runs a second later so spawned damageables, frobjects and lock/key objects exist before
		// they are moved under m_parent.
		Invoke("SlightHackery", 1f);

		_state = LevelAssembler.eAssemblerState.AssemblyComplete;
		yield return 0;
	}


	void SlightHackery()
	{
		foreach (DamagableComponent entity in UnityEngine.Object.FindObjectsOfType<DamagableComponent>())
		{
			Transform progenitor = entity.transform.GetProgenitor();

			// Anything whose root holds a Character is left out, so players and NPCs are not moved
			// or destroyed with the level.
			if (progenitor.GetComponentInChildren<Character>() != null)
				continue;

			progenitor.parent = m_parent.transform;
		}

		foreach (Frobject frob in FindObjectsOfType<Frobject>())
		{
			frob.transform.GetProgenitor().parent = m_parent.transform;
		}

		foreach (LockAndKeyData frob in FindObjectsOfType<LockAndKeyData>())
		{
			frob.transform.GetProgenitor().parent = m_parent.transform;
		}

		// The whole level moves with its entry tile, which is put at (-5,-5): it spans -5..5, under
		// the point where the players drop in (TrackingCamera.HackBackToStart).
		m_parent.transform.position = new Vector3(-5, -5);

	}

	// attach new branches onto the maze's main path
	IEnumerator BuildWings()
	{
		int entriesUsed = 0;

        // determine candidate start locations
        List<wingEntryCandidate> candidates = new List<wingEntryCandidate>();

        bool ul = false;
        bool ur = false;
        bool ll = false;
        bool lr = false;

        for (int x = 0; x < levelExtents.x; x++)
        {
            for (int y = 0; y < levelExtents.y; y++)
            {
                if (tileGrid[x, y] == null)
                {
                    continue;
                }

                MazeTile currentTile = tileGrid[x,y].GetComponent<MazeTile>();

                if (currentTile == null)
                {
                    continue;
                }

                // not quandrant, not a candidate
                if (currentTile.exits.Count < 3 || (tileGrid[x,y].transform.position - initialTile.transform.position).sqrMagnitude < 20*20)
                    continue;

                wingEntryCandidate candidate = new wingEntryCandidate();

                candidate.loc = new iVector2(x, y);

                // Drops exits that point straight at the level's centre cell, so wings do not grow
                // into the middle.
                candidate.directions = currentTile.exits.FindAll((MazeTile.eExitDirection e) => {
                    return !(exitVector[e] + new Vector2(x, y)).IsEqualTo(new Vector2(levelExtents.x / 2, levelExtents.y / 2));
                });

                ur = x > levelExtents.x/2 && y < levelExtents.y/2;
                ul = x <= levelExtents.x/2 && y < levelExtents.y / 2;
                ll = x <= levelExtents.x / 2 && y >= levelExtents.y/2;
                lr = x >= levelExtents.x / 2 && y >= levelExtents.y/2;

                if (ur || ul || ll || lr)
                {
                    candidates.Add(candidate);
                }
            }
        }

        Dictionary<int, wingEntryCandidate> wingsDivvied = new Dictionary<int, wingEntryCandidate>();

        // pick first from each quadrant
        wingEntryCandidate candidate0 = candidates.FirstOrDefault((wingEntryCandidate t) => { return t.loc.x <= levelExtents.x / 2 && t.loc.y <= levelExtents.y / 2; });
        wingEntryCandidate candidate1 = candidates.FirstOrDefault((wingEntryCandidate t) => { return t.loc.x >= levelExtents.x / 2 && t.loc.y <= levelExtents.y / 2; });
        wingEntryCandidate candidate2 = candidates.FirstOrDefault((wingEntryCandidate t) => { return t.loc.x <= levelExtents.x / 2 && t.loc.y >= levelExtents.y / 2; });
        wingEntryCandidate candidate3 = candidates.FirstOrDefault((wingEntryCandidate t) => { return t.loc.x >= levelExtents.x / 2 && t.loc.y >= levelExtents.y / 2; });
        // FirstOrDefault on a struct yields default with null directions when nothing matched,
        // which is the test for an empty quadrant.
        if ( candidate0.directions != null)
        {
            wingsDivvied.Add(0, candidate0);
        }
        if (candidate1.directions != null)
        {
            wingsDivvied.Add(1, candidate1);
        }
        if (candidate2.directions != null)
        {
            wingsDivvied.Add(2, candidate2);
        }
        if (candidate3.directions != null)
        {
            wingsDivvied.Add(3, candidate3);
        }

        // pick random from remainders
        int idx = 0;
        while (targetWingCount > 0 && wingsDivvied.Count < 4 && idx < 4)
        {
            // already exists, skip
            if (wingsDivvied.ContainsKey(idx))
            {
                ++idx;
                continue;
            }

            // invalid candidate, skip
            wingEntryCandidate candidate = candidates.FirstOrDefault(( wingEntryCandidate t ) => { return 
                ( idx == 0 && t.loc.x <= levelExtents.x/2 && t.loc.y <= levelExtents.y/2 ) || 
                ( idx == 1 && t.loc.x >= levelExtents.x/2 && t.loc.y <= levelExtents.y/2 ) ||
                ( idx == 2 && t.loc.x <= levelExtents.x/2 && t.loc.y >= levelExtents.y/2 ) ||
                ( idx == 3 && t.loc.x >= levelExtents.x/2 && t.loc.y >= levelExtents.y/2 ); });

            if (candidate.directions == null)
            {
                ++idx;
                continue;
            }

            wingsDivvied.Add(idx, candidate);

            ++idx;
        }

        // for each quadrant, we need a wing, and we only need so many wings
        while (entriesUsed < 4)
        {
            List<BranchInfo> terminals = new List<BranchInfo>();

            MazeTile.eExitDirection wingExitDir;
            iVector2 wingEntry;

            wingEntryCandidate winner;

            // Quadrants with no candidate are skipped, so fewer than four wings may be built.
            if (!wingsDivvied.TryGetValue(entriesUsed, out winner))
            {
                ++entriesUsed;
                continue;
            }

            {
                // find a valid wing spot
                MazeTile wingEntryTile = tileGrid[winner.loc.x, winner.loc.y].GetComponent<MazeTile>();
                wingEntry = new iVector2(winner.loc);

                wingExitDir = winner.directions[Rand.Range(0, winner.directions.Count)];
                iVector2 endPoint = new iVector2(winner.loc.x + wingExitDir.GetIntValue().x, winner.loc.y + wingExitDir.GetIntValue().y);

                // build wing
                terminals.Clear();

                float minSize = 0.4f;
                float maxSize = 1.0f;

                yield return StartCoroutine(IterateBranchCreation(endPoint, wingExitDir, new Rect(0, 0, levelExtents.x - 1, levelExtents.y - 1), true, minSize, maxSize));

                Transform wingRoot;

                // If the branch's first tile is not a wing root, it is swapped for the first
                // WingRoot tile in the list; otherwise the entry is moved to the cap's south arm
                // cell.
                if (tileGrid[endPoint.x, endPoint.y].GetComponent<WingRoot>() == null)
                {
                    GameObject wingCap = tiles.FirstOrDefault(t => t.GetComponent<WingRoot>() != null);

                    ReplaceGridTile(endPoint, (GameObject)NetworkManager.InstansiateAsTransient(wingCap, new Vector3(endPoint.x, endPoint.y, 0) * 10, Quaternion.identity));
                    tileGrid[endPoint.x, endPoint.y].transform.parent = m_parent.transform;

                    wingRoot = tileGrid[endPoint.x, endPoint.y].transform;
                }
                else
                {
                    wingRoot = tileGrid[endPoint.x, endPoint.y].transform;

                    WingCapComponent cap = tileGrid[endPoint.x, endPoint.y].GetComponent<WingCapComponent>();

                    // Dividing by 10 converts the arm's world position back to grid coordinates.
                    wingEntry = new iVector2((cap.armSouth.transform.position / 10));
                }

                // propagate inventory/character creation down branch
                WingCreation wx = wingRoot.GetComponent<WingCreation>();

                BranchInfo info = new BranchInfo();
                info.entry = winner;
                info.terminus = endPoint;

                wx.PopulateBranch(info);

                GameObject transitPoint = NetworkManager.staticManager.InstansiateRPC(Quartet.instance.transitAnimResource, tileGrid[endPoint.x, endPoint.y].transform.position, Quaternion.identity);
                transitPoint.transform.parent = tileGrid[endPoint.x, endPoint.y].transform;

                GameObject birthSite = NetworkManager.staticManager.InstansiateRPC(Quartet.instance.birthSite, tileGrid[winner.loc.x, winner.loc.y].transform.position, Quaternion.identity);
                birthSite.transform.parent = tileGrid[winner.loc.x, winner.loc.y].transform;
            }

            // mark off as builder
            ++entriesUsed;
        }

		yield break;
	}

    void ReplaceGridTile(iVector2 pOldIndex, GameObject pNew)
    {
        // The replaced tile is only deactivated, not destroyed.
        tileGrid[pOldIndex.x, pOldIndex.y].SetActive(false);
        tileGrid[pOldIndex.x, pOldIndex.y] = pNew;
    }


	// basic a* implementation

    List<iVector2> GetPath(iVector2 pStart, iVector2 pEnd, List<iVector2> pForbidden)
    {
        Dictionary<MazeTile.eExitDirection, Dictionary<MazeTile.eExitDirection, MazeTile>> viableCombos = new Dictionary<MazeTile.eExitDirection, Dictionary<MazeTile.eExitDirection, MazeTile>>();
        pather = new GenericAStar<iVector2>();

        List<iVector2> grid = new List<iVector2>();

        for (int x = 0; x < levelExtents.x; x++)
        {
            for (int y = 0; y < levelExtents.y; y++)
            {

                if (tileGrid[x, y] != null)
                {
                    iVector2 current = new iVector2(x, y);

                    if (!pForbidden.Contains(current))
                    {
                        grid.Add(current);
                    }
                }
            }
        }

        return pather.GeneratePath(
            grid,
            pStart,
            pEnd,
            (iVector2 v) =>
            {
                List<iVector2> adjacents = new List<iVector2>();

                GameObject testParent = tileGrid[v.x, v.y];

                if (testParent == null)
                {
                    Debug.LogError(string.Format("no tile entry for {0},{1}", v.x, v.y));
                    return adjacents;
                }

                MazeTile parentTile = testParent.GetComponent<MazeTile>();

                if (parentTile == null)
                {
                    Debug.LogError(string.Format("no mazetile at {0},{1} (this REALLY should never happen)", v.x, v.y));
                    return adjacents;
                }

                foreach (MazeTile.eExitDirection exit in parentTile.exits)
                {
                    iVector2 candidateLocation = new iVector2();

                    candidateLocation.x = v.x + Mathf.RoundToInt(exitVector[exit].x);
                    candidateLocation.y = v.y + Mathf.RoundToInt(exitVector[exit].y);

                    if (!IsWithinLevel(new Vector2(candidateLocation.x, candidateLocation.y)) || pForbidden.Contains(candidateLocation))
                    {
                        continue;
                    }

                    GameObject candidateObject = tileGrid[candidateLocation.x, candidateLocation.y];

                    if (candidateObject == null || candidateObject.GetComponent<MazeTile>() == null)
                    {
                        Debug.LogError(String.Format("{0} has incorrect exit {1}", parentTile.name, Enum.GetName(typeof(MazeTile.eExitDirection), exit)));
                        return adjacents;
                    }

                    adjacents.Add(candidateLocation);
                }

                return adjacents;
            },
            (iVector2 v) => { return new Vector2(v.x - pEnd.x, v.y - pEnd.y).sqrMagnitude; }
       );
    }

	void IterateDestruction()
	{
		// Destroys one transient object per frame, newest first, and finishes when the list is
		// empty.
		if (transientObjects.Count > 0)
		{
			GameObject removeMe = transientObjects[transientObjects.Count - 1];
			transientObjects.Remove(removeMe);
			
			if (removeMe)
				Destroy(removeMe);
		}
		
		if (transientObjects.Count == 0)
		{
			_state = LevelAssembler.eAssemblerState.DestructionComplete;
			
			if (m_destructionCompleteCallback != null)
			{
				m_destructionCompleteCallback();
			}
			
			// Cleared after firing so the callback runs once per destruction.
			m_destructionCompleteCallback = null;
		}
	}

	bool IsWithinLevel(Vector2 point)
	{
		// Equality with the clamped value means the point lies in 0 to extent-1 on both axes.
		return point.x == Mathf.Clamp(point.x, 0, levelExtents.x - 1) && point.y == Mathf.Clamp(point.y, 0, levelExtents.y - 1);
	}

	bool IsWithinBounds(Vector2 point, Rect bounds)
	{
		return point.x == Mathf.Clamp(point.x, bounds.xMin, bounds.xMax) && point.y == Mathf.Clamp(point.y, bounds.yMin, bounds.yMax);
	}

	//        loop through all tiles in random order
	//            if tile matches required exits
	//            and has no exits beyond the optional and required ones, use it
	MazeTile FindTile(List<MazeTile.eExitDirection> optionalExits, List<MazeTile.eExitDirection> requiredExits)
	{

        // Tries tiles in random order without repeats and returns null only once every tile has
        // failed.
        List<GameObject> testList = new List<GameObject>(tiles);
        while(testList.Count > 0)
        {
            GameObject testObj = testList.RandomFrom();
            testList.Remove(testObj);
            MazeTile testTile = testObj.GetComponent<MazeTile>();
            bool passedAllRequiredConnectionTests = true;
            bool connectionsExceedMeasure = false;

            //test all required directions for a viable connection and set off flag if not
            foreach (MazeTile.eExitDirection requiredExit in requiredExits)
            {
                if (!testTile.exits.Contains(requiredExit))
                {
                    passedAllRequiredConnectionTests = false;
                    break;
                }
            }

            List<MazeTile.eExitDirection> test = new List<MazeTile.eExitDirection>(optionalExits);
            test.AddRange(requiredExits);

            foreach (MazeTile.eExitDirection testExit in testTile.exits)
            {
                if (!test.Contains(testExit))
                {
                    connectionsExceedMeasure = true;
                    break;
                }
            }

            bool correctFit = passedAllRequiredConnectionTests && !connectionsExceedMeasure;
            if (correctFit)
            {
                return testTile;
            }
        }
        return null;
	}

	MazeTile _FindTile(List<MazeTile.eExitDirection> optionalExits, List<MazeTile.eExitDirection> requiredExits)
	{
	    MazeTile test = null;
		bool success = false;
		List<MazeTile> alreadyTested = new List<MazeTile>();

		do
		{
			success = true;
			
			test = tiles.RandomFrom().GetComponent<MazeTile>();
			
			if (alreadyTested.Contains(test))
			{
				success = false;
				continue;
			}
			
			alreadyTested.Add(test);
			
			if (alreadyTested.Count >= tiles.Count)
			{
				MonoBehaviour.print("exhausted all " + tiles.Count + " options");
				return null;
			}
			
			foreach (MazeTile.eExitDirection mustHaveExit in requiredExits)
			{
				if (!test.exits.Contains(mustHaveExit))
				{
					success = false;
                    continue;
				}
			}
			
			foreach (MazeTile.eExitDirection exit in test.exits)
			{
				if (!optionalExits.Contains(exit) && !requiredExits.Contains(exit))
				{
					success = false;
                    continue;
				}
			}
			
			// don't add the warp wing piece, but we're still building
			if (test.exits.Count() == 1 && optionalExits.Count > 0)
			{
				success = false;
			}

		} while (!success);
		
		return test;
	}
	
	[RPC]
	public override void DestroyLevel()
	{
		// Barriers and void are enabled before destruction starts, while the level still exists.
		NetworkManager.staticManager.ToggleBarriers(true, true);
		NetworkManager.staticManager.ToggleInterDimensionalVoid(true, true);
		
		_state = LevelAssembler.eAssemblerState.Destroying;
	}


	protected override void SetupDestructibles()
	{
	}

	protected override void SetupEliteSpawns()
	{
		if (QuestManager.staticReference != null && QuestManager.staticReference.activeQuest != null && QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.EliteKilled))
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
		if (QuestManager.staticReference != null && QuestManager.staticReference.activeQuest != null && QuestManager.staticReference.activeQuest.requiredEvents.Contains(QuestManager.eQuestEvent.EnemyKilled))
		{
			SpawnVariableContentByAmount(QuestManager.eQuestEvent.EnemyKilled);
		}
		else
		{
			SpawnVariableContentByChance(QuestManager.eQuestEvent.EnemyKilled);
		}
	}
}
