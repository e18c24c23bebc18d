/*
 * Mopper monster that paints a trail along its mop every frame while its agent moves faster than a
 * small threshold. During moving it plays a brush particle effect attached to the mop. On each
 * fire event it adds a sound, a brush effect and a splat in front of itself.
 */
using UnityEngine;

/// <summary>拖地怪</summary>
public class MonsterMopper : Monster
{
    private Transform mMop;
    private ParticleSystem mMoveEffect;
    protected override void Init(MonsterTemplate t)
    {
        base.Init(t);
        mMop = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "mop").transform;
        mMoveEffect = GameManager.PlayITOEffect("splash_brush", bodyColor, mMop, -1).GetComponent<ParticleSystem>();
        mMoveEffect.Stop();
    }

    protected override void Update()
    {
        base.Update();
        // A sqrMagnitude of 0.1 means a speed above about 0.32 units per second.
        if (agent.velocity.sqrMagnitude > 0.1f)
        {
            // The ray starts at the mop and points along its forward axis, so the trail follows
            // the mop rather than the body.
            SplatManager.instance.DrawRay(new Ray(mMop.position, mMop.forward), bodyColor, 0.05f, false, 1, "Entities/Brush/splat02");
        }
    }

    #region 状态机
    protected override void OnMovingEnter(LiteFSMState obj)
    {
        base.OnMovingEnter(obj);
        mMoveEffect.Play();
    }

    protected override void OnMovingExit(LiteFSMState obj)
    {
        base.OnMovingExit(obj);
        mMoveEffect.Stop();
    }

    protected override void OnFireEvents(string stringParameter)
    {
        base.OnFireEvents(stringParameter);
        GameManager.PlayEffect3D("1060", transform.position);
        GameManager.PlayITOEffect("bullet_brush", bodyColor, transform, 1);
        // The splat lands one unit ahead with a random size between 0.1 and 0.2.
        SplatManager.instance.Draw2Floor(transform.position + transform.forward, bodyColor, 0.1f + UnityEngine.Random.Range(0, 0.1f), true, "Entities/Brush/splat01");

    }
    #endregion
}
