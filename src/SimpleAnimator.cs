/*
 * After an initial delay, runs one effect picked by m_operation: spinning about z, keeping an
 * Animation playing, fading a sprite toward a target colour, or pulsing the scale along a curve.
 * Start records the sprite's colour and the original scale, which the colour and pulse effects
 * start from.
 */
using UnityEngine;

public class SimpleAnimator : MonoBehaviour
{
    public enum eSimpleAnimOperation
    {
        Rotation,
        AutoAnim,
        ColorChange,
        ScalePulse
    }

    public eSimpleAnimOperation m_operation;
    public float m_delay;
    /// <summary>
    /// Counts down from m_delay, and Update does nothing else until it reaches zero.
    /// </summary>
    float m_delayTimer;

    public float m_rotationRate;
    public Animation m_anim;
    public Color m_targetColor;
    public float m_colorChangeDuration = 1.0f;
    float m_colorChangeTimer = 0.0f;

    public Vector3 m_pulseMagnitude = Vector3.one;
    public AnimationCurve m_pulseCurve = new AnimationCurve();
    Vector3 m_originalLocalScale;

    SpriteRenderer m_spriteRenderer;
    Color m_originalColor = Color.white;

    float m_timer = 0;

	// Use this for initialization
	void Start () {
        m_delayTimer = m_delay;

        // grab sprite and its color, if its there
        Utility.NullGuard(gameObject, (SpriteRenderer sr) => {
            m_spriteRenderer = sr;
            m_originalColor = sr.color;
        });

        m_originalLocalScale = transform.localScale;

    }
		
	
	// Update is called once per frame
	void Update () {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (m_delayTimer > 0)
        {
            m_delayTimer -= Time.deltaTime;
            return;
        }

        switch (m_operation)
        {
            case eSimpleAnimOperation.Rotation:
                transform.Rotate( 0, 0, m_rotationRate * Time.deltaTime );
                break;
            case eSimpleAnimOperation.AutoAnim:
                if (m_anim != null && !m_anim.isPlaying )
                {
                    m_anim.Play();
                }
                break;
            case eSimpleAnimOperation.ColorChange:
                if (m_spriteRenderer)
                {
                    m_colorChangeTimer += Time.deltaTime;
                    // Clamped so the colour stops exactly at the target. Example: a duration of 2
                    // at 1 s elapsed gives the halfway colour.
                    m_colorChangeTimer = Mathf.Min(m_colorChangeTimer, m_colorChangeDuration);

                    m_spriteRenderer.color = Color.Lerp(m_originalColor, m_targetColor, m_colorChangeTimer / m_colorChangeDuration);
                }
                break;
            case eSimpleAnimOperation.ScalePulse:
                // The loop length is the time of the curve's last key, so the curve needs at least
                // one key.
                float animLength = m_pulseCurve.keys[m_pulseCurve.length - 1].time;

                // Resets to 0 once past the end, so the pulse loops. The scale is the original
                // plus the magnitude times the curve value.
                if (m_timer > animLength)
                {
                    m_timer = 0;
                }
                else
                {
                    m_timer += Time.deltaTime;
                }

                transform.localScale = m_originalLocalScale + m_pulseMagnitude * m_pulseCurve.Evaluate(m_timer);

                break;
        }
	}
}
