/*
 * Runs a spring-board jump for the player as a state machine advanced by OnUpdate. OnEnter stops
 * the AI, sends the player toward the board and puts the camera on the player. Within 2 units, the
 * player turns, hides its life bar, disables its NavMeshAgent, starts the jump animation and
 * tweens onto the board, which then plays its own animation. After the jump animation, the player
 * flies along a hand-integrated arc until it hits ground, then slides forward briefly and plays
 * landing effects. Once the player is back in idle, its agent, AI and life bar are restored.
 */
using DG.Tweening;
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 弹射板 */
    public class SpringBoard : Dependency
    {
        /** 弹射板状态 */
        enum State
        {
            walking,
            jump2board,
            flying,
            landing,
            landingover,
            completed,
        }

        /** 指定模型对象 */
        [Header("指定模型对象")]
        public GameObject target;

        /** 起跳速度 */
        [Header("起跳速度")]
        public float forwardVelocity = 3f;
        /// <summary>
        /// Initial upward speed in units per second. Flying lowers this field by 9.8 each second,
        /// so during the jump it holds the live vertical velocity.
        /// </summary>
        public float jumpVelocity = 12f;

        /** 上一次粒子特效 */
        GameObject mLastSpringtrialEffect;

        State mState;

        /// <summary>
        /// Time spent sliding after touchdown, checked against 0.2 seconds.
        /// </summary>
        float mLandingDuration;

        TargetFollowing mTargetFollowing;

        protected override void OnEnter()
        {
            if(!mTargetFollowing)
            {
                mTargetFollowing = Camera.main.GetComponentInParent<TargetFollowing>();
            }

            if(Player.active)
            {
                Player.active.StopAI();
                Player.active.SetDestination(target.transform.position);

                mTargetFollowing.target = Player.active.transform;
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            Player tplayer = Player.active;
            // Waits while no player is active, as OnEnter allows.
            if(!tplayer)
            {
                // Waits while no player is active.
                return false;
            }
            Transform ttransform = tplayer.transform;

            switch (mState)
            {
                case State.walking:
                    Vector3 tposition = ttransform.position;
                    Vector3 ttargetPos = target.transform.position;
                    if(Vector3.Distance(tposition, ttargetPos) < 2f)
                    {
                        //停止移动
                        tplayer.StopMove();

                        //隐藏血条
                        tplayer.HideLifebar();

                        //模型朝向旋转到目标位置
                        Vector3 tcross = (ttargetPos - tposition).normalized;
                        // Zeroing y keeps the rotation horizontal, so the player turns toward the
                        // board without tilting.
                        tcross.y = 0f;
                        ttransform.DORotateQuaternion(Quaternion.LookRotation(tcross), 0.3f);

                        //关闭AI
                        tplayer.agent.enabled = false;
                        // With the agent now disabled, position is driven only by the tweens and
                        // by the flying and landing steps until landingover turns the agent back
                        // on.
                        tplayer.animator.CrossFade("jumpbegin", 0.3f);

                        //生成特效
                        mLastSpringtrialEffect = GameManager.PlayITOEffect("triggeritem_springtrial", tplayer.color, YHUtils.FindGameObjectByNameInAllChildren(tplayer.gameObject, "Bip001 Spine").transform).gameObject;

                        //到达目标弹板上
                        ttransform.DOMove(ttargetPos, 0.56f).SetEase(Ease.OutSine).OnComplete(delegate ()
                        {
                            // Runs when the 0.56-second move ends, so the board animates as the
                            // player lands on it.
                            target.GetComponent<Animator>().Play("active");
                            GameManager.PlayEffect3D("1035", ttargetPos);
                        });

                        mState = State.jump2board;
                    }
                    break;

                case State.jump2board:
                    AnimatorStateInfo state = tplayer.animator.GetCurrentAnimatorStateInfo(0);
                    // Flight starts once the jump-begin animation on layer 0 has nearly finished.
                    if(state.IsName("jumpbegin") && state.normalizedTime > 0.99f)
                    {
                        mState = State.flying;

                        //模型朝向复原
                        ttransform.DORotateQuaternion(target.transform.rotation, 0.3f).SetEase(Ease.InOutSine);
                    }
                    break;

                case State.flying:
                    //计算位移
                    Vector3 posL = ttransform.position;
                    // A per-frame step using Time.deltaTime rather than the deltaTime argument.
                    // Example: forwardVelocity 3, jumpVelocity 12 and a 0.02 s frame move the
                    // player 0.06 forward and 0.24 up. At 9.8 per second, vertical speed turns
                    // negative after about 1.22 seconds, and only then does the ground check
                    // start.
                    Vector3 posR = posL + (target.transform.forward * forwardVelocity + Vector3.up * jumpVelocity) * Time.deltaTime;

                    //检测碰撞
                    RaycastHit rayHit;
                    // Ground is checked only while falling, along the frame's segment against
                    // the default layer, so take-off cannot hit the board itself.
                    if(jumpVelocity < 0f && Physics.Linecast(posL, posR, out rayHit, GameManager.LayerMask_Default))
                    {
                        //落地
                        tplayer.animator.Play("jumpend");

                        //位置偏移到碰撞处
                        ttransform.position = rayHit.point;

                        // The hit point replaces the frame's step, so the player ends exactly on
                        // the surface instead of below it.
                        mState = State.landing;
                    }
                    else
                    {
                        ttransform.position = posR;
                    }

                    //跳跃加速度
                    jumpVelocity += Time.deltaTime * -9.8f;
                    break;

                case State.landing:
                    //前冲
                    if(mLandingDuration < 0.2f)
                    {
                        // The slide lasts 0.2 seconds; at forwardVelocity 3 that is about 0.6
                        // units along the board's forward direction.
                        ttransform.position += target.transform.forward * forwardVelocity * Time.deltaTime;
                        mLandingDuration += Time.deltaTime;
                    }
                    else
                    {
                        //效果
                        GameManager.PlayITOEffect("triggeritem_springlanding", tplayer.color, null, 3f).position = ttransform.position + ttransform.forward * 0.5f;
                        //涂志
                        SplatManager.instance.Draw2Floor(ttransform.position + ttransform.forward, tplayer.color, 0.15f);
                        SplatManager.instance.Draw2Floor(ttransform.position, tplayer.color, 0.15f);
                        //音效
                        GameManager.PlayEffect3D("1036", ttransform.position);

                        mState = State.landingover;
                    }
                    break;

                case State.landingover:
                    //落地动作播放完
                    if(tplayer.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
                    {
                        // Waiting for idle lets the jumpend animation finish before control
                        // returns.
                        tplayer.agent.enabled = true;
                        tplayer.StartAI();

                        //显示血条
                        tplayer.ShowLifebar();

                        //恢复相机设置
                        mTargetFollowing.target = YHUtils.AddChild(new GameObject("__SpringBoard__EndPoint__"), ttransform).transform;
                        // Reparenting under this dependency means the camera target no longer
                        // moves with the player, so the camera stays at the landing area.
                        mTargetFollowing.target.parent = transform;

                        //移除特效
                        Destroy(mLastSpringtrialEffect);

                        mState = State.completed;
                    }
                    break;
            }

            return mState == State.completed;
        }

        protected override void OnResume()
        {
            // Re-issues the walk and camera target; mState is left as it was.
            OnEnter();
        }
    }
}
