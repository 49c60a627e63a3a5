using UnityEngine;

/// <summary>
/// OnGUI slider of a number between a minimum and a maximum, drawn as a bar with a caret at the
/// value and a stop at the effective cap, the highest value scrolling may reach.
/// </summary>
public class UIElementSlider {
	// Set by UIGameStatus.Init.
	public static Texture defaultCaretTexture;
	public static Texture defaultSliderTexture;
	public static Texture defaultSliderStopTexture;

	public bool isActive;
	public float scrollScalar = 1.0f;
	public string titlePostfix = string.Empty;

	// Nothing places the sliders (UIVending.UpdateSelectorExtents is empty), so they draw here.
	private Rect m_extents;
	private string m_title;
	private float m_min;
	private float m_max;
	private float m_effectiveCap;
	private float m_value;

	public UIElementSlider(string pTitle, float pMin, float pMax) {
		m_title = pTitle;
		m_min = pMin;
		m_max = pMax;
		m_effectiveCap = pMax;
		m_value = pMin;
	}

	public float currentValue {
		get { return m_value; }
	}

	/// <summary>
	/// Moves by pDelta times scrollScalar, kept between the minimum and the lower of the maximum and
	/// the effective cap. No motion leaves the value as it is.
	/// </summary>
	public void Scroll(float pDelta) {
		if (pDelta == 0f) {
			return;
		}
		float top = Mathf.Min(m_max, m_effectiveCap);
		m_value = Mathf.Min(System.Math.Max(m_value + pDelta * scrollScalar, m_min), top);
	}

	/// <summary>
	/// Sets the value as given, outside the range too.
	/// </summary>
	public void forceCurrentValue(float pValue) {
		m_value = pValue;
	}

	public void SetMax(float pMax) {
		m_max = pMax;
	}

	public void SetEffectiveCap(float pCap) {
		m_effectiveCap = pCap;
	}

	public void Draw() {
		Rect titleRect = new Rect(m_extents.x, m_extents.y, m_extents.width, m_extents.height / 2);
		Rect barRect = new Rect(m_extents.x, m_extents.y + m_extents.height / 2, m_extents.width, m_extents.height / 2);
		GUI.Label(titleRect, m_title + titlePostfix, isActive ? UIGameStatus.activeHeadingSkin : UIGameStatus.inactiveHeadingSkin);

		if (defaultSliderTexture) {
			GUI.DrawTexture(barRect, defaultSliderTexture);
		}
		if (defaultSliderStopTexture && m_effectiveCap < m_max) {
			GUI.DrawTexture(MarkerRect(barRect, m_effectiveCap), defaultSliderStopTexture);
		}
		if (isActive && defaultCaretTexture) {
			GUI.DrawTexture(MarkerRect(barRect, m_value), defaultCaretTexture);
		}
		GUI.Label(barRect, ((int)m_value).ToString(), isActive ? UIGameStatus.activeBodyTextSkin : UIGameStatus.inactiveBodyTextSkin);
	}

	// A square marker on the bar, centred where pValue falls between the minimum and the maximum.
	private Rect MarkerRect(Rect pBar, float pValue) {
		float normalized = m_max > m_min ? Mathf.Clamp01((pValue - m_min) / (m_max - m_min)) : 0f;
		return new Rect(pBar.x + pBar.width * normalized - pBar.height / 2, pBar.y, pBar.height, pBar.height);
	}
}
