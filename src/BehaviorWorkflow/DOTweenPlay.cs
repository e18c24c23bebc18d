/*
 * On entry, plays or kills every DOTween animation component on the target, and also on all of its
 * descendants when withChildren is set. It completes on the first update. With no target, or no
 * components found, nothing happens and it still completes.
 */
using UnityEngine;
using DG.Tweening.Core;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 启动DOTween的依赖 */
    public class DOTweenPlay : Dependency
    {
        public enum PlayMode
        {
            play,       //播放
            stop,       //停止
        }

        /** 启动/停止[DOTween]动画 */
        [Header("启动/停止[DOTween]动画")]
        public PlayMode mode;

        /** 影响子节点? */
        [Header("影响子节点?")]
        public bool withChildren = true;

        /** 受控节点 */
        [Header("受控节点")]
        public GameObject target;

        protected override void OnEnter()
        {
            if(target)
            {
                ABSAnimationComponent[] animations = null;
                if(withChildren)
                {
                    // Passing true includes inactive children, so tweens on hidden objects are
                    // affected too.
                    animations = target.GetComponentsInChildren<ABSAnimationComponent>(true);
                }
                else
                {
                    animations = target.GetComponents<ABSAnimationComponent>();
                }

                if(animations != null && animations.Length > 0)
                {
                    for (int i = 0, imax = animations.Length; i < imax; i++)
                    {
                        if(mode == PlayMode.play)
                        {
                            //播放
                            animations[i].DOPlay();
                        }
                        else
                        {
                            //停止
                            animations[i].DOKill();
                        }
                    }
                }
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            // Completes at once; the play or stop is not followed up.
            return true;
        }
    }
}
