using System.Collections.Generic;
using System;
using UnityEngine;

public class TrackingCamera : MonoBehaviour {
    //NOTE: for now points are expected to be in world coords, change this if you need otherwise. the code should handle it

    public bool allowOffsetNudge = true;
    public float nudgeFactor = 1f;

    public bool m_enableTracking = true;

    public const string kTeleportTriggerKey = "TriggerTeleport";

    private List<Transform> transformsToTrack;
    private List<Character> trackedCharacters;
    public float maxOffscreenTime = 0;
    public Vector3 viewOffset = new Vector3();
    private Vector3 defaultViewOffset = new Vector3();
    private Vector2 screenShakeOffset = new Vector2();

    #region Splitscreen
    /// <summary>
    /// Virtual GUI resolution. A real camera size divided by it gives the GUI scale, so on a
    /// 2732x1536 screen both axes scale by 2.
    /// </summary>
    private static float virtualWidth = 1366f;
    private static float virtualHeight = 768f;
    public static TrackingCamera mainCamera;

    private static bool sIsSplitscreen = false;
    /// <summary>
    /// Seconds that a split or merge request must hold before the mode flips, so a player hovering
    /// at the screen edge does not make it flicker.
    /// </summary>
    private const float sScreenSplitHysteresisDuration = 0.5f;
    private static float sScreenSplitHysteresisTimer = 0f;
    /// <summary>
    /// Indexed by the number of player cameras minus one, then by the camera slot. Each row is x,
    /// y, width, height in normalized viewport units.
    /// </summary>
    static float[][,] kSplitscreenPositions = new float[][,]{
        // PROXY Full screen
        new float[,] { {0f, 0f, 1f, 1f} },
        
        // PROXY Halves
        new float[,] { {0f, 0f, 0.5f, 1f},
                       {0.5f, 0f, 0.5f, 1f} },
    };
    #endregion

    //PUBLIC METHODS

    /// <summary>
    /// Sets up the tracking lists and caches the camera component.
    /// The main camera also registers itself and sets up the GUI scale matrix.
    /// </summary>
    void Start() {
        transformsToTrack = new List<Transform>();
        trackedCharacters = new List<Character>();

        // Kept so the offset can be restored after a nudge. It must be read before anything
        // changes viewOffset.
        defaultViewOffset = viewOffset;

        mCameraComponent = GetComponent<Camera>();

        // Only one camera should set this flag. The static mainCamera always points at the last
        // one to run Start.
        if (m_isMainCamera) {
            mainCamera = this;

            float scaleX = mCameraComponent.pixelWidth / virtualWidth;
            float scaleY = mCameraComponent.pixelHeight / virtualHeight;
            Vector3 scale = new Vector3(scaleX, scaleY, 1f);
            guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
            GUI.matrix = guiMatrix;
        }
    }

    #region Delegates
    public System.Action m_popInCallbacks;
    public static GameObject m_popper;
    #endregion

    void OnGUI() {
    }

    public static Matrix4x4 guiMatrix;
    public static Vector2 GetGuiScale() {
        Camera lMainCamera = mainCamera.GetComponent<Camera>();
        float cX = lMainCamera.pixelWidth / virtualWidth;
        float cY = lMainCamera.pixelHeight / virtualHeight;
        return new Vector2(cX, cY);
    }

