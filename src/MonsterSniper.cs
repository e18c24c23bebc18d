/*
 * Sniper monster that does not walk toward the player. Its Update replaces the inherited one: it
 * steps only the state machine, turns toward the player and aims a LookAtIK at a point half a unit
 * above the player's pivot. In idle it attacks when in range and off cooldown. During the last
 * three seconds of the cooldown it shows a sight line with a muzzle glow, which is hidden when out
 * of range or on leaving idle. Attack plays a sound and fires a bullet from the muzzle toward the
 * aim point.
 */
using UnityEngine;
using RootMotion.FinalIK;

/// <summary>狙击怪</summary>
public class MonsterSniper : Monster
{
    private LookAtIK mLookAtIK;

    private LineRenderer mSightLine;
    private Vector3 playerTargetPosition { get { return Player.active.transform.position + new Vector3(0, 0.5f, 0); } }

    private Transform mMuzzle;

    private GameObject mEffect;

    protected override void Init(MonsterTemplate t)
    {
        base.Init(t);

        mLookAtIK = GetComponent<LookAtIK>();
        mLookAtIK.solver.IKPositionWeight = 1;
        UpdateLookAtPlayer(true);

        mSightLine = YHUtils.Instantiate("Entities/Cache/sightline", transform).GetComponent<LineRenderer>();

        mMuzzle = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle").transform;
        mEffect = GameManager.PlayITOEffect("sniper_light", mMuzzle.parent).gameObject;
        mEffect.SetActive(false);
    }

    protected override void Update()
    {
        // Replaces the base Update, so Roamer's waypoint, tilt and Speed logic does not run here.
        liteFSM.Update(Time.deltaTime);
        if (Player.active)
        {
            UpdateLookAtPlayer(false);
            mLookAtIK.solver.IKPosition = playerTargetPosition;
        }
    }

    #region 状态机
    protected override void OnIdleUpdate(LiteFSMState obj)
    {
        if (CanAttackPlayer())
        {
            if (Time.time > mNextAttackTime)
            {
                liteFSM.nextState = "attack";
            }
            else if (mNextAttackTime - Time.time < 3)
            {
                ShowSightLine();
            }
        }
        else
        {
            HideSightLine();
        }
    }

    protected override void OnIdleExit(LiteFSMState obj)
    {
        base.OnIdleExit(obj);
        HideSightLine();
    }

    protected override void OnAttackEnter(LiteFSMState obj)
    {
        base.OnAttackEnter(obj);

        if (Player.active)
        {
            //特效
            GameManager.PlayEffect3D("1016", mMuzzle.position);
            //子弹
            Bullet.Create().Shoot(mMuzzle.position, (playerTargetPosition - mMuzzle.position).normalized, template.ATK, bodyColor, this, "", 1f);
        }
    }

    private void ShowSightLine()
    {
        var point = playerTargetPosition;
        RaycastHit hit;
        // If the ray hits anything other than the player's transform, the line is cut short at the
        // hit point.
        if (Physics.Raycast(mMuzzle.position, (point - mMuzzle.position).normalized, out hit))
        {
            if (hit.transform != Player.active.transform)
            {
                point = hit.point;
            }
        }
        mSightLine.SetPosition(0, mMuzzle.position);
        mSightLine.SetPosition(1, point);

        mEffect.SetActive(true);
    }

    private void HideSightLine()
    {
        mEffect.SetActive(false);
        // The line is hidden by collapsing both ends to the origin rather than disabling the
        // renderer.
        mSightLine.SetPosition(0, Vector3.zero);
        mSightLine.SetPosition(1, Vector3.zero);
    }
    #endregion
}
