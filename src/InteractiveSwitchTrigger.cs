using DG.Tweening;
using UnityEngine;

/// <summary>
/// 可交互开关
/// </summary>
public abstract class InteractiveSwitchTrigger : InteractiveObject
{
    /// <summary>
    /// States run idle, then wake, then active. Subclasses decide which transitions their setter
    /// accepts.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 空闲
        /// </summary>
        idle,
        /// <summary>
        /// 唤醒
        /// </summary>
        wake,
        /// <summary>
        /// 激活
        /// </summary>
        active
    }
    protected State mState;
    public abstract State state { get; set; }
}
