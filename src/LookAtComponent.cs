/*
 * Moves two pupil children within elliptical bounds so the eyes point at the newest live target in
 * a stack. When the stack is empty, they look straight ahead along the facing of the top-level
 * object. Start derives pupil centers and extents from the local scale and finds the pupils by
 * child name. Update turns the look direction into an angle and offsets each pupil from its
 * center.
 */
using UnityEngine;

public class LookAtComponent : MonoBehaviour 
{
	private GameObject NearPupil;
	private GameObject FarPupil;
	
	public Vector2 NearPupilCenter;
	public Vector2 FarPupilCenter;
	
	public Vector2 NearPupilExtents;
	public Vector2 FarPupilExtents;
	
	private float lookAtAngle;
	private float lookAtMagnitude;
	
	private float extentsPaddingScalar;
	
	private System.Collections.Generic.List<Transform> lookAtTargetStack;
	
	// Use this for initialization
	void Start () 
    {
		lookAtAngle = 0.0f;
		
		lookAtTargetStack = new System.Collections.Generic.List<Transform>();
		
		extentsPaddingScalar = 0.5f;
		
		NearPupilCenter = new Vector2(-0.24f * transform.localScale.x, 0.0f * transform.localScale.y);
		// The padding scalar halves the extents here and Update halves them again. For example,
		// the near pupil moves at most 0.62 × 0.5 × 0.5 = 0.155 × scale.x sideways from its
		// center.
		NearPupilExtents = new Vector2(0.62f * transform.localScale.x, 0.9f * transform.localScale.y) * extentsPaddingScalar;
		
		FarPupilCenter = new Vector2(0.31f * transform.localScale.x, 0.0f * transform.localScale.y);
		FarPupilExtents = new Vector2(0.47f * transform.localScale.x, 0.77f * transform.localScale.y) * extentsPaddingScalar;
		
		foreach (Transform t in transform)
		{
			if (t.name == "PupilNear")
			{
				NearPupil = t.gameObject;
				continue;
			}
			
			if (t.name == "PupilFar")
			{
				FarPupil = t.gameObject;
				continue;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
    {
		Vector3 lookAtOffset = ReturnLookOffset();
		
		if (lookAtTargetStack.Count > 0)
		{
			// ReturnLookOffset has already removed destroyed targets, so the top entry here is
			// live. Its normalized direction from this eye replaces the returned position.
			lookAtOffset = (lookAtTargetStack[lookAtTargetStack.Count - 1].position - transform.position).normalized;
		}
		
		Vector3 horizontalVector = new Vector3(1, 0, 0);
		
		float horizontalDot = Vector3.Dot(horizontalVector, lookAtOffset);
		// These offsets use lookAtAngle from the previous frame, because the angle is only updated
		// below, so the pupils trail the direction by one frame.
		float nearOffsetX = Mathf.Cos(lookAtAngle) * NearPupilExtents.x * 0.5f;
		float nearOffsetY = Mathf.Sin(lookAtAngle) * NearPupilExtents.y * 0.5f;
		float farOffsetX = Mathf.Cos(lookAtAngle) * FarPupilExtents.x * 0.5f;
		float farOffsetY = Mathf.Sin(lookAtAngle) * FarPupilExtents.y * 0.5f;
		
		// Acos only yields angles from 0 to π, so a negative cross z (the target is below) flips Y
		// to reach the lower half of the ellipse.
		if (Vector3.Cross(horizontalVector, lookAtOffset).z < 0.0f)
		{
			nearOffsetY *= -1.0f;
			farOffsetY  *= -1.0f;

		}

		if (transform.parent)
		{
			// A mirrored parent would flip the pupils' horizontal motion, so X is negated to keep
			// them looking at the target.
			if (transform.parent.transform.localScale.x < 0.0f)
			{
				nearOffsetX *= -1.0f; 
				farOffsetX  *= -1.0f;

			}
		}

		

		lookAtAngle = Mathf.Acos(horizontalDot);
		
		NearPupil.transform.localPosition = Utility.Flatten(new Vector3(nearOffsetX, nearOffsetY, 0.0f)) + NearPupilCenter;
		FarPupil.transform.localPosition  = Utility.Flatten(new Vector3(farOffsetX,  farOffsetY,  0.0f)) + FarPupilCenter;
	}
	
	private Vector3 ReturnLookOffset()
	{
		while(lookAtTargetStack.Count > 0)
		{
			Transform t = lookAtTargetStack[lookAtTargetStack.Count - 1];
			
			if (t == null)
				lookAtTargetStack.RemoveAt(lookAtTargetStack.Count - 1);
			else
				return t.position;
		}

		// The default direction is the sign of the top-level object's scale.x; for example, -1
		// gives (-1, 0), which means looking left.
		return new Vector3(1 * Utility.Sign(Utility.GetProgenitor(transform).localScale.x), 0);
	}
	
	public void SetLookAtTarget(Transform t)
	{
		// Re-adding an existing target moves it to the top of the stack instead of duplicating it.
		if (lookAtTargetStack.Contains(t))
			lookAtTargetStack.Remove(t);
		
		lookAtTargetStack.Add(t);
	}
}
