/*
 * A block that breaks only when pinged with its matching trigger type, or with Any. A non-matching
 * ping instead briefly swaps its cover sprite for a hint sprite. A coroutine steps a small state
 * machine once per fixed update: it fades the hint in, holds it for m_hintDuration, then fades
 * back. Destruction stops that coroutine and runs a separate one that disables the collider and
 * fades both sprites out before hiding the block.
 */
using UnityEngine;
using System.Collections;

public class SelectivelyDestructibleBlock : MonoBehaviour {
	public SpriteRenderer 		m_hint;
	public float				m_hintDuration		= 3f;
	public float				m_hintTransitionDuration = 0.25f;
    public eTriggerType         m_triggerType       = eTriggerType.None;

	private SpriteRenderer		m_sprite;
	private eState				m_state;
	private float				m_transitionRatio;
	private Coroutine			m_transition;

    /// <summary>
    /// Any is the default ping type and matches every block, whatever its m_triggerType.
    /// </summary>
    public enum eTriggerType {
        Any = -1,
        None = 0,
        Ice,
        Fire,
        Electricity,
        Poison
    }

    private enum eState {
        CoverIdle,
        TransitioningToHint,
        HintIdle,
        TransitioningToCover,
        Destroying,
        Destroyed
    }

    public void Start()
    {
        m_sprite = GetComponent<SpriteRenderer>();
    }

    public void Pinged(eTriggerType pType = eTriggerType.Any)
    {
		if(pType == eTriggerType.Any || m_triggerType == pType)
		{
			DestroyBlock();
		}
        else if(m_hint)
        {
            // Restarts the hint fade-in even if it was fading out, reusing the running coroutine
            // rather than starting a second one; one that is ending after the fade back to cover
            // is stopped and started again.
            if(m_state == eState.CoverIdle || m_state == eState.TransitioningToCover)
            {
                if(m_state == eState.CoverIdle && m_transition != null)
                {
                    StopCoroutine(m_transition);
                    m_transition = null;
                }
                m_state = eState.TransitioningToHint;
                if(m_transition == null)
                {
                    m_transition = StartCoroutine(ProcessHint());
                }
            }
            else if(m_state == eState.HintIdle)
            {
                // Pinging while the hint is already showing restarts its display time.
                m_transitionRatio = 0f;
            }
        }
    }

    void DestroyBlock()
    {
        // Destroying is set before the hint coroutine is stopped. BeginDestroy runs as its own
        // coroutine and is not kept in m_transition.
        m_state = eState.Destroying;
        if(m_transition != null)
        {
            StopCoroutine(m_transition);
            m_transition = null;
        }

        StartCoroutine(BeginDestroy());
    }

    public IEnumerator BeginDestroy()
    {
        m_transitionRatio = 0f;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        Collider2D collider = GetComponent<Collider2D>();
        if(collider)
        {
            // The collider is switched off at once, before any fading, so the block stops
            // colliding immediately.
            collider.enabled = false;
        }
        Vector3 originalScale = transform.localScale;

        yield return wait;

        while(m_state == eState.Destroying)
        {
            // With the default 0.25 second transition and a 0.02 second fixed step, the ratio
            // grows by 0.08 per step. It passes 1 on the thirteenth step, when the state becomes
            // Destroyed and the loop ends.
            m_transitionRatio += Time.fixedDeltaTime / m_hintTransitionDuration;
            if(m_transitionRatio > 1f)
            {
                m_transitionRatio = 1f;
                m_state = eState.Destroyed;
            }

            Color c = m_sprite.material.color;
            c.a = 1f - m_transitionRatio;
            m_sprite.material.color = c;
            if(m_hint != null)
            {
                m_hint.material.color = c;
            }

            yield return wait;
        }

        if(m_hint != null)
        {
            m_hint.material.color = Color.clear;
        }
        // Only the sprite renderer is disabled at the end; the GameObject itself remains.
        m_sprite.enabled = false;
    }

    public IEnumerator ProcessHint()
    {
        bool keepGoing = true;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        do
        {
            // Reaching CoverIdle ends the loop after one more yield. The coroutine then clears
            // m_transition so that Pinged can start a new one.
            if(m_state == eState.CoverIdle)
            {
                keepGoing = false;
            }
            else if(m_state == eState.TransitioningToHint)
            {
                m_transitionRatio += Time.fixedDeltaTime / m_hintTransitionDuration;
                float ratio = m_transitionRatio > 1f ? m_transitionRatio : 1f;
                SetHintOpacity(ratio);
                if(m_transitionRatio > 1f)
                {
                    m_transitionRatio = 0f;
                    m_state = eState.HintIdle;
                }
            }
            else if(m_state == eState.HintIdle)
            {
                // While the hint is held, the ratio counts time toward m_hintDuration. It is then
                // set to 1 so the fade back starts from fully shown.
                m_transitionRatio += Time.fixedDeltaTime / m_hintDuration;
                if(m_transitionRatio > 1f)
                {
                    m_transitionRatio = 1f;
                    m_state = eState.TransitioningToCover;
                }
            }
            else if(m_state == eState.TransitioningToCover)
            {
                // Fading out runs the ratio back down to 0 at the same rate as fading in.
                m_transitionRatio -= Time.fixedDeltaTime / m_hintTransitionDuration;
                float ratio = m_transitionRatio > 0f ? m_transitionRatio : 0f;
                SetHintOpacity(ratio);
                if(m_transitionRatio <= 0f)
                {
                    m_transitionRatio = 0f;
                    m_state = eState.CoverIdle;
                }
            }
            
            yield return wait;
        }while(keepGoing);

        yield return 0;
        m_transition = null;
    }

    void SetHintOpacity(float pRatio)
    {
        // Cover alpha is set to 1 minus m_transitionRatio and hint alpha to m_transitionRatio
        // itself, so the two sprites cross-fade.
        Color c = m_sprite.material.color;
        c.a = 1f - m_transitionRatio;
        m_sprite.material.color = c;

        c = m_hint.material.color;
        c.a = m_transitionRatio;
        m_hint.material.color = c;
    }
}
