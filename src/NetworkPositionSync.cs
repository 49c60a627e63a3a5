/*
 * Sends a predicted position at a fixed interval from the owning instance, and other instances
 * apply it while keeping their own z.
 */
using UnityEngine;

[System.Obsolete("No more network play!")]
public class NetworkPositionSync : MonoBehaviour {
	public float sampleInterval;
	float sampleTimer;
	Vector2 predictedPosition;
	Vector2 currentPosition {
		get { return transform.position; }
	}
	
	void _Start() {
		predictedPosition = currentPosition;
		sampleTimer = sampleInterval;
	}

	void _Update() {
		if (!GetComponent<NetworkView>().isMine) {
			return;
		}

		sampleTimer -= Time.deltaTime;
		if (sampleTimer > 0) {
			return;
		}
		sampleTimer = sampleInterval;

		// For example, a velocity of (4,0), a deltaTime of 0.02 and an interval of 0.5 move x
		// forward by 0.04.
		predictedPosition = currentPosition + GetComponent<Rigidbody2D>().velocity * Time.deltaTime * sampleInterval;
		GetComponent<NetworkView>().RPC("ReceivePredictedPosition", RPCMode.Others, predictedPosition.x, predictedPosition.y);
	}

	[RPC]
	void ReceivePredictedPosition(float x, float y) {
		transform.position = new Vector3(x, y, transform.position.z);
	}
}
