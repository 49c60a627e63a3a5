/*
 * Fades the alpha of each SpriteRenderer found under this object at Awake, between its starting
 * alpha and zero. FadeOut and FadeIn stop any running coroutine and start one that steps once per
 * physics step, lerps every stored renderer, then snaps it to the end alpha. Only a finished
 * fade-out calls m_fadeCompleteCallback, and it clears the callback so it fires once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColorFadeChildren : MonoBehaviour
{
    public System.Action m_fadeCompleteCallback;
    /// <summary>
    /// m_alphaFrom is the alpha captured at Awake; Awake always builds m_alphaTo as 0.
    /// </summary>
    class FadeData {
        public float m_alphaFrom;
        public float m_alphaTo;

        public FadeData(float pFrom, float pTo) {
            m_alphaFrom = pFrom;
            m_alphaTo = pTo;
        }
    }

    Dictionary<SpriteRenderer, FadeData> m_originalAlphas = new Dictionary<SpriteRenderer, FadeData>();

    public void Awake() {
        m_originalAlphas.Clear();

        // The set of renderers is fixed here, so renderers added under this object later are not
        // faded.
        foreach (var allChildren in GetComponentsInChildren<SpriteRenderer>()) {
            m_originalAlphas.Add(allChildren, new FadeData(allChildren.color.a, 0f));
        }
    }

    // A new fade stops the one still running, so the two don't both write the alpha.
    public void FadeOut(float pDuration) {
        StopAllCoroutines();
        StartCoroutine(DoFadeOut(pDuration));
    }

    public void FadeIn(float pDuration) {
        StopAllCoroutines();
        StartCoroutine(DoFadeIn(pDuration));
    }

    protected IEnumerator DoFadeOut(float pDuration) {
        float timeElapsed = 0f;
        
        // Time advances by fixedDeltaTime after each wait: with 0.02 s steps and a 0.05 duration,
        // the lerp runs at t = 0, 0.4 and 0.8, and the loop below sets the final value. A duration
        // of 0 or less skips straight to it.
        while (timeElapsed < pDuration) {
            foreach (var item in m_originalAlphas) {
                // Only alpha changes; each renderer keeps its current RGB.
                item.Key.color = new Color(
                    item.Key.color.r, 
                    item.Key.color.g, 
                    item.Key.color.b, 
                    Mathf.Lerp(item.Value.m_alphaFrom, item.Value.m_alphaTo, timeElapsed / pDuration));
            }

            yield return new WaitForFixedUpdate();
            timeElapsed += Time.fixedDeltaTime;
        }

        foreach (var item in m_originalAlphas) {
            item.Key.color = new Color(
                item.Key.color.r,
                item.Key.color.g,
                item.Key.color.b,
                item.Value.m_alphaTo);
        }

        // declaring a fade complete with a callback allows us to not have to check the fade
        // mode in the Update. It also allows asynchronous behaviors to occur.
        // we're also clearing this callback here by assigning it to null.
        if (null != m_fadeCompleteCallback) {
            m_fadeCompleteCallback();
            m_fadeCompleteCallback = null;
        }
    }

    /// <summary>
    /// Runs the same ramp in reverse, from 0 back to the captured alpha, and never calls
    /// m_fadeCompleteCallback.
    /// </summary>
    protected IEnumerator DoFadeIn(float pDuration) {
        float timeElapsed = 0f;

        while (timeElapsed < pDuration) {
            foreach (var item in m_originalAlphas) {
                item.Key.color = new Color(
                    item.Key.color.r,
                    item.Key.color.g,
                    item.Key.color.b,
                    Mathf.Lerp(item.Value.m_alphaTo, item.Value.m_alphaFrom, timeElapsed / pDuration));
            }

            yield return new WaitForFixedUpdate();
            timeElapsed += Time.fixedDeltaTime;
        }

        foreach (var item in m_originalAlphas) {
            item.Key.color = new Color(
                item.Key.color.r,
                item.Key.color.g,
                item.Key.color.b,
                item.Value.m_alphaFrom);
        }
    }

}
