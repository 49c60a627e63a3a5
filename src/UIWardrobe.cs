using UnityEngine;

/// <summary>
/// Per-player clothing menu driven by that player's own input; the socket list chooses a slot and
/// the item list below it chooses what to wear there.
/// </summary>
public class UIWardrobe : MonoBehaviour {
	
	/// <summary>
	/// The character who owns this menu.
	/// </summary>
	private Character owner;
	
	private bool isActive;
	
	/// <summary>
	/// The selector used to choose which "slot" on the player to apply clothing to.
	/// </summary>
	private UIElementRangedSelector socketSelector;
	private Rect socketSelectorExtents;
	
	/// <summary>
	/// The selector used to choose which clothing item to apply to the chosen slot.
	/// </summary>
	private UIElementRangedSelector wearablesSelector;
	private Rect wearablesSelectorExtents;
	
	/// <summary>
	/// The array of possible sockets, based on WearableSocket.eClothingSocket.
	/// </summary>
	private System.Array socketArray;
	
	/// <summary>
	/// Prefab containing the AdjustableBoxBorder component.
	/// </summary>
	public GameObject UIBoxPrefab;
	
	/// <summary>
	/// THe currently-active AdjustableBoxBorder component for the socket selector
	/// </summary>
	private AdjustableBoxBorder socketBox;
	
