using UnityEngine;
using System.Collections;

public class WarpInComponent : MonoBehaviour {
	
	public bool isComplete {
		get {
			return warpTimer >= warpDuration;
		}
	}
	
	public enum eWarpType {
		warpIn,
		warpOut,
	}
	
	public float warpDuration;
	
	private float warpTimer;
	
	private Color warpedOutColor;
	private Color warpedInColor;
	
	private BoinkComponent parentBoink;
	
	void Start () {
		warpedOutColor = new Color(0,0,0,0);
		// Starts fully transparent until a warp runs.
		GetComponent<Renderer>().material.color = warpedOutColor;
		warpedInColor = new Color(1,1,1,1);
		if(transform.parent) {
			parentBoink = transform.parent.GetComponent<BoinkComponent>();
		}
	}
	
	void Update () {
	}
	
	public IEnumerator BeginWarp(eWarpType type = eWarpType.warpIn) {
		bool boinkProcessed = false;
		warpTimer = 0;
		while(!isComplete) {
			// warpIn fades 0 to 1; warpOut runs the ratio backwards from 1 to 0.
			float ratio = warpTimer / warpDuration;
			if(type == eWarpType.warpOut) {
				ratio = 1f - ratio;
			}
			//Update material's render color
			GetComponent<Renderer>().material.color = Color.Lerp(warpedOutColor, warpedInColor, ratio);
			//wait for next frame
			yield return new WaitForEndOfFrame();
			warpTimer += Time.deltaTime;
			//Update parent boink
			if(parentBoink && !boinkProcessed) {
				if(type == eWarpType.warpIn) {
					parentBoink.BoinkIn();
					boinkProcessed = true;
				}
				// Boink-out is fired once, when the remaining time fits inside its transition so
				// both end together.
				if(type == eWarpType.warpOut && warpDuration - warpTimer <= parentBoink.transitionDuration) {
					parentBoink.BoinkOut();
					boinkProcessed = true;
				}
			}
		}
		// Always ends transparent, even after a warp-in.
		GetComponent<Renderer>().material.color = warpedOutColor;
		yield break;
	}
	
	/// <summary>
	/// Sets the warped in color to an rgb value emitted from unity3d. Alpha is still disregarded, and will always be maintained based on the current state of the warp.
	/// </summary>
	/// <param name="rgbValues">Rgb values.</param>
	public void SetWarpedInRGB(Color rgbValues) {
		float oldAlpha = warpedInColor.a;
		warpedInColor = rgbValues;
		warpedInColor.a = oldAlpha;
	}
	
}
