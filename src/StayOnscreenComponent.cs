/*
 * Keeps an object on screen while it follows a parent it no longer belongs to. Start detaches it
 * and remembers the parent and its local offset. Each Update moves it to the parent's position
 * plus that offset, asks the TrackingCamera whether the chosen boundary is on screen, clamps the
 * position if not, and restores the starting rotation. With initializationOnly set, the first
 * Update reattaches the object and disables the component.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class StayOnscreenComponent : MonoBehaviour
{
    private Transform pseudoParent;
    private SpriteRenderer sr;
    private BoxCollider2D boxCollider;
    private CircleCollider2D circleCollider;
    private Quaternion initialRotation;
    private TrackingCamera localCamera;
    private Vector3 pseudoParentOffset;
    public bool initializationOnly;

    public eOnscreenDetectionOverride onscreenDetectionOverride;

    void Start()
    {
        // Read before detaching, while localPosition is still relative to the parent.
        pseudoParentOffset = transform.localPosition;
        pseudoParent = transform.parent;

        // Once detached, the parent's rotation and scale no longer apply; only its position is
        // followed.
        transform.parent = null;

        sr = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        circleCollider = GetComponent<CircleCollider2D>();

        initialRotation = transform.rotation;
        localCamera = FindObjectOfType<TrackingCamera>();

        if(onscreenDetectionOverride != eOnscreenDetectionOverride.Default)
        {
            Debug.LogWarning("WARNING: " + name + " is trying to use a non-default detection method, which is not yet implmented. It will use the default method.");
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (pseudoParent)
        {
            // Plain addition ignores the parent's rotation. A parent at (5, 0, 0) with offset (1,
            // 2, 0) puts this at (6, 2, 0).
            transform.position = pseudoParent.transform.position + pseudoParentOffset;
        }

        if (!isOnScreen())
        {
            ClampPositionToScreen();
        }

        transform.rotation = initialRotation;

        // After one pass the clamped position stays, now under the parent again.
        if(initializationOnly)
        {
            ReparentAndDisable();
        }

    }

    private void ReparentAndDisable()
    {
        transform.parent = pseudoParent;
        enabled = false;
    }

    private bool isOnScreen()
    {

        var lMethodToUse = MethodToUse();
        if(lMethodToUse == eOnscreenDetectionOverride.UseBoxCollider)
        {
            return IsBoxColliderOnScreen();
        }
        else if (lMethodToUse == eOnscreenDetectionOverride.UseCircleCollider)
        {
            return IsCircleColliderOnScreen();
        }
        else if (lMethodToUse == eOnscreenDetectionOverride.UseSpriteBounds)
        {
            return IsSpriteOnScreen();
        }

        // Reached only when MethodToUse found no boundary, which counts as off screen.
        return false;
    }

    private bool IsSpriteOnScreen()
    {
        return localCamera.isOnScreen(sr.sprite.bounds);
    }

    private bool IsBoxColliderOnScreen()
    {
        return localCamera.isOnScreen(boxCollider.bounds);
    }

    private bool IsCircleColliderOnScreen()
    {
        return localCamera.isOnScreen(circleCollider.bounds);
    }

    /// <summary>
    /// Checks sprite, then box collider, then circle collider. Default takes the first one present.
    /// An override is taken only if its component exists; otherwise the search falls through. With
    /// nothing usable, it logs a warning and returns Default.
    /// </summary>
    private eOnscreenDetectionOverride MethodToUse()
    {

        if (sr)
        {
            if (onscreenDetectionOverride == eOnscreenDetectionOverride.Default || onscreenDetectionOverride == eOnscreenDetectionOverride.UseSpriteBounds)
            {
                return eOnscreenDetectionOverride.UseSpriteBounds;
            }
        }

        if (boxCollider)
        {

            if (onscreenDetectionOverride == eOnscreenDetectionOverride.Default || onscreenDetectionOverride == eOnscreenDetectionOverride.UseBoxCollider)
            {

                return eOnscreenDetectionOverride.UseBoxCollider;

            }
        }

        if (circleCollider)
        {
            if (onscreenDetectionOverride == eOnscreenDetectionOverride.Default || onscreenDetectionOverride == eOnscreenDetectionOverride.UseCircleCollider)
            {

                return eOnscreenDetectionOverride.UseCircleCollider;

            }

        }

        Debug.LogWarning("WARNING: " + name + " has a StayOnScreenComponent but no valid boundary - add a sprite, box collider or circle collider");
        return eOnscreenDetectionOverride.Default;
    }

    private void ClampPositionToScreen()
    {

        // Only sprite bounds can be clamped; an off-screen object with a collider boundary is left
        // where it is.
        eOnscreenDetectionOverride lMethodToUse = MethodToUse();

        if(lMethodToUse == eOnscreenDetectionOverride.UseSpriteBounds)
        {
            ClampSpritePositionToScreen();
        }

    }

    private void ClampSpritePositionToScreen()
    {
        var lCam = localCamera.GetComponent<Camera>();

        var lTopLeft = lCam.ScreenToWorldPoint(new Vector3(0, Screen.height));
        var lBottomRight = lCam.ScreenToWorldPoint(new Vector3(Screen.width, 0));

        // Each edge is pulled in by half the sprite's size so the whole sprite stays visible. With
        // world x from -8 to 8 and a sprite 2 wide, x is clamped to [-7, 7]. The sprite's own
        // bounds are used, without the transform's scale.
        float lLeftBound = lTopLeft.x + sr.sprite.bounds.size.x / 2;
        float lRightBound = lBottomRight.x - sr.sprite.bounds.size.x / 2;
        float lBottomBound = lBottomRight.y + sr.sprite.bounds.size.y / 2;
        float lTopBound = lTopLeft.y - sr.sprite.bounds.size.y / 2;
        var lClampedPos = new Vector3(Mathf.Clamp(transform.position.x, lLeftBound, lRightBound), Mathf.Clamp(transform.position.y, lBottomBound, lTopBound), transform.position.z);
        transform.position = lClampedPos;

    }

    public enum eOnscreenDetectionOverride
    {
        Default,
        UseSpriteBounds,
        UseBoxCollider,
        UseCircleCollider

    }
}
