using UnityEngine;

/// <summary>
/// Holds a height value for a tile: the next chunk of its row sits that much higher.
/// </summary>
public class TileAscentIndicator : MonoBehaviour {
    public float ascent;
}
