/*
 * Moves an enemy along surfaces by casting short probe lines and turning 90 degrees toward the
 * highest-ranked probe that hits. Wander drives the cycle: with no pending turn it rebuilds and
 * ranks the probes and queues a step; during a turn it eases the z rotation over m_turnTime; once
 * the turn ends it clears it. DoStep then moves the body along its local right axis only while a
 * step is queued. On death the body is flung under gravity and faded out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WallCrawlerEnemy : Enemy {

	private class ProbeInfo {
		
		public eSummary summary;
		public Vector3[] probePoints;
		public int priority;
		public bool wasHit;
		public eTurnDirection turnDirection;
		
		public enum eSummary {
			Unevaluated = -1,
			NotViable,
			NextChoice,
			CurrentChoice,
		}
		
		/// <summary>
		/// Clockwise and CounterClockwise are bitwise complements (~1 is -2 and ~-2 is 1), so
		/// CreateProbes can flip a turn with the ~ operator.
		/// </summary>
		public enum eTurnDirection {
			None,
			Clockwise = 1,
			CounterClockwise = -2,
		}
		
	}
	
	
	public bool m_isWalkDirectionLeft = true;
	
	public float m_deathKickScalar = 10;
	
	private float m_probeLength = 0.1f;
	
	private List<ProbeInfo> mProbeInfo = new List<ProbeInfo>();
	
	public float m_turnTime = 1;
	
	private bool m_hasPendingStep;
	
	private ProbeInfo.eTurnDirection mPendingTurn;
	
	private float mTurnStartAngle;
	
	private float mRatio;
	
	private bool m_uninitialized = true;
	
	private ProbeInfo CreateProbe(Vector2 pStart, Vector2 pNormal, int pPriority, ProbeInfo.eTurnDirection pTurnDirection, float pProbeLenth = -1) {
		if(pProbeLenth == -1) {
			pProbeLenth = m_probeLength;
		}
		int layerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("EnemyPlatforms"));
		RaycastHit2D hit = Physics2D.Linecast(pStart, pStart + pNormal*pProbeLenth, layerMask);
		ProbeInfo info = new ProbeInfo();
		// A missed linecast returns a default hit with fraction 0, so only fraction > 0 counts as
		// a hit.
		info.wasHit = hit.fraction > 0;
		Vector3 endpoint = info.wasHit ? hit.point : (pStart + (pNormal * pProbeLenth));
		info.probePoints = new Vector3[]{(Vector3)pStart, endpoint};
		info.priority = pPriority;
		info.summary = ProbeInfo.eSummary.Unevaluated;
		info.turnDirection = pTurnDirection;
		mProbeInfo.Add(info);
		return info;
	}
	
	protected override void SelectTarget() {
		target = null;
	}
	
	public void DoStep() {
		Vector2 velocity = Vector2.zero;
		if(m_hasPendingStep) {
			// For example, with accelerationScalar 0.5 and maxVelocity 4 the speed is 2 along the
			// local right axis, negated when walking left.
			velocity = (Vector2)(transform.right * accelerationScalar * maxVelocity * (m_isWalkDirectionLeft ? -1 : 1));
		}
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		body.velocity = velocity;
		// Clearing the flag stops the body on the next DoStep unless Wander queues another step.
		m_hasPendingStep = false;
	}
	
	protected override void Wander() {
		if(m_uninitialized) {
			m_uninitialized = false;
			// The walk direction is chosen once, on the first Wander call.
			m_isWalkDirectionLeft = NetworkedRandom.RandomFrom<bool>(new List<bool>{true, false});
		}
		EventEnableMeleeHitbox();
		if (mPendingTurn == ProbeInfo.eTurnDirection.None) {
			CreateProbes();
			EvaluateProbes();
			m_hasPendingStep = true;
		} else if(mRatio < 1) {
			// With m_turnTime 1, mRatio passes 1 after one second of frames; LerpAngle clamps any
			// overshoot and handles wraparound past 360.
			mRatio += Time.deltaTime / m_turnTime;
			float newAngle = mTurnStartAngle + (mPendingTurn == ProbeInfo.eTurnDirection.CounterClockwise ? 90 : -90);
			float zAngle = Mathf.LerpAngle(mTurnStartAngle, newAngle, mRatio);
			Vector3 rotation = transform.localRotation.eulerAngles;
			rotation.z = zAngle;
			transform.localRotation = Quaternion.Euler(rotation);
		} else {
			mPendingTurn = ProbeInfo.eTurnDirection.None;
			mRatio = 0;
			m_hasPendingStep = true;
			
		}
		
		DoStep();
	}
	
	private void CreateProbes() {
		mProbeInfo.Clear();
		// The floor probe has no turn, so when it is the best hit the crawler keeps walking
		// straight.
		CreateProbe(transform.position, -transform.up, 10, ProbeInfo.eTurnDirection.None);
		Vector2 frontalProbeDir = (Vector2)(m_isWalkDirectionLeft ? -transform.right : transform.right);
		ProbeInfo.eTurnDirection frontalTurn = m_isWalkDirectionLeft ? ProbeInfo.eTurnDirection.Clockwise : ProbeInfo.eTurnDirection.CounterClockwise;
		// The frontal probe is half-length, outranks the floor and turns the crawler up onto a wall
		// ahead.
		CreateProbe(transform.position, frontalProbeDir, 20, frontalTurn, m_probeLength/2);
		// This probe starts half a length ahead and below, points back under the crawler, and
		// carries the opposite turn, so it wraps the crawler around an outside corner when the
		// floor ends.
		CreateProbe((Vector2)transform.position + frontalProbeDir * m_probeLength/2 + (Vector2)(-transform.up * m_probeLength/2), -frontalProbeDir, 2, (ProbeInfo.eTurnDirection)(~(int)frontalTurn));
		
	}
	
	private void EvaluateProbes() {
		// Sorts by descending priority: frontal (20), then floor (10), then back (2).
		mProbeInfo.Sort(delegate (ProbeInfo a, ProbeInfo b) {
			if(a.priority == b.priority) { return 0; }
			if(a.priority > b.priority) { return -1; }
			return 1;
		});
		
		// The first hit wins; if nothing hits, mPendingTurn stays None and the crawler walks on.
		for(int i = 0; i < mProbeInfo.Count; i++){
			if(mProbeInfo[i].wasHit) {
				mPendingTurn = mProbeInfo[i].turnDirection;
				mTurnStartAngle = transform.localRotation.eulerAngles.z;
				return;
			}
		}
		
	}
	
	void OnDrawGizmosSelected() {
		foreach(ProbeInfo info in mProbeInfo) {
			switch (info.summary) {
				case ProbeInfo.eSummary.NotViable:
					Gizmos.color = Color.black;
					break;
				case ProbeInfo.eSummary.CurrentChoice:
					Gizmos.color = Color.blue;
					break;
				case ProbeInfo.eSummary.NextChoice:
					Gizmos.color = Color.green;
					break;
			}
			Gizmos.DrawLine(info.probePoints[0], info.probePoints[1]);
		}
	}
	
	public override void Killed (GameObject pKiller, bool serverRequested = false)
	{
		base.Killed (pKiller, serverRequested);
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		// With the killer facing right and a kick of 10, velocity is (10, 20) and angular velocity
		// is -450.
		float scalar = pKiller.transform.localScale.x > 0 ? 1 : -1;
		body.velocity = new Vector2(scalar, 2)*m_deathKickScalar;
		body.angularVelocity = m_deathKickScalar*45*-scalar;
		m_hasPendingStep = false;
		
		body.gravityScale = 1;
		ColorFadeChildren fader = GetComponent<ColorFadeChildren>();
		if(fader) {
			fader.m_fadeCompleteCallback = Cleanup;
			fader.FadeOut(5);
		}
		GetComponent<ColorFadeChildren>().FadeOut(5);
	}
	
	public void Cleanup() {
		Destroy(gameObject);
	}
	
}
