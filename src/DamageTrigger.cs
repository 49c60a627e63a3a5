using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>   When the player colliders with an instance of DamageTrigger, it is damaged.
/// </summary>
public class DamageTrigger : MonoBehaviour
{
    public float damageAmount;
    public bool isActive;
    /// <summary>
    /// When set, damageAmount is treated as a per-second rate and converted to a per-physics-step
    /// amount in Start.
    /// </summary>
    public bool isContinuousDamageSource;

    /// <summary>
    /// Kept up to date by the trigger callbacks; only the deprecated damage path reads it.
    /// </summary>
    public List<DamagableComponent> touchers;
    
    public GameObject damageSource;

    private Boolean isDisableQueued = false;

    // Box collider will be preferred over Circle collider if both are present.
    private BoxCollider2D boxCollider;
    private CircleCollider2D circleCollider;

    private void Start()
    {
        if (!damageSource)
            damageSource = this.gameObject;

        boxCollider = this.GetComponent<BoxCollider2D>();
        circleCollider = this.GetComponent<CircleCollider2D>();

        if (!boxCollider && !circleCollider)
        {
            Debug.LogError("ERROR: "+this.name + " has DamageTrigger but no BoxCollider2D / CircleCollider2D object - it will never be able to damage anything");
        }

        // An active trigger damages once, immediately, using damageAmount before any
        // continuous-rate conversion below.
        if(isActive)
            PerformDamage();

        if (isContinuousDamageSource)
            damageAmount = damageAmount * Time.fixedDeltaTime;
    }

    private void Update()
    {
    }

    public void PerformDamage()
    {
        // Only colliders on the Allies layer are tested.
        int layerMask = 1 << LayerMask.NameToLayer("Allies");

        Collider2D[] overlaps = null;

        if (boxCollider)
        {
            // Half the scaled size is added to and subtracted from the centre, so the test area is
            // the collider's own width and height.
            Vector2 p1 = boxCollider.size * 0.5f;
            p1.x *= Mathf.Abs(transform.localScale.x);
            p1.y *= Mathf.Abs(transform.localScale.y);

            Vector2 offset = boxCollider.offset;
            // The offset keeps the sign of the scale so a mirrored object mirrors its offset; the
            // size uses the absolute scale.
            offset.x *= transform.localScale.x;
            offset.y *= transform.localScale.y;

            Vector2 bottomLeft = Utility.Flatten(transform.position) + offset - p1;
            Vector2 topRight = Utility.Flatten(transform.position) + offset + p1;
            overlaps = Physics2D.OverlapAreaAll(bottomLeft, topRight, layerMask);
        }
        else if (circleCollider)
        {
            // The radius scales by x only, so non-uniform scale is not reflected in the circle.
            float radius = circleCollider.radius * Mathf.Abs(transform.localScale.x);

            Vector2 offset = circleCollider.offset;
            offset.x *= transform.localScale.x;
            offset.y *= transform.localScale.y;
            
            offset += Utility.Flatten(transform.position);
            
            overlaps = Physics2D.OverlapCircleAll(offset, radius, layerMask);
        }

        List<DamagableComponent> victims = new List<DamagableComponent>();

        // If neither collider is present, overlaps stays null and this loop throws.
        foreach (Collider2D c in overlaps)
        {
            DamagableComponent damagable = c.GetComponent<DamagableComponent>();
            if (damagable)
            {
                // A target with several colliders in the area is damaged only once per call.
                if (victims.Contains(damagable))
                    continue;

                damagable.Damage(this.damageAmount, this.damageSource);
                victims.Add(damagable);
            }
        }
    }

    public void DEPRECATED_PerformDamage()
    {
        foreach (DamagableComponent damagable in this.touchers)
        {
            damagable.Damage(this.damageAmount, this.damageSource);
        }
    }

    /// <summary>   When another collider enters the trigger field, this function 
    ///             checks to see if it has a DamagableComponent; if so, it is
    ///             added to the touchers.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        DamagableComponent damagable = other.GetComponent<DamagableComponent>();

        if (damagable && !this.touchers.Contains(damagable))
        {
            this.touchers.Add(damagable);
        }
    }

    /// <summary>   When another collider leaves the trigger field, its
    ///             DamagableComponent is removed from the touchers.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other)
            return;

        // Only the first entry whose object matches is removed.
        for (int i = 0; i < touchers.Count; i++)
        {
            if (touchers[i] && other && touchers[i].gameObject == other.gameObject)
            {
                touchers.Remove(touchers[i]);
                return;
            }
        }
    }
}
