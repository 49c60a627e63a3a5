/*
 * Maps a value within m_range onto a pin that slides between the m_min and m_max markers.
 */
using UnityEngine;

public class UICraftingSlider : MonoBehaviour {
	public Transform m_min;
	public Transform m_max;
	public Transform m_pin;
	public Transform m_highlight;
	public Vector2 m_range;
	public float m_speedScalar = 1.0f;
	private float m_normalizedPosition;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void EnableHighlight( bool pFlag = true ) {
		if(m_highlight != null) {
			m_highlight.gameObject.SetActive( pFlag );
		}
	}

	public float ForceSliderValue(float pValue) {
		// With m_range (0, 1), an input of 1.3 clamps to 1 and puts the pin exactly at m_max with
		// its scale. The stored position is the 0..1 fraction, while the return value stays in
		// range units.
		float value = Mathf.Clamp( pValue, m_range.x, m_range.y );

		float normalized = (value - m_range.x)/(m_range.y - m_range.x);
		m_pin.position = Vector3.Lerp( m_min.position, m_max.position, normalized );
		m_pin.localScale = Vector3.Lerp( m_min.localScale, m_max.localScale, normalized );

		m_normalizedPosition = normalized;

		return value;
	}

	public float GetNormalizedSliderValue() {
		return m_normalizedPosition;
	}
}
