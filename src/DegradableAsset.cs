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
        // Registration happens in Start, so an asset disabled before its first frame never
        // registers.
        AdaptiveDegradationManager.RegisterDegradableAsset(this);
    }

    /// <summary>
    /// Unity calls no message named Destroyed, so this runs only if something calls it explicitly.
    /// </summary>
    private void Destroyed()
    {
        AdaptiveDegradationManager.UnregisterDegradableAsset(this);
    }
}
