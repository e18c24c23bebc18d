/*
 * Drives an armed follower character whose weapon behaviour depends on the equipped template's
 * type. Create spawns it, sets the static active instance and runs Init, which finds the aim
 * transform and starts the nozzle effects. Equip must run before StartAttack, because StartAttack
 * reads the template and attributes. While attacking, Update aims the weapons and blends the AimIK
 * weight toward 1. Shots fire only once that weight is exactly 1, and the interval between them
 * comes from the atk_hz attribute. StopAttack blends the weight back toward 0.
 */
using System;
using DG.Tweening;
using RootMotion.FinalIK;
using UnityEngine;

public class Follower : Character {
    /// <summary>
    /// Each Create overwrites this field, so it holds the most recently created follower.
    /// </summary>
    public static Follower active = null;
    public static Follower Create(Transform parent, Color color) {
        active = Entity.Create<Follower>("Entities/Character/follower", parent);
        active.Init(color);
        return active;
    }

    /// <summary>
    /// Single-weapon types aim at targetPoint. For two_gun, the left weapon looks at targetPoint,
    /// the right at targetPoint2, and the IK aims at their midpoint.
    /// </summary>
    public Vector3 targetPoint = Vector3.zero, targetPoint2 = Vector3.zero;
    /// <summary>
    /// A scatter shot fires one bullet per entry; when this is null, no bullets fire but the attack
    /// animation still plays.
    /// </summary>
    public Vector3[] scatterTargets;
    public Action<float> onAttack; // 这个属性会在攻击时被触发，参数为攻击时长
    public AimIK aimIK { get; private set; }
    public TargetFollowing targetFollowing { get; private set; }

    private int mAniIsAttackingID = -1;
    private ParticleSystem mWaterMuzzleEffect = null;
    private WaterColumn mWaterColumn = null;
    private GameObject mLeftWeapon = null, mRightWeapon = null;
    private Transform mLeftWeaponMuzzle = null, mRightWeaponMuzzle = null;
    private Transform mWeaponCenterForward = null;
    private Color mMainColor = Color.white;
    public bool isAttacking { get; private set; }
    public PrimaryWeaponTemplate template { get; private set; }
    public AttributeSet attributeSet { get; private set; }
    /// <summary>
    /// Counts down every frame, even when not attacking, so it is usually already negative when an
    /// attack starts and the first shot comes as soon as the aim is fully blended in.
    /// </summary>
    private float mAttackInterval = 0;
    
    public override Type type {
        get => Type.follower;
    }

    private void Init(Color color) {
        mMainColor = color;
        mAniIsAttackingID = Animator.StringToHash("IsAttacking");
        mWeaponCenterForward = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "forward").transform;
        
        targetFollowing = gameObject.AddComponent<TargetFollowing>();

        aimIK = gameObject.GetComponent<AimIK>();
        aimIK.solver.transform = mWeaponCenterForward;
        // Starting at zero weight means the aim has no effect until attacking blends it in.
        aimIK.solver.IKPositionWeight = 0;

