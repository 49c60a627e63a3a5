/*
 * Feeds three per-channel offset vectors to a projection quad's shared material before each
 * render, and animates them with coroutines. OnPreRender sizes the quad to fill the orthographic
 * view and writes the offsets. WarmUp grows the offsets toward small random targets and then runs
 * ShutDown. SnapBack waits three seconds, pulls them to zero and then calls
 * SnapBackCompleteCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class ChromaticAberrationCamera : MonoBehaviour 
{
	private Camera m_Camera;
	public Vector2 ChromaticAbberationRed = Vector2.zero;
	public Vector2 ChromaticAbberationGreen = Vector2.zero;
	public Vector2 ChromaticAbberationBlue = Vector2.zero;

	public Action SnapBackCompleteCallback;

	public MeshRenderer m_ProjectionTarget;

	private Material ProjectionMaterial
	{
		get
		{
			return m_ProjectionTarget == null ? null : m_ProjectionTarget.sharedMaterial;
		}
	}

	private Camera cam
	{
		get
		{
			if( m_Camera == null )
				m_Camera = GetComponent<Camera>();
			return m_Camera;
		}
	}

	void Start () 
	{
		// Without image effect support the component disables itself, and OnPreRender never runs.
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	}

	public void SnapBack()
	{
		StartCoroutine(UnifyAberrations(Vector2.zero, 0.25f));
	}

	public IEnumerator UnifyAberrations(Vector2 pCenter, float pLerpTime)
	{
		yield return new WaitForSeconds(3);
		
		float elapsedTime = 0;
		while(elapsedTime < pLerpTime)
		{
			float tFactor = elapsedTime / pLerpTime;
			
			// Each step lerps from the current value with a rising t, so the gap shrinks faster
			// than linearly. At t 0.5 it halves what remains.
			ChromaticAbberationRed = Vector2.Lerp(ChromaticAbberationRed,pCenter,tFactor);
			ChromaticAbberationGreen = Vector2.Lerp(ChromaticAbberationGreen,pCenter,tFactor);
			ChromaticAbberationBlue = Vector2.Lerp(ChromaticAbberationBlue,pCenter,tFactor);
			
			yield return new WaitForEndOfFrame();
			
			elapsedTime += Time.deltaTime;
		}
		
		// The loop ends before t reaches 1, so the exact center is assigned here.
		ChromaticAbberationRed = pCenter;
		ChromaticAbberationGreen = pCenter;
		ChromaticAbberationBlue = pCenter;

		if (SnapBackCompleteCallback != null)
		{
			SnapBackCompleteCallback();
		}
	}
	
	
	
	void OnPreRender()
	{
		if (m_ProjectionTarget == null)
			return;
		float h = cam.orthographicSize * 2.0f;
		
		// An orthographicSize of 5 on a 16:9 screen gives a quad 17.78 wide and 10 high.
		Vector3 aspectCorrectScale = new Vector3(((float)Screen.width/(float)Screen.height) * h,h,1);
		
		if (m_ProjectionTarget.gameObject.transform.localScale != aspectCorrectScale)
		{
			m_ProjectionTarget.gameObject.transform.localScale = aspectCorrectScale;
		}
		
		ProjectionMaterial.SetVector("_AberrationOffsetRed", ChromaticAbberationRed);
		ProjectionMaterial.SetVector("_AberrationOffsetGreen", ChromaticAbberationGreen);
		ProjectionMaterial.SetVector("_AberrationOffsetBlue", ChromaticAbberationBlue);

	}
	
	private void OnDisable()
	{
	}

	public IEnumerator WarmUp()
	{
		// Dividing by 50 keeps each target under 0.02 from the origin.
		Vector2 rTarget = UnityEngine.Random.insideUnitCircle/50f;
		Vector3 gTarget = UnityEngine.Random.insideUnitCircle/50f;
		Vector2 bTarget = UnityEngine.Random.insideUnitCircle/50f;
		float maxTime = 3.5f;
		float curTime = 0;
		
		while (curTime < maxTime)
		{
			curTime += Time.deltaTime;
			ChromaticAbberationRed = Vector2.Lerp(Vector2.zero,rTarget,curTime/maxTime);
			ChromaticAbberationGreen = Vector2.Lerp(Vector2.zero,gTarget,curTime/maxTime);
			ChromaticAbberationBlue = Vector2.Lerp(Vector2.zero,bTarget,curTime/maxTime);
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine(ShutDown());
	}

	public IEnumerator ShutDown()
	{
		float maxTime = 0.1f;
		float curTime = 0;
		
		while (curTime < maxTime)
		{
			curTime += Time.deltaTime;
			// Eases from the current values to zero over 0.1 s.
			ChromaticAbberationRed = Vector2.Lerp(ChromaticAbberationRed,Vector2.zero,curTime/maxTime);
			ChromaticAbberationGreen = Vector2.Lerp(ChromaticAbberationGreen,Vector2.zero,curTime/maxTime);
			ChromaticAbberationBlue = Vector2.Lerp(ChromaticAbberationBlue,Vector2.zero,curTime/maxTime);
			yield return new WaitForEndOfFrame();
		}
	}
}
