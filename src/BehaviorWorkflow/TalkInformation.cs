/*
 * Serializable settings for one line of dialogue: an icon, a player emoji, a wait time in seconds
 * and a text ID.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    [System.Serializable]
    public struct TalkInformation
    {
        [Tooltip("对话图标")]
        public string icon;
        public string playerEmoji;
        [Tooltip("对话等待时长(秒)")]
        public float duration;
        [Tooltip("对话内容文本ID")]
        public string stringID;
    }

}
