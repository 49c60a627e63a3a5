/*
 * Flashes an object and every renderer beneath it red and back when it is damaged.
 * IncrementFlashCount, an RPC, arms the flash by resetting the timer and setting flashCount to 2.
 * Update then advances a timer each frame and lerps the hierarchy from baseColor to red and back,
 * with each leg lasting flashDuration. Each finished return to base color decrements flashCount,
 * so one call gives two full pulses. At zero, the state resets and the owning Character, if
 * present, reapplies its camo.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Damage flash.
/// </summary>
public class DamageFlash : MonoBehaviour
{
    public enum eDamageFlashState
    {
        FadeToRed = 0,
        FadeToBaseColor,
    };

    /// <summary>
    /// Seconds per leg, so a full red-and-back pulse takes 0.1 s at this value.
    /// </summary>
    private float flashDuration = 0.05f;
    private Color baseColor = Color.white;

    private eDamageFlashState flashState = eDamageFlashState.FadeToRed;
    /// <summary>
    /// Red pulses still to play; zero means idle and Update does nothing.
    /// </summary>
    private int flashCount = 0;
    private float flashTimer = 0f;

    /// <summary>
    /// Objects whose renderers keep their color; in RecursiveFadeTo their whole subtree is skipped
    /// too. Contains is called on it directly, so it must be assigned.
    /// </summary>
    public List<GameObject> recursiveFadeExceptions;

    private Character ownerAsCharacter;

    private void Start()
    {
        ownerAsCharacter = GetComponent<Character>();
    }

    private void Update()
    {
        if (flashCount > 0)
        {
            flashTimer += Time.deltaTime;
            // Caps the timer at flashDuration so lerp lands on exactly 1 and the equality checks
            // below fire; e.g. 0.04 + 0.02 = 0.06 is clamped to 0.05, and 0.05 / 0.05 gives 1.
            flashTimer = Mathf.Clamp(flashTimer, flashTimer, flashDuration);
            float lerp = flashTimer / flashDuration;

            // Fade from original color to red.
            if (flashState == eDamageFlashState.FadeToRed)
            {
                RecursiveFadeTo(transform, Color.Lerp(baseColor, Color.red, lerp));

                // If it's fully red, start back to original.
                if (lerp == 1)
                {
                    flashState = eDamageFlashState.FadeToBaseColor;
                }
            }

            // Fade from red to orginal color.
            else if (flashState == eDamageFlashState.FadeToBaseColor)
            {
                RecursiveFadeTo(transform, Color.Lerp(Color.red, baseColor, lerp));

                if (lerp == 1)
                {
                    // Only a finished fade back to base color counts as one completed pulse.
                    flashCount--;
                    flashState = eDamageFlashState.FadeToRed;
                }
            }

            // Lerp done, reset.
            if (lerp == 1)
            {
                // Each leg starts its own lerp from zero.
                flashTimer = 0f;
            }

            // Flash done. Reset state.
            if (flashCount == 0)
            {
                flashTimer = 0f;
                flashState = eDamageFlashState.FadeToRed;

                // Runs after the final base color has been written, so the camo is applied over
                // it.
                if (ownerAsCharacter)
                    ownerAsCharacter.ReapplyCamo_Hack();
            }
        }
    }

    public void FadeTo(Color c)
    {
        if (recursiveFadeExceptions.Contains(gameObject))
            return;

        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().material.color = c;
        }

        foreach (Transform child in this.transform)
        {
            if (child.GetComponent<Renderer>() && !recursiveFadeExceptions.Contains(child.gameObject))
                child.GetComponent<Renderer>().material.color  = c;
        }
    }

    /// <summary>
    /// Depth-first walk; hitting an excepted object stops recursion for its whole subtree.
    /// </summary>
    public void RecursiveFadeTo(Transform t, Color c)
    {
        if (recursiveFadeExceptions.Contains(t.gameObject))
            return;

        if (t.GetComponent<Renderer>())
        {
            t.GetComponent<Renderer>().material.color = c;
        }

        foreach (Transform child in t.transform)
        {
            RecursiveFadeTo(child, c);
        }
    }

    /// <summary>
    /// This method indicates that the object that owns this component has
    /// been damaged. It will launch a damage flash event.
    /// </summary>
    [RPC]
    public void IncrementFlashCount(bool requestedByServer = false)
    {
        if (ownerAsCharacter)
        {
            // Base color is captured at hit time, so the flash returns to the character's current
            // color.
            baseColor = ownerAsCharacter.baseColor;
        }

        // A hit during an active flash restarts the current leg without reversing direction; only
        // an idle component is forced to start fading to red.
        flashTimer = 0f;

        if (flashCount == 0)
            flashState = eDamageFlashState.FadeToRed;

        // Assigned, not added, so repeated hits never queue more than two pulses.
        flashCount = 2;
    }
}
