// Jobs 4, 5 and 19: chunk levels, maze levels with wings and A*, and the loading chatter.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using iVector2 = LevelAssemblerRuleSetBase.iVector2;

public class LevelTests
{
	/// <summary>Starts the game at the named quest with a fixed seed and waits for its level.</summary>
	static void StartQuest(string quest, int seed, bool explore = false, System.Action setUp = null)
	{
		Run.Start();
		if (setUp != null) setUp();
		Scene.Manager.DEBUG_seedOverrideActive = true;
		Scene.Manager.DEBUG_seedOverride = seed;
		QuestManager quests = Object.FindObjectOfType<QuestManager>();
		quests.initialQuest = quests.transform.Find(quest).GetComponent<Quest>();
		if (explore) { Run.Wait(1f); Run.Press("Back_1"); }
		Run.JoinAndCloseTitle(1);
		for (int i = 0; i < 4; i++) { Run.Wait(1f); Run.Press("A_1"); }
	}

	/// <summary>Waits for the maze to be built and moved into place, before its enemies reach the players.</summary>
	internal static void WaitForMaze()
	{
		for (int i = 0; i < 200; i++)
		{
			LevelAssemblerRuleSetMaze maze = Object.FindObjectOfType<LevelAssemblerRuleSetMaze>();
			if (maze != null && maze.state == LevelAssembler.eAssemblerState.AssemblyComplete) break;
			Run.Wait(0.1f);
		}
		Run.Wait(1.1f);
	}

	static string Layout(string name)
	{
		return string.Join("\n", Object.FindObjectsOfType<GameObject>().Where(g => g.name.Contains(name))
			.Select(g => g.name + g.transform.position));
	}

	// The grid cell of a built maze's object: the maze puts its entry cell (top row, middle) at (-5,-5).
	static iVector2 Cell(Component c) { return Cell(c.transform.position); }
	static iVector2 Cell(Vector3 position)
	{
		Vector2 extents = Object.FindObjectOfType<LevelAssemblerRuleSetMaze>().levelExtents;
		return new iVector2((position + new Vector3(5, 5, 0)) / 10 + new Vector3((int)extents.x / 2, extents.y - 1, 0));
	}

	// Job 4: the forest quest's chunks fill the 5 x 4 grid row by row, elevators come in joined
	// pairs, and the same seed gives the same chunks and elevators. Chance crates reach the last
	// column too (it was once skipped).
	[Fact]
	public void SameSeedGivesSameChunkLevel()
	{
		string first = null;
		for (int run = 0; run < 2; run++)
		{
			StartQuest("q_forest", 42);
			Run.Wait(6f);
			Assert.Equal(LevelAssembler.eAssemblerState.AssemblyComplete, LevelAssembler.GetRuleSetState());
			LevelChunk[] chunks = Object.FindObjectsOfType<LevelChunk>();
			Assert.Equal(20, chunks.Select(c => c.transform.position).Distinct().Count());
			Elevator[] elevators = Object.FindObjectsOfType<Elevator>();
			Assert.NotEmpty(elevators);
			Assert.Contains(Object.FindObjectsOfType<DestructibleComponent>(), d => d.transform.position.x > 4 * LevelChunk.safeSize);
			string layout = Layout("Chunk") + Layout("Elevator");
			if (first != null) Assert.Equal(first, layout);
			first = layout;
		}
	}

