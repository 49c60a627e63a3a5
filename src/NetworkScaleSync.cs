/*
 * Applies a local scale received through the Sync RPC.
 */
using UnityEngine;

public class NetworkScaleSync : MonoBehaviour {
	[RPC]
	void  Sync(Vector3 newScale) {
		transform.localScale = newScale;
	}
}
