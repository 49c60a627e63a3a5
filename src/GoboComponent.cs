/*
 * Drives a spinning mask sprite whose material colour swings between fadedOutColor and
 * fadedInColor over cycleDuration seconds. StartGobo picks the mask and starting point for a mode;
 * the two scene fades stop after a single sweep, while loading and title keep cycling until a
 * queued stop is honoured at the next faded-out end. The component also registers itself as a
 * static coroutine host so FadeTo can fade any renderer.
 */
using UnityEngine;
using System.Collections;

public class GoboComponent : MonoBehaviour
{
    public enum eType
    {
        loading,
        title,
        fadeOut,
        sceneFadeIn,
        sceneFadeOut,
    }


    bool isActive = false;

    bool stopRequestQueued = false;

    public float cycleDuration;
    float cycleTimer;

    public float spinSpeed;

    public bool autoStart; //Debug option

    //DI option
    public Sprite loadingMask;
    public Sprite titleMask;
    public Sprite fadeMask;

    eType state;

    public Color fadedOutColor;
    public Color fadedInColor;
    Color fullyTransparent;

    //Used to flip the lerping back and forth
    //Lerp signs: -1 for towards dark color, 1 for towards light color
    float lerpSign = 1.0f; 

    //Allows script to be called statically for SceneEffects
    public static GoboComponent staticReference;
	// Use this for initialization
	public void Start () {
        // FadeTo runs its coroutine on this instance, so it needs Start to have run first; the
        // last instance to start is the one used.
        staticReference = this;
        fullyTransparent = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        if (autoStart)
        {
            StartGobo(eType.loading);
        }
	}

	// Update is called once per frame
	public void Update () {
        if (isActive)
        {
            transform.Rotate(new Vector3(0.0f, 0.0f, spinSpeed * Time.deltaTime));
            // The timer moves forward or back by lerpSign; with cycleDuration 2, a timer of 2.1 is
            // clamped to 2 and the direction reverses.
            cycleTimer += Time.deltaTime * lerpSign;
            if (cycleTimer > cycleDuration)
            {
                cycleTimer = cycleDuration;
                lerpSign *= -1.0f;
                if (state == eType.sceneFadeIn)
                {
                    // A scene fade-in stops here with the colour at fadedInColor, because the lerp
                    // below still runs with the timer at cycleDuration.
                    isActive = !isActive;
                }
            }
            else if (cycleTimer < 0.0f)
            {
                cycleTimer = 0.0f;
                lerpSign *= -1.0f;
                if (state == eType.sceneFadeOut) //Fade to black!
                {
                    isActive = !isActive; //Finished fading out
                }
                if (stopRequestQueued)
                {
                    GetComponent<Renderer>().material.color = fullyTransparent;
                    // Once a stop is queued, the colour stays where it was while the timer runs
                    // down; reaching zero makes it fully transparent and stops the cycle.
                    isActive = !isActive;
                }
            }
            if(!stopRequestQueued)
            {
                GetComponent<Renderer>().material.color = Color.Lerp(fadedOutColor, fadedInColor, cycleTimer / cycleDuration);
            }
        }
    }

    public void SetOpaque()
    {
        this.GetComponent<SpriteRenderer>().sprite = fadeMask;
        this.GetComponent<Renderer>().material.color = fadedOutColor;
    }

    public void StartGobo(eType type)
    {
        state = type;
        if (type == eType.sceneFadeIn) //Fade into black
        {
            GetComponent<Renderer>().material.color = fadedOutColor;
            cycleTimer = 0.0f;
            lerpSign = 1.0f;
            this.GetComponent<SpriteRenderer>().sprite = fadeMask;
            isActive = true;
            stopRequestQueued = false;
        }
        else if (type == eType.sceneFadeOut) //Fade away from black
        {
            GetComponent<Renderer>().material.color = fadedInColor;
            // Starting at the top of the range with a negative sign makes this mode sweep from
            // fadedInColor down to fadedOutColor and end there.
            cycleTimer = cycleDuration;
            lerpSign = -1.0f;
            this.GetComponent<SpriteRenderer>().sprite = fadeMask;
            isActive = true;
            stopRequestQueued = false;
        }
        else if (type == eType.loading)
        {
            GetComponent<Renderer>().material.color = fadedOutColor;
            SpriteRenderer spriteR = GetComponent<SpriteRenderer>();
            if (spriteR)
            {
                spriteR.sprite = loadingMask;
            }
            cycleTimer = 0.0f;
            isActive = true;
            stopRequestQueued = false;
        }
        else if (type == eType.title)
        {
            this.GetComponent<SpriteRenderer>().sprite = titleMask;
            cycleTimer = 0.0f;
            isActive = true;
            stopRequestQueued = false;
        }
    }

    public void StopGoboOnNextCycle()
    {
        stopRequestQueued = true;
    }

    //Script Statically available! Clients can call GoboComponent.FadeTo(...)
    public static void FadeTo(Renderer r, Color newColor, float duration, float delay=0)
    {
        staticReference.StartCoroutine(FadeStep(r, newColor, duration, delay));
    }
    
    static IEnumerator FadeStep(Renderer r, Color newColor, float duration, float delay)
    {
        //Start delay
        yield return new WaitForSeconds(delay);

        float elapsedTime = 0.0f;
        // The fade starts from the renderer's colour after the delay, not at call time.
        Color oldColor = r.material.color;

        //Fade wants to stop before reaching EXACT target color, hence !=
        while (r.material.color != newColor)
        {
            elapsedTime += Time.fixedDeltaTime;
            // Color.Lerp clamps its factor to 1, so once elapsedTime reaches duration the colour
            // equals newColor and the loop ends; a 1 s fade with a 0.02 s fixed step takes about
            // 50 steps.
            r.material.color = Color.Lerp(oldColor, newColor, elapsedTime / duration);
            yield return new WaitForFixedUpdate();
        }
    }
}
