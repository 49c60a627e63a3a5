/*
 * Fades the renderer's color through colorList in order, wrapping at the end, with each pair given
 * an equal share of fullCycleDuration.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColorCycler : MonoBehaviour {

	public float fullCycleDuration;

	float nextColorDuration;
	float currentCycleTime;
	public List<Color> colorList;

	int currentColorIndex;

	void Start () {
		// With 4 colors and 2 s, each fade lasts 0.5 s.
		nextColorDuration = fullCycleDuration/colorList.Count;
	}

	void Update () {
		currentCycleTime += Time.deltaTime;
		if (currentCycleTime > nextColorDuration) {
			// Resets to zero instead of carrying the overshoot into the next fade.
			currentCycleTime = 0;
			currentColorIndex = NextColorIndex();
		}
		
		Single lerpCompletion = currentCycleTime/nextColorDuration;
		
		GetComponent<Renderer>().material.color = Color.Lerp(colorList[currentColorIndex],colorList[NextColorIndex()],lerpCompletion);
	}

	int NextColorIndex() {
		int newIndex = currentColorIndex+1;
		if (newIndex > colorList.Count-1) {
			newIndex = 0;
		}
		return newIndex;
	}
}
