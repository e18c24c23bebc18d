/*
 * Turret variant that fires a continuous stream: a WaterColumn built in Init is fed the muzzle
 * pose every frame while shooting. A muzzle particle effect and a 2D sound run from the first
 * Shoot of a session until StopShoot.
 */
using UnityEngine;
using DG.Tweening;

public class InteractiveBatteryWaterColumn : InteractiveBattery
{
	private WaterColumn mWaterColumn;
	private ParticleSystem mMuzzleEffect;

	public override void Init(bool hasEnemy)
	{
		base.Init(hasEnemy);
		mWaterColumn = WaterColumn.CreateForBattery(mainColor, atkHz, realATK, bulletHitEffect);
		mMuzzleEffect = GameManager.PlayITOEffect(muzzleEffect, mainColor, muzzle, -1f).GetComponent<ParticleSystem>();
		// Stopped at once so it plays only while shooting.
		mMuzzleEffect.Stop();
		// An enemy rider starts firing inside base.Init, before the effect exists; that burst
		// starts the effect and sound now.
		if (isShooting)
		{
			Shoot(Vector2.zero);
		}
	}

	protected override Vector3 GetAttackTargetPosition()
	{
		var ray = new Ray(mMainCameraTrans.position, mMainCameraTrans.forward);
		// The ray start is pushed forward to the turret's depth in camera space, so hits between
		// the camera and the turret are skipped.
		ray.origin = mMainCameraTrans.position + ray.direction * mMainCameraTrans.worldToLocalMatrix.MultiplyPoint(transform.position).z;

		if (Physics.Raycast(ray, out var hit, 30f, cRaycastLayerMask))
		{
			return hit.point;
		}
		else
		{
			return mMainCameraTrans.position + ray.direction * 30f;
		}
	}

	public override void StopShoot()
	{
		base.StopShoot();
		mWaterColumn.Stop();
		SampleSound2D.StopEffect(fireSoundKey);
		if (mMuzzleEffect.isPlaying)
		{
			mMuzzleEffect.Stop();
		}
	}

	public override void Shoot(Vector2 offset)
	{
		base.Shoot(offset);
		// Effect and sound start only when the effect is not already playing, so repeated aim
		// calls don't restart them.
		if (mMuzzleEffect && !mMuzzleEffect.isPlaying)
		{
			mMuzzleEffect.Play();
			if (fireSoundKey != "")
			{
				SampleSound2D.PlayEffect(fireSoundKey);
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (isShooting)
		{
			mWaterColumn.Shoot(muzzle.position, muzzle.forward);
		}
	}
}
