/*
 * Plays a short screen pop by driving the intensity of the VignetteAndChromaticAberration effect
 * on this object from an animation curve. PlayPopEffect sets a countdown to the curve's length,
 * and Update evaluates the curve until the countdown drops below zero.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TravelEffects : MonoBehaviour {

    public static GameObject m_popper;
    public  AnimationCurve  m_popCurve;
    public float m_popMagnitude = -1000f;

    private     VignetteAndChromaticAberration  m_effectsHandler = null;
    private     float                           popDuration;
    private     float                           popTime;

    public VignetteAndChromaticAberration EffectsHandler
    {
        get {
            if(m_effectsHandler == null)
            {
                m_effectsHandler = GetComponent<VignetteAndChromaticAberration>();
            }
            return m_effectsHandler;
        }
    }

    void Start()
    {
        // The curve must have at least one key, and the time of its last key is the length of the
        // pop.
        popDuration = m_popCurve.keys[m_popCurve.length-1].time;
    }

    void Update () {

        if(popTime >= 0f)
        {
            UpdatePop(Time.deltaTime);
        }
	}

    void UpdatePop(float pTime)
    {
        popTime -= pTime;
        // The curve is read forward by the time since the pop began; the default -1000 magnitude
        // makes the intensity negative.
        EffectsHandler.intensity = m_popCurve.Evaluate(popDuration - popTime) * m_popMagnitude;
    }

    public void PlayPopEffect()
    {
        popTime = popDuration;
    }
}
