using UnityEngine;

public class RPCRelay : MonoBehaviour
{
    Character characterObserver;

	// Use this for initialization
	void Start () {
        // Only the first Character in the children is kept.
        characterObserver = GetComponentInChildren<Character>();
	}
}
