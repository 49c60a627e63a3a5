/*
 * Trades visual detail for frame rate by hiding or restoring the sprites of registered assets, one
 * asset per frame. Assets join and leave through the static Register and Unregister methods, which
 * create the shared list and degraded set on first use. Update does nothing until the first
 * registration. Each frame it derives fps from Time.deltaTime and compares it with the two
 * hysteresis thresholds. The out fields only mirror the latest numbers so they can be inspected.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdaptiveDegradationManager : MonoBehaviour {
	private static AdaptiveDegradationManager sInstance;
	private static List<DegradableAsset> sDegradableAssets;
	private static HashSet<DegradableAsset> sDegradedAssets;

	public Vector2 m_hysteresisFps = Vector2.zero;

	public float outFps;
	public float outDegradableAssets;
	public float outDegradedAssets;

	void Start() {
		if(!sInstance) {
			sInstance = this;
		} else {
			Debug.LogError("Multiple AdaptiveDegradationManagers! Fix this!");
		}
		Debug.LogError("Degradable asset functionality is not ready for prime-time! Needs more error-checking & cleanup");
	}

	void Update() {
		if(sDegradableAssets == null || sDegradedAssets == null) {
			return;
		}
		if(m_hysteresisFps == Vector2.zero) {
			Debug.LogWarning("Invalid Hysteresis settings on AdaptiveDegradationManager " + name + ", disabling");
			enabled = false;
		}

		float fps = 1.0f/Time.deltaTime;
		outFps = fps;
		// With m_hysteresisFps at (30, 50), a 0.04 s frame gives 25 fps and hides one more asset.
		// A reading of 40 fps falls between the thresholds and changes nothing, so assets do not
		// flip back and forth.
		if(fps < m_hysteresisFps.x && sDegradableAssets.Count > 0) {
			DegradableAsset item = NetworkedRandom.RandomFrom( sDegradableAssets );
			// The pick is drawn from every registered asset, so an asset that is already degraded
			// can be chosen again; the set ignores the duplicate and its count stays the same.
			sDegradedAssets.Add( item );
			outDegradedAssets = sDegradedAssets.Count;

			var childSprites = item.GetComponentsInChildren<SpriteRenderer>();
			foreach(var sprite in childSprites) {
				sprite.enabled = false;
			}
		} else if(fps > m_hysteresisFps.y && sDegradedAssets.Count > 0) {
			DegradableAsset item = NetworkedRandom.RandomFrom( sDegradedAssets );
			sDegradedAssets.Remove(item);
			outDegradedAssets = sDegradedAssets.Count;

			var childSprites = item.GetComponentsInChildren<SpriteRenderer>();
			foreach(var sprite in childSprites) {
				sprite.enabled = true;
			}
		}
		outDegradableAssets = sDegradableAssets.Count;

	}

	public static void RegisterDegradableAsset( DegradableAsset pAsset ) {
		if(sDegradableAssets == null) {
			sDegradableAssets = new List<DegradableAsset>();
		}
		if(sDegradedAssets == null) {
			sDegradedAssets = new HashSet<DegradableAsset>();
		}
		sDegradableAssets.Add( pAsset );
	}
	public static void UnregisterDegradableAsset( DegradableAsset pAsset ) {
		if(sDegradableAssets == null || sDegradedAssets == null) {
			return;
		}
		sDegradableAssets.Remove( pAsset );
		sDegradedAssets.Remove( pAsset );
	}
}
