/*
 * Trap that, when hit, starts its animation and damages entities in a box every interval until
 * duration seconds pass with no further hit.
 */
using DG.Tweening;
using UnityEngine;

public class InteractiveManhole : InteractiveObject
{
	[Header("攻击持续时间长")]
	public float duration = 10f;
	[Header("基础攻击力")]
	public int atk = 100;
	[Header("攻击间隔")]
	public float interval = 0.3f;

	private bool mIsAttacking;

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);

		CancelInvoke("OnAttackOver");
		// Each hit pushes the end back by a full duration.
		Invoke("OnAttackOver", duration);
		
		// Only the first hit of a run starts the ticks, so they never double up; the first tick
		// waits a fixed 0.3 s.
		if (!mIsAttacking)
		{
			mIsAttacking = true;
			GetComponentInChildren<Animator>().SetTrigger("start");

			InvokeRepeating("OnTickAttacking", 0.3f, interval);
		}
	}

	private void OnTickAttacking()
	{
		// Box of 1 × 4 × 1 centred on the trap, hitting the default and monster layers each
		// interval.
		var tColliders = Physics.OverlapBox(transform.position, new Vector3(0.5f, 2f, 0.5f), transform.rotation, GameManager.LayerMask_Default | GameManager.LayerMask_Monster);
		// Damage is rescaled on every tick.
		var realAtk = (int)(atk * LevelManager.instance.level.template.monsterHPfactor);
		for (int i = 0, length = tColliders.Length; i < length; i++)
		{
			var entity = tColliders[i].GetComponentInParent<Entity>();
			if (entity && entity != this)
			{
				entity.BeAttack(realAtk);
			}
		}
	}

	private void OnAttackOver()
	{
		mIsAttacking = false;
		CancelInvoke("OnTickAttacking");
		GetComponentInChildren<Animator>().SetTrigger("stop");
	}
}
