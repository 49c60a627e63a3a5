/*
 * Flying variant of Enemy. It can snap to the ceiling on start and only steers while its animator
 * is in the "Base Layer.fly" state. While hanging idle at the ceiling it ignores anything above
 * it.
 */
using UnityEngine;

public class EnemyFlyer : Enemy {

	public bool startAtCeiling = false;
	Vector2 m_destinationOverride;

	void Start() {
		base.Start();

		if (startAtCeiling)
		{
			// Casts straight up without a distance limit on the Default layer; if nothing is hit,
			// the start position is kept.
			RaycastHit2D scanHit = Physics2D.Raycast(transform.position, Vector2.up, Mathf.Infinity, 1 << LayerMask.NameToLayer("Default"));
			if (scanHit.collider != null)
			{
				transform.position = scanHit.point;
			}
		}
	}

	void Update()
	{
		base.Update();
	}

	protected override void MoveToTarget() 
	{
		if (animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.fly"))
		{
			base.MoveToTarget();
		}
	}

	bool isHanging()
	{
		return startAtCeiling && animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.idle");
	}

	protected override bool isValidTarget(GameObject o)
	{
		if (isHanging())
		{
			if (o.transform.position.y > transform.position.y)
				return false;
		}

		return base.isValidTarget(o);
	}
}
