using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>   This is a transporter component that functions as one half of a 
///             bi-directional elevator, where the second half is its partnering
///             Elevator instance.
/// </summary>
public class Elevator : MonoBehaviour
{
    /// <summary>
    /// Flow: Available, Opening, WaitingForPassengers, Closing, then Transfering if anyone boarded,
    /// otherwise back to Available. On arrival the partner opens, and this side goes to
    /// PartnerInUse.
    /// </summary>
    public enum eElevatorState
    {
        Available = 0,
        PartnerInUse,
        Opening,
        WaitingForPassengers,
        Closing,
        Transfering
    }

    public enum ePassengerState
    {
        NotBoarded = 0,
        JustBoarded,
        AlreadyBoarded,
        JustOffBoarded
    }

    private Animator animator;
    private GameObject statusLight;

    public Color lightColorWhenAvailable;
    public Color lightColorWhenInUse;

    /// <summary>
    /// Characters that have boarded locally; totalPassengerCount is updated separately over RPC and
    /// is what decides whether a transfer happens.
    /// </summary>
    private List<Character> localOccupants;

    public float PassengerBoardingDuration;
    public float TransitDuration;

    private float TransitDurationElapsed;
    private int totalPassengerCount = 0;

    private Elevator _partner;
    private Vector2 _transitPosition;
    private eElevatorState _state;

    public Material m_passengerMaterial;
    private bool isClientWaitingForPartnerAssignment;

    public Elevator partner
    {
        get { return _partner; }
    }
    public Vector2 transitPosition
    {
        get { return _transitPosition; }
    }
    public eElevatorState state
    {
        get { return _state; }
    }

    #region Unity functions

    private void Start()
    {
        // Start elevators as available.
        _state = eElevatorState.Available;
        animator = this.GetComponent<Animator>();
        localOccupants = new List<Character>();

        _transitPosition = transform.position;
        // The transit point sits 0.75 units below the elevator's position.
        _transitPosition.y -= 0.75f;

        // This is a really brittle way of attaching the light.
        foreach (Transform childobject in this.transform)
        {
            if (childobject.name == "elevatorLight")
            {
                statusLight = childobject.gameObject;
            }
        }

        // Throws if there is no child named elevatorLight.
        statusLight.GetComponent<Renderer>().material.color = lightColorWhenAvailable;
    }

    /// <summary>   Checks on, and tracks the state of, the partner elevator.
    /// </summary>
    private void Update()
    {
        // No partner = no partner tracking required.
        if (partner != null)
        {
            // If our partner is busy, our own state is "busy" .
            if (partner.state != eElevatorState.Available && 
                partner.state != eElevatorState.PartnerInUse)
                SetState((int)eElevatorState.PartnerInUse);

            // If we're not actually available, the only possible state is in use from
            // our partner being in use.
            else if (partner.state == eElevatorState.Available && 
                     state == eElevatorState.PartnerInUse)
                SetState((int)eElevatorState.Available);
        }

        // Update our transit position if applicable.
        if (state == eElevatorState.Transfering)
        {
            UpdateTransitPosition();
        }
    }

    private void UpdateTransitPosition()
    {
        TransitDurationElapsed += Time.deltaTime;

        float lerpPhase = TransitDurationElapsed / TransitDuration;
        // The value is capped at 1 so the equality check below fires exactly once the duration has
        // passed.
        lerpPhase = lerpPhase < 1 ? lerpPhase : 1;

        Utility.ClientLog("updated transit position: " + lerpPhase);

        // Moves from this elevator toward the partner over TransitDuration seconds.
        _transitPosition = Vector2.Lerp(transform.position, partner.transform.position, lerpPhase);

        if (lerpPhase == 1)
        {
            TransitComplete();
        }
    }

    private void TransitComplete()
    {
        Utility.ClientLog("transit complete");

        // Empty the elevator, send its occupants to the next stage.
        SetState((int)eElevatorState.PartnerInUse);
        _transitPosition = transform.position;
        // The list itself is passed to the partner, and this side starts a new one so the two
        // never share a list.
        partner.ReceiveOccupants(localOccupants, totalPassengerCount);
        localOccupants = new List<Character>();
        totalPassengerCount = 0;
    }

    public void ReceiveOccupants(List<Character> newOccupants, int newTotalPassengerCount)
    {
        Utility.ClientLog("receiving occupants");
        localOccupants = newOccupants;
        foreach(Character c in localOccupants)
        {
            c.SetTransitElevator(this);
        }
        SetState((int)eElevatorState.Opening);
        totalPassengerCount = newTotalPassengerCount;
    }

    /// <summary>   Called by animation.  Allows some delay to play before players 
    ///             are whisked through.
    /// </summary>
    public IEnumerator EventDoorsOpened()
    {
        if (state == eElevatorState.Opening)
        {
            PauseAnimation();
            SetState((int)eElevatorState.WaitingForPassengers);
            // Pausing the animator holds the doors open while the boarding window counts down in
            // real time.
            yield return new WaitForSeconds(PassengerBoardingDuration);
            ResumeAnimation();
            SetState((int)eElevatorState.Closing);
        }
    }

