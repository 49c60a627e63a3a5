/*
 * Flips NetworkManager's story-mode flag when Back is pressed while no players are registered. It
 * then updates the two indicators, showing the one for the chosen mode and hiding the other.
 */
using UnityEngine;

public class GameModeSelector : MonoBehaviour
{
    public SpriteRenderer m_storyModeIndicator;
    public SpriteRenderer m_exploreModeIndicator;

    void Update()
    {
        // we can allow the mode to be toggled by any player.
        if( (Utility.IsAnyonePressing("Back", true) > 0) &&
            (NetworkManager.staticManager.m_registeredPlayers.Count == 0))
            {
                ToggleMode();
            }
    }

    void ToggleMode()
    {
        // The flag is flipped first, so both indicator blocks below read the new mode.
        NetworkManager.staticManager.m_isStoryMode = !NetworkManager.staticManager.m_isStoryMode;

        if (m_storyModeIndicator) {
            // The story indicator's renderer is enabled and boinked in when story mode is now on,
            // otherwise disabled and boinked out; the explore block below mirrors this.
            Utility.NullGuard<BoinkComponent>(m_storyModeIndicator, b => {
                m_storyModeIndicator.enabled = NetworkManager.staticManager.m_isStoryMode;
                if (NetworkManager.staticManager.m_isStoryMode) {
                    b.BoinkIn();
                }
                else {
                    b.BoinkOut();
                }
            });
        }

        if (m_exploreModeIndicator) {
            Utility.NullGuard<BoinkComponent>(m_exploreModeIndicator, b => {
                m_exploreModeIndicator.enabled = !NetworkManager.staticManager.m_isStoryMode;
                if (!NetworkManager.staticManager.m_isStoryMode) {
                    b.BoinkIn();
                }
                else {
                    b.BoinkOut();
                }
            });
        }
    }
}
