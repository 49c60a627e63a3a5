/*
 * Draws a text-terminal quest picker inside a UiElementContainer: first a list of major missions,
 * then the objectives of the chosen mission. Selection positions are stored as floats per mode and
 * rounded to indices. Confirm and Deny move between the two lists through a Transition coroutine
 * that blanks the text over time. Confirm returning true means an objective was picked and
 * GetQuestSelection returns it, while Deny returning true means backing out from the mission list.
 * Each draw resizes the font so that m_width columns fit the container's width.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The UiElementContainer represents the space we have.
/// The font is scaled so that m_width of the font's widest character span the width of the container,
/// and the quest list is drawn as a text terminal inside it.
/// </summary>
public class UiQuestSelectorScreen : MonoBehaviour, IUiElementContent {
	private const int kMaxFontTestSize = 100;
	private const char kCornerChar = '+';
	private const char kHorizontalChar = '-';
	private const char kVerticalChar = '|';
	private const string kFictionalComputerName = "Dispatcher v0.1a";
	
	public int m_width = 88;
	public int m_height = 25;
	
	public int m_outFontSize;
	
	private int m_column;
	private int m_row;
	
	// Layer 0 queries
	private enum eSelectionMode {
		Disabled = -1, Major, Transitioning,
		Minor,
	}
	private eSelectionMode m_selectionMode = eSelectionMode.Disabled;
	/// <summary>
	/// Floats allow fractional scrolling: starting at 0, steps of 0.3 give 0.3 (index 0) and then
	/// 0.6 (index 1), which redraws the text.
	/// </summary>
	private Dictionary<eSelectionMode, float> m_selections = new Dictionary<eSelectionMode, float>
	{
		{ eSelectionMode.Disabled, 0.0f },
		{ eSelectionMode.Major, 0.0f },
		{ eSelectionMode.Minor, 0.0f },
		{ eSelectionMode.Transitioning, 0.0f },
	};
	
	// Cached
	private UiElementContainer m_container;
	public string m_textSkinName;
	private GUIStyle m_textSkin;
	private List<Quest> m_quests;
	
	// Misc
	public float m_transitionDuration = 0.5f;
	public char m_widestCharInFont = 'W';
	
	private string m_bodyText = string.Empty;

	public UiElementContainer SafeContainer
	{
		get
		{
			if (m_container == null) {
				m_container = GetComponent<UiElementContainer>();
			}
			return m_container;
		}
	}

	public GUIStyle SafeTextSkin
	{
		get
		{
			if (m_textSkin == null) {
				m_textSkin = new GUIStyle(UIGameStatus.staticReference.defaultSkin.GetStyle(m_textSkinName));
			}
			return m_textSkin;
		}
	}
	
	public List<Quest> SafeQuests
	{
		get
		{
			// An empty list is fetched again on each access until the selector returns some
			// quests.
			if (m_quests == null || m_quests.Count == 0) {
				m_quests = new List<Quest>(UIQuestSelector.staticReference.GetMajorQuests());
			}
			return m_quests;
		}
	}
	
	public void ScrollSelectorBy(float pScrollAmount) {
		int previousSelection = Mathf.RoundToInt(m_selections[m_selectionMode]);
		
		// The selection stays within the list it picks from: the missions, or the objectives of the
		// chosen mission.
		int count = m_selectionMode == eSelectionMode.Minor ? SafeQuests[Mathf.RoundToInt(m_selections[eSelectionMode.Major])].minorQuests.Count : SafeQuests.Count;
		// Clamped to the last valid index, and to 0 when the list is empty.
		m_selections[m_selectionMode] = Mathf.Clamp(m_selections[m_selectionMode] + pScrollAmount, 0.0f, System.Math.Max(0, count - 1));
		
		if (previousSelection != Mathf.RoundToInt(m_selections[m_selectionMode])) {
			ReevaluateBodyText();
		}
	}
	
	public void Init() {
		m_selectionMode = eSelectionMode.Major;
		ReevaluateBodyText();
	}
	
	public void Uninit() {
		m_selectionMode = eSelectionMode.Disabled;
	}
	
	private void ReevaluateBodyText() {
		m_column = 0;
		m_row = 0;
		
		
		// The framed header is always m_width wide. For example, with 88 columns and the
		// 16-character name, the line is "| " plus the name, 69 spaces and "|". A negative space
		// count makes the string constructor throw, so m_width must be at least 19.
		string contentLine = string.Format("{0} {1}{2}{0}", kVerticalChar, kFictionalComputerName, new string(' ',m_width-kFictionalComputerName.Length-3));
		m_bodyText = string.Format("{0}{1}{0}\n{2}\n{0}{1}{0}\n",
			kCornerChar,
			new string(kHorizontalChar,m_width-2),
			contentLine
		);
		
		// HACK hard coded within a char range.
		switch (m_selectionMode) {
			case eSelectionMode.Major:
			
			int index = Mathf.RoundToInt(m_selections[eSelectionMode.Major]);
			if (index<SafeQuests.Count) {
				m_bodyText += "[Missions]\n";
				for (int i = 0; i < SafeQuests.Count; i++) {
					string title = SafeQuests[i].unlocalizedQuestName;
					
					bool highlighted = index == i;
					
					m_bodyText += string.Format("{0}{1} (x/{2}){3}\n",
					 	highlighted ? "--> " : "    ",
						title,
						SafeQuests[i].minorQuests.Count,
						highlighted ? " <--" : string.Empty);
				}
				
				// The comments section shows the flavor text of the highlighted mission.
				m_bodyText += "\n\n\n//////////////\n// COMMENTS //\n//////////////\n" + SafeQuests[index].unlocalizedFlavorText;
			}
			
			
			break;
			
			// While transitioning, only the header is shown.
			case eSelectionMode.Transitioning:
			break;
			
			case eSelectionMode.Minor:
			Quest major = SafeQuests[Mathf.RoundToInt(m_selections[eSelectionMode.Major])];
			m_bodyText += string.Format("[Mission: {0}]\n\n[Objectives]\n", major.unlocalizedQuestName);
			for (int i = 0; i < major.minorQuests.Count; i++) {
				string title = major.minorQuests[i].unlocalizedQuestName;
				
				bool highlighted = Mathf.RoundToInt(m_selections[m_selectionMode]) == i;
				
				m_bodyText += string.Format("{0}{1}{2}\n",
					highlighted ? "--> " : "    ",
					title,
					highlighted ? " <--" : string.Empty);
			}
			
			m_bodyText += "\n\n\n//////////////\n// COMMENTS //\n//////////////\n" + major.minorQuests[Mathf.RoundToInt(m_selections[m_selectionMode])].unlocalizedFlavorText;
			
			break;
		}
	}

	/// <summary>
	/// Sets the Transitioning mode, in which Confirm and Deny do nothing. Each frame it blanks the
	/// text's characters in proportion to the elapsed time, keeping newlines so the layout holds.
	/// For example, with 400 characters and 0.5 s, at 0.25 s the first 200 are blank. Then it
	/// switches to the target mode and rebuilds the text.
	/// </summary>
	private IEnumerator Transition(eSelectionMode pResultingMode) {
		m_selectionMode = eSelectionMode.Transitioning;
		float elapsed = 0.0f;
		int baseline = 0;
		
		char[] bodyTextArray = m_bodyText.ToCharArray();
		
		do {
			elapsed += Time.deltaTime;
			float transitionRatio = elapsed/m_transitionDuration;
			
			int clearCharTarget = Mathf.RoundToInt(m_bodyText.Length*transitionRatio);
			for (int i = baseline; i < clearCharTarget && i < bodyTextArray.Length; i++) {
				if (bodyTextArray[i] != '\n') {
					bodyTextArray[i] = ' ';
				}
				
				m_bodyText = new string(bodyTextArray);
				
				baseline = i;
			}
			
			yield return new WaitForEndOfFrame();
		} while (elapsed < m_transitionDuration);
		
		m_selectionMode = pResultingMode;
		
		ReevaluateBodyText();
	}
	
	public bool Confirm() {
		switch (m_selectionMode) {
			case eSelectionMode.Major:
				// Each visit to the objectives list starts at the first entry. The mission
				// selection is kept for going back.
				m_selections[eSelectionMode.Minor] = 0.0f;
				StartCoroutine(Transition(eSelectionMode.Minor));
				break;
			
			case eSelectionMode.Minor:
				return true;
		}
		return false;
	}

	public bool Deny() {
		switch (m_selectionMode) {
			case eSelectionMode.Major:
				return true;
			
			case eSelectionMode.Minor:
				StartCoroutine(Transition(eSelectionMode.Major));
				break;
		}
		return false;
	}
	
	public Quest GetQuestSelection() {
		int majorIndex = Mathf.RoundToInt(m_selections[eSelectionMode.Major]);
		int minorIndex = Mathf.RoundToInt(m_selections[eSelectionMode.Minor]);
		
		return SafeQuests[majorIndex].minorQuests[minorIndex];
	}
	
	/// <summary>
	/// Grows the font from size 1 until the widest character is wider than one column, then steps
	/// back one size. For example, 880 px across 88 columns gives 10 px per column. If no size
	/// below 100 is too wide, the font stays at 100 and m_outFontSize is left unchanged.
	/// </summary>
	private void MatchFontSizeToWidth(Rect pBounds) {
		SafeTextSkin.padding = new RectOffset( 0, 0, 0, 0 );
		SafeTextSkin.margin = new RectOffset( 0, 0, 0, 0 );
		
		int perCharPixels = (int)(pBounds.width/m_width);
		SafeTextSkin.fontSize = 1;
		while (SafeTextSkin.fontSize < kMaxFontTestSize) {
			Vector2 widestCharSize = SafeTextSkin.CalcSize(new GUIContent(m_widestCharInFont.ToString()));
			if (widestCharSize.x > perCharPixels) {
				SafeTextSkin.fontSize--;
				m_outFontSize = SafeTextSkin.fontSize;
				return;
			}
			SafeTextSkin.fontSize++;
		}
	}
	
	public void DrawGuiContent(Rect pBounds) {
		if (m_selectionMode == eSelectionMode.Disabled) {
			return;
		}
		
		MatchFontSizeToWidth(pBounds);
		
		Rect outputBounds = new Rect(pBounds);
		// The text block is m_width widest characters wide and centered on the container. It keeps
		// the container's height.
		outputBounds.width = m_width*SafeTextSkin.CalcSize(new GUIContent(m_widestCharInFont.ToString())).x;
		outputBounds.center = pBounds.center;
		
		WriteString(m_bodyText, outputBounds);
	}
	
	private void WriteString(string s, Rect pBounds) {
		
		GUILayout.BeginArea(pBounds) ;
		GUILayout.Label(s, SafeTextSkin);
		GUILayout.EndArea();
	}
}
