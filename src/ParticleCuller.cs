/*
 * Destroys its GameObject once the assigned particle system's duration has elapsed since Start.
 */
using UnityEngine;

public class ParticleCuller : MonoBehaviour 
{
	public ParticleSystem sys;
	private float lifeTime;
	
	private void Start () 
	{
		lifeTime = sys.duration;
	}
	
	private void Update () 
	{
		lifeTime -= Time.deltaTime;
		if (lifeTime < 0)
			DestroyObject(gameObject);
	}
}
