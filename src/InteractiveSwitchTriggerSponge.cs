/*
 * Sponge switch that must be woken before a hit can activate it. Awake fades the body material out
 * and wakes the switch with a punch rotation if the awake flag is set. A hit while awake activates
 * it, which bounces the scale to 1, fades the body in and plays a sound.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 可交互开关-海绵
/// </summary>
public class InteractiveSwitchTriggerSponge : InteractiveSwitchTrigger
{
    [Header("自动唤醒")]
    public bool awake;

    Material mBodyMaterial;

    public override State state
    {
        get => mState;
        set
        {
            // Assigning the current state again does nothing, so idle has no visual and the wake
            // and activation effects run only on a real change.
            if (mState != value)
            {
                mState = value;
                switch (value)
                {
                    case State.wake:
                        transform.DOPunchRotation(new Vector3(0, 45), 1, 10);
                        break;
                    case State.active:
                        // Completing running tweens first ends the wake punch at its end value
                        // before the bounce starts.
                        transform.DOKill(true);
                        transform.DOScale(1, 0.6f).SetEase(Ease.OutBounce);

                        mBodyMaterial.DOKill();
                        mBodyMaterial.DOFade(1, 0.15f);

                        SampleSound2D.PlayEffect("1051");
                        break;
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        mBodyMaterial = GetComponent<MeshRenderer>().material;
        mBodyMaterial.DOFade(0, 0.1f);
        if (awake) state = State.wake;
    }

    public override void BeAttack(int ATK)
    {
        base.BeAttack(ATK);
        if (state == State.wake)
        {
            state = State.active;
        }
    }
}
