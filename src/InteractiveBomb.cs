/*
 * Breakable core that swells on each hit. On the maxHitTimes-th hit it pulses and then explodes:
 * it damages entities within bombRadius, paints a splat, hides its bone and schedules OnRebirth.
 * The hit counter resets only when the regrow tween finishes, so canComboHit and BeAttack stay
 * inert until then.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 机械核心类。可击打多次被破坏
/// </summary>
public class InteractiveBomb : InteractiveObject
{
	public override bool canComboHit
	{
		get
		{
			return mHitTimes < maxHitTimes;
		}
	}

	[Header("最大受击次数")]
	public int maxHitTimes = 3;
	[Header("重生间隔时长")]
	public float rebirthInterval = 5f;
	[Header("爆炸")]
	public string bombEffect = "hiddenprops_boombreak";
	public string bombSoundKey = "1017";
	public float bombRadius = 2f;
	public int bombATK = 100;

	private Transform mAnimationBonePoint;
	private int mHitTimes;

	protected override void Awake()
	{
		base.Awake();
		mAnimationBonePoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Bone001").transform;
	}

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);
		// Hits beyond the limit still reach base.BeAttack but change nothing here.
		if (mHitTimes < maxHitTimes)
		{
			mHitTimes++;
			mAnimationBonePoint.DOKill(true);
			// Six yoyo loops of 0.075 s pulse for 0.45 s and end at the starting scale before the
			// callback runs.
			if (mHitTimes == maxHitTimes)
			{
				// 爆炸播放死亡特效，每次受击时晃动，最后一击爆炸动画
				mAnimationBonePoint.DOScale(mAnimationBonePoint.localScale * 1.3f, 0.075f).SetLoops(6, LoopType.Yoyo).OnComplete(() =>
				{
					// 死亡特效、爆炸方位
					var tCollider = mAnimationBonePoint.GetComponent<Collider>();
					var nBombPosition = tCollider.bounds.center;
					var nDeathEffect = GameManager.PlayITOEffect(bombEffect, mainColor, null, 5f);
					nDeathEffect.position = nBombPosition;

					// 隐藏
					mAnimationBonePoint.gameObject.SetActive(false);
					// Zero scale lets OnRebirth grow the bone from nothing.
					mAnimationBonePoint.localScale = Vector3.zero;
					Invoke("OnRebirth", rebirthInterval);

					// 爆炸范围检测
					var tColliders = Physics.OverlapSphere(nBombPosition, bombRadius, GameManager.LayerMask_Default | GameManager.LayerMask_Monster);
					var realBombATK = (int)(bombATK * LevelManager.instance.level.template.monsterHPfactor);
					for (int i = 0, length = tColliders.Length; i < length; i++)
					{
						var entity = tColliders[i].GetComponentInParent<Entity>();
						// An entity is hit once per collider inside the sphere, and the core
						// itself is excluded.
						if (entity && entity != this)
						{
							entity.BeAttack(realBombATK);
						}
					}

					// 音效
					GameManager.PlayEffect3D(bombSoundKey, nBombPosition);
					SplatManager.instance.DrawRay(new Ray(nBombPosition, Vector3.down), mainColor, bombRadius * 0.15f, true, bombRadius, "Entities/Brush/splat01");
				});
			}
			else
			{
				// This growth is permanent: two non-final hits leave 1.3 × 1.3 = 1.69 times the
				// scale until the explosion zeroes it.
				mAnimationBonePoint.localScale *= 1.3f;
				mAnimationBonePoint.DOPunchScale(mAnimationBonePoint.localScale * 0.15f, 1f, 10);
			}
		}
	}

	private void OnRebirth()
	{
		mAnimationBonePoint.gameObject.SetActive(true);
		mAnimationBonePoint.DOScale(1f, 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			mHitTimes = 0;
		});
	}
}
