/*
 * Slime monster that darkens its body colour to 75 percent with full alpha. That colour is used
 * for a move particle effect and a floor trail drawn every moving frame. It is also used for a hit
 * effect and a splat one unit ahead on each fire event.
 */
using UnityEngine;

/// <summary>史莱姆怪</summary>
public class MonsterSlime : Monster
{
    private ParticleSystem mMoveEffect;

    protected override void Init(MonsterTemplate t)
    {
        base.Init(t);
        // Multiplying a Color also scales alpha, so alpha is set back to 1. For example, (1, 0.8,
        // 0.4, 1) becomes (0.75, 0.6, 0.3, 1).
        var c = bodyColor * 0.75f;
        c.a = 1f;
        bodyColor = c;
        // The effect gets the darkened colour because bodyColor is reassigned first.
        mMoveEffect = GameManager.PlayITOEffect("splash_slime_move", bodyColor, transform, -1).GetComponent<ParticleSystem>();
        mMoveEffect.Stop();
    }

    #region 状态机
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

    protected override void OnFireEvents(string stringParameter)
    {
        base.OnFireEvents(stringParameter);
        GameManager.PlayITOEffect("splash_slime_hit", bodyColor, transform, 1);
        SplatManager.instance.Draw2Floor(transform.position + transform.forward, bodyColor, 0.1f + UnityEngine.Random.Range(0, 0.1f), true, "Entities/Brush/splat01");
    }
    #endregion
}
