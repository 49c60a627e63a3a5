/*
 * Launch stores a force, and the next FixedUpdate applies it once as an impulse on the
 * Rigidbody2D, then clears it.
 */
using UnityEngine;

public class Corpse : MonoBehaviour
{
    Vector2? m_launchForce;

    public void FixedUpdate() {
        if (m_launchForce != null) {
            Utility.NullGuard<Rigidbody2D>(this, r => { r.AddForce(m_launchForce.Value, ForceMode2D.Impulse); });
            m_launchForce = null;
        }
    }

    public void Launch(Vector2 pForce) {
        m_launchForce = pForce;
    }
}
