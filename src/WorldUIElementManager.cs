using UnityEngine;

public class WorldUIElementManager : MonoBehaviour 
{
	//allow non-singleton access to a WorldUIElementManager.  Use sparingly.
	public static WorldUIElementManager staticReference;
	public GameObject messageBoxPrefab;
	// Use this for initialization
	void Start () 
	{
	
		// The last manager to start becomes the reference; it stays null until one has started.
		staticReference= this;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
