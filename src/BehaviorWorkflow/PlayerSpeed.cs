/*
 * Sets the active player's NavMeshAgent speed and completes; while there is no player, it waits
 * and retries each update.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 设置玩家最大速度 */
    public class PlayerSpeed : Dependency
    {
        /** 速度设置 */
        [Header("速度设置")]
        public float speed = 3.5f;

        protected override bool OnUpdate(float deltaTime)
        {
            if(Player.active)
            {
                Player.active.agent.speed = speed;
            }
            // Uses Unity's implicit bool conversion of the player object.
            return Player.active;
        }
    }
}