        GameManager.PlayITOEffect("special_flowerfly", mMainColor * 1.5F, YHUtils.FindGameObjectByNameInAllChildren(gameObject, "nozzle_l").transform, -1F);
        GameManager.PlayITOEffect("special_flowerfly", mMainColor * 1.5F, YHUtils.FindGameObjectByNameInAllChildren(gameObject, "nozzle_r").transform, -1F);
    }

    private void PlayMuzzleFireEffect(Transform muzzle) {
        // An empty key means "none" here; fireAnimatorState and fireSoundKey follow the same
        // convention.
        if (template.muzzleEffect != "") {
            GameManager.PlayITOEffect(template.muzzleEffect, mMainColor * 1.5F, muzzle, 1F);
        }
    }

    /// <summary>
    /// Damage is the atk attribute truncated to int, and speed is a random float between the
    /// template's minimum and maximum.
    /// </summary>
    private void ShootBullet(Vector3 startPoint, Vector3 direction, bool needHitSoundEffect = true) {
        var bullet = Bullet.Create(template.bulletResPath);
        bullet.scaleRotateAnimated = template.bulletScaleRotateAnimated;
        bullet.Shoot(startPoint, direction, (int)attributeSet[AttributeType.atk].value, mMainColor, this, template.bulletFlyEffect, 1F);
        bullet.bombEffect = template.bulletBombEffect;
        bullet.speed = UnityEngine.Random.Range(template.minBulletSpeed, template.maxBulletSpeed);
        bullet.hitFloorEffect = template.bulletHitFloorEffect;
        bullet.needHitSoundEffect = needHitSoundEffect;
        bullet.damageRange = attributeSet[AttributeType.damage_range].value;
    }

    private void Shoot(Transform muzzle) {
        ShootBullet(muzzle.position, muzzle.forward, true);
        PlayMuzzleFireEffect(muzzle);
    }

    protected override void Update() {
        base.Update();

        mAttackInterval -= Time.deltaTime;

        if (isAttacking) {
            if (template.type == PrimaryWeaponType.two_gun) {
                mLeftWeapon.transform.LookAt(targetPoint);
                mRightWeapon.transform.LookAt(targetPoint2);
                aimIK.solver.IKPosition = (targetPoint + targetPoint2) * 0.5F;
            } else {
                aimIK.solver.IKPosition = targetPoint;
            }

            // Clamp01 returns exactly 1 once the sum passes 1, so this equality holds after full
            // blend-in; at 60 fps the weight rises by about 0.133 per frame, taking 8 frames.
            if (aimIK.solver.IKPositionWeight == 1) {
                // The water gun ignores the interval and calls the column's Shoot every frame at
                // full weight.
                if (template.type == PrimaryWeaponType.water_gun) {
                    mWaterColumn.Shoot(mRightWeaponMuzzle);
                } else {
                    if (mAttackInterval < 0) {
                        // The interval is reset before onAttack runs, so listeners receive the new
                        // interval; with atk_hz 4 it is 0.25 seconds.
                        mAttackInterval = 1 / attributeSet[AttributeType.atk_hz].value;
                        onAttack?.Invoke(mAttackInterval);

                        if (template.type == PrimaryWeaponType.two_gun) {
                            Shoot(mLeftWeaponMuzzle);
                            Shoot(mRightWeaponMuzzle);
                        } else if (template.type == PrimaryWeaponType.scatter) {
                            if (scatterTargets != null) {
                                // Each bullet starts 0 to 3 units along its own direction from the
                                // muzzle. Only indices 0, 5, 10 and so on request a hit sound, so
                                // 12 targets give 3 sounds.
                                for (int i = 0, Count = scatterTargets.Length; i < Count; i++) {
                                    Vector3 direction = (scatterTargets[i] - mRightWeaponMuzzle.position).normalized;
                                    ShootBullet(mRightWeaponMuzzle.position + direction * UnityEngine.Random.Range(0, 3F), direction, i % 5 == 0);
                                }
                                PlayMuzzleFireEffect(mRightWeaponMuzzle);
                            }

                            // Scatter and rifle restart "manualAttack" from time 0 on every shot
                            // instead of relying on the IsAttacking bool.
                            animator.Play("manualAttack", 0, 0F);
                        } else if (template.type == PrimaryWeaponType.rifle) {
                            Shoot(mRightWeaponMuzzle);
                            animator.Play("manualAttack", 0, 0F);
                        } else {
                            Shoot(mRightWeaponMuzzle);
                        }

                        if (template.fireAnimatorState != "") {
                            // Restarts the weapon prefab's own fire animation, if it has an
                            // Animator, from its beginning.
                            mRightWeapon.GetComponent<Animator>()?.Play(template.fireAnimatorState, 0, 0F);
                        }

                        if (template.fireSoundKey != "") {
                            SampleSound2D.PlayEffect(template.fireSoundKey, false, 0, UnityEngine.Random.Range(0.05F, 0.3F));
                        }
                    }
                }
            }
        }

        // The weight moves 8 units per second toward 1 while attacking and toward 0 otherwise, so
        // blending in or out takes 0.125 seconds.
        aimIK.solver.IKPositionWeight = Mathf.Clamp01(aimIK.solver.IKPositionWeight + 8 * (isAttacking ? Time.deltaTime : -Time.deltaTime));
    }

    /// <summary>
    /// Attributes are replaced on every call, but weapons are rebuilt only when the template
    /// changes. The muzzle is the first child of the weapon prefab, and the left mount of a two_gun
    /// is the mount name plus "_L".
    /// </summary>
    public void Equip(PrimaryWeaponTemplate weaponTemplate, AttributeSet attributes) {
        attributeSet = attributes;
        if (template != weaponTemplate) {
            template = weaponTemplate;
            if (mLeftWeapon) { Destroy(mLeftWeapon); }
            if (mRightWeapon) { Destroy(mRightWeapon); }

            mRightWeapon = YHUtils.Instantiate(template.prefabPath, YHUtils.FindGameObjectByNameInAllChildren(gameObject, template.mountpointName).transform);
            mRightWeaponMuzzle = mRightWeapon.transform.GetChild(0);

            if (template.type == PrimaryWeaponType.two_gun) {
                mLeftWeapon = YHUtils.Instantiate(template.prefabPath, YHUtils.FindGameObjectByNameInAllChildren(gameObject, template.mountpointName + "_L").transform);
                mLeftWeaponMuzzle = mLeftWeapon.transform.GetChild(0);

                aimIK.solver.transform = mWeaponCenterForward;
            } else {
                // A single weapon aims from its muzzle; two guns aim from the body's "forward"
                // point between them.
                aimIK.solver.transform = mRightWeaponMuzzle;
            }

            animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(template.runtimeAnimatorController);
        }
    }

    /// <summary>
    /// Must follow Equip, because the template and attribute set are read here.
    /// </summary>
    public void StartAttack() {
        isAttacking = true;

        // Scatter and rifle weapons play "manualAttack" per shot instead of using the IsAttacking
        // bool.
        if (template.type != PrimaryWeaponType.scatter && template.type != PrimaryWeaponType.rifle) {
            animator.SetBool(mAniIsAttackingID, isAttacking);
        }

        if (template.type == PrimaryWeaponType.water_gun) {
            // The water column and its muzzle effect are created once and reused by replaying on
            // later attacks; the column takes the attributes of the last Equip, and the effect is
            // made again when a weapon change took it away with the old muzzle.
            if (!mWaterColumn) {
                mWaterColumn = WaterColumn.CreateForGun(mMainColor, attributeSet[AttributeType.atk_hz].value, (int)attributeSet[AttributeType.atk].value, template.bulletHitFloorEffect);
                mWaterMuzzleEffect = GameManager.PlayITOEffect(template.muzzleEffect, mMainColor, mRightWeaponMuzzle, -1F).GetComponent<ParticleSystem>();
            } else {
                mWaterColumn.atkHz = attributeSet[AttributeType.atk_hz].value;
                mWaterColumn.atk = (int)attributeSet[AttributeType.atk].value;
                if (!mWaterMuzzleEffect) {
                    mWaterMuzzleEffect = GameManager.PlayITOEffect(template.muzzleEffect, mMainColor, mRightWeaponMuzzle, -1F).GetComponent<ParticleSystem>();
                }
                mWaterMuzzleEffect.Play();
            }

            if (template.fireSoundKey != "") {
                SampleSound2D.PlayEffect(template.fireSoundKey);
            }
        }
    }

    public void StopAttack() {
        // Clears isAttacking and the animator bool in one step. Update turned the two_gun weapons
        // with LookAt, so their rotations are reset here.
        animator.SetBool(mAniIsAttackingID, isAttacking = false);
        if (template.type == PrimaryWeaponType.two_gun) {
            mLeftWeapon.transform.localRotation = Quaternion.identity;
            mRightWeapon.transform.localRotation = Quaternion.identity;
        } else if (template.type == PrimaryWeaponType.water_gun) {
            mWaterColumn?.Stop();
            mWaterMuzzleEffect?.Stop();

            SampleSound2D.StopEffect(template.fireSoundKey);
        }
    }
}
