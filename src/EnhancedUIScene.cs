/*
 * Runs a two-choice menu. Start collects the child buttons keyed by their position and highlights
 * the left one. Update averages the left-stick X of up to five players to move the highlight. The
 * first player pressing A clicks the active button and passes their 1-based number. A hidden scene
 * ignores input.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnhancedUIScene : MonoBehaviour {
	public enum eButtonChoice
	{
		left,
		right,
	};

	const int MAX_NUMBER_PLAYERS = 5;

	public eButtonChoice activeChoice;
	public Dictionary<eButtonChoice, EnhancedUIButton> buttons;
	private bool _isHidden;
	public bool isHidden{get{return this._isHidden;}}
	public float deadZone = 0.01f;

	// Use this for initialization
	void Start () {
		buttons = new Dictionary<eButtonChoice, EnhancedUIButton>();

		foreach(Transform child in transform)
		{
			EnhancedUIButton buttonScript = (EnhancedUIButton)child.GetComponentInChildren(typeof(EnhancedUIButton));
			if (buttonScript)
			{
				// With duplicate positions the first button found is kept and later ones are
				// skipped with a warning.
				if (buttons.ContainsKey(buttonScript.position))
				{
					Debug.LogWarning("WARNING: UI " + name + " is attempting to add two buttons at the same position, " + buttonScript.position);
					continue;
				}

				buttons.Add(buttonScript.position, buttonScript);
			}
		}

		if (buttons.ContainsKey(eButtonChoice.left))
		{
			buttons[eButtonChoice.left].highlighted();
		}
	}

	// Update is called once per frame
	void Update () {
		if (_isHidden)
			return;
		
		// Both a left and a right button must exist, or the dictionary lookups throw.
		if(getAggregateAxis("L_XAxis") < -deadZone && activeChoice != eButtonChoice.left)
		{
			activeChoice = eButtonChoice.left;
			buttons[eButtonChoice.left].highlighted();
			buttons[eButtonChoice.right].unhighlighted();
		}
		else if (getAggregateAxis("L_XAxis") > deadZone && activeChoice != eButtonChoice.right)
		{
			activeChoice = eButtonChoice.right;
			buttons[eButtonChoice.left].unhighlighted();
			buttons[eButtonChoice.right].highlighted();
		}

		int buttonDown =  getAggregateButtonDown("A");
		if(buttonDown > 0)
		{
			buttons[activeChoice].clicked(buttonDown);
		}
	}

	float getAggregateAxis(string axisName)
	{
		float val = 0f;
		int playerCount = 0;
		// Example: player 1 at -0.8 and player 2 at 0.4, the others idle, average to (-0.8+0.4)/2
		// = -0.2, which selects left.
		for(int i=1; i<=MAX_NUMBER_PLAYERS; i++)
		{
			float tmpVal = Input.GetAxis(axisName + "_" + i);
			if(Mathf.Abs(tmpVal) > deadZone)
			{
				val += tmpVal;
				playerCount++;
			}
		}

		if(playerCount == 0)
			return 0;

		return val/playerCount;
	}

	int getAggregateButtonDown(string buttonName)
	{
		// Player numbers run 1 to 5, so 0 can mean no press; the lowest-numbered player wins if
		// several press in the same frame.
		for(int i=1; i<=MAX_NUMBER_PLAYERS; i++)
		{
			if(Input.GetButtonDown(buttonName + "_" + i))
			{
				return i;
			}
		}

		return 0;
	}

	public void setHidden(bool flag)
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr)
			sr.enabled = !flag;
		SpriteRenderer [] childSrs = GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer childSr in childSrs)
		{
			childSr.enabled = !flag;
		}

		this._isHidden = flag;
	}
}
