using UnityEngine;
using DG.Tweening;

public class InteractiveBatteryGun : InteractiveBattery
{
	protected override Vector3 GetAttackTargetPosition()
	{
		var distance = Random.Range(0f, 0.05f);
		var angle = Random.Range(0f, 360f);

		// Random spread up to 0.05 around the camera forward direction. Mathf.Cos and Mathf.Sin
		// take radians, so angle acts as a random radian value, not degrees.
		var offset = distance * (mMainCameraTrans.right * Mathf.Cos(angle) + mMainCameraTrans.up * Mathf.Sin(angle));

		var ray = new Ray(mMainCameraTrans.position, (mMainCameraTrans.forward + offset).normalized);
		// Moves the ray origin forward to the turret's depth in camera space, so objects between
		// the camera and the turret are not hit.
		ray.origin = mMainCameraTrans.position + ray.direction * mMainCameraTrans.worldToLocalMatrix.MultiplyPoint(transform.position).z;

		if (Physics.Raycast(ray, out var hit, 30f, cRaycastLayerMask))
		{
			return hit.point;
		}
		else
		{
			// With no hit, aims at a point 30 units along the ray.
			return mMainCameraTrans.position + ray.direction * 30f;
		}
	}

	protected override void OnExcuteShoot()
	{
		var bullet = Bullet.Create();
		bullet.speed = 64;
		bullet.Shoot(muzzle.position, muzzle.forward, realATK, mainColor, Player.active);

		// 特效+音效
		if (muzzleEffect != "")
		{
			GameManager.PlayITOEffect(muzzleEffect, mainColor * 1.5f, muzzle, 1f);
		}
		if (fireSoundKey != "")
		{
			GameManager.PlayEffect3D(fireSoundKey, muzzle.position);
		}

		// 炮口动画
		vertical2.DOKill(true);
		// Recoil kick: 3 degrees back and return in 0.12 s total; the kill completes any
		// unfinished kick first.
		vertical2.DOLocalRotate(new Vector3(-3f, 0f, 0f), 0.06f).SetLoops(2, LoopType.Yoyo);
	}
}
