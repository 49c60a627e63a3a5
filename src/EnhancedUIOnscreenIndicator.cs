/*
 * Keeps a marker on a tracked object. When that object leaves the tracking camera's view, the
 * marker is clamped to the screen edge and rotated relative to it. Start detaches the marker from
 * its parent, keeps that parent as pseudoParent and registers with the Character beneath it.
 * Update destroys the marker once the tracked object is gone.
 */
using UnityEngine;

public class EnhancedUIOnscreenIndicator : MonoBehaviour {
	TrackingCamera localCamera;
	SpriteRenderer sr;
	SpriteRenderer [] childSR;
	Transform pseudoParent;

	void Start () {
		localCamera = FindObjectOfType(typeof(TrackingCamera)) as TrackingCamera;
		sr = GetComponent<SpriteRenderer>();
		childSR = GetComponentsInChildren<SpriteRenderer>();

		pseudoParent = transform.parent;
		transform.parent = null; // This allows us to have other child indicators for various little things.
		// Requires a Character somewhere under the original parent.
		pseudoParent.GetComponentInChildren<Character>().SetOffscreenIndicator(this);

		if (localCamera == null)
		{
			Debug.LogWarning("Unable to find tracking camera for OnscreenIndicator");
			enabled = false;
		}
	}

	void Update () {
		if (!pseudoParent)
		{
			Destroy(gameObject);
			return;
		}

		// Snapping to the tracked object first means clamping always starts from its true
		// position.
		transform.position = pseudoParent.transform.position;


		if (localCamera && !localCamera.isOnScreen(new Bounds(transform.position, sr.sprite.bounds.size)))
		{
			ClampPositionToScreen();
		}

		// The up axis is set along the vector from the tracked object to the marker, which is
		// nonzero only after clamping.
		transform.rotation= Quaternion.LookRotation(new Vector3(0, 0, 1), this.transform.position - pseudoParent.transform.position);
	}

	void ClampPositionToScreen()
	{
		Vector3 upperLeftVec = this.localCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, Screen.height));
		Vector3 lowerRightVec = this.localCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, 0));

		// Bounds are inset by half the sprite's size so the whole sprite stays visible at the
		// edge.
		float leftBound = upperLeftVec.x + sr.sprite.bounds.size.x/2;
		float rightBound = lowerRightVec.x - sr.sprite.bounds.size.x/2;

		float lowerBound = lowerRightVec.y + sr.sprite.bounds.size.y/2;
		float upperBound = upperLeftVec.y - sr.sprite.bounds.size.y/2;

		Vector2 trueLoc = new Vector2(Mathf.Clamp(transform.position.x, leftBound, rightBound),
		                              Mathf.Clamp(transform.position.y, lowerBound, upperBound));

		transform.position = trueLoc;
	}

	public void SetVisible(bool flag)
	{
		// childSR comes from GetComponentsInChildren and so also contains this object's own
		// renderer.
		sr.enabled = flag;
		foreach(SpriteRenderer childSpRenderer in this.childSR)
		{
			childSpRenderer.enabled = flag;
		}
	}
}
