/*
 * Plays music as an intro, a looping body and an outro. Play starts the intro and schedules
 * BeginLoop 1.5 s before it ends, and Update counts the delay down and runs the pending action at
 * zero. RequestOutro turns into OutroImmediately, delayed until the next cue point in the loop,
 * which then stops the loop and plays the outro. Cue points come from numbers in loopCueAsset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class CuedLoopAudio : MonoBehaviour {
	static float kMusicVolume = 0.6f;

	enum eAction {
		Nothing,
		BeginLoop,
		OutroWhenConvenient,
		OutroImmediately
	};

	struct nextActionStruct {
		public eAction action;
		public float delay;
	}
	nextActionStruct nextAction;

	public AudioClip intro;
	public AudioClip loop;
	public AudioClip outro;
	
	AudioSource audioSource;

	public string loopCueFile;
	public TextAsset loopCueAsset;
	List<int> cuePoints;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
		cuePoints = new List<int>();
		if (!String.IsNullOrEmpty(loopCueFile)) {
			Debug.LogError(String.Format("Platform error - {0} is attempting to read a text file, please change this to a TextAsset!",name));
		}
		
		ParseCueFile();
	}

	void ParseCueFile() {
		if (loopCueAsset == null) {
			return;
		}
		
		// Splits on whitespace and skips tokens that are not numbers. Values are rounded to whole
		// seconds, so 12.6 becomes 13.
		string[] strings = loopCueAsset.text.Split();
		foreach (string s in strings) {
			float newValue = 0f;
			if (float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out newValue)) {
				cuePoints.Add(Mathf.RoundToInt(newValue));
			}
		}
	}

	public void Play() {
		audioSource.loop = false;
		audioSource.PlayOneShot(intro,kMusicVolume);
		nextAction.action = eAction.BeginLoop;
		nextAction.delay = intro.length - 1.5f;
	}

	void Update() {
		if (nextAction.delay > 0) {
			nextAction.delay -= Time.deltaTime;
		}
		// With nothing pending, the delay stays 0 and PerformNextAction runs each frame without
		// doing anything.
		if (nextAction.delay <= 0) {
			PerformNextAction();
		}
	}

	public void RequestOutro() {
		nextAction.action = eAction.OutroWhenConvenient;
		nextAction.delay = 0;
	}

	void PerformNextAction() {
		// if there is a pending action that is ready, we'll immediately clear the nextAction;  if got to this action from another one, still have the action benefit from the action dictating the time until the next
		if (nextAction.action == eAction.BeginLoop) {
			ClearNextAction();
			audioSource.loop = true;
			audioSource.clip = loop;
			audioSource.Play();
		} else if (nextAction.action == eAction.OutroWhenConvenient) {
			nextAction.action = eAction.OutroImmediately;
			nextAction.delay = TimeToNextCue();
		} else if (nextAction.action == eAction.OutroImmediately) {
			ClearNextAction();
			audioSource.Stop();
			audioSource.PlayOneShot(outro,kMusicVolume);
		}
	}

	void ClearNextAction() {
		nextAction.action = eAction.Nothing;
		nextAction.delay = 0;
	}

	/// <summary>
	/// Assumes the cues are in ascending order and returns the time to the first cue after the play
	/// position. Cues 8 and 16 at 10.2 s give 5.8. With no later cue it returns 0, and the outro
	/// plays on the next frame.
	/// </summary>
	float TimeToNextCue() {
		foreach (int cue in cuePoints) {
			if (cue > audioSource.time) {
				return (cue - audioSource.time);
			}
		}
		return 0.0f;
	}
}
