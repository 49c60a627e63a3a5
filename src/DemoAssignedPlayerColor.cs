/*
 * Dresses a Character in a default camo chosen by its local player index, applied through
 * WardrobeManager once the character reports that its player was created.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoAssignedPlayerColor : MonoBehaviour
{
    public List<WearableCamo> defaultCamoMap;

    private Character owner;

    private void Start()
    {
        owner = GetComponent<Character>();

        owner.playerCreatedDelegates.Add(new Character.PlayerCreatedNotify(Assign));
    }

    public void Assign()
    {
        // defaultCamoMap needs an entry for every local player index in use.
        WardrobeManager.Wear(this.transform, defaultCamoMap[owner.localPlayerIndex].handle);
    }
}
