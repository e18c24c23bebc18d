/*
 * Lava switch: any hit sets it active straight from idle or wake, and once it is active the setter
 * rejects every further change.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 可交互开关-熔岩
/// </summary>
public class InteractiveSwitchTriggerLava : InteractiveSwitchTrigger
{
    public override State state
    {
        get => mState;
        set
        {
            if (mState != value && mState != State.active)
            {
                mState = value;
                if (mState == State.active)
                {
                    // Activation tweens the float _lenque on the magma child's own material to 1
                    // over 0.3 s, then plays the effect and the sound.
                    var magmaMaterial = YHUtils.FindComponent<MeshRenderer>(gameObject, "magma").material;
                    magmaMaterial.DOFloat(1, "_lenque", 0.3f);

                    GameManager.PlayITOEffect("Interactive_fire_disappear", transform, 8);
                    SampleSound2D.PlayEffect("1052");
                }
            }
        }
    }

    public override void BeAttack(int ATK)
    {
        base.BeAttack(ATK);
        state = State.active;
    }
}
