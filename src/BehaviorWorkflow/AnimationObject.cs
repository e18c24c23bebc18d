/*
 * Plays the "active" state on the assigned Animator when entered, with an optional 3D sound at
 * this object, and completes once that state has played through once.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 触发动画控制的依赖 */
    public class AnimationObject : Dependency
    {
        /** 触发音效KEY */
        [Header("触发音效")]
        public string soundKey = "";

        /** 指定的动画对象 */
        [Header("指定的动画对象")]
        public Animator target;

        protected override void OnEnter()
        {
            target.Play("active");

            if(!string.IsNullOrEmpty(soundKey))
                GameManager.PlayEffect3D(soundKey, transform.position);
        }

        protected override bool OnUpdate(float deltaTime)
        {
            //当动画结束后依赖完成
            AnimatorStateInfo state = target.GetCurrentAnimatorStateInfo(0);
            // Before the transition reaches "active", IsName is false, so the check keeps waiting;
            // normalizedTime reaches 1 at the end of the first pass.
            return state.IsName("active") && state.normalizedTime >= 1f;
        }
    }
}
