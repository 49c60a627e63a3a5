/*
 * Gives each local character a menu for choosing one loot type as its flag, placed in the row of
 * that player's HUD panel. Toggle opens or closes the menu and switches the character's menu
 * control state. While open, the stick scrolls the list and A confirms the choice, which closes
 * the menu and saves the character.
 */
using UnityEngine;

public class UILootPreference : MonoBehaviour {

    bool isActive;
    Character owner;
    UIElementRangedSelector typeSelector;
    void Start() {
        int selectorWidth = (Screen.width / (1 + System.Enum.GetValues(typeof(Loot.eLootTypes)).Length));
        // Half of a fifth of the screen height, used until UpdateExtents takes the owning panel's
        // real height.
        int selectorHeight = Screen.height / 5 / 2;
        owner = GetComponent<Character>();
        
        Rect typeSelectorExtents = new Rect(selectorWidth, (owner.localPlayerIndex - 1) * selectorHeight, selectorWidth * 2, selectorHeight);
        typeSelector = new UIElementRangedSelector(typeSelectorExtents, "Flag", System.Enum.GetNames(typeof(Loot.eLootTypes)));
        typeSelector.isActive = true;
        UpdateExtents();
    }
    void Update() {
        if (!isActive) {
            return;
        }
        
        if (owner.GetPlayerButtonDown("A")) {
            ConfirmSelection();
        }
    }
    void FixedUpdate() {
        if (!isActive) {
            return;
        }
        // The stick value is divided by 8 to slow scrolling, since FixedUpdate can run several
        // times a frame.
        typeSelector.Scroll(owner.GetPlayerAxis("L_YAxis") / 8f);
    }
    void ConfirmSelection() {
        // currentValue is the index into the loot type names the selector was built from.
        owner.SetFlag(typeSelector.currentValue);
        Toggle();
    }
    void OnGUI() {
        if (!isActive) {
            return;
        }

        typeSelector.Draw();
    }
    public void Toggle() {
        // Builds the flag color table on first use.
        if (LootPinataComponent.lootColorTable == null) {
            LootPinataComponent.SetFlagColors();
        }
        owner.ToggleMenuControlState();
        isActive = !isActive;

        if (isActive)  {
            UpdateExtents();
        } else {
            owner.SaveCharacter();
        }
    }

    public void UpdateExtents() {
        int selectorWidth = (Screen.width / (1 + System.Enum.GetValues(typeof(Loot.eLootTypes)).Length));
        PlayerPanel owningPanel = UIGameStatus.staticReference.getPlayerPanelByPlayerIndex(owner.localPlayerIndex);

        // Needs a UIGameStatus panel already showing this player; otherwise owningPanel is null
        // and this line throws.
        int selectorHeight = (int) owningPanel.extents.height;

        Rect typeSelectorExtents = new Rect(selectorWidth, (owner.localPlayerIndex - 1) * selectorHeight, selectorWidth * 2, selectorHeight);
        typeSelector.SetExtents(typeSelectorExtents);
    }

}
