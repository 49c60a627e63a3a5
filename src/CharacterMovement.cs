/*
 * Drives a character's walking, jumping, sliding, aiming and elevator riding from the owner's
 * input axes and buttons. Update handles aiming, elevator entry, jumps and slide starts, pins the
 * body to the elevator while riding, and eases the arms back from weapon kick; FixedUpdate then
 * sets walk velocity and animator speed. A slide steps through eSlideState by timed Invoke calls,
 * a ground and speed check in ProcessWalk, and a call to the public EventSlideRecoveryComplete;
 * its collider physics materials are swapped at the start and restored at the end. Boarding an
 * elevator swaps sprite materials and makes the body kinematic, and offboarding undoes both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterMovement : MonoBehaviour {
	public float jumpForce;
	public float walkAccelerationScalar;
	public float maxWalkSpeed;
	public float walkAnimScalar;


	/// <summary>
	/// The Character on the same object, set in Start; it supplies input, ghost and gunmud state,
	/// and the elevator references.
	/// </summary>
	Character owner;

	public OnGroundSensor onGroundSensor;
	public OnGroundSensor ledgeHangSensor;

	Animator animator;
	Gun gunComponent;

	/// <summary>
	/// Stored by UpdateAiming before the ghost and eight-way changes, so ProcessWalk and
	/// ProcessElevatorEntry see the raw stick values.
	/// </summary>
	float lastHorizontalInput;
	float lastVerticalInput;

	/// <summary>
	/// Toggled only by ChangeFacing. UpdateAiming calls that when h is negative while this is
	/// false, or positive while it is true.
	/// </summary>
	bool isFacingRight = false;

	Transform weaponArm;
	Transform weaponSupportArm;

	Vector3 weaponKickOffset;
	Vector3 weaponKickOrigin;
	Vector3 weaponSupportKickOrigin;
		

	bool isInMenuControlMode; // A menu is open or otherwise interfacing with UI; disable turns/jumps and maybe other controls.

	bool _isElevatorPassenger; // an elevator carrying me, turn off controls briefly

	public float returnToBaseDelay; // how long after being ghostified do we actually ghost 

	public Rigidbody2D rootRigidbody2D;

#region Slide implementation variables

	public float slideDuration = 0.75f;
	public float slideCooldown = 0.75f;

	public enum eSlideState
	{
		ready,
		slideBegun,
		sliding,
		slideRecovering,
		slideOnCooldown
	}
	
	/// <summary>
	/// Order: ready, then slideBegun (PerformSlide), sliding (SetMidSlide 0.5 s later),
	/// slideRecovering (CompleteSlideLoop), slideOnCooldown (EventSlideRecoveryComplete), and ready
	/// again after slideCooldown.
	/// </summary>
	eSlideState slideState;
	public float slideStopThreshold = 0.05f; //if anim is also playing, the animation will win and end the slide state early anyway

	public float slideBoost = 10.0f;
	
	/// <summary>
	/// Maps each collider on slideCollider to its material from before the slide. SetPhysMat
	/// creates it and RestorePhysMat empties it.
	/// </summary>
	Dictionary<Collider2D, PhysicsMaterial2D> lastPhysMat;
	public PhysicsMaterial2D slidePhysMat;

	public GameObject slideCollider;

	/// <summary>
	/// Set when a slide is asked for before the animator exists; PerformPendingSlide retries 0.1 s
	/// later with the stored mode.
	/// </summary>
	bool pendingSlide = false;
	PendingSlideMode pendingSlideForceMode = PendingSlideMode.Natural;
	private enum PendingSlideMode
	{
		Natural,
		ForceAir,
		ForceGround
	}

	private BoinkComponent m_frobHint;

	Dictionary<SpriteRenderer, Material> preElevatorMaterials;

#endregion

	bool isEightWayAimer = true;
	/// <summary>
	/// With eight-way aiming, a vertical input whose magnitude is at or below this becomes 0.
	/// </summary>
	float verticalEightWayThreshold = 0.2f; // sigh; just enough to snatch measurement error from stick rolloff, the jerk

	public bool isElevatorPassenger
	{
		get
		{
			return _isElevatorPassenger;
		}
	}
	
	public bool isSliding
	{
		get
		{
			// ready and slideOnCooldown count as not sliding, so walking, jumping and turning
			// resume during the cooldown.
			return (slideState == eSlideState.slideBegun || slideState == eSlideState.sliding || slideState == eSlideState.slideRecovering);
		}
	}

	void PerformPendingSlide()
	{
		PerformSlide(true, pendingSlideForceMode);
	}

	public void ForceSlide()
	{
		PerformSlide(true, PendingSlideMode.Natural);
	}

	/// <summary>
	/// Skips the ready check. The ground flag replaces the animator's isOffGround for this slide.
	/// </summary>
	public void ForceSlide(bool isOnGround)
	{
		PerformSlide(true, isOnGround ? PendingSlideMode.ForceGround : PendingSlideMode.ForceAir);
	}

	/// <summary>
	/// Needs a parent that holds the Rigidbody2D and has a FrobIndicator child carrying a
	/// BoinkComponent. The arms' starting local positions become the kick rest points.
	/// </summary>
	void Start () {
		owner = GetComponent<Character>();
		animator = GetComponent<Animator>();
		gunComponent = GetComponent<Gun>();
		m_frobHint = this.transform.parent.GetComponentInChildren<FrobIndicator>().GetComponent<BoinkComponent>();
		rootRigidbody2D = transform.parent.GetComponent<Rigidbody2D>();
		slideState = eSlideState.ready;

		weaponArm = Utility.RecursiveChildFinder(transform, "ArmNear");
		weaponKickOrigin = weaponArm.localPosition;
		weaponKickOffset = weaponKickOrigin;

		weaponSupportArm = Utility.RecursiveChildFinder(transform, "ArmFar");
		weaponSupportKickOrigin = weaponSupportArm.localPosition;

		StartCoroutine(PostCreateSetup());
	}

	/// <summary>
	/// Waits until onGroundSensor is assigned before registering both landing callbacks, so
	/// ledgeHangSensor must be set by then.
	/// </summary>
	IEnumerator PostCreateSetup()
	{
		yield return new WaitForEndOfFrame();
		while (!onGroundSensor)
		{
			yield return new WaitForEndOfFrame();
		}
		onGroundSensor.RegisterLandedCallback(OnLanding);
		ledgeHangSensor.RegisterLandedCallback(OnLedgeHang);
	}
	
	/// <summary>
	/// Menu mode skips only the input steps; elevator pinning and kick easing still run.
	/// </summary>
	void Update () {
		if (!isInMenuControlMode)
		{
			UpdateAiming(owner.GetPlayerAxis("L_XAxis"),owner.GetPlayerAxis("L_YAxis"));
			ProcessElevatorEntry();
			ProcessJump();
			if (owner.GetPlayerButtonDown ("X"))
			{
				PerformSlide();
			}
		}

		if (isElevatorPassenger)
		{
			owner.rootRigidbody2D.position = owner.transitElevator.transitPosition;
		}

		UpdateWeaponKickOffset();
	}

	/// <summary>
	/// Active slide states return at once. Otherwise the slide starts when ready or when forced, so
	/// a forced slide can also start during cooldown.
	/// </summary>
	void PerformSlide(bool force = false, PendingSlideMode forceMode = PendingSlideMode.Natural) {
		if (slideState == eSlideState.slideBegun || slideState == eSlideState.slideRecovering || slideState == eSlideState.sliding)
		{
			return;
		}

		if (slideState == eSlideState.ready || force)
		{
			if (animator == null)
			{ 
				pendingSlide = true;
				pendingSlideForceMode = forceMode;
				Invoke("PerformPendingSlide", 0.1f);
				return;
			}
			else
			{
				pendingSlide = false;
				pendingSlideForceMode = PendingSlideMode.Natural;
			}

			// A natural slide keeps the animator's airborne flag, while a forced one sets it from
			// the mode.
			bool isOffGround = animator.GetBool("isOffGround");
			if (force)
			{
				isOffGround = (forceMode == PendingSlideMode.ForceAir);
			}
			
			animator.SetBool("isOffGround", isOffGround);
			SetPhysMat(slidePhysMat);
			animator.speed = 1;
			animator.SetBool("isSliding",true);
			// Adds the boost in the facing direction: x velocity 3 and a sign of -1 from the scale
			// with slideBoost 10 give 3 - 10 = -7.
			Single slideX = rootRigidbody2D.velocity.x + (slideBoost * Utility.Sign(transform.localScale.x));
			rootRigidbody2D.velocity = new Vector2(slideX,rootRigidbody2D.velocity.y);

			slideState = eSlideState.slideBegun;
			// ProcessWalk checks for the end of a slide only in the sliding state, so speed cannot
			// end it in the first 0.5 s.
			Invoke("SetMidSlide",0.5f);
		}
	}
	
	void SetMidSlide()
	{
		slideState = eSlideState.sliding;
	}
	
	/// <summary>
	/// Reached from ProcessWalk once grounded and below slideStopThreshold. It zeroes horizontal
	/// velocity so the recovery does not drift.
	/// </summary>
	void CompleteSlideLoop()
	{
		RestorePhysMat();
		animator.SetBool("isSliding",false);
		rootRigidbody2D.velocity = new Vector2(0,rootRigidbody2D.velocity.y);
		slideState = eSlideState.slideRecovering;
	}
	
	/// <summary>
	/// Not called anywhere in this class; the state stays slideRecovering until something else
	/// calls it.
	/// </summary>
	public void EventSlideRecoveryComplete()
	{
		slideState = eSlideState.slideOnCooldown;
		Invoke("SlideCooldownElapsed",slideCooldown);
	}
	
	void SlideCooldownElapsed()
	{
		slideState = eSlideState.ready;
	}
		
	
	/* There are possible gameplay implications of using a modified physics material.
	 * Rather than simply adding "incremental" traction, we could actually modify traction
	 * outright. Since this could, in theory, reduce traction from out under feet(.poop), we'll use
	 * a dictionary to allow for intermediates as that behavior may prove desirable and we also
	 * want to allow for reverting back to what the GameObject's collider originally had.
	 */
	void SetPhysMat(PhysicsMaterial2D physMat)
	{
		// The dictionary is created only when some collider gets swapped. If every collider
		// already has the slide material, the previous entries remain.
		Boolean dictInit = false;
		Collider2D[] allColliders = slideCollider.GetComponents<Collider2D>();
		foreach (Collider2D c in allColliders)
		{
			if (c.sharedMaterial == slidePhysMat)
			{
				Debug.LogError("Error! that's already got the sliding physmat; how did we get here?");
			}
			else
			{
				if (!dictInit)
				{
					dictInit = true;
					lastPhysMat = new Dictionary<Collider2D, PhysicsMaterial2D>();
				}
				lastPhysMat.Add(c,c.sharedMaterial);
				c.sharedMaterial = slidePhysMat;
			}
		}
	}
		
	
	/// <summary>
	/// Needs SetPhysMat to have run before, because lastPhysMat is created only there.
	/// </summary>
	void RestorePhysMat()
	{
		foreach (KeyValuePair<Collider2D,PhysicsMaterial2D> c in lastPhysMat)
		{
			c.Key.sharedMaterial = c.Value;
		}
		lastPhysMat.Clear();
	}
	
	/// <summary>
	/// Eight-way example: h 0.7 and v 0.1 become h 0.5 and v 0, so the arm angle is atan(0) = 0. A
	/// ghost ignores the stick and aims straight up when the Triggers axis is below -0.1, and
	/// straight down otherwise.
	/// </summary>
	void UpdateAiming(float h, float v) {
		lastHorizontalInput = h;
		lastVerticalInput = v;
		if ((h < 0.0f && !isFacingRight) || h > 0.0f && isFacingRight) {
			ChangeFacing();
		}
		if (owner.isGhost) {
			h = 0.0f;
			v = owner.GetPlayerAxis("Triggers") < -0.1f ? 1 : -1; // f o r  h a u n t i n g (ever leftist)
		}
		if (isEightWayAimer) {
			h = Utility.Sign(h)*0.5f;
			v = Mathf.Abs(v) > verticalEightWayThreshold ? 0.5f*Utility.Sign(v) : 0f;
		}

		if (gunComponent) {
		    gunComponent.SetAim(h, v);
		}
		if (weaponArm) {
		    Single newArmRotation = 0.0f;
		    if (h != 0.0f || v != 0.0f) {
				if (h == 0.0f) {
					newArmRotation = 90 * Utility.Sign(v);
				} else {
					// Mathf.Rad2Deg converts radians to degrees; e.g. h 0.5, v 0.5 with positive
					// scale gives 45. The scale sign mirrors the angle when the sprite is flipped.
					newArmRotation = (Mathf.Atan(v / h * Utility.Sign(transform.localScale.x)) * Mathf.Rad2Deg);
				}
		    }
		    // Sets both arms to the same z rotation in world space.
		    weaponArm.transform.eulerAngles = new Vector3(0.0f, 0.0f, newArmRotation);
			if (weaponSupportArm) {
				weaponSupportArm.transform.eulerAngles = new Vector3(0.0f, 0.0f, newArmRotation);
			}
		}
	}
	
	/// <summary>
	/// Skipped while sliding, so the speed 1 set by PerformSlide holds. Example: maxWalkSpeed 5,
	/// input 1 and velocity 2 give a delta of 3; adding 1 makes 4, which is then times
	/// walkAnimScalar. A ghost, or a speed up to 0.05, plays at speed 1.
	/// </summary>
	void UpdateAnimPropertySpeed()
	{
		if (!isSliding)
		{
			float animSpeed = 1;
			float currentHorizVelocity = Mathf.Abs(rootRigidbody2D.velocity.x);
			
			if (!owner.isGhost && currentHorizVelocity > 0.05)
			{
				float velocityDelta = ((lastHorizontalInput * maxWalkSpeed) - rootRigidbody2D.velocity.x);
				velocityDelta += (1*Utility.Sign(velocityDelta));
				animSpeed = Mathf.Abs(velocityDelta * walkAnimScalar);
			}
			
			animator.SetFloat("speed",currentHorizVelocity);
			animator.speed = animSpeed;
		}
	}
	
	/// <summary>
	/// Mirrors the whole transform by negating its x scale. This is refused while sliding, which
	/// keeps the slide boost direction.
	/// </summary>
	void ChangeFacing() {
		if (isSliding) {
			return;
		}
		isFacingRight = !isFacingRight;
		
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;

		owner.FlipPlayerInfo();
	}

	void FixedUpdate() {
		if (!GetComponent<NetworkView>().isMine) {
		}
		// Runs before the animation update so the animator reads the velocity just set.
		ProcessWalk();
		UpdateAnimPropertySpeed();
	}
	
	void ProcessWalk() {
		// A passenger's kinematic body is placed by Update, so its velocity is left alone.
		if (isElevatorPassenger) {
			return;
		}
		
		if (isInMenuControlMode)
		{
			rootRigidbody2D.velocity = new Vector2(0f,rootRigidbody2D.velocity.y);
			return;
		}
		
		if (!isSliding) {
			Single maxVel = maxWalkSpeed * lastHorizontalInput;
			if (maxVel == 0) {
				// With no input, the target is -4 times the current speed, so it brakes hard.
				// Velocity 2 with a scalar of 0.25 gives a target of -8, and the Lerp gives 2 +
				// (-8 - 2) * 0.25 = -0.5.
				maxVel = rootRigidbody2D.velocity.x*-4f; // terrain matters, but merely decreasing by 75 it feels crappy going downhill
			}
			Single newVel = Mathf.Lerp(rootRigidbody2D.velocity.x,maxVel,walkAccelerationScalar);
			Single vVel = rootRigidbody2D.velocity.y;
			// A ghost also eases its vertical speed toward maxWalkSpeed times the raw vertical
			// input.
			if (owner.isGhost) {
				Single maxVVel = maxWalkSpeed * lastVerticalInput;
				vVel = Mathf.Lerp(rootRigidbody2D.velocity.y,maxVVel,walkAccelerationScalar);
			}
			// Scales the eased speed on every physics step, so the reduction builds on the lower
			// velocity of the step before.
			if (owner.isInGunmud) {
				newVel *= GunMud.moveSpeedScalar;
			}
			Vector2 curForce = new Vector2(newVel,vVel);
			rootRigidbody2D.velocity = curForce;
		}
		else if (slideState == eSlideState.sliding && onGroundSensor.isOnGround)
		{
			if (Mathf.Abs(rootRigidbody2D.velocity.x) < slideStopThreshold)
			{
				CompleteSlideLoop();
			}
		}
	}

	/// <summary>
	/// Any horizontal input while riding requests an exit. Touching an elevator without riding
	/// toggles the hint and boards on Y. With no elevator, a hint that is showing is hidden.
	/// </summary>
	void ProcessElevatorEntry()
	{
		if (owner.isGhost)
		{
			return;
		}

		if (isElevatorPassenger && lastHorizontalInput != 0 && owner.touchingElevator)
		{
			Elevator.ePassengerState result = owner.touchingElevator.Exit(owner);
			if (result == Elevator.ePassengerState.JustOffBoarded)
			{
				OffboardElevator();
			}
		}
		else if (!isElevatorPassenger && owner.touchingElevator)
		{
			// A squared scale under 0.01 means the hint is hidden. It is shown or hidden only when
			// its state is Idle.
			if (owner.touchingElevator.state == Elevator.eElevatorState.WaitingForPassengers && m_frobHint.transform.localScale.sqrMagnitude < 0.01f && m_frobHint.state == BoinkComponent.eBoinkState.Idle)
			{
				m_frobHint.BoinkIn();
			}
			else if (owner.touchingElevator.state != Elevator.eElevatorState.WaitingForPassengers && m_frobHint.transform.localScale.sqrMagnitude > 0.01f && m_frobHint.state == BoinkComponent.eBoinkState.Idle)
			{
				m_frobHint.BoinkOut();
			}

			if (owner.GetPlayerButtonDown ("Y"))
			{
				Elevator.ePassengerState result = owner.touchingElevator.Enter(owner);
				if (result == Elevator.ePassengerState.JustBoarded)
				{
					BoardElevator();
				}
			}
		}
		else if (m_frobHint.transform.localScale.sqrMagnitude > 0.01f)
		{
			if (m_frobHint.state == BoinkComponent.eBoinkState.Idle)
			{
				m_frobHint.BoinkOut();
			}
		}
	}

	/// <summary>
	/// Saves each child sprite's material before the swap, so OffboardElevator can restore it. The
	/// transit elevator is set before PassengerBoarded because that call is made through it.
	/// </summary>
	void BoardElevator()
	{
		m_frobHint.BoinkOut();

		preElevatorMaterials = new Dictionary<SpriteRenderer, Material>();
		SpriteRenderer[] allRenderers = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer r in allRenderers)
		{
			preElevatorMaterials.Add(r,r.material);
			r.material = owner.touchingElevator.m_passengerMaterial;
		}

		rootRigidbody2D.isKinematic = true;
		this._isElevatorPassenger = true;
		owner.SetTransitElevator(owner.touchingElevator);
		owner.transitElevator.PassengerBoarded();
	}

	void OffboardElevator()
	{
		// Returns early when not riding, so preElevatorMaterials is never read before
		// BoardElevator creates it.
		if (!_isElevatorPassenger) {
			return;
		}
		foreach (SpriteRenderer r in preElevatorMaterials.Keys)
		{
			r.material = preElevatorMaterials[r];
		}

		rootRigidbody2D.isKinematic = false;
		this._isElevatorPassenger = false;
		// Notifies the elevator before the reference to it is cleared.
		owner.transitElevator.PassengerOffboarded();
		owner.SetTransitElevator(null);
	}
	
	/// <summary>
	/// A jump needs either sensor to report ground. Both sensors are then told, and the ledge-hang
	/// flag is cleared.
	/// </summary>
	void ProcessJump() {
		if (owner.isGhost || isSliding) {
			return;
		}
		
		if (owner.GetPlayerButtonDown ("A") && !isInMenuControlMode) {
			if (onGroundSensor.isOnGround || ledgeHangSensor.isOnGround) {
				animator.SetBool("isLedgeHanging", false);
				rootRigidbody2D.AddForce(new Vector2(0, jumpForce));
				animator.SetBool("isOffGround", true);
				onGroundSensor.ownerJumped();
				ledgeHangSensor.ownerJumped();
			}
		}
	}

	public void OnLanding() {
		animator.SetBool("isOffGround", false);
		animator.SetBool("isLedgeHanging", false);
	}

	/// <summary>
	/// Marks a ledge hang only while airborne.
	/// </summary>
	public void OnLedgeHang() {
		if (animator.GetBool("isOffGround")) {
			animator.SetBool("isLedgeHanging", true);
		}
	}

	public void ToggleMenuControlState() {
		isInMenuControlMode = !isInMenuControlMode;
	}
	public void SetMenuControlState(bool pFlag = true) {
		isInMenuControlMode = pFlag;
	}

	/// <summary>
	/// Places both arms at their rest points plus the offset; UpdateWeaponKickOffset then eases
	/// them back.
	/// </summary>
	[RPC]
	public void SetWeaponKickOffset(float newOffsetX, float newOffsetY) {
		Vector2 newKick = new Vector2(newOffsetX, newOffsetY);
		weaponKickOffset = Utility.Flatten(weaponKickOrigin) + newKick;
		weaponArm.transform.localPosition = Utility.Flatten(weaponKickOrigin) + newKick;
		weaponSupportArm.transform.localPosition = Utility.Flatten(weaponSupportKickOrigin) + newKick;
	}
	
	void UpdateWeaponKickOffset() {
		if (weaponKickOffset != weaponKickOrigin) {
			// The factor deltaTime times 10 at 60 fps is about 0.17, so each frame closes about a
			// sixth of the remaining gap.
			weaponArm.transform.localPosition = Vector3.Lerp(weaponArm.transform.localPosition, weaponKickOrigin, Time.deltaTime*10.0f);
			weaponSupportArm.transform.localPosition = Vector3.Lerp(weaponSupportArm.transform.localPosition, weaponSupportKickOrigin, Time.deltaTime*10.0f);
		}
	}
	
	/// <summary>
	/// After returnToBaseDelay it plays the warp-in on every child WarpInComponent and waits on the
	/// first. It then moves to (-11, 7), heals, clears elevator state and respawns a ghost, and
	/// plays the warp-out the same way.
	/// </summary>
	public IEnumerator ReturnToBase()
	{
		yield return new WaitForSeconds(returnToBaseDelay);
		WarpInComponent[] warpComponents = GetComponentsInChildren<WarpInComponent>();
		if (warpComponents != null && warpComponents.Length > 0)
		{
			foreach (WarpInComponent w in warpComponents)
			{
				StartCoroutine(w.BeginWarp(WarpInComponent.eWarpType.warpIn));
			}
			while(!warpComponents[0].isComplete)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		owner.rootRigidbody2D.position = new Vector2(-11f,7f);
		owner.HealToFull();
		ClearElevatorStatus();
		UIGameStatus.staticReference.EnableSpawning();
		if (owner.isGhost)
		{
			owner.Respawn(true);
		}
		owner.ExitedGunmud();
		foreach (WarpInComponent w in warpComponents)
		{
			StartCoroutine(w.BeginWarp(WarpInComponent.eWarpType.warpOut));
		}
		// The length check covers an object with no warp components.
		while (warpComponents.Length > 0 && !warpComponents[0].isComplete)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Exits and restores only if riding. It always clears the passenger flag and the touched
	/// elevator.
	/// </summary>
	public void ClearElevatorStatus()
	{
		if (owner.transitElevator)
		{
			owner.transitElevator.Exit(owner);
			OffboardElevator();
		}
		_isElevatorPassenger = false;
		owner.SetTouchedElevator(null);
	}
}
