/*
 * Pops a notice sprite up from zero scale to its authored scale over rampUpDuration and shrinks it
 * back on request. Notify and SuppressNotify are coroutines sharing rampUpTimer and two flags: a
 * suppression request stops a running grow, and a new Notify halts a running shrink and keeps the
 * sprite visible.
 */
using UnityEngine;
using System.Collections;

public class InGameNotification : MonoBehaviour
{
    public float rampUpDuration;
    private float rampUpTimer = 0;
    private bool notifyInProgress = false;
    private bool suppressionWasRequested = false;

    private SpriteRenderer sr;
    private Vector3 desiredScale;

    // the sprite representing "Reload Needed" text
    public Sprite reloadNeededSprite;

    // the sprite representing "Reload In Progress" text
    public Sprite reloadInProgressSprite;

	// Use this for initialization
	void Start () {
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
        // The authored scale is kept as the target while the live scale starts at zero.
        desiredScale = transform.localScale;

        transform.localScale = Vector3.zero;
	}

    /// <summary>
    /// Mirrors both the target and the current scale, so a notice mid-animation keeps the same
    /// facing.
    /// </summary>
    public void Flip() {
        desiredScale.x *= -1;
        Vector3 updateScale = transform.localScale;
        updateScale.x *= -1;
        transform.localScale = updateScale;
    }

    public IEnumerator Notify(Sprite newSprite)
    {
        // our sprite might have changed, so update it.
        sr.sprite = newSprite;

        // there is already a Notify coroutine in progress,
        // so we don't need to do anything
        if (notifyInProgress)
        {
            yield break;
        }
        notifyInProgress = true;
        sr.enabled = true;

        float ratio;
        do
        {
            rampUpTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
            // ratio can pass 1 on the last step; Vector3.Lerp clamps it, so the scale stops at
            // desiredScale.
            ratio = (rampUpTimer / rampUpDuration);
            Vector3 newScale = Vector3.Lerp(Vector3.zero, desiredScale, ratio);
            transform.localScale = newScale;
        } while (ratio < 1 && !suppressionWasRequested);

        rampUpTimer = 0;
    }

    public IEnumerator SuppressNotify()
    {
        suppressionWasRequested = true;
        notifyInProgress = false;
        // The shrink always starts from full scale, even if the grow was cut short.
        rampUpTimer = rampUpDuration;

        float ratio;
        do
        {
            rampUpTimer -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
            ratio = (rampUpTimer / rampUpDuration);
            Vector3 newScale = Vector3.Lerp(Vector3.zero, desiredScale, ratio);
            transform.localScale = newScale;
        } while (ratio > 0 && !notifyInProgress);

        if (!notifyInProgress)
        {
            sr.enabled = false;
            rampUpTimer = rampUpDuration;
        }

        suppressionWasRequested = false;
    }
}
