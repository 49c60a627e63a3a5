using UnityEngine;

public class FrobLootPreference : Frobject {
    public override void DoFrobbedAction(GameObject frobbedBy)
    {
        // Only the owning client toggles its loot flag screen, as with the wardrobe.
        UILootPreference thePreference = frobbedBy.GetComponent<UILootPreference>();
        if (thePreference.GetComponent<NetworkView>().isMine)
        {
            thePreference.Toggle();
        }
    }
}
