using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A few arbitrary utility functions for whatever purpose.
/// </summary>
public static class Utility {
	
	/// <summary>
	/// Returns the sign of the given float or 0.
	/// </summary>
	/// <returns>
	/// The sign.
	/// </returns>
	/// <param name='f'>
	/// F.
	/// </param>
	public static short Sign(float f) {
		// Zero maps to 0, not to a sign.
		if(f > 0) {
			return 1;
		} else if(f < 0) {
			return -1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the sign of the given bool
	/// </summary>
	/// <returns>
	/// The sign.
	/// </returns>
	/// <param name='b'>
	/// B.
	/// </param>
	public static short Sign(bool b) {
		// false maps to -1, never 0.
		return (short)(b ? 1 : -1);
	}

	/// <summary>
	/// Strips the Z position from the given point.
	/// </summary>
	/// <returns>
	/// The flattened vector.
	/// </returns>
	/// <param name='v'>
	/// A vector to flatten.
	/// </param>
	public static Vector2 Flatten(this Vector3 v) {
		return new Vector2(v.x, v.y);
	}
	
	/// <summary>
	/// Returns a formatted string of a bloated float value.
	/// </summary>
	/// <returns>
	/// A pretty-formatted display string.
	/// </returns>
	/// <param name='bigNumber'>
	/// The number to format.
	/// </param>
	public static string GetMegaNumbersString(float bigNumber) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Thresholds are strict, so exactly 1000 prints as "1,000.00" and 1500 as "1.50k"; the
		// grouping separator follows the current culture.
		if(bigNumber > 1000000) {
			sb.Append((bigNumber / 1000000f).ToString("n2") + "M");
		} else if(bigNumber > 1000) {
			sb.Append((bigNumber / 1000f).ToString("n2") + "k");
		} else {
			return bigNumber.ToString("n2");
		}
		return sb.ToString();
	}
		
	/// <summary>
	/// Returns whether or not a player is registering input with the given index.
	/// </summary>
	/// <returns>
	/// The player playing.
	/// </returns>
	/// <param name='pIndex'>
	/// P index.
	/// </param>
	public static bool IsPlayerPlaying(int pIndex) {
		return NetworkManager.staticManager != null && NetworkManager.staticManager.m_registeredPlayers.Contains(pIndex);
	}

	/// <summary>
	/// Determines whether a player is pressing the specified button with regard to which registered player is pressing the button.
	/// </summary>
	/// <param name="controllerButton">The button name as you would pass it to the native Input function and then append an underscore plus the controller index for controller-specific input.</param>
	/// <param name="includeNonPlayingControllers">If set to <c>true</c>, returns a controller manipulation event even if the controller is not playing.</param>
	/// <returns>0 if noone is playing or <paramref name="includeNonPlayingControllers"/> is set to false, otherwise the index of the first controller playing to pull the trigger.</returns>
	public static int IsAnyonePressing(string controllerButton, bool includeNonPlayingControllers = false) {
		// Controllers are numbered 1 to 5 and axis/button names carry a "_index" suffix; the
		// lowest-numbered qualifying controller wins.
		for(int i = 1; i <= 5; i++) {
			string fullButton = controllerButton + "_" + i;
			if(Input.GetButtonDown(fullButton)) {
				if(IsPlayerPlaying(i) || includeNonPlayingControllers) {
					return i;
				}
			}
		}
		return 0;
	}
	
	public static int IsAnyoneHolding(string controllerButton) {
		for(int i = 1; i <= 5; i++) {
			string fullButton = controllerButton + "_" + i;
			if(Input.GetButton(fullButton) && IsPlayerPlaying(i)) {
				return i;
			}
		}
		return 0;
	}
	
	public static float AggregateAxisMotion(string axis) {
		float accumulator = 0.0f;
		for(int i = 1; i <= 5; i++) {
			string fullAxis = axis + "_" + i;
			accumulator += Input.GetAxis(fullAxis);
		}
		// The sum of five controllers is divided by 4, so the result can exceed one stick's range;
		// e.g. all five at 1.0 give 1.25.
		return accumulator / 4.0f;
	}
	
	/// <summary>
	/// Gets a rotation quaternion for an effect that must translate from a source to a destination.
	/// </summary>
	/// <returns>A rotation quaternion which can be used to instantiate objects that must travel in a straight line.</returns>
	public static Quaternion TracerRotation(Vector3 source, Vector3 destination) {
		Vector3 direction = (destination - source).normalized;
		// Forward stays on +Z while up is the direction rotated 90 degrees in XY, so a sprite's
		// local X points from source to destination.
		return Quaternion.LookRotation(new Vector3(0,0,1), new Vector3(-direction.y, direction.x, 0));
	}
	
	/// <summary>
	/// Logs a message if and only if the client is currently the server.
	/// </summary>
	/// <param name="s">String.</param>
	public static void ServerLog(string s) {
		if(Network.isServer) {
			Debug.Log("[server only]" + s);
		}
	}
	
	/// <summary>
	/// Logs a message if and only if the client is currently a client.
	/// </summary>
	/// <param name="s">String.</param>
	public static void ClientLog(string s) {
		if(Network.isClient) {
			Debug.Log("[client only] " + s);
		}
	}
	
	/// <summary>
	/// Draws a rect on the scene after putting it in the correct world space.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="bounds">Bounds.</param>
	/// <param name="color">Color.</param>
	public static void GizmoDrawRect(Transform parent, Rect bounds, Color color) {
		Vector3 topLeft = parent.localToWorldMatrix.MultiplyPoint(new Vector2(bounds.x, bounds.y));
		Vector3 topRight = parent.localToWorldMatrix.MultiplyPoint(new Vector2(bounds.xMax, bounds.y));
		Vector3 bottomLeft = parent.localToWorldMatrix.MultiplyPoint(new Vector2(bounds.x, bounds.yMax));
		// Points are taken in the parent's local XY plane; Vector2 arguments get z = 0.
		Vector3 bottomRight = parent.localToWorldMatrix.MultiplyPoint(new Vector3(bounds.xMax, bounds.yMax));
		Gizmos.color = color;
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, bottomRight);
		Gizmos.DrawLine(bottomRight, bottomLeft);
		Gizmos.DrawLine(bottomLeft, topLeft);
	}
	
