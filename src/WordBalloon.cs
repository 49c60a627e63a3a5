/*
 * Draws a speech balloon whose mesh tail bends toward a speaker every frame. Start caches the mesh
 * vertices, and BuildTailAnchorData sorts them into anchor vertices (inside tailAnchorBounds) and
 * tip vertices (inside tailTipBounds), recording their offsets. UpdateTailPositon moves the lowest
 * vertex to the speaker, slides the anchor vertices sideways and lines the tip vertices up behind
 * it, then writes the mesh back. SetText stores the label that OnGUI draws and stretches the
 * balloon, and CloseBalloon starts the fade.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(FadeAndDestroy))]
public class WordBalloon : MonoBehaviour 
{
	
	public float anchorWeight = 10.0f;
	public Rect tailAnchorBounds;
	public Rect tailTipBounds;
	public GameObject speaker;
	public Vector2 speakerOffset;
	public Rect textBounds;
	private string text;
	private Vector3[] verts;
	private int tailTipIndex;
	private MeshFilter meshFilter;
	private List<int> tailAnchorIndices;
	private List<int> tailTipIndices;
	private List<Vector2> tailAnchorOffsets;
	private List<float> tailTipOffsets;
	private float balloonWidth;
	private Vector2 tailTipBasePosition;
	private FadeAndDestroy fader;
	
	private Camera cam;
	
	// Use this for initialization
	void Start () 
	{	
		meshFilter = GetComponent<MeshFilter>();
		cam = FindObjectOfType<TrackingCamera>().GetComponent<Camera>();
		verts = meshFilter.mesh.vertices;
		BuildTailAnchorData();
		balloonWidth = meshFilter.mesh.bounds.max.x;
		//center it on the balloon
		tailAnchorBounds.center = transform.localToWorldMatrix.MultiplyPoint(tailAnchorBounds.center);
		fader = GetComponent<FadeAndDestroy>();
		// The fader stays off until CloseBalloon enables it.
		fader.enabled = false;
	}
	
	private void BuildTailAnchorData()
	{
		if(!meshFilter)
			meshFilter = GetComponent<MeshFilter>();
		verts = meshFilter.sharedMesh.vertices;
		// The tip must be found before the loop, because tip offsets are measured from it.
		tailTipIndex = IndexOfLowestPoint();
		tailAnchorIndices = new List<int>();
		tailAnchorOffsets = new List<Vector2>();
		tailTipIndices = new List<int>();
		tailTipOffsets = new List<float>();
		tailTipBasePosition = Vector2.zero;
		for(int i = 0; i < verts.Length; i++)
		{
			// Rect.Contains reads only the vertex's x and y, so depth is ignored, and a vertex
			// inside both rects goes into both lists.
			if(tailAnchorBounds.Contains(verts[i]))
			{
				tailAnchorIndices.Add(i);
				tailAnchorOffsets.Add(verts[i].Flatten() - tailAnchorBounds.center);
				tailTipBasePosition += verts[i].Flatten();
			}
			if(tailTipBounds.Contains(verts[i]))
			{
				tailTipIndices.Add(i);
				tailTipOffsets.Add((verts[i] - verts[tailTipIndex]).magnitude);
			}
		}
		// If no vertex lies in tailAnchorBounds, Count is zero and the division yields NaN
		// components.
		tailTipBasePosition /= tailAnchorIndices.Count;
	}
	
	/// <summary>
	/// Strict less-than keeps the first vertex on ties, and a mesh with no vertices gives -1.
	/// </summary>
	private int IndexOfLowestPoint()
	{
		float lowestPoint = float.MaxValue;
		int lowestHandle = -1;
		for(int i = 0; i < verts.Length; i++)
		{
			if(verts[i].y < lowestPoint)
			{
				lowestPoint = verts[i].y;
				lowestHandle = i;
			}
		}
		
		return lowestHandle;
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateTailPositon();
	}
	
	private void UpdateTailPositon()
	{
		// With no speaker the mesh keeps its last shape.
		if(!speaker) return;
		//first we get the tail handle
		verts[tailTipIndex] = transform.worldToLocalMatrix.MultiplyPoint(speaker.transform.position.Flatten() + speakerOffset);
		
		//next our bonding rect
		Vector2 center = tailAnchorBounds.center;
		// Example: a tip at local x 20 with anchorWeight 10 and balloonWidth 2 gives 1, which is
		// then clamped between mesh min.x and max.x, each shifted by half the anchor rect's width.
		center.x = Mathf.Clamp(verts[tailTipIndex].x / anchorWeight / balloonWidth, meshFilter.mesh.bounds.min.x + tailAnchorBounds.width/2.0f, meshFilter.mesh.bounds.max.x + tailAnchorBounds.width / 2.0f);
		tailAnchorBounds.center = center;
		
		tailTipBasePosition = Vector2.zero;
		for(int i = 0; i < tailAnchorIndices.Count; i++)
		{
			// Only x moves: each anchor vertex keeps its y and its stored horizontal offset from
			// the new center, and its z becomes 0.
			verts[tailAnchorIndices[i]] = new Vector3(tailAnchorBounds.center.x + tailAnchorOffsets[i].x, verts[tailAnchorIndices[i]].y);
			tailTipBasePosition += verts[tailAnchorIndices[i]].Flatten();
		}
		
		tailTipBasePosition /= tailAnchorIndices.Count;
		
		//finally, our tail tip points
		Vector2 dir = (verts[tailTipIndex].Flatten() - tailTipBasePosition).normalized;
		for(int i = 0; i < tailTipIndices.Count; i++)
		{
			// The tip itself is skipped, and every other tip vertex is placed on the line back
			// toward the anchor average at its original distance from the tip.
			if(tailTipIndices[i] != tailTipIndex)
			{
				verts[tailTipIndices[i]] = verts[tailTipIndex].Flatten() - dir * tailTipOffsets[i];
			}
		}
		
		// Assigning the array back is what updates the rendered mesh.
		meshFilter.mesh.vertices = verts;
	}
	
	public void OnGUI()
	{
		GUI.Label(this.transform.LocalRectToScreen(this.textBounds, cam), text, UIGameStatus.activeHeadingSkin);
	}
	
	public void OnDrawGizmos()
	{
		//draw the tail anchor box
		Utility.GizmoDrawRect(this.transform, tailAnchorBounds, Color.blue);
		// Rebuilt here so the gizmos work in the editor before Start has run; this overwrites
		// verts and tailTipBasePosition.
		BuildTailAnchorData();
		//draw the center of the anchorPoints
		Vector3 anchorCenter = transform.localToWorldMatrix.MultiplyPoint(tailTipBasePosition);

		
		Gizmos.DrawWireSphere(anchorCenter, 0.1f);
		//draw the tail tip box
		Utility.GizmoDrawRect(this.transform, tailTipBounds, Color.green);
		
		//draw the direction vector from center to tail tip
		Vector2 dir = (verts[tailTipIndex].Flatten() - tailTipBasePosition).normalized;
		Gizmos.DrawRay(anchorCenter, dir);
		
		if(!cam)
			cam = FindObjectOfType<TrackingCamera>().GetComponent<Camera>();
		
		Utility.GizmoDrawRect(this.transform, textBounds, Color.black);
	}
	
	public void SetText(string balloonText)
	{
		this.text = balloonText;
		//stretch out our mesh to fit.
		transform.localScale = new Vector3(transform.localScale.x * (text.Length / 50.0f * 3.0f), 3.0f, 1);
	}
	
	public void CloseBalloon()
	{
		// Enabling the required FadeAndDestroy hands the balloon over to it.
		fader.enabled = true;
	}
}
