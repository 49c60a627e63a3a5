using UnityEngine;

/**
 * This component activates or deactivates its object when it is
 * initialized (Start) and whenever helpful mode is toggled.
 */ 
public class HelpfulModeComponent : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!NetworkManager.staticManager)
        {
            return;
        }

        // Applies the current mode right away, then follows later toggles. Without a manager the
        // object stays as placed.
        OnHelpfulModeChanged();
        NetworkManager.staticManager.AddHelpfulModeToggledCallback(OnHelpfulModeChanged);
    }

    public void OnHelpfulModeChanged()
    {
        gameObject.SetActive(NetworkManager.staticManager.isInHelpfulMode);
    }
}
