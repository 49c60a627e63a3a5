using UnityEngine;
using System.Collections.Generic;

public class MazeTile : MonoBehaviour {

	/// <summary>
	/// Opposite directions are not negations of each other (Left 2, Right -3), so opposites cannot
	/// be found by sign.
	/// </summary>
	public enum eExitDirection
	{
		Up = 1,
		Left = 2,
		Down = -2,
		Right = -3
	}

	public List<eExitDirection> exits;
	
	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}

public static class MazeTileExtensions {

	/// <summary>
	/// The grid step an exit leads to, e.g. Up is (0,1) and Left is (-1,0).
	/// </summary>
	public static LevelAssemblerRuleSetBase.iVector2 GetIntValue(this MazeTile.eExitDirection exit)
	{
		switch (exit)
		{
		case MazeTile.eExitDirection.Up:
			return new LevelAssemblerRuleSetBase.iVector2(0, 1);
		case MazeTile.eExitDirection.Down:
			return new LevelAssemblerRuleSetBase.iVector2(0, -1);
		case MazeTile.eExitDirection.Left:
			return new LevelAssemblerRuleSetBase.iVector2(-1, 0);
		case MazeTile.eExitDirection.Right:
			return new LevelAssemblerRuleSetBase.iVector2(1, 0);
		}
		return new LevelAssemblerRuleSetBase.iVector2(0, 0);
	}
}
