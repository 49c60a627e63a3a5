using UnityEngine;

/// <summary>
/// Marks a tree prefab's place in the fake depth of a tree line: TreeLine tells it whether it stands
/// in the foreground, and tints it against the parallax camera it sets for all of them.
/// </summary>
public class FakeDepthTint : MonoBehaviour {
	public static Transform sParallaxCamera;
	public bool m_IsForeground;
}
