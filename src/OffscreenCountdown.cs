using UnityEngine;

/// <summary>
/// Shows the whole seconds left before an offscreen character is brought back.
/// </summary>
public class OffscreenCountdown : MonoBehaviour {
	TextMesh m_text;

	void Awake () {
		m_text = GetComponent<TextMesh>();
	}

	public void UpdateRemainingTime(float seconds) {
		m_text.text = Mathf.CeilToInt(seconds > 0f ? seconds : 0f).ToString();
	}
}
