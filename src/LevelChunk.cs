/*
 * Holds a chunk's tile set and exit list; DetermineVariance lets each direct child resolve its
 * variable content, then spawns prefabs from every child still active and from that child's own
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelChunk : MonoBehaviour
{
	public enum eTileSet
	{
		Forest,
		Commercial,
		Desert,
		Cave,
        CaveMaze,
        DirectorOffice,
        BigCaveMaze
	}
	
	// Size in world units of one chunk cell; chunks are laid out on this grid.
	public static int safeSize = 20;

	public eTileSet tileSet;

	public List<Vector2> exits;

	void Start ()
	{
	}

    public void DetermineVariance()
    {
		foreach (Transform child in transform)
		{
			VariableContent content = child.GetComponent<VariableContent>();
			if(content != null)
			{
				content.DetermineVariance();
			}
			// Tested after the child's DetermineVariance, so whatever active state that call
			// leaves decides whether prefabs spawn; grandchildren are the deepest level reached.
			if(child.gameObject.activeSelf)
			{
				PrefabInstansiator instansiator = child.GetComponent<PrefabInstansiator>();
				if(instansiator)
					instansiator.InstansiatePrefab();
				
				foreach (Transform childx in child)
				{
					PrefabInstansiator x = childx.GetComponent<PrefabInstansiator>();
					
					if ( x )
						x.InstansiatePrefab();
				}
			}
			
		}
    }

}
