/*
 * Projects a box given in local extents to a screen-space GUI rectangle every OnGUI pass. It
 * stores the result in m_screenBounds and passes it to the IUiElementContent on the parent, or on
 * this object when HACK_interfaceIsParent is false. OnDrawGizmosSelected outlines the same box in
 * the editor.
 */
using UnityEngine;

/// <summary>
/// Coded for early instantiation since this is used to support 3d/GUI padding and border
/// </summary>
public class UiElementContainer : MonoBehaviour {
	public Rect m_screenBounds
	{
		get;
		private set;
	}

	public Vector2 m_extentsCenter;
	public Vector2 m_extentsSize;
	
	public Camera m_uiCamera;
	public bool HACK_interfaceIsParent = true;
	
	public Color m_gizmoColor = Color.white;

	private void OnGUI()
	{
		// Without a camera, or while scaled to zero, nothing is drawn and m_screenBounds keeps its
		// last value.
		if (m_uiCamera == null || transform.localScale == Vector3.zero) {
			return;
		}
		
		// These are opposite corners of the extents box. Width and height use absolute
		// differences, so it does not matter which corner is which.
		Vector2 topLeft = transform.TransformPoint(m_extentsCenter + new Vector2(m_extentsSize.x, m_extentsSize.y)/2.0f);
		Vector2 botRight = transform.TransformPoint(m_extentsCenter - new Vector2(m_extentsSize.x, m_extentsSize.y)/2.0f);

		topLeft = m_uiCamera.WorldToScreenPoint(topLeft);
		botRight = m_uiCamera.WorldToScreenPoint(botRight);

		Rect screenBounds = new Rect();
		screenBounds.width = Mathf.Abs(topLeft.x-botRight.x);
		screenBounds.height = Mathf.Abs(topLeft.y-botRight.y);
		Vector2 SS_extentsCenter = m_uiCamera.WorldToScreenPoint(transform.TransformPoint(m_extentsCenter));		// in screen space this becomes the lower left corner, but ios draws from upper left corner
		screenBounds.center = SS_extentsCenter;
		// Screen points have a bottom-left origin while GUI rects use the top-left, so y is
		// flipped against Screen.height. This replaces the assignment just above it.
		screenBounds.center = new Vector2(SS_extentsCenter.x,Screen.height-SS_extentsCenter.y);
		m_screenBounds = screenBounds;
		
		GUIStyle guSty = new GUIStyle( );
		guSty.padding = new RectOffset( 0, 0, 0, 0 );

		// Not kosher.
		IUiElementContent iuiec;
		if (HACK_interfaceIsParent) {
			iuiec = transform.parent.GetComponent<IUiElementContent>();
		} else {
			iuiec = GetComponent<IUiElementContent>();
		}
		
		if (iuiec != null) 
		{
			iuiec.DrawGuiContent(m_screenBounds);
		}
	}
	
	/// <summary>
	/// Draws the four edges of the extents box in world space, using the same corner math as OnGUI.
	/// </summary>
	public void OnDrawGizmosSelected() {
		Vector2 topLeft = transform.TransformPoint(m_extentsCenter + new Vector2(m_extentsSize.x, m_extentsSize.y)/2.0f);
		Vector2 botRight = transform.TransformPoint(m_extentsCenter - new Vector2(m_extentsSize.x, m_extentsSize.y)/2.0f);

		Gizmos.color = m_gizmoColor;
		Gizmos.DrawLine(topLeft, new Vector2(botRight.x, topLeft.y));
		Gizmos.DrawLine(new Vector2(botRight.x, topLeft.y), botRight);
		Gizmos.DrawLine(botRight, new Vector2(topLeft.x, botRight.y));
		Gizmos.DrawLine(topLeft, new Vector2(topLeft.x, botRight.y));
	}
}
