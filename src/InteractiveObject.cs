/*
 * Base for interactive entities: it reports the interactive type, caches the player colour from
 * the GameScene object at Awake, and plays a tinted hit effect facing the hit normal. Bullet combo
 * hits are refused unless a subclass overrides canComboHit.
 */
using UnityEngine;

/// <summary>
/// 可交互对象（被子弹命中 / 被射线碰撞）
/// </summary>
public abstract class InteractiveObject : Entity
{
	public override Type type
	{
		get { return Type.interactive; }
	}

	[Header("被子弹击中时的特效")]
	public string bulletHitEffect = "splash_hit";

	public Color mainColor { get; private set; }

	// 是否允许通过子弹来触发
	public virtual bool canComboHit
	{
		get
		{
			return false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		mainColor = GameObject.Find("GameScene").GetComponent<GameScene>().playerColor;
	}

	public override void PlayBulletHitEffect(RaycastHit raycastHit)
	{
		var bulletHitEffect = GameManager.PlayITOEffect(this.bulletHitEffect, mainColor, null, 1f);
		bulletHitEffect.position = raycastHit.point;
		bulletHitEffect.forward = raycastHit.normal;
	}
}
