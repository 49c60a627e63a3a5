/*
 * Turns two marker objects into a screen-space Rect with its origin at the top left, as GUI rects
 * use, via the TrackingCamera's camera. Start deactivates the object when either marker is
 * missing.
 */
using UnityEngine;

public class WorldSpaceExtents : MonoBehaviour 
{
	public GameObject upperLeft;
	public GameObject lowerRight;
	Camera cam;
	
	// Use this for initialization
	void Start () 
	{
		if(!upperLeft || !lowerRight)
		{
			gameObject.SetActive(false);
		}
		cam = FindObjectOfType<TrackingCamera>().GetComponent<Camera>();		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public Rect extentsAsScreenSpace()
	{
		if(!cam)
			cam = FindObjectOfType<TrackingCamera>().GetComponent<Camera>();
		
		Vector3 upperLeftScreenSpace = cam.WorldToScreenPoint(upperLeft.transform.position);
		// WorldToScreenPoint counts y up from the bottom, so flipping it makes y grow downward.
		upperLeftScreenSpace.y = Screen.height - upperLeftScreenSpace.y;
		upperLeftScreenSpace.x = Mathf.Clamp(upperLeftScreenSpace.x, 0, Screen.width);
		upperLeftScreenSpace.y = Mathf.Clamp(upperLeftScreenSpace.y, 0, Screen.height);
		
		Vector3 bottomRightScreenSpace = cam.WorldToScreenPoint(lowerRight.transform.position);
		bottomRightScreenSpace.x = Mathf.Clamp(bottomRightScreenSpace.x, 0, Screen.width);
		bottomRightScreenSpace.y = Mathf.Clamp(bottomRightScreenSpace.y, 0, Screen.height);
		// Here the clamp comes before the flip, the reverse order of the upper-left corner; either
		// way y ends within 0..Screen.height.
		bottomRightScreenSpace.y = Screen.height - bottomRightScreenSpace.y;
		
		// Subtracting turns the lower-right corner into width and height: corners (100,50) and
		// (300,250) give a 200 by 200 rect, and swapped markers give negative sizes.
		bottomRightScreenSpace = bottomRightScreenSpace - upperLeftScreenSpace;
		upperLeftScreenSpace.x = Mathf.Clamp(upperLeftScreenSpace.x, 0, Screen.width);
		upperLeftScreenSpace.y = Mathf.Clamp(upperLeftScreenSpace.y, 0, Screen.height);
		
		return new Rect(upperLeftScreenSpace.x, upperLeftScreenSpace.y, bottomRightScreenSpace.x, bottomRightScreenSpace.y);
	}
}
