/*
 * Network RPC handlers that destroy or deactivate the attached game object.
 */
using UnityEngine;

public class GeneralRPC : MonoBehaviour
{
	[RPC]
	private void DestroySelf()
	{
		Object.Destroy(gameObject);
	}

	[RPC]
	private void Disable()
	{
		// Deactivation keeps the object, unlike DestroySelf.
		gameObject.SetActive(false);
	}
}
