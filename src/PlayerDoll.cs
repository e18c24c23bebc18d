/*
 * A concrete Player, the brush-wielding doll, which paints the floor from its weapon while moving.
 * Hits reduce hp, fade in a hit animation layer and start a short protected period during which
 * the body flashes. Entering a battery hides its weapon and sets its body radius to 1. Clear
 * strips its movement and collision so another body can take over.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerDoll : Player {
    private Transform mWeapon, mWeaponMountPoint;
    private ParticleSystem mMoveEffect = null;
    private Renderer[] mRenderers;
    private float mHitLayerWeight = 0;
    private bool mIsProteced = false;

    public static PlayerDoll Create(Transform parent, Color color, int hp, int atk, float pursueRange) {
        return PlayerDoll.Create<PlayerDoll>("Entities/Character/Player", parent, color, hp, atk, pursueRange);
    }

    protected override void Init() {
        base.Init();

        mWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "WeaponMountPoint").transform;
        mWeapon = YHUtils.Instantiate("Entities/Weapon/player_weapon01", mWeaponMountPoint).transform;
        mMoveEffect = GameManager.PlayITOEffect("splash_brush", color, mWeapon, -1).GetComponent<ParticleSystem>();
        mMoveEffect.Stop();
        mRenderers = GetComponentsInChildren<Renderer>();
    }

    protected override void Update() {
        base.Update();

        // The threshold is on squared speed, so painting starts above about 0.32 units per second.
        if (agent.velocity.sqrMagnitude > 0.1f) {
            SplatManager.instance.DrawRay(new Ray(mWeapon.position, mWeapon.forward), color, 0.05f, false, 1F, "Entities/Brush/splat02");
            if (!mMoveEffect.isPlaying) { mMoveEffect.Play(); }
        } else {
            if (mMoveEffect.isPlaying) { mMoveEffect.Stop(); }
        }

        // After a hit sets the weight to 1, the hit layer fades out over 0.5 seconds.
        mHitLayerWeight -= Time.deltaTime * 2;
        mHitLayerWeight = Mathf.Clamp01(mHitLayerWeight);
        animator.SetLayerWeight(1, mHitLayerWeight);
    }

    protected override void OnFireEvents(string stringParameter) {
        SplatManager.instance.Draw2Floor(transform.position + transform.forward, color, 0.1f + UnityEngine.Random.Range(0, 0.1F));
        GameManager.PlayITOEffect("bullet_brush", color, transform, 1F);
        GameManager.PlayEffect3D("1060", transform.position);

        // Damage is dealt only if the target is still in range when the animation fires this
        // event.
        if (CanAttackTarget()) {
            mAttackTarget.BeAttack(atk);
        }
    }

    public override void BeAttack(int ATK) {
        // A hit is ignored when hp is already 0 or less, ATK is not positive, or the doll is
        // protected. On a killing hit, base.BeAttack and LaunchProtected still run after Destroy.
        if (hp > 0 && ATK > 0 && !mIsProteced) {
            mHitLayerWeight = 1;
            animator.Play("hit", 1);

            hp -= ATK;
            if (hp <= 0) {
                Destroy();
            }

            base.BeAttack(ATK);

            LaunchProtected(1);
        }
    }

    public override void Play() {
        base.Play();

        lifebar = PlayerLifebar.Create(transform, new Vector3(0, 1.3F, 0), hp);
    }

    public override void Destroy() {
        base.Destroy();

        GameManager.PlayEffect3D("1019", transform.position);
        SplatManager.instance.Draw2Floor(transform.position, color);

        GameManager.PlayITOEffect("special_death", color).position = transform.position;
        Destroy(gameObject);
    }

    /// <summary>
    /// Removes the agent, the collider and this component, leaving the model playing
    /// "batteryattack" with its weapon hidden.
    /// </summary>
    public override void Clear() {
        Destroy(agent);
        Destroy(GetComponent<Collider>());
        animator.SetBool("BatteryShooting", true);
        animator.Play("batteryattack");
        mWeaponMountPoint.gameObject.SetActive(false);

        Destroy(this);
    }

    /// <summary>
    /// Cancelling first lets a new call restart the timer. Renderers toggle every 0.1 seconds, so a
    /// duration of 1 gives about 10 toggles before OnStopProtected turns them all back on.
    /// </summary>
    public override void LaunchProtected(float duration) {
        mIsProteced = true;

        CancelInvoke("OnStopProtected");
        CancelInvoke("OnBodyFlash");

        Invoke("OnStopProtected", duration);
        InvokeRepeating("OnBodyFlash", 0.1f, 0.1f);
    }

    private void OnBodyFlash() {
        for (int i = 0, Count = mRenderers.Length; i < Count; i++) {
            mRenderers[i].enabled = !mRenderers[i].enabled;
        }
    }

    private void OnStopProtected() {
        CancelInvoke("OnBodyFlash");
        mIsProteced = false;

        for (int i = 0, Count = mRenderers.Length; i < Count; i++) {
            mRenderers[i].enabled = true;
        }
    }

    public override void EnterBattery(InteractiveBattery battery) {
        base.EnterBattery(battery);
        mWeaponMountPoint.gameObject.SetActive(false);

        // CanAttackTarget adds a target's bodyRadius to the attack range, so this larger radius
        // lets attackers reach the doll from farther while it sits in a battery.
        bodyRadius = 1;
    }

    public override void LeaveBattery() {
        base.LeaveBattery();
        mWeaponMountPoint.gameObject.SetActive(true);

        bodyRadius = 0;
    }

    public override float bodyRadius { get; protected set; } = 0;
    public override float attackRange { get => 0.65F; }
    public override bool isMecha { get { return false; } }
}
