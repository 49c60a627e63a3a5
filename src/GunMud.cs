/*
 * Trigger zone that tells a Character when it enters or leaves; ghosts are skipped on entry only,
 * and the bogDownFactor of the last GunMud to start is shared through the static moveSpeedScalar.
 */
using UnityEngine;

public class GunMud : MonoBehaviour
{
    public static float moveSpeedScalar;
    public float bogDownFactor;

    void Start()
    {
        moveSpeedScalar = bogDownFactor;
    }

    void Update()
    {

    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        Character c = other.gameObject.GetComponentInChildren<Character>();

        if (c == null || c.isGhost)
        {
            return; //items on the aggro layermask that dont have 'character's (ie tables)
        }
        c.EnteredGunmud();
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        Character c = other.gameObject.GetComponentInChildren<Character>();

        if (c == null)
        {
            return;
        }
        c.ExitedGunmud();
    }
}
