/*
 * Turret base that a player or a spawned enemy rider operates. Init locates the named child
 * transforms and the main camera, and must run before Shoot, StopShoot or a shooting Update, since
 * all of them use those transforms. Shoot opens a firing session and accumulates clamped yaw and
 * pitch. Update eases the horizontal and vertical pivots toward those angles, steers the barrel at
 * GetAttackTargetPosition when no rider is present, and calls OnExcuteShoot at most atkHz times a
 * second. StopShoot eases the pivots back to rest, and BeAttack ends a rider's firing and removes
 * the rider.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 可交互对象：具有瞄准轨迹的攻击对象
/// </summary>
public abstract class InteractiveBattery : InteractiveObject
{
	[Header("开火炮口特效")]
	public string muzzleEffect = "gunfire_middle";
	[Header("开火音效")]
	public string fireSoundKey = "";
	[Header("攻击频率")]
	public float atkHz = 8f;
	[Header("基础攻击力")]
	public int atk = 100;

	public bool playerCanSit
	{
		get
		{
			// True once no rider exists, including after BeAttack destroys it.
			return !mBatteryMonster;
		}
	}

	/// <summary>
	/// 炮口
	/// </summary>
	public Transform muzzle { get; private set; }

	/// <summary>
	/// 横向 
	/// </summary>
	public Transform horizontal { get; private set; }
	/// <summary>
	/// 纵向备用
	/// </summary>
	public Transform vertical2 { get; private set; }
	/// <summary>
	/// 纵向
	/// </summary>
	public Transform vertical { get; private set; }
	/// <summary>
	/// 炮管（仅用于玩家开火时控制角度）
	/// </summary>
	public Transform barrel { get; private set; }
	/// <summary>
	/// 玩家骑乘点
	/// </summary>
	public Transform playerMountPoint { get; private set; }
	/// <summary>
	/// 开火
	/// </summary>
	public bool isShooting { get; private set; }
	/// <summary>
	/// 进过关卡倍率加成后的攻击力
	/// </summary>
	public int realATK
	{
		get
		{
			// This is a truncated product; for example, atk 100 with a factor of 1.5 gives 150.
			return (int)(atk * LevelManager.instance.level.template.monsterHPfactor);
		}
	}

	/// <summary>
	/// 瞄准目标位置
	/// </summary>
	/// <returns></returns>
	protected abstract Vector3 GetAttackTargetPosition();

	/// <summary>
	/// Raycasts and aiming skip the player, bomb and splat decal check point layers.
	/// </summary>
	protected const int cRaycastLayerMask = ~(GameManager.LayerMask_Player | GameManager.LayerMask_Bomb | GameManager.LayerMask_SplatDecalCheckPoint);
	protected Transform mMainCameraTrans;
	private GameObject mBatteryMonster;
	private float mHorizontalAngles;
	private float mVerticalAngles;
	/// <summary>
	/// Counts down every frame, even while idle, so the first Update of a new session fires at
	/// once.
	/// </summary>
	private float mAttackInterval;

	protected virtual void Update()
	{
		mAttackInterval -= Time.deltaTime;

		if (isShooting)
		{
			// At 60 fps about a fifth of the remaining rotation is covered each frame; below 12
			// fps the factor reaches 1 and the pivots snap straight to the target.
			var lerpFactor = Time.deltaTime * 12;
			// 正在开火

			// 横向和纵向按照最近一次玩家操作的角度偏移
			horizontal.localRotation = Quaternion.Lerp(horizontal.localRotation, Quaternion.Euler(0f, mHorizontalAngles, 0f), lerpFactor);
			vertical.localRotation = Quaternion.Lerp(vertical.localRotation, Quaternion.Euler(mVerticalAngles, 0f, 0f), lerpFactor);
			// With a rider the barrel is not steered.
			if (!mBatteryMonster)
			{
				// 炮管始终对准瞄准位置计算出的目标位置
				barrel.localRotation = Quaternion.identity;
				// Turns at most 30 degrees per frame, and this limit is not scaled by frame time.
				barrel.rotation = Quaternion.RotateTowards(barrel.rotation, Quaternion.LookRotation((GetAttackTargetPosition() - barrel.position).normalized, Vector3.up), 30f);
			}

			// 攻击间隔
			if (mAttackInterval < 0)
			{
				// The interval is reset rather than carried over, so atkHz 8 gives at most one
				// shot per 0.125 s.
				mAttackInterval = 1f / atkHz;
				OnExcuteShoot();
			}
		}
	}

	/// <summary>
	/// 执行开火的一个单位
	/// </summary>
	protected virtual void OnExcuteShoot()
	{
	}

	public virtual void Init(bool hasEnemy)
	{
		muzzle = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle").transform;
		vertical2 = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "vertical_1").transform;
		vertical = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "vertical").transform;
		horizontal = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "horizontal").transform;
		barrel = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "barrel").transform;
		playerMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "player").transform;
		mMainCameraTrans = Camera.main.transform;
		if (hasEnemy)
		{
			// The rider is spawned under the mount point and fires straight ahead until BeAttack
			// stops it.
			mBatteryMonster = YHUtils.Instantiate("Entities/Character/monster_battery", playerMountPoint);
			// 正前方开火
			Shoot(Vector3.zero);
		}
	}

	/// <summary>
	/// 玩家占据此炮塔并进入操控状态
	/// </summary>
	/// <param name="player"></param>
	public virtual void PutPlayer(Transform player)
	{
		YHUtils.AddChild(player.gameObject, playerMountPoint);
	}

	public virtual void Shoot(Vector2 offset)
	{
		// Only the first call of a session kills running tweens, such as StopShoot's return, and
		// recentres the angles; later calls only add offsets.
		if (!isShooting)
		{
			isShooting = true;
			horizontal.DOKill();
			vertical.DOKill();
			barrel.DOKill();

			// 每次开火清空水平和横向偏移，以当前开火位置作为炮管方向
			mHorizontalAngles = 0f;
			mVerticalAngles = 0f;
		}

		mHorizontalAngles = Mathf.Clamp(mHorizontalAngles + offset.x, -90, 90);
		// Yaw stays within ±90 degrees and pitch within -25 to 15, so a positive offset.y tilts
		// upward by up to 25 degrees. For example, a pitch of 10 with offset.y -10 gives 20, which
		// is clamped to 15.
		mVerticalAngles = Mathf.Clamp(mVerticalAngles - offset.y, -25, 15);
	}

	public virtual void StopShoot()
	{
		horizontal.DOKill();
		vertical.DOKill();
		barrel.DOKill();

		barrel.DOLocalRotate(Vector3.zero, 0.3f).SetEase(Ease.InOutSine);
		horizontal.DOLocalRotate(Vector3.zero, 0.3f).SetEase(Ease.InOutSine);
		vertical.DOLocalRotate(Vector3.zero, 0.3f).SetEase(Ease.InOutSine);

		isShooting = false;
	}

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);
		// 需求：敌人怪物死亡爆炸，特效打断
		if (mBatteryMonster)
		{
			StopShoot();

			GameManager.PlayEffect3D("1020", transform.position);

			var bodyRenderer = YHUtils.FindComponent<SkinnedMeshRenderer>(mBatteryMonster, "enamy_1");
			// The death effect takes the colour of the rider body's material.
			var nDeathEffect = GameManager.PlayITOEffect("special_death", bodyRenderer.material.color, null, 2f);
			nDeathEffect.position = transform.position + Vector3.up * 0.75f;
			Destroy(mBatteryMonster);
		}
	}

	/// <summary>
	/// Unlike the base, the flash uses a fixed key, no colour, and ignores the hit normal.
	/// </summary>
	public override void PlayBulletHitEffect(RaycastHit raycastHit)
	{
		var bulletHitEffect = GameManager.PlayITOEffect("hurt_flash_big", null, 1);
		bulletHitEffect.position = raycastHit.point;
	}
}
