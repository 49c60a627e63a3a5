/*
 * A per-player gun crafting menu that splits the player's saved gunbucks between stat sliders.
 * Each instance registers itself in sCraftingUiCollection under m_inputIndex in Start.
 * BindCharacter later attaches the matching Character and calls Init, which spawns the element
 * prefabs, collects their sliders and lays them out in rows. Once the opening Boink is idle,
 * FixedUpdate turns stick input into selector moves and slider changes that trade value with an
 * unallocated pool, and A crafts a gun from the slider ratios. OnGUI draws text for the element
 * slots left null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UICrafting : MonoBehaviour {
	private BoinkComponent _Boinker;
	public BoinkComponent Boinker {
		get {
			if(_Boinker == null) {
				_Boinker = GetComponent<BoinkComponent>();
			}
			return _Boinker;
		}
	}
	private Character m_owner;
	public Rect m_extents;
	public List<GameObject> m_elements;
	public LocalizableText m_currency;
	public LocalizableText m_armorPiercing;
	public LocalizableText m_burst;
	public LocalizableText m_magazineSize;
	public LocalizableText m_rateOfFire;
	public LocalizableText m_accuracy;

	private List<Transform> m_spawnedElements;
	private Dictionary<int, Rect> m_elementRects;
	private float m_elementSelector;
	private List<UICraftingSlider> m_selectables;
	private float m_unallocatedGunbucksRatio;
	public float m_adjustmentScalar = 0.1f;
	public float m_deadZone = 0.25f;
	private Camera m_camera;
	private GUIStyle m_styleOverride;

	public int m_inputIndex = 1;

	public static Dictionary<int, UICrafting> sCraftingUiCollection;

	public Material m_outerMaterial;

	public Vector2 m_elementPadding = Vector2.zero;

	/// <summary>
	/// True only when the BoinkComponent is at rest with a nonzero scale and a camera and spawned
	/// elements exist, so input and labels are ignored while the menu opens or closes.
	/// </summary>
	public bool IsShowing {
		get {
			return (
				Boinker != null
				&& (transform.localScale.sqrMagnitude > 0.001f)
				&& (Boinker.state == BoinkComponent.eBoinkState.Idle)
				&& (TrackingCamera.mainCamera != null)
				&& (m_spawnedElements != null) && (m_spawnedElements.Count > 0)
			);
		}
	}

	/// <summary>
	/// m_elementSelector accumulates fractional stick input, and rounding picks the slider; for
	/// example, 1.7 selects slider 2.
	/// </summary>
	private int SelectionIndex {
		get {
			return Mathf.RoundToInt( m_elementSelector );
		}
	}

	// Use this for initialization
	public void Start() {
		if(sCraftingUiCollection == null) {
			sCraftingUiCollection = new Dictionary<int, UICrafting>();
		}
		sCraftingUiCollection[m_inputIndex] = this;
	}

	public static void BindCharacter( Character c ) {
		// Skips a null character, index 0, and any index with no registered menu; the character's
		// localPlayerIndex must equal a menu's m_inputIndex.
		if(c == null || c.localPlayerIndex == 0 || sCraftingUiCollection == null || (!sCraftingUiCollection.ContainsKey(c.localPlayerIndex))) {
			return;
		}
		sCraftingUiCollection[c.localPlayerIndex].m_owner = c;
		sCraftingUiCollection[c.localPlayerIndex].Init();
	}

	public void Init() {
		// Rebuilt on every bind, so sliders spawned by an earlier Init are destroyed here.
		if(m_spawnedElements != null) {
			foreach(Transform spawned in m_spawnedElements) {
				if(spawned != null) { Destroy(spawned.gameObject); }
			}
		}
		m_elementRects = new Dictionary<int, Rect>();
		m_camera = TrackingCamera.mainCamera.GetComponent<Camera>();
		// Copied so that the font one point smaller does not change the shared skin.
		m_styleOverride = new GUIStyle(UIGameStatus.activeBodyTextSkin);
		m_styleOverride.fontSize -= 1;

		m_unallocatedGunbucksRatio = 0.0f;
		m_selectables = new List<UICraftingSlider>();
		m_spawnedElements = new List<Transform>();
		// spawn each gun building element, ignoring null elements (these will be drawn via OnGUI())
		for(int i = 0; i < m_elements.Count; ++i) {
			if(m_elements[i] != null) {
				var result = Instantiate(m_elements[i]);
				m_spawnedElements.Add(result.transform);
				var slider = result.GetComponent<UICraftingSlider>();
				if(slider != null) {
					m_selectables.Add( slider );
				}
			} else {
				// A null placeholder keeps indices aligned with m_elements, so row i in
				// PositionElements and OnGUI refers to the same element.
				m_spawnedElements.Add(null);
			}
		}
		// set each slider to equal shares of gun points
		EqualizeSliders();
		// enable the first in the selection list
		if(m_selectables.Count > 0) {
			m_selectables[SelectionIndex].EnableHighlight( true );
		}
		PositionElements();
	}

	private void PositionElements() {
		m_elementRects.Clear();
		for(int i = 0; i < m_spawnedElements.Count; ++i) {
			Vector3 position = m_extents.center;
			// Rows are sized by m_elements.Count + 1. For example, an extents yMin of 100, a
			// height of 600 and 11 elements give 50-pixel rows, and row 2 centers at 100 + 100 +
			// 25 = 225.
			float height = m_extents.height/(m_elements.Count + 1) ;
			position.y = m_extents.yMin + i*height + height/2.0f;
			if(m_spawnedElements[i] == null) {
				// this result is a gui element; position it in screen space as an OnGUI() text field
				Rect rect = new Rect( m_extents.xMin, 0.0f, m_extents.width, height );
				rect.center = new Vector2( m_extents.center.x, position.y );
				m_elementRects.Add( i, rect );
			} else {
				// this result is a 3d UI element; convert the position to a suitable spot in the world and put it there
				position.x -= 15.0f;
				position.x *= TrackingCamera.GetGuiScale().x;
				// The y is mirrored within the extents to get bottom-up screen coordinates, then
				// nudged by a fifth of a row; both axes are multiplied by the GUI scale before
				// projecting into the world.
				position.y = m_extents.yMax - position.y + height/2.0f;
				position.y += height/5.0f;
				position.y *= TrackingCamera.GetGuiScale().y;
				m_spawnedElements[i].position = m_camera.ScreenToWorldPoint(position);
				// Parented after placement so the world position is kept; from then on the element
				// moves and scales with the menu.
				m_spawnedElements[i].parent = transform;
				m_spawnedElements[i].localScale = Vector3.one;
			}
		}
	}

	private void EqualizeSliders() {
		for(int i = 0; i < m_selectables.Count; ++i) {
			// With five sliders, each is set to 0.2 and the pool is emptied, so the whole budget
			// is allocated.
			m_selectables[i].ForceSliderValue( 1.0f / m_selectables.Count );
		}
		m_unallocatedGunbucksRatio = 0.0f;
	}

	public void RefreshSliders() {
		for(int i = 0; i < m_selectables.Count; ++i) {
			// Re-applies each slider's stored normalized value, which places the pins again at the
			// sliders' current positions; BoinkIn calls this after PositionElements.
			m_selectables[i].ForceSliderValue( m_selectables[i].GetNormalizedSliderValue() );
		}
	}

	public void FixedUpdate() {
		if(IsShowing) {
			float pAmount = Utility.GetPlayerAxis("L_XAxis", m_inputIndex);
			if(Mathf.Abs(pAmount) >= m_deadZone) {
				// Readings inside m_deadZone are dropped. Past it, the raw axis times
				// m_adjustmentScalar is applied every fixed step, so full tilt moves 0.1 per step
				// with the defaults.
				AdjustSlider(pAmount * m_adjustmentScalar);
			}

			pAmount = Utility.GetPlayerAxis("L_YAxis", m_inputIndex);
			if(Mathf.Abs(pAmount) >= m_deadZone) {
				AdjustSelector(pAmount * m_adjustmentScalar);
			}

			if(Utility.GetPlayerButtonDown("X", m_inputIndex )) {
				EqualizeSliders();
			}
			if(Utility.GetPlayerButtonDown("A", m_inputIndex )) {
				CraftGun();
			}
			if(Utility.GetPlayerButtonDown("B", m_inputIndex )) {
				m_owner.GetComponent<CharacterMovement>().SetMenuControlState(false);
				Boinker.BoinkOut();
			}
		}
	}

	private void AdjustSelector(float pAmount) {
		int startIndex = SelectionIndex;
		// The selector moves opposite to the axis sign. For example, from 2 with 0.3 per step, 1.7
		// still selects 2 and 1.4 switches to 1; the selector is then snapped to exactly 1, so the
		// next switch needs another half step.
		m_elementSelector = Mathf.Clamp( m_elementSelector - pAmount, 0, m_selectables.Count - 1 );
		int endIndex = SelectionIndex;
		if(startIndex != endIndex) {
			m_selectables[startIndex].EnableHighlight( false );
			m_selectables[endIndex].EnableHighlight( true );
			m_elementSelector = SelectionIndex;
		}
	}
	private void AdjustSlider(float pAmount) {
		// the amount we attempted to increment or decrement the slider's value was more than we had to spare
		float remainder = Mathf.Clamp01( m_unallocatedGunbucksRatio - pAmount );
		// the actual change in the gunbucks value is whatever remains
		float delta = -(remainder - m_unallocatedGunbucksRatio);

		float startValue = m_selectables[SelectionIndex].GetNormalizedSliderValue();
		m_selectables[SelectionIndex].ForceSliderValue( startValue + delta );

		// because the slider won't let us increment/decrement the value by less than its stride,
		// we have to subtract the slider's actual change from the unallocated ratio
		float endValue = m_selectables[SelectionIndex].GetNormalizedSliderValue();
		float sliderDelta = endValue - startValue;
		// The pool is charged the smaller of the requested and the actual change. For example,
		// with a 0..1 range, a slider at 0.2 asked to move by -0.3 stops at 0, so the pool gains
		// 0.2 rather than 0.3.
		if(Mathf.Abs(delta) < Mathf.Abs(sliderDelta)) {
			m_unallocatedGunbucksRatio -= delta;
		} else {
			m_unallocatedGunbucksRatio -= sliderDelta;
		}
	}

	/// <summary>
	/// Needs at least five selectables; slider order maps to armor piercing, burst, magazine size,
	/// rate of fire and accuracy, the order of the labels, with damage fixed at 1.
	/// </summary>
	public void CraftGun() {
		if(m_owner == null) { return; }

		m_owner.GetComponent<AudioSource>().PlayOneShot(m_owner.GetComponent<Gun>().reloadComplete);

		// Each stat gets its slider's ratio of this total, rounded: 1000 gunbucks at a ratio of
		// 0.2 gives 200. The unallocated share is not spent.
		float gbcount = SaveGame.sInstance.m_saveData["gunbucks"].AsFloat;

		m_owner.RequestGunCreation( 
			Mathf.RoundToInt(m_selectables[0].GetNormalizedSliderValue() * gbcount), // armor piercing
			1, // damage
			Mathf.RoundToInt(m_selectables[1].GetNormalizedSliderValue() * gbcount), // burst
			Mathf.RoundToInt(m_selectables[2].GetNormalizedSliderValue() * gbcount), // magazine size
			Mathf.RoundToInt(m_selectables[3].GetNormalizedSliderValue() * gbcount), // rate of fire
			Mathf.RoundToInt(m_selectables[4].GetNormalizedSliderValue() * gbcount), // accuracy
			false);
	}

	private void OnGUI() {
		// Applies the tracking camera's GUI scaling to the rects built by PositionElements.
		GUI.matrix = TrackingCamera.guiMatrix;
		if(IsShowing) {
			for(int i = 0; i < m_spawnedElements.Count; ++i) {
				if(m_spawnedElements[i] == null) {
					string displayText = string.Empty;
					if(i == 0) {
						// Row 0 shows the currency label and the pool's share of saved gunbucks.
						// Other null rows show a stat name chosen by index, and an index with no
						// match draws an empty label. Every null row has a rect, because
						// PositionElements adds one for each.
						displayText = string.Format("{0}:\n{1}", m_currency, Utility.GetMegaNumbersString( m_unallocatedGunbucksRatio*SaveGame.sInstance.m_saveData["gunbucks"].AsFloat ));
					} else if(i == 2) {
						displayText = (string)m_armorPiercing;
					} else if(i == 4) {
						displayText = (string)m_burst;
					} else if(i == 6) {
						displayText = (string)m_magazineSize;
					} else if(i == 8) {
						displayText = (string)m_rateOfFire;
					} else if(i == 10) {
						displayText = (string)m_accuracy;
					}
					GUI.Label( m_elementRects[i], displayText, m_styleOverride );
				}
			}
		}
	}

	public void CraftEzGun() {
		EqualizeSliders();
		CraftGun();
	}

	public void BoinkIn() {
		Boinker.BoinkIn();
		m_owner.GetComponent<CharacterMovement>().SetMenuControlState(true);
		// Layout and slider pins are refreshed on delayed timers, with the refresh 0.1 s after the
		// layout so the pins land on the sliders' new positions.
		Invoke("PositionElements", 1.0f);
		Invoke("RefreshSliders", 1.1f);
	}

	public static void SetCamo( string pCamo, int pPlayerIndex ) {
		UICrafting[] userInterfaces = FindObjectsOfType< UICrafting >();
		WearableCamo myWearable = WardrobeManager.GetWearable(pCamo) as WearableCamo;
		foreach(var userInterface in userInterfaces) {
			if(userInterface.m_inputIndex == pPlayerIndex) {
				Texture camoOverlay = null;
				if(myWearable.camoMat.HasProperty("_OtherTex")) {
					camoOverlay = myWearable.camoMat.GetTexture("_OtherTex");
				}
				Material[] materials = userInterface.GetComponent<Renderer>().materials;
				// Each call builds a fresh copy of m_outerMaterial, which keeps the camo out of
				// the shared asset and out of other players' menus.
				materials[0] = new Material( userInterface.m_outerMaterial );
				materials[0].name = userInterface.m_outerMaterial.name + "_instance";
				materials[0].SetTexture("_OtherTex", camoOverlay);
				if( myWearable.applyColor ) {
					materials[0].SetColor("_Color", myWearable.camoColor );
				} else {
					materials[0].SetColor("_Color", myWearable.camoMat.color );
				}
				userInterface.GetComponent<Renderer>().materials = materials;
			}
		}
	}

	public static void CloseAll() {
		UICrafting[] userInterfaces = FindObjectsOfType< UICrafting >();
		foreach(var userInterface in userInterfaces) {
			if(userInterface.m_owner) {
				userInterface.m_owner.GetComponent<CharacterMovement>().SetMenuControlState(false);
				// Menu control is released for every menu that has an owner, but only a menu that
				// is showing gets boinked out.
				if(userInterface.IsShowing && userInterface.Boinker != null) {
					userInterface.Boinker.BoinkOut();
				}
			}
		}
	}
}
