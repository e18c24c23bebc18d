/*
 * Walks the player onto a moving platform, rides it and hands control back. The first update stops
 * the AI, sends the player to the platform and puts the camera on the player. Once the player
 * stops moving, the platform is activated, the NavMeshAgent is disabled and the player is parented
 * to the platform so it moves with it. When the platform reports reached, the agent and AI are
 * restored, the player is unparented and the camera is moved to the platform.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 移动平台 */
    public class MovementPlatform : Dependency
    {
        /** 状态 */
        enum State
        {
            idle,               //开始
            playerMoving,       //玩家前往移动平台
            reachPlatform,      //玩家抵达平台
            platformMoving,     //平台移动
            completed,          //完成
        }

        /** 目标移动平台 */
        [Header("目标移动平台")]
        public InteractiveMovementPlatform target;

        /** 玩家抵达平台后触发的依赖 */
        [Header("玩家抵达平台后触发的依赖(*非必需*)")]
        public Dependency onReached;

        TargetFollowing mTargetFollowing;

        State mState;

        protected override void OnEnter()
        {
            // Resetting here makes each entry start the sequence from the beginning.
            mState = State.idle;

            mTargetFollowing = Camera.main.GetComponentInParent<TargetFollowing>();
        }

        protected override bool OnUpdate(float deltaTime)
        {
            switch (mState)
            {
                case State.idle:
                    Player.active.StopAI();
                    Player.active.SetDestination(target.transform.position);

                    //相机跟踪角色
                    mTargetFollowing.target = Player.active.transform;

                    mState = State.playerMoving;
                    break;

                case State.playerMoving:
                    if (Player.active
                        && !Player.active.isMoving)
                    {
                        mState = State.reachPlatform;
                    }
                    break;

                case State.reachPlatform:
                    target.Active();

                    //角色模型跟随移动平台
                    Player.active.agent.enabled = false;
                    Player.active.transform.parent = target.transform;

                    //非必须的后续依赖
                    if (onReached != null)
                    {
                        State2Enter(onReached);
                    }

                    mState = State.platformMoving;
                    break;

                case State.platformMoving:
                    if (target.state == InteractiveMovementPlatform.State.reached)
                    {
                        mState = State.completed;

                        Player.active.agent.enabled = true;

                        Player.active.StartAI();

                        //相机跟踪角色
                        mTargetFollowing.target = target.transform;

                        //角色模型跟随移动平台
                        Player.active.transform.parent = null;
                    }
                    break;
            }

            return mState == State.completed;
        }

        /// <summary>
        /// Resume rewinds. A walk re-issues the destination from idle, and a ride goes back to
        /// reachPlatform, which calls Active again and restarts onReached.
        /// </summary>
        protected override void OnResume()
        {
            switch (mState)
            {
                case State.playerMoving:
                    mState = State.idle;
                    break;

                case State.platformMoving:
                    mState = State.reachPlatform;
                    break;
            }
        }
    }
}
