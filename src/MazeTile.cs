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
