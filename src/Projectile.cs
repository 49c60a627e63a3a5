/*
 * Damages whatever it collides with, optionally becoming harmless after the first hit and
 * exploding after a fuse. Until launched it is held at its thrower's position each physics step.
 * Launch releases it by clearing the thrower and giving its Rigidbody2D a velocity.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public float damageOnContact;
	public bool deWeaponizeOnFirstContact;
	public float fuseDuration;
	public GameObject explosionPrefab;

	private bool isHarmless;
	public bool launchOnSpawn;
	public GameObject thrower;

	public int harmlessLayer;
	
	bool isFuseLit;
	
	void Start ()
	{
		if (launchOnSpawn)
		{
			Launch(gameObject.transform.right, 1.0f);
		}
	}
	
	void FixedUpdate() 
	{
	if (!launchOnSpawn && thrower)
		{
		transform.position = thrower.transform.position;
		}
	}
	
	public void Launch(Vector2 trajectory, float force)
	{
		if (thrower)
			thrower = null;
		
		GetComponent<Rigidbody2D>().isKinematic = false;
		GetComponent<Rigidbody2D>().velocity = trajectory * force;
	}
	
	void OnCollisionEnter2D(Collision2D other)
	{
		if (isHarmless)
			return;
		
		// The hit that disarms it still deals damage below; only later collisions are ignored.
		if (deWeaponizeOnFirstContact)
		{
			gameObject.layer = harmlessLayer;
			isHarmless = true;
		}

		// The fuse is lit only once, on the first armed collision.
		if (explosionPrefab && !isFuseLit)
		{
			isFuseLit = true;
			Invoke("Explode", fuseDuration);
		}
		
		DamagableComponent damagable = other.gameObject.GetComponentInChildren<DamagableComponent>();
		if (!damagable)
			return;
		
		damagable.Damage(damageOnContact, gameObject, false, false);
	}
	
	private void Explode()
	{
		NetworkManager.InstansiateAsTransient(explosionPrefab, transform.position, Quaternion.identity, 0);
		Destroy(gameObject);
		return;
	}
}
