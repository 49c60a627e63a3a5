/*
 * Static, keyboard-switchable firing rhythms that Gun consults while s_isActive is true: GetDelay
 * gives each refire delay, GetMagazineSize the refill size, and ResetShotCounter restarts the
 * sequence after a reload. Start registers the instance and builds the rhythm list, so s_isActive
 * is false before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunRhythmHack : MonoBehaviour {
	public bool m_isActive = false;

	public delegate float RefireFunction();

	public class FireRhythm {
		public string m_name;
		public RefireFunction m_fireFunction;
		public int m_overriddenMagSize;
	}

	private static GunRhythmHack s_instance;
	public static bool s_isActive
	{
		get	{	return s_instance == null ? false : s_instance.m_isActive;	}
	}

	private static int s_modeIndex = 0;
	private static int s_shotCount = 0;
	private static List<FireRhythm> s_fireRhythms;

	/// <summary>
	/// The delay for the nth shot since a reset is 1 / (2n): 0.5, then 0.25, then about 0.167
	/// seconds, so each shot comes faster.
	/// </summary>
	private float FR_HalfAgain()
	{
		s_shotCount += 1;
		if( s_shotCount == 0 )
		{
			return 1.0f;
		}
		return 1.0f / (2 * s_shotCount);
	}

	// Use this for initialization
	void Start () {
		s_instance = this;
		s_fireRhythms = new List<FireRhythm>();
		FireRhythm halfAgain = new FireRhythm();
		halfAgain.m_name = "Halving";
		halfAgain.m_overriddenMagSize = 100;
		halfAgain.m_fireFunction += FR_HalfAgain;
		s_fireRhythms.Add( halfAgain );
	}
	
	// Update is called once per frame
	void Update () {
		// PageUp and PageDown step between rhythms and restart the shot count.
		if( Input.GetKeyDown( KeyCode.PageUp ) )
		{
			CycleMode(1);
		}
		else if( Input.GetKeyDown( KeyCode.PageDown ) )
		{
			CycleMode( -1 );
		}
	}

	public static float GetDelay()
	{
		FireRhythm active = s_fireRhythms[s_modeIndex];
		return active.m_fireFunction();
	}

	public static int GetMagazineSize()
	{
		FireRhythm active = s_fireRhythms[s_modeIndex];
		return active.m_overriddenMagSize;
	}

	public static void ResetShotCounter()
	{
		s_shotCount = 0;
	}

	private void CycleMode( int pDelta = 1 )
	{
		s_modeIndex += pDelta;
		s_modeIndex %= s_fireRhythms.Count;
		s_shotCount = 0;
		Debug.LogError( string.Format( "using mode #{0}:{1}", s_modeIndex, s_fireRhythms[ s_modeIndex ].m_name ) );
	}
}
