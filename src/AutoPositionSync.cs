using UnityEngine;

// used to synchronize (via RPCs) an object that needs to be moved around permanently

public class AutoPositionSync : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Without a NetworkView the RPC cannot be sent, so the component turns itself off.
		if(!GetComponent< NetworkView >()) {
			Debug.LogError("ERRROR: AutoPositionSync needs a networkView component");
			enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		// The server sends position and velocity every frame; other peers only receive.
		if(Network.isServer) {
			Vector3 pos = transform.position;
            Vector3 velocity = GetComponent<Rigidbody2D>().velocity;
			GetComponent< NetworkView >().RPC("Sync", RPCMode.Others, pos, velocity);
		}
	}

	[RPC]
	void Sync( Vector3 newPosition, Vector3 newVelocity ) {
		transform.position = newPosition;
        GetComponent<Rigidbody2D>().velocity = newVelocity;
	}
}
