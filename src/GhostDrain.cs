/*
 * Drains health from each damageable object inside this object's trigger into the parent's
 * DamagableComponent while the parent sits on the ghost layer. Trigger callbacks add and remove
 * victims, each with a tendril spawned from the prefab. Update applies the drain every frame and
 * keeps each tendril stretched from this object to its victim. The victim list and tendril
 * dictionary are added to and cleared together, so each victim has one tendril.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostDrain : MonoBehaviour {

    //Attributes
    private float healthLeechedPerSecond = 1.0f;

    //Components
    private DamagableComponent owner;
    private List<DamagableComponent> victims;
    public GameObject drainTendrilsPrefab;
    private Dictionary<DamagableComponent, GameObject> drainTendrils;

    //Other
    private int ghostLayer = 12;

	// Use this for initialization
	void Start () {
        owner = transform.parent.GetComponent<DamagableComponent>();
        victims = new List<DamagableComponent>();
        drainTendrils = new Dictionary<DamagableComponent, GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
        //Clean up if owner isn't a ghost
        if (owner.gameObject.layer != ghostLayer && victims.Count > 0)
        {
            // Victims picked up while the parent is off the ghost layer are dropped again here on
            // the next frame, tendrils included.
            ClearVictims();
        }
        //Cleanup for dead enemies
        List<DamagableComponent> deadies = new List<DamagableComponent>();
        // Dead or destroyed victims are collected and removed after the loop, because RemoveVictim
        // changes the list being enumerated.
        foreach (DamagableComponent v in victims)
        {
            if (!v || v.health <= 0.0f)
            {
                deadies.Add(v);
                continue;
            }
            // The drain scales with frame time: at 1 health per second and a 0.02 s frame, the
            // owner heals 0.02 and the victim loses 0.02.
            float drainPercent = healthLeechedPerSecond * Time.deltaTime;
            owner.Heal(drainPercent, this.gameObject, false);
            v.Damage(drainPercent, owner.gameObject, true, false);

            //Update the tendril
            drainTendrils[v].transform.position = transform.position;
            drainTendrils[v].transform.rotation = Utility.TracerRotation(transform.position,
                v.transform.position);
            Vector3 scale = drainTendrils[v].transform.localScale;
            // The tendril's x scale is set to the distance to the victim, so a victim 3 units away
            // gives scale.x 3.
            scale.x = (transform.position - v.transform.position).magnitude;
            drainTendrils[v].transform.localScale = scale;
        }
        foreach (DamagableComponent d in deadies)
        {
            RemoveVictim(d);
        }
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
        DamagableComponent damageComp = other.GetComponent<DamagableComponent>();
        if (!damageComp) return;
        AddVictim(damageComp);
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        DamagableComponent damageComp = other.GetComponent<DamagableComponent>();
        if (!damageComp) return;
        RemoveVictim(damageComp);
    }

    private void AddVictim(DamagableComponent newVictim)
    {
        //Add victim and create a DrainTendril for them
        if (!victims.Contains(newVictim)){
            victims.Add(newVictim);
            Quaternion towards = Utility.TracerRotation(transform.position, 
                newVictim.transform.position);
            GameObject tendril = Instantiate(drainTendrilsPrefab, transform.position, towards) as GameObject;
            Vector3 scale = tendril.transform.localScale;
            scale.x = (transform.position - newVictim.gameObject.transform.position).magnitude;
            tendril.transform.localScale = scale;
            drainTendrils.Add(newVictim, tendril);
        }
    }

    private void RemoveVictim(DamagableComponent currentVictim)
    {
        //Remove victim and destroy their tendril
        if (victims.Contains(currentVictim))
        {
            victims.Remove(currentVictim);
            // The tendril is destroyed before its key is removed, since the key is needed to look
            // it up.
            Destroy(drainTendrils[currentVictim]);
            drainTendrils.Remove(currentVictim);
        }
    }

    private void ClearVictims()
    {
        victims = new List<DamagableComponent>();
        foreach (DamagableComponent key in drainTendrils.Keys)
        {
            Destroy(drainTendrils[key]);
        }
        drainTendrils = new Dictionary<DamagableComponent, GameObject>();
    }
}
