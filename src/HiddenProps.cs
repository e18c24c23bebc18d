/*
 * Breakable hidden prop with a single hit point, so any positive attack breaks it. Breaking plays
 * the configured sound and effect at the collider centre and destroys the GameObject. The reward
 * template is looked up once in Awake, only when sceneRewardKey is non-empty.
 */
using UnityEngine;

/// <summary>隐藏道具</summary>
public class HiddenProps : Entity
{
    [Tooltip("击破音效Key")]
    public string destroySoundKey = "1021";

    [Tooltip("击破特效(相对于ITO路径)")]
    public string destroyEffect = "box_break";

    /// <summary>场景奖励</summary>
    [Header("场景奖励")]
    public string sceneRewardKey = "1001";
    public SceneRewardTemplate sceneRewardTemplate { get; private set; }

    private Collider mCollider;

    public override Type type { get { return Type.hiddenProps; } }
    public override Vector3 center { get { return mCollider.bounds.center; } }

    protected override void Awake()
    {
        base.Awake();
        mCollider = GetComponent<Collider>();

        if (!string.IsNullOrEmpty(sceneRewardKey))
        {
            sceneRewardTemplate = SceneRewardTemplate.Tem(sceneRewardKey);
        }

        hp = 1;
    }

    public override void BeAttack(int ATK)
    {
        // Once hp is spent, further hits are ignored. Hits with non-positive ATK are also ignored.
        if (hp > 0 && ATK > 0)
        {
            hp -= ATK;
            if (hp <= 0)
            {
                // Destroy runs before base.BeAttack. The GameObject is only removed at the end of
                // the frame, so the lifebar and onBeAttack are still notified.
                Destroy();
            }
            base.BeAttack(ATK);
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        if (!string.IsNullOrEmpty(destroySoundKey))
        {
            GameManager.PlayEffect3D(destroySoundKey, transform.position);
        }
        if (!string.IsNullOrEmpty(destroyEffect))
        {
            // center reads the collider bounds, so the effect appears at the middle of the prop
            // rather than at its pivot.
            GameManager.PlayITOEffect(destroyEffect, null, 2f).position = center;
        }
        Destroy(gameObject);
    }
}
