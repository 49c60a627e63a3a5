/*
 * Frobbing a wardrobe toggles the frobber's UIWardrobe, but only on the machine that owns its
 * NetworkView.
 */
using UnityEngine;

public class FrobWardrobe : Frobject {
    public override void DoFrobbedAction(GameObject frobbedBy)
    {
        UIWardrobe theWardrobe = frobbedBy.GetComponent<UIWardrobe>();
        if (theWardrobe.GetComponent<NetworkView>().isMine)
        {
            theWardrobe.toggle();
        }
    }
}
