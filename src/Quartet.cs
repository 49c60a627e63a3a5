using UnityEngine;

/// <summary>
/// Holds what the maze puts at each of its (up to four) wings: transitAnimResource on the wing's
/// root tile and birthSite on the main path tile the wing hangs from.
/// </summary>
public class Quartet : MonoBehaviour {
	public static Quartet instance;

	public GameObject transitAnimResource;
	public GameObject birthSite;

	void Awake () {
		instance = this;
	}
}
