/*
 * Completes once waitingSeconds of update time has elapsed.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 依赖，等待 */
    public class Wait : Dependency
    {
        /** 等待时长(秒) */
        [Space]
        [Tooltip("等待时长(秒)")]
        public float waitingSeconds = 2f;

        protected override bool OnUpdate(float deltaTime)
        {
            waitingSeconds -= deltaTime;

            // Example: 2 seconds in 0.5-second steps reaches 0 after four updates and completes on
            // the fifth.
            return waitingSeconds < 0f;
        }
    }
}