	/// <summary>
	/// Parses a point array like this Vector3[0 0] [1 1] [2 2] to a gizmo polygon.
	/// </summary>
	/// <param name="parent">the parent whose position and rotation are to be used as a matrix transform</param>
	/// <param name="verts">the array of verts to use for the polygon where each vert has one line drawn to the next, ex. [0] to [1], [1] to [2], and [n-1] to [n]. If 2 verts are present, [0] to [1]</param>
	/// <param name="color">Color.</param>
	public static void GizmoDrawPolygon(Transform parent, Vector3[] verts, Color color) {
		Gizmos.color = color;
		// Draws an open chain: the last vertex is not joined back to the first, and fewer than two
		// vertices draw nothing.
		for(int i = 1; i < verts.Length; i++) {
			Vector3 previousMove = parent.localToWorldMatrix.MultiplyPoint(verts[i-1]);
			Vector3 nextMove = parent.localToWorldMatrix.MultiplyPoint(verts[i]);
			Gizmos.DrawLine(previousMove, nextMove);
		}
	}
	
	/// <summary>
	/// Convert a local 2d rectangle into a screen rectangle, calculated from its closest point from the camera
	/// </summary>
	/// <returns>The rectangle in screen space</returns>
	/// <param name="parent">The transform parent to use as a transformation matrix</param>
	/// <param name="rect">The local rectangle selected in the parent xy plane</param>
	/// <param name="cam">Cam.</param>
	public static Rect LocalRectToScreen(this Transform parent, Rect rect, Camera cam) {
		Rect ret = new Rect();
		// The local top-left and bottom-right corners are projected; x/y use the first, xMax/yMax
		// the second.
		Vector2 screenMax = cam.WorldToScreenPoint(parent.localToWorldMatrix.MultiplyPoint(new Vector2(rect.x, rect.yMax)));
		Vector2 screenMin = cam.WorldToScreenPoint(parent.localToWorldMatrix.MultiplyPoint(new Vector2(rect.xMax, rect.y)));
		ret.x = screenMax.x;
		// Screen Y is flipped to GUI space by subtracting from Screen.height.
		ret.y = Screen.height - screenMax.y;
		ret.xMax = screenMin.x;
		ret.yMax = Screen.height - screenMin.y;
		return ret;
	}
	
