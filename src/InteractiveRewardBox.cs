/*
 * Box that accepts up to maxHitTimes hits spaced more than minHitInterval apart. Each accepted hit
 * shakes and turns it and raises onRewardsGetted with the generic reward. The last hit instead
 * hides the box, shows its completed state and grants the super reward.
 */
using UnityEngine;
using DG.Tweening;

public class InteractiveRewardBox : InteractiveObject
{
	public static System.Action<SceneRewardTemplate, Transform> onRewardsGetted;

	[Header("击打")]
	public int maxHitTimes = 8;
    // 多次击打情况下的最小击打间隔 0.1
	public float minHitInterval = 0.1f;
	[Header("奖励触发")]
	[Space]
	public Transform rewardsPoint;

	[Header("结束音效")]
	[Space]
	public string genericSoundKey = "";
	public string endSoundKey = "";

	public string genericSceneRewardKey = "1001";
	public string superSceneRewardKey = "2001";

	private int mHitTimes;
	private float mLastHitTime;

	public override bool canComboHit
	{
		get
		{
			// This is the same test BeAttack uses to accept a hit.
			return mHitTimes < maxHitTimes && Time.time - mLastHitTime > minHitInterval;
		}
	}

	public override void BeAttack(int ATK)
	{
		base.BeAttack(ATK);
		if (mHitTimes < maxHitTimes && Time.time - mLastHitTime > minHitInterval)
		{
			mHitTimes++;
			mLastHitTime = Time.time;
			// Finishing earlier tweens first keeps the turns stacking in whole 45-degree steps;
			// with 8 hits they total 360 degrees.
			transform.DOKill(true);
			// 箱子受击抖动效果
			transform.DOPunchScale(Vector3.one * 0.25f,1f,10);
			transform.DOLocalRotate(new Vector3(0, 45, 0),0.5f).SetEase(Ease.OutBack).SetRelative(true);

			if (maxHitTimes == mHitTimes)
			{
				// 隐藏箱子，显示完成状态并发放奖励
				GetComponent<MeshRenderer>().enabled = false;
				YHUtils.FindGameObjectByName(gameObject, "CompletedBox").SetActive(true);
				transform.Find("question").gameObject.SetActive(false);
				if (!string.IsNullOrEmpty(endSoundKey))
				{
					SampleSound2D.PlayEffect(endSoundKey);
				}
				// This static event is shared by every box; with no subscriber, no reward is
				// handed out.
				if(onRewardsGetted != null)
					onRewardsGetted(SceneRewardTemplate.Tem(superSceneRewardKey), rewardsPoint);
			}
			else
			{	// 每次完成一次打击所感受到的音效
				if (!string.IsNullOrEmpty(genericSoundKey))
				{
					SampleSound2D.PlayEffect(genericSoundKey);
				}
				if(onRewardsGetted != null)
					onRewardsGetted(SceneRewardTemplate.Tem(genericSceneRewardKey), rewardsPoint);
			}
		}
	}
}
