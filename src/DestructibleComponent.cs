/*
 * Makes a damageable object break apart visually when killed; of its IDamagable members only
 * Killed has behavior. Start spawns the optional particle effect as a child on the Player sorting
 * layer. Killed swaps the sprite, disables the collider and plays that effect. It then kills
 * destructible direct children, broadcasts the smash quest event unless suppressed, and invokes
 * OnKilled last.
 */
using System;
using UnityEngine;

/// <summary>
/// Destructible component.
/// </summary>
[RequireComponent(typeof(DamagableComponent))]
public class DestructibleComponent : MonoBehaviour, IDamagable
{
    public GameObject destructionEffectPrefab;
    public Sprite destructedSprite;

    private ParticleSystem destructionEffect;
    private SpriteRenderer spriteRenderer;
    public Action OnKilled;
    public LocalizableText m_displayName;
    public bool doNotSendDestructionQuestEvent;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (destructionEffectPrefab)
        {
            // The effect is spawned and parented up front, so Killed only has to play it.
            GameObject particle = NetworkManager.InstansiateAsTransient(destructionEffectPrefab, transform.position, Quaternion.identity, 0) as GameObject;
            particle.transform.parent = this.transform;
            destructionEffect = particle.GetComponent<ParticleSystem>();
            destructionEffect.GetComponent<Renderer>().sortingLayerName = "Player";
        }
    }

    private void Update()
    {
    }

    #region IDamagable

    public void Killed(GameObject pKiller, bool serverRequested = false)
    {
        if (spriteRenderer != null)
            spriteRenderer.sprite = destructedSprite;

        // Requires a Collider2D on this object; disabling it stops further overlaps with the
        // broken object.
        GetComponent<Collider2D>().enabled = false;

        if (destructionEffect)
        {
            destructionEffect.Play();
        }

        // Special case to support breaking apart the 8x8 towers w/ extra pieces.
        foreach (Transform child in this.transform)
        {
            // Each child runs this same Killed, so nested destructibles break in turn and each
            // broadcasts its own quest event unless its flag is set.
            DestructibleComponent dc = child.GetComponent<DestructibleComponent>();
            if (dc)
                dc.Killed(pKiller, true);
        }

        // Send the Smash event unless it has been switched off for this object.
        if (!doNotSendDestructionQuestEvent)
            QuestManager.BroadcastQuestEvent(QuestManager.eQuestEvent.SmashedDestructible);

        // Fires after the children and the quest event have been handled.
        if (OnKilled != null)
            OnKilled();
    }

    public void Healed(float amount, GameObject healer, bool suppressFeedback = false){}
    public void Damaged(float amount, GameObject attacker, bool ignoreAttack = false, bool suppressFeedback = false){}
	public void YouKilled(IDamagable victim){}
    /// <summary>
    /// Health is not tracked here; -1 is returned instead.
    /// </summary>
    public float GetHealth() { return -1; }
    public void RegisterDamageCallback(DamageNotify f){}
    public void RegisterHealCallback(HealNotify f){}
    public void Haunted(GameObject pHaunter) { }

    #endregion IDamagable
}