	/// <summary>
	/// Whether two points are the same, within the engine's vector tolerance.
	/// </summary>
	public static bool IsEqualTo(this Vector2 a, Vector2 b) {
		return a == b;
	}

	/// <summary>
	/// Simply finds a transform higher in the hierarchy testing for null parents.
	/// </summary>
	/// <returns>The progenitor's transform.</returns>
	/// <param name="t">The point where the search is to be bootstrapped.</param>
	public static Transform GetProgenitor(this Transform t) {
		// Recurses to the topmost ancestor; a transform with no parent returns itself.
		if(t.parent == null) {
			return t;
		} else {
			return GetProgenitor(t.parent);
		}
	}
	
	/// <summary>
	/// Finds a transform by name, recursing down the hierarchy from a given root and stopping at the first match.
	/// </summary>
	/// <returns>The transform reference or null if no match was found.</returns>
	/// <param name="root">The root of the hierarchy to recurse from</param>
	/// <param name="childName">Child name to search for.</param>
	public static Transform RecursiveChildFinder(Transform root, string childName) {
		// Depth-first, root checked before children, so the first match in hierarchy order is
		// returned.
		if(root.name == childName) {
			return root;
		}
		Transform tempChild = null;
		foreach(Transform child in root) {
			tempChild = RecursiveChildFinder(child, childName);
			if(tempChild) {
				return tempChild;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Converts a List into a human-readable string.
	/// </summary>
	/// <returns>
	/// The to string.
	/// </returns>
	/// <param name='list'>
	/// List.
	/// </param>
	/// <param name='delimiter'>
	/// How to delimit, default is ", ".
	/// </param>
	/// <typeparam name='T'>
	/// The data type in the list, must be castable using ToString.
	/// </typeparam>
	public static string ListToString<T>(IList<T> list, string delimiter = ", ") {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach(T value in list) {
			sb.Append(value.ToString());
			// IndexOf finds the first equal element, so with duplicate values a delimiter may be
			// appended after the final item; each call also scans the list.
			if(list.IndexOf(value) != list.Count - 1) {
				sb.Append(delimiter);
			}
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Performs a linecast with 3 parallel spaced 2D raycasts to define a circular hull moving through space.
	/// Any targets within the defined radius of the parallel lines will be collapsed onto the linecast to determine
	/// when they hit. Avoid long distance collisions, since radii become less accurate for the sweep over large distances.
	/// </summary>
	/// <returns>The closest hit on all lines.</returns>
	/// <param name="source">Starting point for the circular sweep.</param>
	/// <param name="destination">Ending point for the circular sweep. This should not be extremely far away from the origin position or innaccuracies will occur with the circular sweep.</param>
	/// <param name="layerMask">The layermask to use</param>
	/// <param name="radius">Radius.</param>
	public static RaycastHit2D SweptCircleCheck(Vector2 source, Vector2 destination, int layerMask, float radius) {
		Vector2 direction = (destination - source).normalized;
		// The side lines are offset by radius, and the middle line is extended by radius at both
		// ends.
		Vector2 lineSourceForward = source + (Vector2)(Quaternion.Euler(0,0,90) * direction) * radius;
		Vector2 lineDestinationForward = destination + (Vector2)(Quaternion.Euler(0,0,90) * direction) * radius;
		Vector2 lineSourceMiddle = source - (direction) * radius;
		Vector2 lineDestinationMiddle = destination + (direction) * radius;
		Vector2 lineSourceReverse = source + (Vector2)(Quaternion.Euler(0,0,-90) * direction) * radius;
		Vector2 lineDestinationReverse = destination + (Vector2)(Quaternion.Euler(0,0,-90) * direction) * radius;
		
		List<RaycastHit2D> results = new List<RaycastHit2D>();
		
		results.Add(Physics2D.Linecast(lineSourceForward, lineDestinationForward, layerMask));
		
		results.Add(Physics2D.Linecast(lineSourceMiddle, lineDestinationMiddle, layerMask));
		
		results.Add(Physics2D.Linecast(lineSourceReverse, lineDestinationReverse, layerMask));
		float shortest = float.PositiveInfinity;
		int shortestIndex = -1;
		Debug.Log("got " + results.Count + " results from swept check");
		for(int i = 0; i < results.Count; i++) {
			
			// Fractions are compared across lines of different lengths; the smallest fraction
			// wins, ties keep the earlier line.
			if(results[i].collider != null && results[i].fraction < shortest) {
				shortestIndex = i;
				shortest = results[i].fraction;
			}
			
		}
		
		if(shortestIndex > -1) {
			return results[shortestIndex];
		}
		else {
			Debug.Log("nothing hit");
			// A default RaycastHit2D has a null collider, which callers can test for "no hit".
			return new RaycastHit2D();
		}
		
	}

	public static bool GetPlayerButtonDown(string pButton, int pIndex) {
		return Input.GetButtonDown(string.Format("{0}_{1}", pButton, pIndex));
	}

	public static float GetPlayerAxis(string pAxis, int pIndex) {
		return Input.GetAxis(string.Format("{0}_{1}", pAxis, pIndex));
	}

	public delegate void NullGuardedAction<T> (T c);

	/// <summary>
	/// For null component checker functionality
	/// </summary>
	/// <param name="pObject"></param>
	/// <param name="pAction"></param>
	/// <typeparam name="T"></typeparam>
	public static void NullGuard<T>(this Component pObject, NullGuardedAction<T> pAction) {
		if(!pObject) {
			return;
		}
		T c = pObject.GetComponent<T>();
		if(c!=null && pAction != null) {
			pAction(c);
		}
	}
	
	/// <summary>
	/// For null component checker functionality.
	/// </summary>
	/// <param name="pObject"></param>
	/// <param name="pAction"></param>
	/// <typeparam name="T"></typeparam>
	public static void NullGuard<T>(this GameObject pObject, NullGuardedAction<T> pAction) {
		if(!pObject) {
			return;
		}
		T c = pObject.GetComponent<T>();
		if(c!=null && pAction != null && c.ToString() != "null") {
			pAction(c);
		}
	}
	
	public static int GetTargetFontSize(GUIStyle pStyle, float pNormalizedHeight = 0.08f) {
		// Uses whichever camera FindObjectOfType returns first; with no camera this throws.
		float targetHeight = pNormalizedHeight * Object.FindObjectOfType<Camera>().pixelHeight;
		// GUIStyle is a reference type, so the caller's style is modified and left at the found
		// size.
		GUIStyle tempStyle = pStyle;
		GUIContent queryContent = new GUIContent("X");
		tempStyle.fontSize = 1;
		// Steps up one point at a time until the letter "X" reaches the target height, capped at
		// 1000.
		while(tempStyle.CalcSize(queryContent).y < targetHeight && tempStyle.fontSize < 1000) {
			tempStyle.fontSize += 1;
		}
		Debug.LogError("f: " + tempStyle.fontSize + ", height: " + tempStyle.CalcSize(queryContent).y + ", actualheight: " + targetHeight);
		return tempStyle.fontSize;
	}
}
