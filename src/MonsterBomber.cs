/*
 * Bomber monster that starts with its root node flattened and bounces it to full size over a
 * one-second spawn. While moving it leaves a floor trail and particles, and any attack becomes
 * death. The death state flashes a sphere. After 0.65 seconds it damages the player if in range,
 * destroys other monster entities within attackRadius, plays the explosion, removes itself and
 * raises the static onSelfDestroy.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>轰炸怪</summary>
public class MonsterBomber : Monster
{
    /// <summary>自毁通知</summary>
    public static Action onSelfDestroy;

    private ParticleSystem mMoveEffect;

    protected override void Init(MonsterTemplate t)
    {
        base.Init(t);

        // Flattened to 2×0.15×2 until the spawn tween scales it back to 1.
        rootNode.localScale = new Vector3(2, 0.15f, 2);

        // The body collider stays off until spawn starts, so the flattened bomber cannot be hit
        // before then.
        mBodyCollider.enabled = false;

        // The trail effect is created once under the transform and stopped; entering and leaving
        // moving start and stop it.
        mMoveEffect = GameManager.PlayITOEffect("splash_ball", bodyColor, transform, -1).GetComponent<ParticleSystem>();
        mMoveEffect.Stop();
    }

    #region 状态机
    protected override void OnSpawnEnter(LiteFSMState obj)
    {
        base.OnSpawnEnter(obj);

        mBodyCollider.enabled = true;
        rootNode.DOScale(1, 1).SetEase(Ease.OutBounce);
    }

    protected override void OnSpawnUpdate(LiteFSMState obj)
    {
        // Spawn lasts a fixed second, matching the scale tween, instead of waiting for the idle
        // animation.
        if (obj.TickTime > 1f)
        {
            liteFSM.nextState = "idle";
        }
    }

    protected override void OnMovingEnter(LiteFSMState obj)
    {
        base.OnMovingEnter(obj);
        mMoveEffect.Play();
    }

    protected override void OnMovingUpdate(LiteFSMState obj)
    {
        base.OnMovingUpdate(obj);
        SplatManager.instance.Draw2Floor(transform.position, bodyColor, 0.05f, false, "Entities/Brush/splat02");
    }

    protected override void OnMovingExit(LiteFSMState obj)
    {
        base.OnMovingExit(obj);
        mMoveEffect.Stop();
    }

    protected override void OnAttackEnter(LiteFSMState obj)
    {
        // Reaching attack goes straight to death, so the explosion is the attack.
        liteFSM.nextState = "death";
    }

    protected override void OnDeathEnter(LiteFSMState obj)
    {
        // Forcing hp to zero makes any later BeAttack call be ignored.
        hp = 0;
        animator.CrossFade("attack", 0.15f);

        YHUtils.FindGameObjectByNameInAllChildren(gameObject, "body").SetActive(false);

        var sp02 = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Sphere02");
        sp02.GetComponent<MeshRenderer>().material.DOColor(Color.white, 0.15f).SetLoops(-1, LoopType.Yoyo);
        sp02.SetActive(true);
    }

    protected override void OnDeathUpdate(LiteFSMState obj)
    {
        // The blast happens once the death state has lasted more than 0.65 seconds. This component
        // is destroyed in the same call, so the blast does not repeat.
        if (obj.TickTime > 0.65f)
        {
            if (CanAttackPlayer())
            {
                Player.active.BeAttack(template.ATK);
            }

            //播放自爆范围内的所有怪物的自爆特效
            var colliers = Physics.OverlapSphere(transform.position, template.attackRadius, GameManager.LayerMask_Monster);
            for (int i = 0, max = colliers.Length; i < max; i++)
            {
                var entity = colliers[i].GetComponent<Entity>();
                if (entity && entity != this)
                {
                    // Destroy() on a caught monster skips its death state, so caught bombers do
                    // not explode in turn and caught monsters do not split.
                    entity.Destroy();
                }
            }

            //特效
            GameManager.PlayEffect3D("1017", transform.position);
            //画印记
            SplatManager.instance.Draw2Floor(transform.position, bodyColor, template.attackRadius * 0.15f, true, "Entities/Brush/splat01");
            //自爆特效，以自己的颜色为基础
            var boom = GameManager.PlayITOEffect("boom_ball", bodyColor, rootNode, 2f);
            // Detached so the effect outlives this object, and pointed along the root node's up
            // axis.
            boom.parent = null;
            boom.forward = rootNode.up;
            //销毁
            Destroy(this);
            mBodyCollider.enabled = false;
            Destroy(gameObject, 2f);

            onSelfDestroy?.Invoke();
        }
    }

    #endregion
}
