/*
 * Stops the player's AI, sends it to this object's position with the camera on the player, and
 * completes on arrival. A terminus waits for the SetDestination callback to clear mHasPath, then
 * restarts the AI and points the camera at this object. A non-terminus completes as soon as the
 * player is within 1 unit.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 引导玩家寻路到自己停止的依赖 */
    public class ComeHere : Dependency
    {
        /**
            终点？
            若为终点，那角色抵达目的地后会启动AI，
            否则抵达目的地后不会做任何事（我们一般用来做角色的寻路路径调整）
         */
        [Header("终点?")]
        [Tooltip("若为终点，那角色抵达目的地后会启动AI，否则抵达目的地后不会做任何事（我们一般用来做角色的寻路路径调整）")]
        public bool isTerminus = true;

        /** 有路径 */
        bool mHasPath = true;

        TargetFollowing mTargetFollowing;

        protected override void OnEnter()
        {
            if (!mTargetFollowing)
            {
                mTargetFollowing = Camera.main.GetComponentInParent<TargetFollowing>();
            }

            if(Player.active)
            {
                Player.active.StopAI();
                // mHasPath is cleared only by this callback; OnResume sets it back to true before
                // re-entering.
                Player.active.SetDestination(transform.position, delegate () { mHasPath = false; });   //存在寻路路径

                mTargetFollowing.target = Player.active.transform;
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            if(Player.active)
            {
                if(isTerminus)
                {
                    if(!mHasPath)
                    {
                        Player.active.StartAI();

                        mTargetFollowing.target = transform;

                        return true;
                    }
                }
                else if (Vector3.Distance(Player.active.transform.position, transform.position) < 1f)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnPause()
        {
            // Drops a re-entry still pending from OnResume.
            CancelInvoke("OnEnter");
        }

        protected override void OnResume()
        {
            mTargetFollowing.target = Player.active?.transform;

            mHasPath = true;

            CancelInvoke("OnEnter");
            // Re-runs OnEnter after 2 seconds; the CancelInvoke just above keeps repeated resumes
            // from queuing more than one.
            Invoke("OnEnter", 2f);
        }
    }
}
