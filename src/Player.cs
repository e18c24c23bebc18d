/*
 * Base for player-controlled characters, with a static active player whose changes raise
 * onActivePlayerChanged. Create<T> spawns a subclass, marks it active, sets its stats and calls
 * Init, which registers the idle, pursue and attack states and records the max HP. StartAI records
 * a protected point and enters idle. Idle searches for the nearest monster and switches to attack
 * or pursue, and pursue chases until the target is in range. Entering a battery stops the AI and
 * navigation until LeaveBattery restores them.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public abstract class Player : Roamer {
    public abstract bool isMecha { get; }

    public static Action onActivePlayerChanged;
    private static Player sActivePlayer = null;
    public static Player active {
        get { return sActivePlayer; }
        protected set {
            // Assigning the same player again raises no event.
            if (sActivePlayer != value) {
                sActivePlayer = value;
                onActivePlayerChanged?.Invoke();
            }
        }
    }

    protected Vector3 mProtectedPoint = Vector3.zero;
    protected int mMaxHP = 5;
    protected Character mAttackTarget = null;

    protected static T Create<T>(string resPath, Transform parent, Color color, int hp, int atk, float pursueRange) where T : Player {
        var ret = Entity.Create<T>(resPath, parent);
        // The player becomes active before its stats and Init are set, so onActivePlayerChanged
        // listeners run before these assignments.
        active = ret;
        ret.hp = hp;
        ret.atk = atk;
        ret.color = color;
        ret.pursueRange = pursueRange;
        ret.Init();

        return ret;
    }

    public override Type type { get => Type.player; }

    public bool ai { get; private set; }
    public int atk { get; protected set; } = 0;
    public Color color { get; protected set; }
    public float pursueRange { get; protected set; } = 0;
    public abstract float attackRange { get; }
    protected abstract void OnFireEvents(string stringParameter);
    protected InteractiveBattery parentBattery { get; private set; } = null;

    public event Action onEnterBattery;
    public event Action onLeaveBattery;
    // 状态机控制
    protected virtual void Init() {
        liteFSM.Add("idle", null, OnIdleUpdate, null);
        liteFSM.Add("pursue", OnPursueEnter, OnPursueUpdate, OnPursueExit);
        liteFSM.Add("attack", OnAttackEnter, OnAttackUpdate, null);

        // Must run after hp is assigned, because the starting hp becomes the ceiling used by
        // Recover.
        mMaxHP = hp;
    }

    public void Recover(int rhp) {
        lifebar?.Recover(rhp);

        // For example, hp 4 with mMaxHP 5 and rhp 3 gives 5; a negative rhp lowers hp but never
        // below 0.
        hp = Mathf.Clamp(rhp + hp, 0, mMaxHP);
    }

    public void StartAI() {
        agent.isStopped = true;
        // The current position becomes the protected point that OnPursueExit sends the agent back
        // to.
        agent.destination = mProtectedPoint = transform.position;

        liteFSM.nextState = "idle";
        ai = true;
    }

    public void StopAI(bool revert2Idle = true) {
        if (revert2Idle) {
            animator.Play("idle");
        }

        agent.isStopped = false;
        liteFSM.nextState = null;
        ai = false;
    }

    public void Win(Vector3 forward) {
        animator.Play("jump");
        liteFSM.nextState = null;
        // Turns to face forward over one second, rotating only around the vertical axis.
        transform.DOLookAt(transform.position + forward, 1, AxisConstraint.Y);

        lifebar?.gameObject.SetActive(false);
    }

    public virtual void LaunchProtected(float duration) { }

    public virtual void Clear() { }

    public virtual void EnterBattery(InteractiveBattery battery) {
        // Passing false keeps the "idle" animation from being played, since "batteryidle" replaces
        // it right after.
        StopAI(false);
        agent.enabled = false;
        animator.Play("batteryidle");
        animator.SetBool("BatteryShooting", false);

        parentBattery = battery;
        battery.PutPlayer(transform);
        enableDynamicTilt = false;

        onEnterBattery?.Invoke();
    }

    public void BatteryShoot(Vector2 offsetYZ) {
        if (parentBattery) {
            parentBattery.Shoot(offsetYZ);
            animator.SetBool("BatteryShooting", true);
        }
    }

    public void StopBatteryShoot() {
        if (parentBattery) {
            parentBattery.StopShoot();
            animator.SetBool("BatteryShooting", false);
        }
    }

    public virtual void LeaveBattery() {
        StopBatteryShoot();

        transform.parent = null;
        parentBattery = null;
        enableDynamicTilt = true;
        agent.enabled = true;

        animator.Play("jumpend");

        onLeaveBattery?.Invoke();
    }

    protected bool CanAttackTarget() {
        if (!mAttackTarget) { return false; }
        // The target's bodyRadius extends the reach; a doll (range 0.65) can hit a target with
        // radius 0.5 within 1.15 units.
        return (transform.position - mAttackTarget.transform.position).magnitude < attackRange + mAttackTarget.bodyRadius;
    }

    private void OnIdleUpdate(LiteFSMState obj) {
        var colliders = new Collider[16];
        // Only the monster layer is searched; at most 16 colliders are considered per frame.
        var count = Physics.OverlapSphereNonAlloc(transform.position, pursueRange, colliders, GameManager.LayerMask_Monster);
        mAttackTarget = null;
        var last = float.MaxValue;
        var currentPos = transform.position;
        for (int i = 0; i < count; i++) {
            var character = colliders[i].GetComponent<Character>();
            // Snipers and bombers are never chosen as targets.
            if (character is MonsterSniper || character is MonsterBomber) { continue; }
            // Squared distances are enough to pick the nearest target without a square root.
            var sqrDistance = (character.transform.position - currentPos).sqrMagnitude;
            if (sqrDistance < last) {
                last = sqrDistance;
                mAttackTarget = character;
            }
        }

        if (mAttackTarget) {
            liteFSM.nextState = CanAttackTarget() ? "attack" : "pursue";
        } else {
            // With no target in reach, the agent resumes toward its current destination.
            agent.isStopped = false;
        }
    }

    private void OnAttackEnter(LiteFSMState obj) {
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        animator.CrossFade("attack", 0.15f);
    }

    private void OnAttackUpdate(LiteFSMState obj) {
        if (mAttackTarget) {
            var direction = mAttackTarget.transform.position - transform.position;
            direction.y = 0;
            var desireRot = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, desireRot, Time.deltaTime * 8);
        }

        // Attack lasts one animation cycle; once the animator leaves "attack" and is not in a
        // transition, idle searches for a target again.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("attack") && !animator.IsInTransition(0)) {
            liteFSM.nextState = "idle";
        }
    }

    private void OnPursueEnter(LiteFSMState obj) {
        agent.isStopped = false;
    }

    private void OnPursueUpdate(LiteFSMState obj) {
        // Losing the target or an incomplete path sends the player back to idle to search again.
        if (mAttackTarget && agent.pathStatus == NavMeshPathStatus.PathComplete) {
            agent.destination = mAttackTarget.transform.position;
            if (CanAttackTarget()) {
                liteFSM.nextState = "attack";
            }
        } else {
            liteFSM.nextState = "idle";
        }
    }

    private void OnPursueExit(LiteFSMState obj) {
        agent.destination = mProtectedPoint;
    }
}
