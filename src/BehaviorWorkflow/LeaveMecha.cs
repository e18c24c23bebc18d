/*
 * When entered while the player is a mecha, clears it, plays a sound and asks onCreatePlayer to
 * create a player at this transform. Otherwise it does nothing; either way it completes on the
 * first update.
 */
using System;
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 依赖，【强制】玩家离开机甲（顺便设定一个出生点） */
    public class LeaveMecha : Dependency
    {
        /** 创建角色的回调 */
        public static Action<Transform, bool> onCreatePlayer;

        protected override void OnEnter()
        {
            if (Player.active.isMecha)
            {
                Player.active.Clear();
                SampleSound2D.PlayEffect("1039");

                //我们把角色的出生点设置为当前位置
                onCreatePlayer?.Invoke(transform, true);
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            return true;
        }
    }
}
