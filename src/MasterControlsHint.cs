using UnityEngine;

/// <summary>
/// The controls hint shown while a level is being played; its texts are SimpleUiText children.
/// </summary>
public class MasterControlsHint : MonoBehaviour {
	static MasterControlsHint sInstance;
	static bool sAvailable;

	void Awake () {
		sInstance = this;
		Show();
	}

	public static void SetAvailable(bool pFlag) {
		sAvailable = pFlag;
		if (sInstance) {
			sInstance.Show();
		}
	}

	void Show () {
		foreach (SimpleUiText text in GetComponentsInChildren<SimpleUiText>(true)) {
			text.Show(sAvailable);
		}
	}
}
