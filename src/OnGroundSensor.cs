/*
 * Tracks which non-trigger colliders overlap this sensor to decide whether the owning Character is
 * grounded. On the change from airborne to grounded it fires the registered callbacks and plays a
 * squash animation. Enter and stay events add objects, exit removes them, and ownerJumped or
 * ClearAirborneStatus empties the set. Start creates both lists, so callbacks can only be
 * registered after it has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class OnGroundSensor : MonoBehaviour 
{
	/// <summary>
	/// Invoked in registration order on every landing; entries are never removed.
	/// </summary>
	private List<LandedNotify> landingNotifies;
	
	public delegate void LandedNotify();
	
	public void RegisterLandedCallback(LandedNotify f)
	{
		landingNotifies.Add(f);
	}
	
	public List<GameObject> touchingObjects;
	
	/// <summary>
	/// Grounded means at least one distinct non-trigger GameObject is currently recorded as
	/// touching.
	/// </summary>
	public bool isOnGround
	{
		get
		{
			return (touchingObjects.Count > 0);
		}
	}
	
	private Character m_owner;
	
	private void Start()
	{
		touchingObjects = new List<GameObject>();
		landingNotifies = new List<LandedNotify>();
		// The Character is searched for under the object Utility.GetProgenitor returns for this
		// transform.
		m_owner = Utility.GetProgenitor(transform).GetComponentInChildren<Character>();
	}
	
	public void ClearAirborneStatus()
	{
		
		// Notifies listeners without the squash; a collider still overlapping is re-added by the
		// next OnTriggerStay2D, and because the set is empty this counts as a fresh landing.
		touchingObjects.Clear();
		
		ProcessLanding(false);
	}
	
	private void ProcessLanding(bool isAnimated = true)
	{
		foreach (LandedNotify thisNotify in landingNotifies)
		{
			thisNotify();
		}
		
		if (isAnimated)
		{
			StartCoroutine(JustLanded());
		}
	}
	
	private void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.isTrigger)
			return;

		bool wasOnGround = isOnGround;
		
		if (false == touchingObjects.Contains(other.gameObject))
            touchingObjects.Add(other.gameObject);
		
		if (false == wasOnGround && isOnGround)
		{
			ProcessLanding();
		}
	}
	
	/// <summary>
	/// Mirrors the enter handler so contacts cleared by ownerJumped are regained while still
	/// overlapping.
	/// </summary>
	private void OnTriggerStay2D(Collider2D other) 
	{
		if (other.isTrigger)
			return;

		bool wasOnGround = isOnGround;
		
		if (false == touchingObjects.Contains(other.gameObject))
            touchingObjects.Add(other.gameObject);
		
		if (false == wasOnGround && isOnGround)
		{
			ProcessLanding();
		}
	}
	
    private void OnTriggerExit2D(Collider2D other) 
	{
		if (other.isTrigger)
			return;
		
		if (touchingObjects.Contains(other.gameObject))
            touchingObjects.Remove(other.gameObject);
	}
	
	public void ownerJumped()
	{
		touchingObjects.Clear();
	}
	
	public IEnumerator JustLanded()
	{
		// The owner's lock stops overlapping landings from stacking squashes.
		if (m_owner.isLandingAnimLocked)
			yield break;
		
		m_owner.isLandingAnimLocked = true;
		
		Vector3 originalScale = transform.parent.transform.localScale;
		Vector3 newScale = new Vector3(originalScale.x, originalScale.y*0.95f, originalScale.z);
		
		// Squash phase: over 0.15 s the parent's y scale lerps down to 95%, e.g. a y of 1.0
		// reaches 0.95.
		float squashTimer = 0;
		float squashDuration = 0.15f;
		while (squashTimer < squashDuration)
		{
			squashTimer += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();

			float t = squashTimer/squashDuration;
			float y = Mathf.Lerp(originalScale.y, newScale.y, t);
			transform.parent.transform.localScale = new Vector3(transform.parent.transform.localScale.x, y, transform.parent.transform.localScale.z);
		}
		
		squashTimer = 0;
		squashDuration = 0.1f;
		while (squashTimer < squashDuration)
		{
			squashTimer += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
			
			float t = squashTimer/squashDuration;
			// Lerps from the current y rather than the squashed one, so the rise toward the
			// original eases over 0.1 s.
			float y = Mathf.Lerp(transform.parent.transform.localScale.y, originalScale.y, t);
			transform.parent.transform.localScale = new Vector3(transform.parent.transform.localScale.x, y, transform.parent.transform.localScale.z);
		}
		
		m_owner.isLandingAnimLocked = false;
	}
}
