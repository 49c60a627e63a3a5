/*
 * Marks an attachment point with the clothing slot it accepts.
 */
using UnityEngine;

public class WearableSocket : MonoBehaviour
{
	public enum eClothingSocket
	{
		head,
		arm,
		eyes,
		torso,
		belt,
		foot,
		camo	
	};
	public eClothingSocket socket;
}
