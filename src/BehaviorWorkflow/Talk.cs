/*
 * Shows every dialogue entry at once on entry, in list order, and completes after the sum of their
 * durations has passed; OnClear hides the tips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 依赖，对话 */
    public class Talk : Dependency
    {
        /** 对话信息 */
        [Header("对话依赖")]
        [Tooltip("对话信息")]
        public List<TalkInformation> informations = new List<TalkInformation>();

        float mWaitingSeconds;

        protected override void OnEnter()
        {
            mWaitingSeconds = 0f;

            for(int i = 0, imax = informations.Count; i < imax; i++)
            {
                // Example: durations 2 and 3 make a 5-second wait; an empty list completes on the
                // first update.
                mWaitingSeconds += informations[i].duration;
                TalkTips.Show(GameManager.GetText(informations[i].stringID), informations[i].icon, informations[i].playerEmoji, informations[i].duration);
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            mWaitingSeconds -= deltaTime;

            // Strictly below zero, so a total of exactly 0 still needs one update with positive
            // deltaTime.
            return mWaitingSeconds < 0f;
        }

        protected override void OnClear()
        {
            TalkTips.Hide();
        }
    }
}
