using UnityEngine;

/// <summary>
/// Once enabled, fades every renderer under the object out and then destroys the object.
/// </summary>
public class FadeAndDestroy : MonoBehaviour {
	public float fadeDuration = 0.5f;
	float m_fadeTime;

	void OnEnable () {
		m_fadeTime = 0f;
	}

	void Update () {
		m_fadeTime += Time.deltaTime;
		float alpha = 1f - Mathf.Clamp01(m_fadeTime / fadeDuration);
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			SpriteRenderer sprite = r as SpriteRenderer;
			Color c = sprite ? sprite.color : r.material.color;
			c.a = alpha;
			if (sprite) {
				sprite.color = c;
			} else {
				r.material.color = c;
			}
		}
		if (m_fadeTime >= fadeDuration) {
			Destroy(gameObject);
		}
	}
}