    public void EventDoorsClosed()
    {
        // The decision uses the RPC-maintained count, not localOccupants.
        if (totalPassengerCount > 0)
        {
            Utility.ClientLog("transfering");
            SetState((int)eElevatorState.Transfering);
        }
        else
        {
            SetState((int)eElevatorState.Available);
        }
    }
    
    #endregion

    #region Functional

    public void JoinElevators(Elevator other)
    {
        if (partner != other)
        {
            _partner = other;
            // The recursion stops because the partner's check sees it is already paired with this
            // elevator.
            other.JoinElevators(this);

            // Flip the light if the elevator is lower.
            if (this.transform.position.y > other.transform.position.y)
            {
                Vector3 temp = GetStatusLightSafe().transform.localScale;
                temp.y *= -1;
                GetStatusLightSafe().transform.localScale = temp;
            }
        }
    }

    /// <summary>
    /// JoinElevators may run before Start, so the light is looked up here on demand.
    /// </summary>
    private GameObject GetStatusLightSafe()
    {
        if (!this.statusLight)
        {
            foreach (Transform childobject in this.transform)
            {
                if (childobject.name == "elevatorLight")
                {
                    statusLight = childobject.gameObject;
                }
            }

            statusLight.GetComponent<Renderer>().material.color = lightColorWhenAvailable;
        }

        return statusLight;
    }

    #endregion

    #region Passenger handling

    /// <summary>   Checks to see if the other colliding component is a passenger.
    ///             Only valid passengers may board the elevator.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        Character c = other.gameObject.GetComponentInChildren<Character>();

        // Characters with localPlayerIndex 0 are ignored, and so are ghosts on entry only.
        if (c == null || c.localPlayerIndex == 0 || c.isGhost)
            return;

        if (state == eElevatorState.Available)
        {
            SetState((int)eElevatorState.Opening);
        }
        c.SetTouchedElevator(this);
    }

    /// <summary>   Checks to see if the other colliding component is a passenger.
    ///             Only valid passengers may board the elevator.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        Character c = other.gameObject.GetComponentInChildren<Character>();

        if (c == null || c.localPlayerIndex == 0)
            return;

        c.SetTouchedElevator(null);
    }
    
    /// <summary>   The input character has entered the elevator.
    ///             Tell them if they are a passenger.
    /// </summary>
    /// <param name="c"></param>
    /// <returns>
    /// AlreadyBoarded for a client double-checking, 
    /// JustBoarded for other clients, 
    /// NotBoarded for bad state
    /// </returns>
    public ePassengerState Enter(Character c)
    {
        // Arriving at an idle elevator opens it, but the character does not board until the doors
        // have opened.
        if (state == eElevatorState.Available)
        {
            SetState((int)eElevatorState.Opening);
            return ePassengerState.NotBoarded;
        }

        if (state == eElevatorState.WaitingForPassengers)
        {
            if (localOccupants.Contains(c))
            {
                return ePassengerState.AlreadyBoarded;
            }
            else
            {
                localOccupants.Add(c);
                return ePassengerState.JustBoarded;
            }
        }
        
        return ePassengerState.NotBoarded;
    }

    /// <summary>   A character has left the elevator.
    /// </summary>
    /// <param name="c"></param>
    public ePassengerState Exit(Character c, bool forcedOut = false)
    {
        // A forced exit removes the character in any state; otherwise exits count only during
        // boarding.
        if (state == eElevatorState.WaitingForPassengers || forcedOut)
        {
            localOccupants.Remove(c);
            return ePassengerState.JustOffBoarded;
        }
        
        else
        {
            return ePassengerState.AlreadyBoarded;
        }
    }
    #endregion

    #region Helpers

    private void PlayAnimation(string animName)
    {
        this.animator.Play(animName, 0, 0.0f);
    }

    private void PauseAnimation()
    {
        this.animator.speed = 0;
    }

    private void ResumeAnimation()
    {
        this.animator.speed = 1;
    }

    private void SetLightColor(bool isInUse)
    {
        if (isInUse)
        {
            statusLight.GetComponent<Renderer>().material.color = lightColorWhenInUse;
        }
        else
        {
            statusLight.GetComponent<Renderer>().material.color = lightColorWhenAvailable;
        }
    }

    #endregion

    #region Network

    [RPC]
    public void PassengerBoarded()
    {
        totalPassengerCount ++;
    }

    [RPC]
    public void PassengerOffboarded()
    {
        // Nothing stops the count from going below zero.
        totalPassengerCount --;
    }

    [RPC]
    public void SetState(int newState, bool propagate = true)
    {
        this._state = (eElevatorState)newState;

        if (state == eElevatorState.Opening)
        {
            SetLightColor(true);
            PlayAnimation("OpenElevatorDoors");
        }
        else if (state == eElevatorState.Transfering)
        {
            TransitDurationElapsed = 0;
        }
        else if (state == eElevatorState.Available)
        {
            SetLightColor(false);
        }
        else if (state == eElevatorState.PartnerInUse)
        {
            SetLightColor(true);
        }
    }

    #endregion
}
