/*
 * Starts a camera shake with the configured magnitude and decay on spawn.
 */
using UnityEngine;

public class ShakeScreenOnSpawn : MonoBehaviour {
    public Vector2 magnitude;
    public float decayScalar;

	// Use this for initialization
	void Start () {
        TrackingCamera.SetScreenShake(magnitude, decayScalar);
	}
}