	// Job 19: while the level assembles a word balloon shows a line of a shipped conversation, in
	// the GUI rect of its text box (the rect's bottom was once left unflipped, in screen space); it
	// closes once the level is complete.
	[Fact]
	public void LoadingChatterShowsWhileAssembling()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1);
		string[] lines = System.IO.Directory.GetFiles(System.IO.Path.Combine(Resources.Root, "conversations"))
			.SelectMany(System.IO.File.ReadAllLines).ToArray();
		bool shown = false;
		for (int i = 0; i < 1200 && !shown; i++)
		{
			if (i % 60 == 0) Run.Press("A_1");
			Run.Wait(1f / 60f);
			shown = Object.FindObjectOfType<WordBalloon>() != null && GUI.LastPassTexts.Any(t => lines.Contains(t));
		}
		Assert.True(shown);
		WordBalloon balloon = Object.FindObjectOfType<WordBalloon>();
		Camera cam = Object.FindObjectOfType<TrackingCamera>().GetComponent<Camera>();
		Rect rect = balloon.transform.LocalRectToScreen(balloon.textBounds, cam);
		Vector3 top = cam.WorldToScreenPoint(balloon.transform.TransformPoint(new Vector2(0f, balloon.textBounds.yMax)));
		Vector3 bottom = cam.WorldToScreenPoint(balloon.transform.TransformPoint(new Vector2(0f, balloon.textBounds.y)));
		Assert.Equal(Screen.height - top.y, rect.yMin, 1);
		Assert.Equal(Screen.height - bottom.y, rect.yMax, 1);
		Run.Wait(8f);
		Assert.Equal(LevelAssembler.eAssemblerState.AssemblyComplete, LevelAssembler.GetRuleSetState());
		Assert.Null(Object.FindObjectOfType<WordBalloon>());
	}

	// Mended slope rows: the desert's dunes on two rows (the host's desert has one). Seed 2's first
	// row ends 2 lower; the second row no longer starts at that height but on its own floor.
	[Fact]
	public void SecondRowOfSlopesStartsOnItsOwnFloor()
	{
		StartQuest("q_desert", 2, false, () => Object.FindObjectOfType<LevelAssembler>().ruleSetPrefabs[(int)LevelChunk.eTileSet.Desert]
			.GetComponent<LevelAssemblerRuleSet>().levelExtents = new Vector2(5, 1));
		Run.Wait(6f);
		LevelChunk[] chunks = Object.FindObjectsOfType<LevelChunk>();
		Assert.Contains(chunks, c => c.transform.position == new Vector3(5 * LevelChunk.safeSize, -2f));
		Assert.Contains(chunks, c => c.transform.position == new Vector3(0f, LevelChunk.safeSize));
	}

	// Mended narrow level and tree lines: a forest 3 columns wide and 5 floors high once hung
	// (only column 1 was drawn for a shaft, and a shaft may not take the last one's column), so it
	// is built on a worker with a time limit; a foreground tree line once took its trees' flag
	// and never gave them its own.
	[Fact]
	public void NarrowForestGetsItsShaftsAndForegroundTrees()
	{
		bool built = System.Threading.Tasks.Task.Run(() =>
		{
			StartQuest("q_forest", 42, false, () =>
			{
				LevelAssemblerRuleSet forest = Object.FindObjectOfType<LevelAssembler>().ruleSetPrefabs[(int)LevelChunk.eTileSet.Forest].GetComponent<LevelAssemblerRuleSet>();
				forest.levelExtents = new Vector2(2, 4);
				foreach (TreeLine line in new[] { forest.BottomLeftTiles, forest.MiddleLeftTiles, forest.MiddleFillTiles, forest.MiddleRightTiles }.SelectMany(l => l).SelectMany(c => c.GetComponentsInChildren<TreeLine>(true)))
				{
					line.m_IsForeground = true;
					if (line.m_tree.GetComponent<FakeDepthTint>() == null) line.m_tree.AddComponent<FakeDepthTint>();
				}
			});
			Run.Wait(8f);
		}).Wait(120000);
		Assert.True(built, "the level never finished");
		Assert.Equal(LevelAssembler.eAssemblerState.AssemblyComplete, LevelAssembler.GetRuleSetState());
		Assert.True(Object.FindObjectsOfType<Elevator>().Length >= 4);
		Assert.NotEmpty(Object.FindObjectsOfType<FakeDepthTint>());
		Assert.All(Object.FindObjectsOfType<FakeDepthTint>(), t => Assert.True(t.m_IsForeground));
	}

	// Mended quest spawns: the cave quest's elites come second, after its treasure; a one-chunk cave
	// (the entry chunk, which has no enemy spawns) once threw on the empty elite pool.
	[Fact]
	public void CaveWithNoEliteSpotStillBuilds()
	{
		StartQuest("q_cave", 1, false, () =>
		{
			LevelAssemblerRuleSet cave = Object.FindObjectOfType<LevelAssembler>().ruleSetPrefabs[(int)LevelChunk.eTileSet.Cave].GetComponent<LevelAssemblerRuleSet>();
			cave.levelExtents = Vector2.zero;
			cave.elevatorPrefab = null;
		});
		Run.Wait(6f);
		Assert.Equal(LevelAssembler.eAssemblerState.AssemblyComplete, LevelAssembler.GetRuleSetState());
		Assert.NotEmpty(Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("Treasure")));
	}

	static Dictionary<iVector2, MazeTile> Maze()
	{
		Dictionary<iVector2, MazeTile> cells = new Dictionary<iVector2, MazeTile>();
		foreach (MazeTile t in Object.FindObjectsOfType<MazeTile>()) cells[Cell(t)] = t;
		return cells;
	}

	// Job 5 and the mended queued-cell fault: the final quest's cave maze, seed 5, has every
	// exit meet a tile that opens back (a cell queued from one side once lost the other side's
	// exit), and every tile is reached from the entry.
	[Fact]
	public void MazeTilesAreConnectedWithMatchingExits()
	{
		StartQuest("q_final", 5);
		WaitForMaze();
		Dictionary<iVector2, MazeTile> cells = Maze();
		List<iVector2> reached = new List<iVector2> { new iVector2(3, 4) };
		for (int i = 0; i < reached.Count; i++)
			foreach (MazeTile.eExitDirection exit in cells[reached[i]].exits)
			{
				iVector2 next = new iVector2(reached[i].x + exit.GetIntValue().x, reached[i].y + exit.GetIntValue().y);
				if (exit == MazeTile.eExitDirection.Up && reached[i].y == 4) continue;	// the way in from above
				Assert.True(cells.ContainsKey(next), cells[reached[i]].name + " leads nowhere");
				Assert.Contains((MazeTile.eExitDirection)~(int)exit, cells[next].exits);
				if (!reached.Contains(next)) reached.Add(next);
			}
		Assert.Equal(cells.Count, reached.Count);
	}

	// Job 5 adventure and the mended faults: every wing holds its key after the level moves into
	// place (only the last wing's root, with the keys, once moved, as each wing took over the
	// level's parent), a wing's root takes the place of the path tile it lands on (both once
	// stood there), and seed 7 builds without the wing root's out-of-bounds exit throwing.
	[Fact]
	public void ExploreWingsHoldTheirKeys()
	{
		StartQuest("q_hub", 7, true);
		WaitForMaze();
		foreach (var shared in Object.FindObjectsOfType<MazeTile>().GroupBy(t => Cell(t)).Where(g => g.Count() > 1))
			Assert.All(shared, t => Assert.NotNull(t.GetComponent<WingRoot>()));
		LockAndKeyData[] keys = Object.FindObjectsOfType<LockAndKeyData>();
		Assert.Equal(4, keys.Length);
		foreach (LockAndKeyData key in keys)
		{
			MazeTile tile = Object.FindObjectsOfType<MazeTile>().First(t => t.transform.parent != null && Cell(t).Equals(Cell(key.transform.position - new Vector3(5, 5, 0))));
			Assert.NotNull(tile.transform.parent.GetComponent<WingRoot>());
		}
	}

	// Job 5: A* walks a built maze from the entry to a far cell through open exits.
	[Fact]
	public void AStarFindsPathThroughBuiltMaze()
	{
		StartQuest("q_final", 3);
		WaitForMaze();
		LevelAssemblerRuleSetMaze maze = Object.FindObjectOfType<LevelAssemblerRuleSetMaze>();
		MethodInfo getPath = typeof(LevelAssemblerRuleSetMaze).GetMethod("GetPath", BindingFlags.NonPublic | BindingFlags.Instance);
		List<iVector2> path = (List<iVector2>)getPath.Invoke(maze, new object[] { new iVector2(3, 4), new iVector2(1, 0), new List<iVector2>() });
		Dictionary<iVector2, MazeTile> cells = Maze();
		Assert.Equal(new iVector2(1, 0), path[path.Count - 1]);
		for (int i = 1; i < path.Count; i++)
			Assert.Contains(cells[path[i - 1]].exits, e => path[i - 1].x + e.GetIntValue().x == path[i].x && path[i - 1].y + e.GetIntValue().y == path[i].y);
	}

	// Mended A* walk, on a corridor (1,0)-(0,0)-(0,1) round the origin cell: the walk once took the
	// origin, default(iVector2), for "no step" and stopped there, walked away from a goal it
	// started on, and put the origin on a path that found no way.
	[Fact]
	public void AStarWalksThroughTheOriginCell()
	{
		List<iVector2> corridor = new List<iVector2> { new iVector2(1, 0), new iVector2(0, 0), new iVector2(0, 1) };
		GenericAStar<iVector2>.GetAdjacent<iVector2> next = c => corridor.FindAll(n => Mathf.Abs(n.x - c.x) + Mathf.Abs(n.y - c.y) == 1);
		GenericAStar<iVector2>.ScoreHeuristic<iVector2> cost = c => 1f;
		Assert.Equal(corridor, new GenericAStar<iVector2>().GeneratePath(corridor, corridor[0], corridor[2], next, cost));
		Assert.Equal(new[] { corridor[2] }, new GenericAStar<iVector2>().GeneratePath(corridor, corridor[2], corridor[2], next, cost));
		corridor.RemoveAt(1);
		Assert.Equal(new[] { corridor[0] }, new GenericAStar<iVector2>().GeneratePath(corridor, corridor[0], corridor[1], next, cost));
	}
}
