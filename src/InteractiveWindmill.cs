/*
 * Windmill that spins its blades faster with each accepted hit and hands out a reward per hit
 * through onRewardsGetted, a static callback shared by all windmills. A hit counts only while
 * fewer than maxHitTimes hits have landed and more than minHitInterval seconds have passed since
 * the last counted one; canComboHit exposes the same test. The last counted hit shows the end
 * effect and gives the super reward instead of the generic one.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 风车组件
/// </summary>
public class InteractiveWindmill : InteractiveObject
{
    public static System.Action<SceneRewardTemplate, Transform> onRewardsGetted;

    public int maxHitTimes = 8; //最大点击次数
    public float maxRpm = 60; //最大转速 rpm
    public float minHitInterval = 0.1f; //最小点击间隔

    [Header("扇叶")]
    public Transform flabellum; //扇叶

    public string endSoundKey = ""; //结束_音效
    [Header("结束特效/音效")]
    [Space]
    public GameObject endEffect; //结束_特效

    public string genericSoundKey = ""; //普通奖励_音效
    [Header("奖励触发")]
    [Space]
    public Transform rewardsPoint; //奖励_触发点
    public string genericSceneRewardKey = "1001"; //普通奖励
    public string superSceneRewardKey = "2001"; //超级奖励

    int mHitTimes; //点击次数
    float mLastHitTime; //上次点击时间

    public override bool canComboHit => mHitTimes < maxHitTimes && Time.time - mLastHitTime > minHitInterval;


    protected override void Awake()
    {
        base.Awake();
        endEffect?.SetActive(false);
    }

    public override void BeAttack(int ATK)
    {
        base.BeAttack(ATK);
        if (mHitTimes < maxHitTimes && Time.time - mLastHitTime > minHitInterval)
        {
            mHitTimes++;
            mLastHitTime = Time.time;

            // Turns per second: with the defaults, the 4th hit gives 60*4/8/60 = 0.5, so one 360°
            // turn takes 1/0.5 = 2 s, and the 8th hit gives 1 turn per second.
            var maxSpeed = maxRpm * mHitTimes / maxHitTimes / 60;
            // Killing the previous endless spin before starting the faster one keeps a single
            // rotation tween on the blades.
            flabellum.DOKill();
            flabellum.DOLocalRotate(new Vector3(0, 0, 360), 1 / maxSpeed, RotateMode.FastBeyond360)
                     .SetRelative().SetLoops(-1, LoopType.Incremental);

            if (maxHitTimes == mHitTimes)
            {
                if (!string.IsNullOrEmpty(endSoundKey))
                {
                    SampleSound2D.PlayEffect(endSoundKey);
                }

                endEffect?.SetActive(true);
                onRewardsGetted?.Invoke(SceneRewardTemplate.Tem(superSceneRewardKey), rewardsPoint);
            }
            else
            {
                if (!string.IsNullOrEmpty(genericSoundKey))
                {
                    SampleSound2D.PlayEffect(genericSoundKey);
                }

                onRewardsGetted?.Invoke(SceneRewardTemplate.Tem(genericSceneRewardKey), rewardsPoint);
            }
        }
    }
}
