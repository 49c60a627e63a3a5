using UnityEngine;
using iVector2 = LevelAssemblerRuleSetBase.iVector2;
using System.Collections.Generic;

/// <summary>
/// On a wing's root tile. The maze builds a wing's tiles as children of its first tile, so the
/// branch is this object's hierarchy. PopulateBranch walks it through the tiles' exits from the
/// root: every tile past the root gets its regular enemies, and the tile farthest from the root
/// gets its elites and the wing's key. Each wing takes the next of the rule set's keyPrefabs; from
/// the second wing on the key sits inside the lock that the previous wing's key opens, so the keys
/// are won in the order the wings were built.
/// </summary>
public class WingCreation : MonoBehaviour {

	public void PopulateBranch(LevelAssemblerRuleSetMaze.BranchInfo info)
	{
		LevelAssemblerRuleSetMaze ruleSet = FindObjectOfType<LevelAssemblerRuleSetMaze>();

		// the branch's tiles by grid cell; the maze places cell (3,4) at (30,40)
		Dictionary<iVector2, MazeTile> cells = new Dictionary<iVector2, MazeTile>();
		foreach (MazeTile tile in GetComponentsInChildren<MazeTile>())
		{
			cells[new iVector2(tile.transform.position / 10)] = tile;
		}

		if (ruleSet == null || !cells.ContainsKey(info.terminus))
		{
			Debug.LogWarning("wing at " + info.terminus + " has no rule set or root tile, left empty");
			return;
		}

		// breadth first from the root, so the last tile reached is the longest walk away
		List<iVector2> reached = new List<iVector2>();
		reached.Add(info.terminus);
		for (int i = 0; i < reached.Count; i++)
		{
			foreach (MazeTile.eExitDirection exit in cells[reached[i]].exits)
			{
				iVector2 next = new iVector2(reached[i].x + exit.GetIntValue().x, reached[i].y + exit.GetIntValue().y);

				// exits into the main path lead out of the branch
				if (cells.ContainsKey(next) && !reached.Contains(next))
				{
					reached.Add(next);
				}
			}
		}

		MazeTile farTile = cells[reached[reached.Count - 1]];

		// the root is left clear, players arrive there
		for (int i = 1; i < reached.Count; i++)
		{
			ruleSet.SpawnVariableContentOnTile(cells[reached[i]], QuestManager.eQuestEvent.EnemyKilled, PickEnemy(ruleSet));
		}

		ruleSet.SpawnVariableContentOnTile(farTile, QuestManager.eQuestEvent.EliteKilled, PickEnemy(ruleSet));

		if (ruleSet.keyPrefabs == null || ruleSet.keyPrefabs.Count == 0)
		{
			return;
		}

		// the keys placed by earlier wings tell which wing this is
		int wingIndex = FindObjectsOfType<LockAndKeyData>().Length;
		GameObject key = ruleSet.keyPrefabs[wingIndex % ruleSet.keyPrefabs.Count];

		// the key goes on the far tile's treasure spot, or on the tile itself if it has none
		Vector3 spot = farTile.transform.position;
		foreach (VariableContent content in farTile.GetComponentsInChildren<VariableContent>())
		{
			if (content.contentCategory == VariableContent.eContentCategory.RidiculousTreasure)
			{
				spot = content.transform.position;
				break;
			}
		}

		// Two wings can grow from the same cell. The second key then shares the first one's lock,
		// as a second lock over both would need the key it holds.
		bool spotLocked = wingIndex == 0;
		foreach (LockAndKeyData placed in FindObjectsOfType<LockAndKeyData>())
		{
			if (placed.transform.position == spot)
			{
				spotLocked = true;
			}
		}

		NetworkManager.InstansiateAsTransient(key, spot, Quaternion.identity, 0);

		if (spotLocked || ruleSet.lockPrefabs == null)
		{
			return;
		}

		LockAndKeyData previousKey = ruleSet.keyPrefabs[(wingIndex - 1) % ruleSet.keyPrefabs.Count].GetComponent<LockAndKeyData>();

		GameObject lockPrefab = ruleSet.lockPrefabs.Find((GameObject l) => {
			SelectivelyDestructibleBlock block = l.GetComponent<SelectivelyDestructibleBlock>();
			return block != null && previousKey != null && block.m_triggerType == previousKey.correspondingLock;
		});

		if (lockPrefab)
		{
			NetworkManager.InstansiateAsTransient(lockPrefab, spot, Quaternion.identity, 0);
		}
		else
		{
			Debug.LogWarning("no lock for the key before wing " + wingIndex + ", its key is left open");
		}
	}

	// Adventure mode draws its enemies from m_adventureModeEnemies, as the chance spawns do; with
	// none, each spawn point makes its own prefab.
	GameObject PickEnemy(LevelAssemblerRuleSetMaze pRuleSet)
	{
		if (pRuleSet.m_adventureModeEnemies == null)
		{
			return null;
		}

		return pRuleSet.m_adventureModeEnemies.RandomFrom();
	}
}
