using UnityEngine;
using System.Collections;

/// <summary>
/// OnGUI selector of one item from a list, or of a whole number between a minimum and a maximum.
/// Scrolling accumulates fractional steps, so small stick motions add up to a change of selection.
/// Draws with UIGameStatus's styles and textures, highlighted while isActive.
/// </summary>
public class UIElementRangedSelector {
	public bool isActive;
	public bool omitsMaxValue;
	public bool usesMegaNumbers;
	public string valuePrefix = string.Empty;
	public string postFix = string.Empty;

	private Rect m_extents;
	private string m_title;
	private IList m_items; // null for a number selector
	private string[] m_textAlias;
	private bool m_isNumeric;
	private int m_min;
	private int m_max;
	private float m_position;

	public UIElementRangedSelector(Rect pExtents, string pTitle, IList pItems) {
		m_extents = pExtents;
		m_title = pTitle;
		m_items = pItems;
		m_max = ItemCount() - 1;
	}

	public UIElementRangedSelector(Rect pExtents, string pTitle, int pMin, int pMax) {
		m_extents = pExtents;
		m_title = pTitle;
		m_isNumeric = true;
		m_min = pMin;
		m_max = pMax;
		m_position = pMin;
	}

	/// <summary>
	/// The chosen index into the list, or the chosen number.
	/// </summary>
	public int currentValue {
		get { return Mathf.Clamp(Mathf.RoundToInt(m_position), m_min, Top()); }
	}

	/// <summary>
	/// Changing the maximum pulls the current value back into range.
	/// </summary>
	public int maximumValue {
		get { return m_max; }
		set { m_max = value; ClampPosition(); }
	}

	/// <summary>
	/// Positive deltas move toward the first item (or the minimum), as with the other menus' stick
	/// handling.
	/// </summary>
	public void Scroll(float pDelta) {
		m_position -= pDelta;
		ClampPosition();
	}

	/// <summary>
	/// Sets the value directly, clamped into the range (a uint above it shows as the maximum).
	/// </summary>
	public void forceCurrentValue(long pValue) {
		m_position = Mathf.Clamp(pValue, m_min, Top());
	}

	public void SetExtents(Rect pExtents) {
		m_extents = pExtents;
	}

	/// <summary>
	/// Shows the hosts' game names instead of the items; the selection indexes pHosts.
	/// </summary>
	public void SetTextAlias(HostData[] pHosts) {
		m_textAlias = new string[pHosts == null ? 0 : pHosts.Length];
		for (int i = 0; i < m_textAlias.Length; i++) {
			m_textAlias[i] = pHosts[i].gameName;
		}
		m_max = ItemCount() - 1;
		ClampPosition();
	}

	public bool isListEmpty() {
		return !m_isNumeric && ItemCount() == 0;
	}

	/// <summary>
	/// The current item's text (a Unity object's name), or the current number; empty for an empty list.
	/// </summary>
	public string GetTextForSelection() {
		if (m_isNumeric) {
			return usesMegaNumbers ? Utility.GetMegaNumbersString(currentValue) : currentValue.ToString();
		}
		if (isListEmpty()) {
			return string.Empty;
		}
		if (m_textAlias != null) {
			return m_textAlias[currentValue];
		}
		object item = m_items[currentValue];
		Object unityObject = item as Object;
		return unityObject != null ? unityObject.name : item.ToString();
	}

	public void Draw() {
		UIGameStatus status = UIGameStatus.staticReference;
		Texture background = status == null ? null : (isActive ? status.SelectedElementTexture : status.UnselectedElementTexture);
		if (background) {
			GUI.DrawTexture(m_extents, background);
		}

		// Title on the upper half, the value on the lower half with the caret before it.
		Rect titleRect = new Rect(m_extents.x, m_extents.y, m_extents.width, m_extents.height / 2);
		Rect valueRect = new Rect(m_extents.x, m_extents.y + m_extents.height / 2, m_extents.width, m_extents.height / 2);
		GUI.Label(titleRect, m_title, isActive ? UIGameStatus.activeHeadingSkin : UIGameStatus.inactiveHeadingSkin);

		if (isActive && status != null && status.CaretTexture) {
			GUI.DrawTexture(new Rect(valueRect.x, valueRect.y, valueRect.height, valueRect.height), status.CaretTexture);
		}
		valueRect.xMin += valueRect.height;

		string valueText = GetTextForSelection();
		if (m_isNumeric && !omitsMaxValue) {
			valueText += " / " + (usesMegaNumbers ? Utility.GetMegaNumbersString(m_max) : m_max.ToString());
		}
		GUI.Label(valueRect, valuePrefix + valueText + postFix, isActive ? UIGameStatus.activeBodyTextSkin : UIGameStatus.inactiveBodyTextSkin);
	}

	private int ItemCount() {
		if (m_textAlias != null) {
			return m_textAlias.Length;
		}
		return m_items == null ? 0 : m_items.Count;
	}

	// The highest value; an empty list still has the single position 0.
	private int Top() {
		return m_max > m_min ? m_max : m_min;
	}

	private void ClampPosition() {
		m_position = Mathf.Clamp(m_position, m_min, Top());
	}
}
