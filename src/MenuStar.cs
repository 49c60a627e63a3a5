/*
 * Drives one player's slot on the title menu through three states: opted out, choosing a
 * camouflage, and confirmed. Pressing A_n, where n is m_playerIndex, spawns the slot with a random
 * camo. The left stick's Y axis scrolls through the camo wearables, A confirms, and B steps back
 * one state. A static count of players still choosing is shared by every MenuStar, and the game
 * cannot start until it is zero. Confirming registers the index with NetworkManager and stops the
 * child SimpleAnimator's spin; leaving the confirmed state undoes both.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuStar : MonoBehaviour {
    public  int             m_playerIndex;
    public  RenderTexture   m_CameraRt;
    public  LayerMask       m_Layer;
    public  Material        m_ProjectorMaterial;

    /// <summary>
    /// Number of MenuStar slots currently in CamoSelection. RequestPlayerSpawn and
    /// ReturnToCamoSelection raise it, Confirm and OptOut lower it, and Update needs it at zero
    /// before Start can begin the game.
    /// </summary>
    private static int s_unconfirmedPlayerCount         = 0;

    private Character           m_subject               = null;

    private SimpleAnimator      m_rotatorBase           = null;
            /// <summary>
            /// Spin rate read from the SimpleAnimator in Awake, so that ReturnToCamoSelection can
            /// restore it after Confirm sets it to zero.
            /// </summary>
            float               m_initialRotationRate   = 0f;
            /// <summary>
            /// Fractional position in m_camoOptions, driven by the stick and kept within plus or
            /// minus the option count by the modulo in Update.
            /// </summary>
            float               m_scrollAmount          = 0f;


    private List<CamoflaugeComponent>   m_camoResponders    = null;
    private BoinkComponent              m_readyText         = null;
    private WearableCamo                m_camo              = null;
    private List<Wearable>              m_camoOptions       = null;
    private eReadyState                 m_readyState        = eReadyState.OptedOut;

    public  Color   m_CameraBackground      = Color.white;
    public  float   m_scrollScalar          = 0.75f;

    private enum eReadyState {
        OptedOut,
        CamoSelection,
        Confirmed
    }

    public bool isReady {
        get { return (m_readyState == eReadyState.Confirmed); }
    }

    /// <summary>
    /// Set to false once a start is requested, so later Start presses do nothing. Only
    /// GameHasBeenReset sets it back to true.
    /// </summary>
    private static bool s_allowGameStart = true;

    public SimpleAnimator rotatorBase
    {
        get {
            // Looked up lazily and cached. It stays null if no child has a SimpleAnimator, which
            // is why callers check it.
            if(m_rotatorBase == null)
            {
                m_rotatorBase = this.GetComponentInChildren<SimpleAnimator>();
            }
            return m_rotatorBase;
        }
    }

    void Awake()
    {
        if(rotatorBase != null)
        {
            m_initialRotationRate = rotatorBase.m_rotationRate;
        }
        // Awake expects a child named ReadyText that carries a BoinkComponent, and a non-empty
        // camo list, because the selection code takes the list count as a modulus.
        m_camoOptions = WardrobeManager.GetWearables(WearableSocket.eClothingSocket.camo);
        m_camoResponders = new List<CamoflaugeComponent>(this.transform.GetComponentsInChildren<CamoflaugeComponent>());
        m_readyText = this.transform.FindChild("ReadyText").GetComponent<BoinkComponent>();
    }

    // Update is called once per frame
    void Update () {
        if(m_readyState == eReadyState.OptedOut)
        {
            if(Input.GetButtonDown("A_" + m_playerIndex))
            {
                RequestPlayerSpawn();
            }
        }
        else if(m_readyState == eReadyState.CamoSelection)
        {
            if(Input.GetButtonDown("A_" + m_playerIndex))
            {
                Confirm();
            }
            else if(Input.GetButtonDown("B_" + m_playerIndex))
            {
                OptOut();
            }

            // Adding Count before rounding keeps a negative scroll position in range. With 4
            // options and a scroll of -1.2, -1.2 + 4 = 2.8 rounds to 3, and 3 % 4 selects option
            // 3.
            int start = Mathf.RoundToInt(m_scrollAmount + m_camoOptions.Count) % m_camoOptions.Count;
            m_scrollAmount += Utility.GetPlayerAxis("L_YAxis", m_playerIndex) * Time.deltaTime * m_scrollScalar;
            m_scrollAmount = m_scrollAmount % m_camoOptions.Count;

            int end = Mathf.RoundToInt(m_scrollAmount + m_camoOptions.Count) % m_camoOptions.Count;

            // The camo is reapplied only when the rounded index changes or when none has been
            // chosen yet, so small stick movements don't reapply it every frame.
            if (end != start || m_camo == null)
            {
                UpdateCamo(m_camoOptions[end] as WearableCamo);
            }
        }
        else if(m_readyState == eReadyState.Confirmed)
        {
            if(Input.GetButtonDown("A_" + m_playerIndex))
            {
                this.NullGuard((BoinkComponent pBoink) => {
                    pBoink.ReBoink();
                });
            }
            else if(Input.GetButtonDown("B_" + m_playerIndex))
            {
                ReturnToCamoSelection();
            }
        }

		// Any confirmed player can start the game, but only while no slot is still choosing and at
		// least one player is registered.
		if(m_readyState == eReadyState.Confirmed
		   && s_unconfirmedPlayerCount == 0
		   && Input.GetButtonDown("Start_" + m_playerIndex)
		   && s_allowGameStart
		   && NetworkManager.staticManager.m_registeredPlayers.Count > 0)
		{
			s_allowGameStart = false;			
			NetworkManager.staticManager.TitleCloseRequested();
		}
        
	}

    void UpdateCamo(WearableCamo wearable)
    {
        m_camo = wearable;
        foreach(CamoflaugeComponent camoResponder in m_camoResponders)
        {
            camoResponder.ApplyCamo(wearable);
        }
        // Besides recoloring every CamoflaugeComponent under this object, the choice is passed to
        // UICrafting, keyed by this player's index.
        UICrafting.SetCamo(wearable.handle, m_playerIndex);
    }

    void RequestPlayerSpawn()
    {
        ApplyRandomCamo();
        this.NullGuard((BoinkComponent pBoink) => {
            pBoink.BoinkIn();
        });
        m_readyState = eReadyState.CamoSelection;
        s_unconfirmedPlayerCount++;
    }

    void ApplyRandomCamo()
    {
        int index = Random.Range(0, m_camoOptions.Count);
        UpdateCamo(m_camoOptions[index] as WearableCamo);
    }

    void Confirm()
    {
        s_unconfirmedPlayerCount--;
        // Registration happens only on confirm. OptOut and ReturnToCamoSelection remove the index
        // again.
        NetworkManager.staticManager.m_registeredPlayers.Add(m_playerIndex);
        m_readyState = eReadyState.Confirmed;
        m_readyText.BoinkIn();

        if(rotatorBase != null)
        {
            // A zero rate stops the display spinning while the player stays confirmed.
            rotatorBase.m_rotationRate = 0f;
        }
    }

    void OptOut()
    {
        s_unconfirmedPlayerCount--;
        m_readyState = eReadyState.OptedOut;
        this.NullGuard((BoinkComponent pBoink) => {
            pBoink.BoinkOut();
        });
        NetworkManager.staticManager.m_registeredPlayers.Remove(m_playerIndex);
    }

    void ReturnToCamoSelection()
    {
        s_unconfirmedPlayerCount++;
        m_readyState = eReadyState.CamoSelection;
        NetworkManager.staticManager.m_registeredPlayers.Remove(m_playerIndex);
        m_readyText.BoinkOut();

        if(rotatorBase != null)
        {
            rotatorBase.m_rotationRate = m_initialRotationRate;
        }
    }

    public static void GameHasBeenReset()
    {
        s_allowGameStart = true;
    }

    public WearableCamo GetCurrentCamo()
    {
        return m_camo;
    }

    public void SetSubject(Character pChar)
    {
        m_subject = pChar;
    }
}
