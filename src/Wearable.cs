using UnityEngine;

public class Wearable : MonoBehaviour
{
	public string handle;
	public WearableSocket.eClothingSocket socket;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Parenting keeps the item following the wearer's transform; the item's world position is
	/// preserved, not snapped to the socket.
	/// </summary>
	public virtual void WornBy(Transform t)
	{
		this.transform.parent = t;
	}
}
