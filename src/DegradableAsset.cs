/*
 * Keeps this instance registered with AdaptiveDegradationManager from Start until it is destroyed.
 */
using UnityEngine;

/// <summary>
/// Degradable asset.
/// </summary>
public class DegradableAsset : MonoBehaviour {

    public DegradableAsset()
    {
    }

    private void Start()
    {
        AdaptiveDegradationManager.RegisterDegradableAsset(this);
    }

    private void OnDestroy()
    {
        AdaptiveDegradationManager.UnregisterDegradableAsset(this);
    }
}
