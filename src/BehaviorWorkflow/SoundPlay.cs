/*
 * On entry, plays or stops a 2D sound through SampleSound2D, either an effect by key or the
 * background track, and completes on the first update.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 声音控制的依赖 */
    public class SoundPlay : Dependency
    {
        public enum PlayMode
        {
            play,       //播放
            stop,       //停止
        }

        /// <summary>
        /// effect plays or stops the keyed sound effect; background plays the key as the background
        /// track.
        /// </summary>
        public enum SoundType
        {
            effect,
            background,
        }

        /** 音效KEY */
        [Header("音效Key")]
        public string soundKey = "";

        /** 播放/停止音效 */
        [Header("播放/停止音效")]
        public PlayMode playMode;

        /** 声音类型(音效/背景音) */
        [Header("声音类型(音效/背景音)")]
        public SoundType soundType;

        protected override void OnEnter()
        {
            // An empty key makes this a no-op, except for stopping background music, which ignores
            // the key.
            if (string.IsNullOrEmpty(soundKey) && !(playMode == PlayMode.stop && soundType == SoundType.background))
            {
                return;
            }

            if (playMode == PlayMode.play)
            {
                if(soundType == SoundType.effect)
                {
                    SampleSound2D.PlayEffect(soundKey);
                }
                else
                {
                    SampleSound2D.PlayBackground(soundKey, 1f, 1f);
                }
            }
            else
            {
                if (soundType == SoundType.effect)
                {
                    SampleSound2D.StopEffect(soundKey);
                }
                else
                {
                    // Stops the current background track; soundKey is not used here.
                    SampleSound2D.StopBackground();
                }
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            return true;
        }
    }
}
