/*
 * Animates a menu button through four states. highlighted() and unhighlighted() snap the scale and
 * start a timed transition. Update runs the routine for the current state, which lerps colour,
 * scale and spin over transitionDuration and then settles into the steady state. clicked records
 * the player and calls the handler named in onClickFunctionName via Invoke; HostButtonPressed and
 * JoinButtonPressed forward that player to UIGameStatus.
 */
using UnityEngine;

public class EnhancedUIButton : MonoBehaviour {
	public enum eState{
		unhighlighted,
		highlighting,
		highlighted,
		unhighlighting
	};

	public string onClickFunctionName;
	public EnhancedUIScene.eButtonChoice position;
	public Color highlightedColor;
	public Color unhighlightedColor;

	public float highlightedScale;
	public float unhighlightedScale;
	public float highlightedRotationSpeed;
	public float unhighlightedRotationSpeed;
	float rotationSpeed;

	public float transitionDuration;
	float transitionTimer;
	public eState state;
	int inputtingPlayer;
	SpriteRenderer sr;

	// Use this for initialization
	void Start() {
		sr = GetComponent<SpriteRenderer>();
	}		
	
	// Update is called once per frame
	void Update () {
		// When the renderer is disabled (EnhancedUIScene.setHidden does this), the timer and state
		// freeze.
		if (!sr.enabled)
			return;

		transitionTimer += Time.deltaTime;
		// Clamping lets progress reach exactly 1 so the transition can settle. With a zero
		// duration, 0/0 is NaN, the comparison fails and progress becomes 1 at once.
		if (transitionTimer > transitionDuration)
		{
			transitionTimer = transitionDuration;
		}

		if (state == eState.unhighlighted)
		{
			UnhighlightedUpdate();
		}
		else if (state == eState.highlighted)
		{
			HighlightedUpdate();
		}
		else if (state == eState.highlighting)
		{
			HighlightingUpdate();
		}
		else if (state == eState.unhighlighting)
		{
			UnhighlightingUpdate();
		}
	}

	public void highlighted()
	{
		transitionTimer = 0f;
		transform.localScale = new Vector3(1,1,1)*highlightedScale;
		state = eState.highlighting;
	}

	public void unhighlighted()
	{
		transitionTimer = 0f;
		transform.localScale = new Vector3(1,1,1)*unhighlightedScale;
		state = eState.unhighlighting;
	}

	public void clicked(int buttonClicker)
	{
		inputtingPlayer = buttonClicker;
		// Invoke looks up the named method on this script, so the name must match a method defined
		// here.
		Invoke(onClickFunctionName, 0f);
	}

	void UnhighlightedUpdate()
	{
		GetComponent<Renderer>().material.color = unhighlightedColor;
		transform.Rotate(new Vector3 (0, 0, Time.deltaTime * unhighlightedRotationSpeed) );
	}

	void HighlightingUpdate()
	{
		float progress = transitionTimer / transitionDuration;
		progress = (progress < 1.0f) ? progress : 1.0f;

		// Lerping from the current colour each frame makes the approach speed up as progress
		// grows; at progress 1 the colour equals the target exactly.
		GetComponent<Renderer>().material.color = Color.Lerp(GetComponent<Renderer>().material.color, highlightedColor, progress);
		transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1,1,1)*highlightedScale, progress);

		rotationSpeed = Mathf.Lerp(rotationSpeed, highlightedRotationSpeed, progress);
		transform.Rotate(new Vector3 (0, 0, Time.deltaTime * rotationSpeed) );

		if(progress==1f)
		{
			state = eState.highlighted;
			transitionTimer = 0f;
		}
	}

	void HighlightedUpdate()
	{
		GetComponent<Renderer>().material.color = highlightedColor;
		transform.Rotate(new Vector3 (0, 0, Time.deltaTime * highlightedRotationSpeed) );
	}

	void UnhighlightingUpdate()
	{
		float progress = transitionTimer / transitionDuration;
		progress = (progress < 1.0f) ? progress : 1.0f;

		GetComponent<Renderer>().material.color = Color.Lerp(GetComponent<Renderer>().material.color, unhighlightedColor, progress);
		rotationSpeed = Mathf.Lerp(rotationSpeed, unhighlightedRotationSpeed, progress);
		transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1,1,1)*unhighlightedScale, progress);
		transform.Rotate(new Vector3 (0, 0, Time.deltaTime * rotationSpeed) );

		if(progress==1f)
		{
			state = eState.unhighlighted;
			transitionTimer = 0f;
		}
	}

	// Button Click functions
	void HostButtonPressed()
	{
			NetworkManager.ToggleLoadingIndicator(true);
			// The coroutine runs on this button, so it stops if the button's object is deactivated
			// or destroyed.
			StartCoroutine(UIGameStatus.staticReference.HostButtonWasPressed(inputtingPlayer));
	}

	void JoinButtonPressed()
	{
	
			UIGameStatus.staticReference.JoinButtonWasPressed(inputtingPlayer);
	}
}
