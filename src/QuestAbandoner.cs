/*
 * Lets all players abandon the current quest together by holding the Back button. Each instance
 * belongs to the Character on its parent and registers itself in a static set. The spin of a
 * shared countdown display slows as players hold the button. Once every registered instance has
 * held long enough, the master state moves to pendingAbandon and each owner's DamagableComponent
 * is made to suicide. Allow and Disallow switch the whole mechanism on and off from outside, and
 * the per-player work runs in FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestAbandoner : MonoBehaviour {
    private enum eMasterState {
        inactive,
        active,
        pendingAbandon
    }

    private enum eIndividualState {
        abstaining = 10,
        tentative,
        confirmed
    }

    private static eMasterState                 sMasterState                = eMasterState.inactive;
    private static HashSet<QuestAbandoner>      sClients                    = new HashSet<QuestAbandoner>();
    /// <summary>
    /// Seconds a single player must hold for the spin to fall from its initial rate to zero.
    /// </summary>
    private static float                        sAbandonConfirmDuration     = 1f;

    private static float                        sInitialRotationSpeed;
    /// <summary>
    /// Shared by all instances, so each tentative instance subtracts from it every fixed step. Two
    /// players holding drain it twice as fast.
    /// </summary>
    private static float                        sRotationSpeed;

    private static string                       kActivateMapping            = "Back";

    private eIndividualState    mState  = eIndividualState.abstaining;

    private Character           _owner;
    private SimpleAnimator      _spinner;
    private BoinkComponent      _boinker;


    public static bool IsQuestAbandoningAllowed()
    {
        return (sMasterState == eMasterState.active);
    }

    public static void Allow()
    {
        sMasterState = eMasterState.active;
    }

    public static void Disallow()
    {
        sMasterState = eMasterState.inactive;
        foreach(QuestAbandoner client in sClients)
        {
            if(client.mState != eIndividualState.abstaining)
            {
                // Only clients that were not abstaining get their boink and spin reset.
                client.Boinker.BoinkOut();
                client.Spinner.m_rotationRate = sInitialRotationSpeed;
            }
        }
    }

    private Character Owner
    {
        get {
            if (_owner == null)
            {
                _owner = this.transform.parent.GetComponent<Character>();
            }
            return _owner;
        }
    }

    private SimpleAnimator Spinner
    {
        get {
            if (_spinner == null)
            {
                _spinner = this.GetComponentInChildren<SimpleAnimator>();
            }
            return _spinner;
        }
    }

    private BoinkComponent Boinker
    {
        get {
            if (_boinker == null)
            {
                _boinker = this.GetComponent<BoinkComponent>();
            }
            return _boinker;
        }
    }

    // Use this for initialization
    void Start () {
        sClients.Add(this);
        // Each instance overwrites the shared initial and current speed with its own spinner's
        // rate, so the last instance to start sets them.
        sInitialRotationSpeed = Spinner.m_rotationRate;
        sRotationSpeed = sInitialRotationSpeed;
        Spinner.m_rotationRate = sRotationSpeed;
	}
	
    // Fixed updates here are meant to enforce simultaneous action.
	void FixedUpdate () {
        // Nothing happens until Allow has been called and both the owner and the BoinkComponent
        // are found.
        if(Owner == null || Boinker == null || sClients.Count == 0 || sMasterState == eMasterState.inactive)
        {
            return;
        }

        if(sMasterState == eMasterState.active)
        {
            if (mState == eIndividualState.abstaining)
            {
                if(Owner.GetPlayerButton(kActivateMapping))
                {
                    mState = eIndividualState.tentative;
                    Boinker.BoinkIn();
                }
            }
            else if(!Owner.GetPlayerButton(kActivateMapping))
            {
                // Releasing the button from either the tentative or the confirmed state drops this
                // player back to abstaining.
                mState = eIndividualState.abstaining;
                Boinker.BoinkOut();
            }

            if (mState == eIndividualState.tentative)
            {
                // With a 1 second confirm duration and a 0.02 second fixed step, each step removes
                // 2% of the initial speed, so one holder reaches zero after 50 steps. The clamp
                // makes the value exactly 0, which lets the equality test below succeed.
                sRotationSpeed -= sInitialRotationSpeed * (Time.fixedDeltaTime / sAbandonConfirmDuration);
                sRotationSpeed = Mathf.Clamp(sRotationSpeed, 0, sInitialRotationSpeed);
                Spinner.m_rotationRate = sRotationSpeed;
                if (sRotationSpeed == 0f)
                {
                    mState = eIndividualState.confirmed;
                    bool masterConfirm = true;
                    // The group confirms only when every registered instance, not just the ones
                    // holding, is confirmed.
                    foreach (QuestAbandoner client in sClients)
                    {
                        if (client.mState != eIndividualState.confirmed)
                        {
                            masterConfirm = false;
                        }
                    }
                    if (masterConfirm)
                    {
                        sMasterState = eMasterState.pendingAbandon;
                    }
                }
            }

            // When no one is holding the button, the shared countdown restarts from full speed.
            if (Utility.IsAnyoneHolding(kActivateMapping) == 0)
            {
                sRotationSpeed = sInitialRotationSpeed;
            }
        }
        else if(sMasterState == eMasterState.pendingAbandon)
        {
            // The first instance to run after pendingAbandon handles every client and sets the
            // state to inactive, so the remaining instances return early.
            foreach(QuestAbandoner client in sClients)
            {
                client.mState = eIndividualState.abstaining;
                client.Boinker.BoinkOut();
                client.Spinner.m_rotationRate = sInitialRotationSpeed;
                client.Owner.GetComponent<DamagableComponent>().Suicide();
            }
            sMasterState = eMasterState.inactive;
        }
    }

    void OnDestroy()
    {
        sClients.Remove(this);
    }
}
