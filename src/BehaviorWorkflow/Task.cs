/*
 * Shows a task tip on entry and, if an arrow target is set, shows an arrow to it two seconds
 * later. It never completes by itself. OnClear marks the tip complete, hides the arrow and cancels
 * any pending arrow.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 依赖，任务提示 */
    public class Task : Dependency
    {
        /** 对话图标 */
        [Header("对话依赖")]
        [Tooltip("对话图标")]
        public string icon;

        /** 对话内容文本ID */
        [Tooltip("对话内容文本ID")]
        public string stringID;

        /** 箭头提示的目标 */
        [Tooltip("箭头提示的目标，如果为空表示无需箭头提示")]
        public Transform arrowTarget;

        protected override void OnEnter()
        {
            TaskTips.Show(GameManager.GetText(stringID), icon);

            if(arrowTarget)
            {
                Invoke("OnDelayShowArrowTip", 2f);
            }
        }

        /** 延时显示箭头 */
        void OnDelayShowArrowTip()
        {
            ArrowTip.Show(arrowTarget, Vector3.zero);
        }

        protected override bool OnUpdate(float deltaTime)
        {
            // Always false; this class never reports completion on its own.
            return false;
        }

        protected override void OnClear()
        {
            TaskTips.Complete();

            if (arrowTarget)
            {
                ArrowTip.Hide();
                // Cancelling covers a clear within the 2-second delay, which would otherwise show
                // the arrow afterwards.
                CancelInvoke("OnDelayShowArrowTip");
            }
        }
    }
}