    void Update() {

        // The toggle is static, so only the main camera reads the key.
        if (m_isMainCamera && Input.GetKeyDown(KeyCode.F)) {
            ToggleSplitscreen();
        }

        if (!m_enableTracking) {
            return;
        }

        ProcessViewOffsetNudge();

        //We should do nothing except eitehr clear or fill our list until that logic is sorted
        //when even newly joining players are already dead, solve the problems HERE
        if (m_isMainCamera && transformsToTrack.Count == 0) {
            transform.position = Vector2.zero;
            return;
        }

        UpdateScreenShake();

        // Follow stops once everyone is dead, so the camera stays where the last player fell.
        if (!!QuestManager.staticReference && !QuestManager.staticReference.IsEveryoneDead()) {
            transform.position = (AveragePosition() + new Vector3(viewOffset.x, viewOffset.y, viewOffset.z) + (Vector3)screenShakeOffset);
        }

        if (m_isMainCamera) {
            int lCharsOffscreen = 0;
            foreach (var character in trackedCharacters) {
                // The padding is a tenth of the virtual width and a sixth of the virtual height,
                // about 137 by 128 units. It is measured against screen pixels, not against the
                // scaled GUI size.
                bool isOnscreen = isOnScreen(character.transform.position, new Vector2(virtualWidth / 10f, virtualHeight / 6f));
                if (!isOnscreen) {
                    lCharsOffscreen += 1;
                    // A character left off screen for maxOffscreenTime is brought back.
                    if (character.offscreenTimeRemaining == Mathf.NegativeInfinity) {
                        character.BeginOffscreenCountdown(maxOffscreenTime);
                    }
                } else {
                    character.HaltOffscreenCountdown();
                }
            }

            // Either request makes the timer count. The mode changes only after it has been
            // requested for the whole hysteresis duration.
            bool requestSplitscreen = sIsSplitscreen == false && lCharsOffscreen > 0;
            bool requestHalfScreen = sIsSplitscreen == true && lCharsOffscreen == 0;

            // Hysteresis on Split screen
            if (requestSplitscreen || requestHalfScreen) {
                sScreenSplitHysteresisTimer += Time.deltaTime;

                if (sScreenSplitHysteresisTimer >= sScreenSplitHysteresisDuration) {
                    sScreenSplitHysteresisTimer = 0f;
                    ToggleSplitscreen();
                }
            } else {
                sScreenSplitHysteresisTimer = 0f;
            }
        }
    }

    void FixedUpdate() {
        // We don't use the normal Update in transitionsTology as it could be off-sync.
        // Make sure this is physics synced
        if (!m_isMainCamera || !LevelAssembler.IsInTransitionState()) {
            return;
        }

        // Both the camera and every character are raised by 10000 once. The check on y stops the
        // shift from stacking on later ticks.
        if (this.transform.position.y < 10000) {
            this.transform.position += new Vector3(0, 10000, 0);

            foreach (var character in trackedCharacters) {
                Vector3 lPosition = character.rootRigidbody2D.position;
                lPosition.y += 10000;
                character.rootRigidbody2D.position = lPosition;
            }
        }
    }

    //this has to change when we go to N players
    public void HackBackToStart() {
        HackBackToStart(Vector3.zero);
    }

    public void HackBackToStart(Vector3 pOffset) {
        // Every character is put at the same point, on top of each other, with x clamped to 1.5 to
        // 3.5 and y set to 10.
        foreach (Character character in trackedCharacters) {
            // Get the screen start point
            Vector3 lPos = transform.position;
            lPos.x = Mathf.Clamp(lPos.x, 1.5f, 3.5f);
            lPos.y = 10f;

            //apply a little damping to curtail velocity already here
            character.rootRigidbody2D.position = lPos + pOffset;
            // Keeps 10% of the velocity so the landing is softened but not frozen.
            character.rootRigidbody2D.velocity *= 0.1f;
        }
    }

    public void EventPopInTeleportTarget() {
        // Message to complete our wardrobe fun.
        if (m_popInCallbacks != null) {
            m_popInCallbacks();
        }

        // The popper is consumed after one use. Later calls do nothing until m_popper is set
        // again.
        if (m_popper != null) {
            m_popper.SetActive(true);
            m_popper = null;
        }
    }

    #region private methods
    private void ProcessViewOffsetNudge() {
    }

    #endregion

