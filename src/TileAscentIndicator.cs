using UnityEngine;

/// <summary>
/// Holds a height value for a tile. The shown code does not read it.
/// </summary>
public class TileAscentIndicator : MonoBehaviour {
    public float ascent;
}
