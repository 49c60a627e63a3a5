using UnityEngine;

/// <summary>
/// Marks a maze tile that can start a wing. When a wing's first tile is not one, the maze swaps it
/// for the first tile in its list that is; such a tile also carries WingCapComponent and
/// WingCreation.
/// </summary>
public class WingRoot : MonoBehaviour {
}
