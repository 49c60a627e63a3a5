using UnityEngine;
using System.Collections;

public class Frobject : MonoBehaviour, IFrobbable {

    public bool isUnlocked;

	// Use this for initialization
	void Start () {
        // Locked objects start hidden; force is needed because HideAndDisable otherwise returns
        // early while locked.
        if (!isUnlocked)
        {
            HideAndDisable(true);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders named "_root" count, and a locked object never offers itself for
        // frobbing.
        if (!isUnlocked || other.name != "_root") return;

        IFrobbable theFrobbable = other.gameObject.GetComponent<IFrobbable>();
        if (theFrobbable != null)
        {
            theFrobbable.AllowFrob(this);
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (!isUnlocked || other.name != "_root") return;

        IFrobbable theFrobbable = other.gameObject.GetComponent<IFrobbable>();
        if (theFrobbable != null)
        {
            theFrobbable.DisallowFrob(this);
        }
    }

    /// <summary>
    /// Without force, calling this on an already locked object does nothing.
    /// </summary>
    public void HideAndDisable(bool force=false)
    {
        if (!isUnlocked && !force) return;

        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in sprites)
        {
            sr.enabled = false;
        }
        isUnlocked = false;
    }
    
    /// <summary>
    /// Callable over the network; returns a coroutine, so it only runs when started as one.
    /// </summary>
    [RPC]
    public IEnumerator ShowAndEnable(bool bypassEffects = false)
    {
        // A second unlock request while already unlocked does nothing.
        if (isUnlocked) yield break; //Already unlocked, our work is done!

        //A little pause gives people time to find something
        yield return new WaitForSeconds(3.0f);

        //Do we do a effect or no?
        if (!bypassEffects)
        {
            // The effect path expects a WarpInComponent child with its own SpriteRenderer.
            WarpInComponent theWarpPS = GetComponentInChildren<WarpInComponent>();
            theWarpPS.GetComponent<SpriteRenderer>().enabled = true;
            StartCoroutine(theWarpPS.BeginWarp(WarpInComponent.eWarpType.warpIn));
            // Wait for the warp to finish before showing the object.
            while (!theWarpPS.isComplete)
            {
                yield return new WaitForFixedUpdate();
            }
            theWarpPS.GetComponent<SpriteRenderer>().enabled = false;
        }
        //Turn on the sprites last, or they would be visible before the PS starts
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in sprites)
        {
            // The warp effect's own sprite stays hidden once the warp is over.
            sr.enabled = sr.GetComponent<WarpInComponent>() == null;
        }
        // Set only after the sprites are shown, so triggers stay ignored until the object is
        // visible.
        isUnlocked = true;
    }

    public virtual void DoFrobbedAction(GameObject frobbedBy)
    {
        //Do nothing
    }

    public virtual void DoLongFrobbedAction(GameObject frobbedBy)
    {
        //Do nothing by default
    }

    public virtual void AllowFrob(IFrobbable frobbable)
    {
        //Do nothing
    }

    public virtual void DisallowFrob(IFrobbable frobbable)
    {
        //Do nothing
    }
}
