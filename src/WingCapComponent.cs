using UnityEngine;

/// <summary>
/// On a wing's cap tile. armSouth sits on the cell the cap's south arm leads to; the maze divides
/// its world position by 10 to get that cell back as the wing's entry.
/// </summary>
public class WingCapComponent : MonoBehaviour {
	public GameObject armSouth;
}
