/*
 * Walks the player to a mecha object and asks for confirmation. The first update stops the AI,
 * points the camera at the player and sets the destination. Within 1.25 units the player stops and
 * MechaConfirmPanel opens. If confirmed, PlayerMecha.Replace is called with the player and target,
 * the AI restarts and the camera resets its smoothness over 2 seconds. Either answer completes the
 * dependency.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 【炸街战车】等 */
    public class EnterMecha : Dependency
    {
        /** 状态（漫无目的游走->真人操控） */
        public enum State
        {
            idle,
            moving,
            confirm,
            confirmWaiting,
            completed,
        }

        /** 机甲对象 */
        [Header("机甲对象")]
        public GameObject target;

        State mCurrentState;

        TargetFollowing mTargetFollowing;

        protected override void OnEnter()
        {
            mTargetFollowing = Camera.main.GetComponentInParent<TargetFollowing>();
        }

        protected override bool OnUpdate(float deltaTime)
        {
            switch(mCurrentState)
            {
                case State.idle:
                    Move2Target();
                    break;

                case State.moving:
                    if(Vector3.Distance(Player.active.transform.position, target.transform.position) < 1.25f)
                    {
                        mCurrentState = State.confirm;
                    }
                    break;

                case State.confirm:
                    Player.active.StopMove();
                    // Set before the panel is created, so later updates do nothing until the
                    // callback runs.
                    mCurrentState = State.confirmWaiting;
                    MechaConfirmPanel.Create((bool confirm) =>
                    {
                        if(confirm)
                        {
                            PlayerMecha.Replace(Player.active, target, 2f);
                            Player.active.StartAI();
                            SampleSound2D.PlayEffect("1039");

                            //恢复相机设置
                            mTargetFollowing.target = Player.active.transform;
                            mTargetFollowing.ResetSmoothness(2f);
                        }
                        // Reached for both answers, so declining also ends the dependency.
                        mCurrentState = State.completed;
                    });
                    break;
            }

            return mCurrentState == State.completed;
        }

        protected override void OnResume()
        {
            // A resume during the walk returns to idle, so Move2Target issues the destination
            // again.
            if(mCurrentState == State.moving)
            {
                mCurrentState = State.idle;
            }
        }

        void Move2Target()
        {
            Player.active.StopAI();

            mTargetFollowing.target = Player.active.transform;
            Player.active.SetDestination(target.transform.position);
            mCurrentState = State.moving;
        }
    }
}
