using UnityEngine;

public class FrobVendor : Frobject {
    public override void DoFrobbedAction(GameObject frobbedBy)
    {
        // Only the owning client toggles its vending screen, as with the wardrobe.
        UIVending theVendor = frobbedBy.GetComponent<UIVending>();
        if (theVendor.GetComponent<NetworkView>().isMine)
        {
            theVendor.toggle();
        }
    }
}
