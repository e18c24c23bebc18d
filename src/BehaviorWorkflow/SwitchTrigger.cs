/*
 * Wakes the assigned scene switch on entry and completes once the switch's state becomes active;
 * this class itself only ever sets it to wake.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 依赖，场景开关 */
    public class SwitchTrigger : Dependency
    {
        /** 场景开关交互对象 */
        [Header("场景开关交互对象")]
        public InteractiveSwitchTrigger target;

        protected override void OnEnter()
        {
            target.state = InteractiveSwitchTrigger.State.wake;
        }

        protected override bool OnUpdate(float deltaTime)
        {
            return target.state == InteractiveSwitchTrigger.State.active;
        }
    }
}
