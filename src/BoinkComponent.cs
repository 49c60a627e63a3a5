/*
 * Animates an object's scale in and out with an overshoot. BoinkIn grows the object from zero past
 * initialScale and then settles back, and BoinkOut plays the same curve backwards. Update drives
 * both from transitionTime, which runs between 0 and transitionDuration and counts down while
 * BoinkingOut. State returns to Idle at either end.
 */
using UnityEngine;

public class BoinkComponent : MonoBehaviour {
    public bool startBoinkedOut;
    public bool autoBoink;
    public float autoBoinkDelay;
    public enum eBoinkState {
        Idle,
        BonkingIn,
        BoinkingOut
    }

    public eBoinkState state { get; private set; }
    public float transitionDuration = 0.5f;

    public float boundRatio = 0.9f;
    public float boundScaleScalar = 1.25f;

    private float transitionTime;
    private Vector3 initialScale;

    public Vector3 InitialScale {
        get { return initialScale; }
    }

	// Use this for initialization
	void Start () {
        // Runs after Awake, so any transition started from Awake, or before this first frame, is
        // set back to Idle here.
        state = eBoinkState.Idle;
	}
	
    void Awake() {
        initialScale = transform.localScale;
        transitionTime = transitionDuration;
        if(startBoinkedOut) {
            BoinkOut( true );
        }

        if(autoBoink) {
            Invoke("BoinkIn", autoBoinkDelay );
        }
    }

	// Update is called once per frame
	void Update () {
        if(state == eBoinkState.Idle) {
            return;
        }

        float delta = Time.deltaTime;
        if(state == eBoinkState.BoinkingOut) {
            delta *= -1;
        }

        transitionTime += delta;

        float normalized = transitionTime/transitionDuration;

        // With a duration of 0.5 and boundRatio 0.9, the first 0.05 s grows the scale from zero to
        // 1.25 times initialScale. After that, the second lerp uses the fraction of the whole
        // duration, giving 1.225 at 0.05 s and reaching 1.0 at 0.5 s.
        if(normalized < (1.0f - boundRatio)) {
            transform.localScale = Vector3.Lerp( Vector3.zero, initialScale * boundScaleScalar, transitionTime/ (transitionDuration * (1.0f - boundRatio)));
        } else {
            transform.localScale = Vector3.Lerp( initialScale * boundScaleScalar, initialScale, transitionTime/transitionDuration );
        }

        if((state == eBoinkState.BoinkingOut && normalized <= 0.0f) ||
           (state == eBoinkState.BonkingIn && normalized >= 1.0f)) {
            state = eBoinkState.Idle;
        }
        // Clamped only after the Idle check, so the end test uses this frame's overrun value.
        transitionTime = Mathf.Clamp( transitionTime, 0.0f, transitionDuration );
	}

    public void ReBoink() {
        state = eBoinkState.BonkingIn;
        // Starts at the peak of the overshoot, so only the settle back to initialScale is
        // replayed.
        transitionTime = transitionDuration * (1.0f - boundRatio);

    }

    public void BoinkOut() {
        BoinkOut( false );
    }

    public void BoinkOut( bool immediate ) {
        // Inactive objects ignore the animated calls, so a hidden object keeps its current state.
        // An immediate one still snaps: Awake makes it before the behaviour counts as active and
        // enabled.
        if(!isActiveAndEnabled && !immediate) { return; }
        if(immediate) {
            transitionTime = 0;
            transform.localScale = Vector3.zero;
            state = eBoinkState.Idle;
        } else {
            state = eBoinkState.BoinkingOut;
        }
    }

    public void BoinkIn() {
        if(!isActiveAndEnabled) { return; }
        state = eBoinkState.BonkingIn;
    }

    public void SetInitialScale( Vector3 v ) {
        initialScale = v;
    }
}