	/// <summary>
	/// THe currently-active AdjustableBoxBorder component for the wearables selector
	/// </summary>
	private AdjustableBoxBorder wearableBox;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		owner = GetComponent<Character>();
		// Only these five sockets are offered, in this order; the socket selector's currentValue
		// indexes this array, so reordering it changes which slot each menu row applies to.
		socketArray = new WearableSocket.eClothingSocket[]{WearableSocket.eClothingSocket.head, WearableSocket.eClothingSocket.eyes, WearableSocket.eClothingSocket.torso, WearableSocket.eClothingSocket.belt, WearableSocket.eClothingSocket.camo};
		SetupSelectors();
	}
	
	/// <summary>
	/// Gets the chosen socket.
	/// </summary>
	/// <value>The chosen socket.</value>
	private WearableSocket.eClothingSocket chosenSocket {
		get {
			// Assumes socketSelector.currentValue stays within 0..socketArray.Length-1; an index
			// outside that range throws from GetValue.
			return (WearableSocket.eClothingSocket)socketArray.GetValue(socketSelector.currentValue);
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		// Input is ignored entirely while the menu is closed, so the character keeps normal
		// control.
		if(!isActive) {
			return;
		}
		int beforeSelection;
		if(socketSelector.isActive) {
			beforeSelection = socketSelector.currentValue;
			// The stick axis is divided by 8 to slow scrolling, so a full deflection moves an
			// eighth of what it would unscaled each frame.
			socketSelector.Scroll(owner.GetPlayerAxis("L_YAxis") / 8.0f);
			// The item list depends on the chosen socket, so it is rebuilt only when the socket
			// row actually changes.
			if(beforeSelection != socketSelector.currentValue) {
				SetupSelectors();
			}
		} else if(wearablesSelector.isActive) {
			wearablesSelector.Scroll(owner.GetPlayerAxis("L_YAxis") / 8.0f);
		}
		if(owner.GetPlayerButtonDown("A")) {
			ConfirmSelection();
		}
		if(owner.GetPlayerButtonDown("B")) {
			// B backs out one level: from the item list to the socket list, or closes the menu
			// when already at the socket list.
			if(socketSelector.isActive) {
				toggle();
			} else {
				socketSelector.isActive = true;
				wearablesSelector.isActive = false;
				// Rebuilding recreates the item selector, so its position resets to the top for
				// the current socket.
				SetupSelectors();
			}
		}
	}
	
	/// <summary>
	/// Sets up the selectors according to the currently-chosen sockets.
	/// </summary>
	private void SetupSelectors() {
		// The socket selector is built once and kept, so its current row survives rebuilds; the
		// item selector is replaced every call.
		if(socketSelector == null) {
			socketSelector = new UIElementRangedSelector(socketSelectorExtents, "Sockets", socketArray);
			socketSelector.isActive = true;
		}
		// An empty list comes back if the WardrobeManager has not started yet.
		wearablesSelector = new UIElementRangedSelector(wearableBox ? wearableBox.GetTextBounds() : wearablesSelectorExtents, "Items", WardrobeManager.GetWearableHandles(chosenSocket));
		// Boxes are created lazily and only when a prefab is assigned; without one the selectors
		// fall back to plain rects.
		if(!socketBox && UIBoxPrefab) {
			GameObject socketBoxPrefab = (GameObject)Instantiate(UIBoxPrefab);
			socketBox = socketBoxPrefab.GetComponent<AdjustableBoxBorder>();
		}
		if(!wearableBox && UIBoxPrefab) {
			GameObject wearableBoxPrefab = (GameObject)Instantiate(UIBoxPrefab);
			wearableBox = wearableBoxPrefab.GetComponent<AdjustableBoxBorder>();
		}
	}
	
	/// <summary>
	/// Opens or closes the UI.
	/// </summary>
	public void toggle() {
		// Menu control state is toggled on the owner before isActive flips, keeping the two in
		// step; toggling twice restores both.
		owner.ToggleMenuControlState();
		isActive = !isActive;
		if(socketBox) {
			socketBox.SetEnabled(isActive);
		}
		if(wearableBox) {
			wearableBox.SetEnabled(isActive);
		}
		if(isActive) {
			UpdateUIBoxColors();
		}
		// Closing the menu saves the character, so every change made while open is persisted once
		// per session.
		if(!isActive) {
			owner.SaveCharacter();
		}
	}
	
	/// <summary>
	/// Updates the color of socketBox and wearableBox to that of the player's current camo.
	/// </summary>
	private void UpdateUIBoxColors() {
		if(socketBox && wearableBox) {
			var currentCamo = owner.m_currentCamo;
			socketBox.ApplyCamo(currentCamo);
			wearableBox.ApplyCamo(currentCamo);
		}
	}
	
	/// <summary>
	/// Confirms an apparel selection by either advancing to the next menu or applying the item and ending the session.
	/// </summary>
	private void ConfirmSelection() {
		if(socketSelector.isActive) {
			socketSelector.isActive = false;
			wearablesSelector.isActive = true;
		} else {
			WardrobeManager.Wear(transform, wearablesSelector.GetTextForSelection());
			UpdateUIBoxColors();
		}
	}
	
	/// <summary>
	/// Raises the GUI event.
	/// </summary>
	public void OnGUI() {
		if(!isActive) {
			return;
		}
		socketSelector.Draw();
		wearablesSelector.Draw();
	}
	
	/// <summary>
	/// Updates the rectangle bounds based on the new UIGameStatus.hudSpace.
	/// </summary>
	public void UpdateExtents() {
		// The HUD width is split into fifths and each local player gets one; player index starts
		// at 1. E.g. width 1000, player 2: column 200 wide at x=200.
		int perSideWidth = (int)(UIGameStatus.hudSpace.width) / 5;
		int localXOffset = (owner.localPlayerIndex - 1) * perSideWidth;
		int thirdHeight = (int)UIGameStatus.hudSpace.height / 3;
		// Socket list takes the top third of the HUD height; the item list takes the remaining two
		// thirds below it.
		socketSelectorExtents = new Rect(localXOffset, 0, perSideWidth, thirdHeight);
		if(socketBox) {
			socketBox.TransformToWorld(socketSelectorExtents);
			socketSelector.SetExtents(socketBox.GetTextBounds());
			// While closed, the boxes are snapped out immediately so a resize does not show them.
			if(!isActive) {
				socketBox.GetComponent<BoinkComponent>().BoinkOut(true);
			}
		} else {
			socketSelector.SetExtents(socketSelectorExtents);
		}
		wearablesSelectorExtents = new Rect(localXOffset, thirdHeight, perSideWidth, thirdHeight * 2);
		if(wearableBox) {
			wearableBox.TransformToWorld(wearablesSelectorExtents);
			wearablesSelector.SetExtents(wearableBox.GetTextBounds());
			if(!isActive) {
				wearableBox.GetComponent<BoinkComponent>().BoinkOut(true);
			}
		} else {
			wearablesSelector.SetExtents(wearablesSelectorExtents);
		}
	}
}
