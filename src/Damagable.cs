/*
 * Declares the contract for objects that can be damaged, healed, killed or haunted and can report
 * their health. Listeners subscribe through the register methods, using delegates whose parameters
 * mirror Damaged and Healed.
 */
using UnityEngine;

public interface IDamagable
{
	void Healed(float amount, GameObject healer, bool suppressFeedback=false);
	
	void Damaged(float amount, GameObject attacker, bool ignoreAttack = false, bool suppressFeedback = false);
	void Killed(GameObject pKiller, bool serverRequested = false);
	void Haunted(GameObject pHaunter);
	void YouKilled(IDamagable victim);
	
	float GetHealth();
	
	//more like properties
	void RegisterDamageCallback(DamageNotify f);
	void RegisterHealCallback(HealNotify f);
}

public delegate void DamageNotify(float amount, GameObject source, bool ignoreAttack = false, bool suppressFeedback = false);
public delegate void HealNotify(float amount, GameObject healer, bool suppressFeedback = false);