    #region helper methods
    /// <summary>
    /// Determines whether the specified point is on screen. Use the overload without padding if you just want to know if it's in the current pixels.
    /// </summary>
    /// <returns><c>true</c> if this instance is on screen the specified point; otherwise, <c>false</c>.</returns>
    /// <param name="point">Point.</param>
    public bool isOnScreen(Vector3 point) {
        return isOnScreen(point, Vector2.zero);
    }

    public bool isOnScreen(Vector3 point, Vector2 padding) {
        Camera cam = GetComponent<Camera>();
        Vector2 screenPos = cam.WorldToScreenPoint(point);

        if (screenPos.x < padding.x) {
            return false;
        }

        if (screenPos.y < padding.y) {
            return false;
        }

        if (screenPos.x > Screen.width - padding.x) {
            return false;
        }

        if (screenPos.y > Screen.height - padding.y) {
            return false;
        }

        return true;
    }

    public bool isOnScreen(Bounds bounds) {
        // Only two opposite corners are checked.
        Vector3 topLeft = bounds.center - bounds.extents;
        Vector3 bottomRight = bounds.center + bounds.extents;
        if (isOnScreen(topLeft) && isOnScreen(bottomRight)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Determines the average of the transforms we are tracking
    /// </summary>
    /// <returns>The position.</returns>
    public Vector3 AveragePosition() {
        List<GameObject> exclusionList = new List<GameObject>();
        foreach (var character in trackedCharacters) {
            if (character.isGhost) {
                exclusionList.Add( character.transform.parent.gameObject );
            }
        }

        // When every tracked transform belongs to a ghost, or nothing is tracked, the camera holds
        // its current position.
        if (exclusionList.Count == transformsToTrack.Count) {
            return transform.position;
        }

        return AveragePosition(exclusionList);
    }

    /// <summary>
    /// Determines the average of the transforms we are tracking
    /// </summary>
    /// <returns>The position.</returns>
    public Vector3 AveragePosition(GameObject exclusion) {
        List<GameObject> exclusionList = new List<GameObject>();
        exclusionList.Add(exclusion);

        return AveragePosition(exclusionList);
    }

    public Vector3 AveragePosition(List<GameObject> exclusion) {
        if (transformsToTrack.Count == 0) {
            return Vector3.zero;
        }
        Vector3 totalPos = new Vector3(0,0,0);
        int posCount = 0;
        foreach (Transform tr in transformsToTrack) {
            // Objects are matched by GameObject. If every transform is excluded, posCount stays 0
            // and the division gives NaN.
            if (!exclusion.Contains(tr.gameObject)) {
                posCount++;
                totalPos += tr.position;
            }
        }
        totalPos /= posCount;
        return totalPos;
    }

    /// <summary>
    /// Adds to tracked objects.
    /// The given argument will be added to the list of objects to be centered on if its in the bounds.
    /// </summary>
    /// <param name="t">Transform to observe</param>
    public void AddToTrackedObjects(Transform t) {
        transformsToTrack.Add(t);

        Character lChar = t.GetComponentInChildren<Character>();
        // Only transforms with a Character somewhere below them take part in the ghost and
        // offscreen checks.
        if (!!lChar) {
            trackedCharacters.Add(lChar);
        }
    }

    /// <summary>
    /// Removes a Transform from tracked objects, along with its character if it has one.
    /// </summary>
    /// <param name="t">Transform to remove</param>
    public void RemoveFromTrackedObjects(Transform t) {
        transformsToTrack.Remove(t);

        Character lChar = t.GetComponentInChildren<Character>();
        if (!!lChar) {
            trackedCharacters.Remove(lChar);
        }
    }
    #endregion

    #region Shake stuff
    private float screenShakeDecayRate;

    public static void SetScreenShake(Vector2 maxMagnitude, float decayRate) {
        if (mainCamera == null) {
            return;
        }

        // Magnitude is set straight away, not added, so a new shake replaces any shake still
        // running.
        mainCamera.screenShakeOffset = maxMagnitude;
        mainCamera.screenShakeDecayRate = decayRate;
    }

    private static void UpdateScreenShake() {
        if (mainCamera.screenShakeOffset.magnitude > 0f) {
            // Multiplying by the negated rate flips the direction every frame. A rate below 1
            // makes it shrink, for example 0.5 gives 1, -0.5, 0.25. A rate of 1 or more never dies
            // out.
            mainCamera.screenShakeOffset *= -mainCamera.screenShakeDecayRate;
        }
    }
    #endregion

    #region Line Rendering - Moved to Utility

    //Create line material
    public static Material lineMaterial;
    static void CreateLineMaterial() {
        if (!lineMaterial) {
            // Unity has a built-in shader that is useful for drawing
            // simple colored things.
            lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
                "SubShader { Pass { " +
                "    Blend SrcAlpha OneMinusSrcAlpha " +
                "    ZWrite Off Cull Off Fog { Mode Off } " +
                "    BindChannels {" +
                "      Bind \"vertex\", vertex Bind \"color\", color }" +
                "} } }");
            // HideAndDontSave keeps the runtime material out of the scene and stops it being
            // unloaded with the scene.
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    #endregion

    /// <summary>
    /// Triggers the teleport animation on the main camera.
    /// </summary>
    public static void TriggerPop() {
        Animator lAnimator = mainCamera.GetComponent<Animator>();

        lAnimator.SetTrigger(kTeleportTriggerKey);
    }

    public static void ToggleSplitscreen() {
        ToggleSplitscreen(!sIsSplitscreen);
    }

    /// <summary>
    /// IF YOU CALL THIS IN AWAKE YOU ARE AN IDIOT, MOVE YOUR LOGIC INTO START
    /// </summary>
    public static void ToggleSplitscreen(bool flag) {
        // mainCamera is only set in Start, so calls made before then are silently ignored.
        if (!mainCamera) return; // no op if its too early

        sIsSplitscreen = flag; // set my hat

        // Loop through all cameras and set which ones are enabled / disabled
        TrackingCamera[] lAllTrackingCameras = FindObjectsOfType<TrackingCamera>();

        // This assumes exactly one main camera among all cameras found. With N player cameras, row
        // N-1 of the position table is used. Two player cameras is the largest count the table
        // covers.
        int lPlayerCameraIndex = lAllTrackingCameras.Length - 1;
        int lSplitCameraIndex = 0;

        foreach (TrackingCamera lTrackingCamera in lAllTrackingCameras) {

            // Sets the MAIN camera
            lTrackingCamera.mCameraComponent.enabled = lTrackingCamera.m_isMainCamera ? !sIsSplitscreen : sIsSplitscreen;

            // Sets the Player cameras
            if (sIsSplitscreen == false) continue; // No need to move on if its not split
            if (lTrackingCamera.m_isMainCamera == true) continue; // Ignore if its a main camera lol

            // Set the rect
            Rect lSplitRect = new Rect();
            lSplitRect.x = kSplitscreenPositions[lPlayerCameraIndex - 1][lSplitCameraIndex, 0];;
            lSplitRect.y = kSplitscreenPositions[lPlayerCameraIndex - 1][lSplitCameraIndex, 1];
            lSplitRect.width = kSplitscreenPositions[lPlayerCameraIndex - 1][lSplitCameraIndex, 2];
            lSplitRect.height = kSplitscreenPositions[lPlayerCameraIndex - 1][lSplitCameraIndex, 3];

            // The player cameras should spawn as children of this hierarchy as it will make the swap smoother
            Camera lCameraComponent = lTrackingCamera.GetComponent<Camera>();
            lCameraComponent.rect = lSplitRect;

            // Increment the view rect index
            lSplitCameraIndex += 1;
        }
    }

    [HideInInspector]
    public Camera mCameraComponent;
    public bool m_isMainCamera;
}
