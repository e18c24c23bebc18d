/*
 * Sprayer that, when hit, opens and fires one physics bullet from each of its three muzzles every
 * interval, until duration seconds pass with no further hit. canComboHit is false while it fires.
 */
using DG.Tweening;
using UnityEngine;

public class InteractiveSpray : InteractiveObject
{
	public override bool canComboHit
	{
		get
		{
			return !mIsAttacking;
		}
	}

	[Header("攻击持续时间长")]
	public float duration = 10f;
	[Header("攻击力")]
	public int atk = 100;
	[Header("攻击间隔")]
	public float interval = 0.3f;
	[Header("子弹速度")]
	public float minSpeed = 2;
	public float maxSpeed = 8f;

	private Transform[] mMuzzles = new Transform[3];
	private bool mIsAttacking;

	protected override void Awake()
	{
		base.Awake();
		// Puts the sprayer on the player layer, which the turret raycasts ignore.
		gameObject.layer = GameManager.Layer_Player;
		mMuzzles[0] = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle01").transform;
		mMuzzles[1] = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle02").transform;
		mMuzzles[2] = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle03").transform;

		// Attack is scaled once at Awake and stored back into atk.
		atk = (int)(atk * LevelManager.instance.level.template.monsterHPfactor);
	}

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);

		CancelInvoke("OnAttackOver");
		Invoke("OnAttackOver", duration);

		if (!mIsAttacking)
		{
			mIsAttacking = true;
			GetComponent<Animator>().Play("open");

			// Only the first hit starts the ticks; later hits just extend the timer.
			InvokeRepeating("OnTickAttacking", 0.3f, interval);
		}
	}

	private void Shoot(Transform muzzle)
	{
		var tBullet = Bullet.Create();
		tBullet.needHitSoundEffect = false;
		// Each bullet gets its own random speed between minSpeed and maxSpeed.
		tBullet.ShootByPhysics(muzzle.position, muzzle.forward * Random.Range(minSpeed, maxSpeed), atk, mainColor, this);
	}

	private void OnTickAttacking()
	{
		Shoot(mMuzzles[0]);
		Shoot(mMuzzles[1]);
		Shoot(mMuzzles[2]);
	}

	private void OnAttackOver()
	{
		mIsAttacking = false;
		CancelInvoke("OnTickAttacking");
		// Ticks stop before the close animation blends in over 0.3 s.
		GetComponent<Animator>().CrossFade("close", 0.3f);
	}
}
