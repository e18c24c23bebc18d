/*
 * Abstract monster driven by a named-state machine. Create picks the concrete subclass from the
 * template type. Init then scales the monster, sets hp from the template times the level factor,
 * builds its lifebar, reads the body colour and registers six states, starting with spawn. From
 * idle it goes to attack when the player is in reach and the cooldown has passed, otherwise to
 * moving. Non-lethal hits lead to hurt and lethal ones to death. While standing, a carving
 * NavMeshObstacle is active; only in moving is the NavMeshAgent enabled instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.AI;
using DG.Tweening;

/// <summary>怪物</summary>
public abstract class Monster : Roamer
{
    public MonsterTemplate template { get; private set; }

    /// <summary>是否处于厚实状态</summary>
    public bool isStrongState { get { return mStateHashs.Contains(animator.GetCurrentAnimatorStateInfo(0).shortNameHash) || mStateHashs.Contains(animator.GetNextAnimatorStateInfo(0).shortNameHash); } }

    /// <summary>所有者：复活器</summary>
    public BehaviorWorkflow.MonsterSpawn parentSpawn;

    public override Type type { get { return Type.monster; } }
    public override Vector3 center { get { return mBodyCollider.bounds.center; } }

    /// <summary>导航障碍</summary>
    public NavMeshObstacle navMeshObstacle
    {
        get
        {
            // Created on first use with the agent's radius. With the 9999 move threshold and
            // stationary time, small moves never count as movement, and carveOnlyStationary false
            // keeps it carving in any case.
            if (!mNavMeshObstacle)
            {
                mNavMeshObstacle = gameObject.AddComponent<NavMeshObstacle>();
                mNavMeshObstacle.shape = NavMeshObstacleShape.Capsule;
                mNavMeshObstacle.radius = agent.radius;

                mNavMeshObstacle.carvingMoveThreshold = 9999;
                mNavMeshObstacle.carvingTimeToStationary = 9999;
                mNavMeshObstacle.carveOnlyStationary = false;

                mNavMeshObstacle.carving = true;
            }
            return mNavMeshObstacle;
        }
    }

    /// <summary>
    /// new hides Entity.Create&lt;T&gt;. After the subclass has been created and its Awake has run,
    /// Init receives the template.
    /// </summary>
    public static new Monster Create(MonsterTemplate template, Transform parent)
    {
        Monster monster = null;
        switch (template.type)
        {
            case MonsterType.bomber: monster = Create<MonsterBomber>(template.prefabPath, parent); break;
            case MonsterType.mopper: monster = Create<MonsterMopper>(template.prefabPath, parent); break;
            case MonsterType.sniper: monster = Create<MonsterSniper>(template.prefabPath, parent); break;
            case MonsterType.umbrella: monster = Create<MonsterUmbrella>(template.prefabPath, parent); break;
            case MonsterType.slime: monster = Create<MonsterSlime>(template.prefabPath, parent); break;
        }
        monster.Init(template);
        return monster;
    }

    /// <summary>身体颜色</summary>
    public Color bodyColor { get; protected set; } = Color.white;

    /// <summary>厚实状态哈希码</summary>
    private List<int> mStateHashs = new List<int>();

    /// <summary>导航障碍</summary>
    private NavMeshObstacle mNavMeshObstacle;

    /// <summary>身体碰撞控件</summary>
    protected Collider mBodyCollider;

    /// <summary>下次攻击的时间</summary>
    protected float mNextAttackTime;

    protected virtual void Init(MonsterTemplate t)
    {
        template = t;
        transform.localScale = Vector3.one * t.scale;
        // Example: template hp 100 with a level factor of 1.5 gives 150; the int cast truncates
        // any fraction.
        hp = (int)(t.hp * LevelManager.instance.level.template.monsterHPfactor);

        // The lifebar sits 0.35 plus the scale above the pivot, is scaled like the body and starts
        // at the computed hp.
        lifebar = MonsterLifebar.Create(transform, new Vector3(0, 0.35f + t.scale, 0), hp);
        lifebar.transform.localScale = Vector3.one * t.scale;

        // Starts in the standing setup: agent off and obstacle carving on. Only the moving state
        // swaps these.
        agent.enabled = false;
        navMeshObstacle.enabled = true;

        var bodyRenderer = YHUtils.FindComponent<SkinnedMeshRenderer>(gameObject, "body");
        // bodyColor comes from the material of the 'body' renderer and tints the splats and
        // effects here and in subclasses.
        bodyColor = bodyRenderer.material.color;

        if (t.flash)
        {
            bodyRenderer.material.SetFloat("_RimActive", 1);
        }

        mBodyCollider = GetComponent<Collider>();

        // The first attack can happen only attackInterval seconds after Init.
        mNextAttackTime = Time.time + t.attackInterval;

        // strongStates is a comma-separated list of animator state names, and empty entries are
        // dropped. For example, 'a,,b' yields two hashes.
        var stateNames = t.strongStates.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, max = stateNames.Length; i < max; i++)
        {
            mStateHashs.Add(Animator.StringToHash(stateNames[i]));
        }

        liteFSM.Add("spawn", OnSpawnEnter, OnSpawnUpdate, OnSpawnExit);
        liteFSM.Add("idle", OnIdleEnter, OnIdleUpdate, OnIdleExit);
        liteFSM.Add("moving", OnMovingEnter, OnMovingUpdate, OnMovingExit);
        liteFSM.Add("attack", OnAttackEnter, OnAttackUpdate, OnAttackExit);
        liteFSM.Add("hurt", OnHurtEnter, OnHurtUpdate, OnHurtExit);
        liteFSM.Add("death", OnDeathEnter, OnDeathUpdate, OnDeathExit);

        // The machine begins in spawn.
        liteFSM.nextState = "spawn";
    }

    public override void BeAttack(int ATK)
    {
        // Hits after death, and hits with non-positive ATK, are ignored.
        if (hp > 0 && ATK > 0)
        {
            hp -= ATK;
            if (hp <= 0)
            {
                // A lethal hit goes to death even during a strong state.
                liteFSM.nextState = "death";
            }
            else if (isStrongState)
            {
                // In a strong state, the hit animation and hurt state are skipped and only the
                // subclass hook reacts.
                OnBeAttackWhenStrongState();
            }
            else
            {
                animator.CrossFade("hit", 0.15f);
                liteFSM.nextState = "hurt";
            }
            // Runs after the state change, so listeners see the already lowered hp.
            base.BeAttack(ATK);
        }
    }

    public override void Destroy()
    {
        // Raises onDestroy, then plays the death sound, floor splat and death effect tinted with
        // bodyColor, and finally destroys the GameObject.
        base.Destroy();
        //特效
        GameManager.PlayEffect3D("1020", transform.position);
        //画印记
        SplatManager.instance.Draw2Floor(transform.position, bodyColor, 0.15f, true, "Entities/Brush/splat01");
        //自毁特效，以自己的颜色为基础
        GameManager.PlayITOEffect("special_death", bodyColor, null, 2f).position = transform.position;
        Destroy(gameObject);
    }

    /// <summary>被攻击（处于厚实状态）</summary>
    protected virtual void OnBeAttackWhenStrongState() { }

    /// <summary>判断是否能攻击到玩家对象</summary>
    protected bool CanAttackPlayer()
    {
        // Compares the distance between pivots, minus the player's body radius, against
        // attackRadius. Example: distance 3, radius 0.5 and attackRadius 2.6 gives 2.5 < 2.6,
        // which is true. Without an active player the result is false.
        return Player.active ? (transform.position - Player.active.transform.position).magnitude - Player.active.bodyRadius < template.attackRadius : false;
    }

    /// <summary>更新朝向（朝向玩家）</summary>
    protected void UpdateLookAtPlayer(bool immediate)
    {
        if (Player.active)
        {
            var direction = Player.active.transform.position - transform.position;
            // y is zeroed so the monster only turns horizontally.
            direction.y = 0;
            var lookRotation = Quaternion.LookRotation(direction);
            // immediate snaps straight to the target rotation. Otherwise the rotation moves
            // 8×deltaTime of the way each frame, about 13% at 60 fps.
            transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, immediate ? 1 : (Time.deltaTime * 8));
        }
    }

    #region 状态机

    protected virtual void OnSpawnEnter(LiteFSMState obj)
    {
        // The spawn splat has a random size between 0.1 and 0.2.
        SplatManager.instance.Draw2Floor(transform.position, bodyColor, 0.1f + UnityEngine.Random.Range(0, 0.1f), true, "Entities/Brush/splat01");
        GameManager.PlayITOEffect("special_birth", bodyColor, transform, 2f);
        GameManager.PlayEffect3D("1027", transform.position);
    }

    protected virtual void OnSpawnUpdate(LiteFSMState obj)
    {
        //在idle状态且不在状态切换中
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("idle") && !animator.IsInTransition(0))
        {
            liteFSM.nextState = "idle";
        }
    }

    protected virtual void OnSpawnExit(LiteFSMState obj)
    {
    }

    protected virtual void OnIdleEnter(LiteFSMState obj)
    {
    }

    protected virtual void OnIdleUpdate(LiteFSMState obj)
    {
        if (Player.active)
        {
            //如果可以攻击玩家则转移到攻击状态；否则转移到移动状态
            if (CanAttackPlayer())
            {
                // While in reach but still cooling down, the monster stays in idle and turns
                // toward the player.
                if (Time.time > mNextAttackTime)
                {
                    liteFSM.nextState = "attack";
                }
                else
                {
                    //更新朝向
                    UpdateLookAtPlayer(false);
                }
            }
            else
            {
                liteFSM.nextState = "moving";
            }
        }
    }

    protected virtual void OnIdleExit(LiteFSMState obj)
    {
    }

    protected virtual void OnMovingEnter(LiteFSMState obj)
    {
        // Carving is turned off for the whole move; OnMovingExit disables the agent and turns
        // carving back on.
        navMeshObstacle.enabled = false;
    }

    protected virtual void OnMovingUpdate(LiteFSMState obj)
    {
        if (Player.active)
        {
            agent.enabled = true;
            // A new destination is set only while the current path status is PathComplete; a
            // partial or invalid path keeps its old destination.
            if (agent.pathStatus == NavMeshPathStatus.PathComplete)
            {
                agent.destination = Player.active.transform.position;
            }
            //如果可以攻击到玩家，回到idle状态
            if (CanAttackPlayer())
            {
                liteFSM.nextState = "idle";
            }
        }
        else
        {
            liteFSM.nextState = "idle";
        }
    }

    protected virtual void OnMovingExit(LiteFSMState obj)
    {
        agent.enabled = false;
        navMeshObstacle.enabled = true;
    }

    protected virtual void OnFireEvents(string stringParameter)
    {
        // Damage is dealt only if the player is still in reach when this runs, so leaving range
        // mid-swing avoids the hit.
        if (CanAttackPlayer())
        {
            Player.active.BeAttack(template.ATK);
        }
    }

    protected virtual void OnAttackEnter(LiteFSMState obj)
    {
        animator.CrossFade("attack", 0.15f);
    }

    protected virtual void OnAttackUpdate(LiteFSMState obj)
    {
        UpdateLookAtPlayer(false);
        //在idle状态且不在状态切换中
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("idle") && !animator.IsInTransition(0))
        {
            liteFSM.nextState = "idle";
        }
    }

    protected virtual void OnAttackExit(LiteFSMState obj)
    {
        // The cooldown starts when the attack state is left, so attackInterval counts from the end
        // of the attack.
        mNextAttackTime = Time.time + template.attackInterval;
    }

    protected virtual void OnHurtEnter(LiteFSMState obj)
    {
    }

    protected virtual void OnHurtUpdate(LiteFSMState obj)
    {
        // Hurt ends once the animator has left 'hit' and is not blending.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("hit") && !animator.IsInTransition(0))
        {
            liteFSM.nextState = "idle";
        }
    }

    protected virtual void OnHurtExit(LiteFSMState obj)
    {
    }

    protected virtual void OnDeathEnter(LiteFSMState obj)
    {
        // The GameObject is removed only at the end of the frame, so the splitting below still
        // runs and uses this transform.
        Destroy();
        // Scale is reset to one so the children's localPosition offsets below are not scaled by
        // this monster.
        transform.localScale = Vector3.one;
        // template.split lists child template keys. 'a,b,c' spawns three children at 0, 120 and
        // 240 degrees on a circle of splitRadius.
        var split = template.split.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
        int num = split.Length;
        // Splitting happens only when a spawner owns this monster, and each child is registered
        // with that spawner through Insert.
        if (parentSpawn && num > 0)
        {
            var step = Mathf.PI * 2 / num;
            for (int i = 0; i < num; i++)
            {
                var monster = Create(MonsterTemplate.Tem(split[i]), transform);
                monster.transform.localPosition = new Vector3(Mathf.Cos(step * i), 0, Mathf.Sin(step * i)) * template.splitRadius;
                // Reparenting after placement keeps the world position, so the children stay
                // around the spot where this monster died.
                monster.transform.parent = transform.parent;
                parentSpawn.Insert(monster);
            }
        }
    }

    protected virtual void OnDeathUpdate(LiteFSMState obj)
    {
    }

    protected virtual void OnDeathExit(LiteFSMState obj)
    {
    }

    #endregion
}
