/*
 * Moves a projectile each frame and raycasts ahead to detect contact, either in a straight line at
 * speed or along the velocity of a Rigidbody added by ShootByPhysics. After Create, one of the two
 * shoot methods must run once; both call Init, which sets damage, color, owner and the hit mask.
 * On a hit the bullet damages an Entity or paints the surface, optionally spawns a blast effect
 * and deals area damage, then destroys itself. It also self-destroys after 50 units of travel.
 */
using UnityEngine;
using DG.Tweening;

public class Bullet : MonoBehaviour
{
    public static Bullet Create()
    {
        return YHUtils.Instantiate("Entities/Cache/bullet").GetComponent<Bullet>();
    }
    public static Bullet Create(string bulletResPath)
    {
        return YHUtils.Instantiate(bulletResPath).GetComponent<Bullet>();
    }

    public float speed = 100;
    public int atk { get; private set; } = 1;
    public Color color { get; private set; } = Color.white;
    public Entity attacker { get; private set; }
    public float damageRange;
    public string hitFloorEffect = "splash_hit";
    public string bombEffect = "";
    public bool needHitSoundEffect = true;
    public bool scaleRotateAnimated = true;

    /// <summary>
    /// Starts with every layer enabled; Init removes the attacker's layer and the bomb layer.
    /// </summary>
    private int mHitLayerMask = ~0;
    /// <summary>
    /// Distance covered so far, compared with 50 in Update to end the bullet's life.
    /// </summary>
    private float mMoveDistance = 0;
    private RaycastHit mHitInfo = new RaycastHit();
    private Rigidbody mRigidbody;
    private ParticleSystem mFlyEffect;

    /// <summary>
    /// The spawn point is origin + direction * directionOffsetScale, so with a unit direction and
    /// the default 1 the bullet starts one unit ahead of origin.
    /// </summary>
    public void Shoot(Vector3 origin, Vector3 direction, int atk, Color color, Entity attacker, string flyEffect = "", float directionOffsetScale = 1)
    {
        Init(atk, color, attacker);
        transform.forward = direction;
        transform.position = origin + direction * directionOffsetScale;

        if (scaleRotateAnimated)
        {
            // Starts stretched to 16 on z, then tweens back and forth to 2,2,2 forever, each leg
            // taking 0.1 to 0.2 s after a 0.05 to 0.15 s delay.
            transform.localScale = new Vector3(1, 1, 16);
            transform.DOScale(new Vector3(2, 2, 2), 0.1f + Random.Range(0f, 0.1f)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.05f + Random.Range(0f, 0.1f));
            // Spins endlessly about local z, one full turn every 0.5 to 1 s.
            transform.DOLocalRotate(new Vector3(0, 0, 360), Random.Range(0f, 0.5f) + 0.5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetRelative();
        }
        else
        {
            // Applies a single relative roll using Random.Range's int overload, which excludes its
            // upper bound, so the angle is -30 to 29 degrees over 1 s.
            transform.DOLocalRotate(new Vector3(0, 0, Random.Range(-30, 30)), 1, RotateMode.FastBeyond360).SetLoops(1, LoopType.Incremental).SetRelative();
        }

        if (flyEffect != "")
        {
            // The effect is parented to the bullet and stored so DestroyFlyEffect can detach it
            // later.
            mFlyEffect = GameManager.PlayITOEffect(flyEffect, color, transform, 0f).GetComponent<ParticleSystem>();
        }
    }

    public void ShootByPhysics(Vector3 origin, Vector3 velocity, int atk, Color color, Entity attacker)
    {
        Init(atk, color, attacker);

        transform.position = origin;
        transform.forward = velocity;
        // Update checks for this Rigidbody to choose the physics path; a new Rigidbody uses
        // gravity by default, so the path curves.
        mRigidbody = gameObject.AddComponent<Rigidbody>();
        mRigidbody.velocity = velocity;
        transform.localScale = new Vector3(1, 1, 8);
        transform.DOScale(new Vector3(2, 2, 2), 0.1f + Random.Range(0f, 0.1f)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.05f + Random.Range(0f, 0.1f));
    }

    private void Init(int atk, Color color, Entity attacker)
    {
        this.atk = atk;
        this.color = color;
        this.attacker = attacker;

        if (attacker)
        {
            // Toggles bits rather than clearing them, so calling Init twice would turn the
            // attacker's and the bomb layer back on.
            mHitLayerMask ^= 1 << attacker.gameObject.layer;
        }

        // The bomb layer is always excluded from hits in addition to the attacker's own layer.
        mHitLayerMask ^= GameManager.LayerMask_Bomb;
        // Reading material gives this renderer its own material instance, so the 1.5x brightened
        // tint affects only this bullet.
        GetComponent<MeshRenderer>().material.color = color * 1.5f;
    }

    private void DestroyFlyEffect()
    {
        if (mFlyEffect)
        {
            mFlyEffect.Stop();
            // Detaching lets the stopped particles fade for 3 seconds after the bullet itself is
            // destroyed.
            mFlyEffect.transform.parent = null;
            Destroy(mFlyEffect.gameObject, 3);
        }
    }

    private void Update()
    {
        float moveDistanceDelta = 0;

        if (mRigidbody)
        {
            // Frame distance comes from the velocity's magnitude, and facing follows the velocity
            // so the ray is cast along the curved path.
            moveDistanceDelta = (mRigidbody.velocity * Time.deltaTime).magnitude;
            transform.forward = mRigidbody.velocity.normalized;
        }
        else
        {
            moveDistanceDelta = speed * Time.deltaTime;
        }

        //碰撞检测
        if (Physics.Raycast(transform.position, transform.forward, out mHitInfo, moveDistanceDelta, mHitLayerMask))
        {
            //攻击角色
            Entity enemy = mHitInfo.collider.GetComponentInParent<Entity>();

            if (enemy)
            {
                enemy.BeAttack(atk);
                enemy.PlayBulletHitEffect(mHitInfo);

                if (needHitSoundEffect)
                {
                    GameManager.PlayEffect3D("1025", mHitInfo.point);
                }
            }
            else
            {
                //涂地
                SplatManager.instance.Draw(mHitInfo, color, Mathf.Max(damageRange, 1) * 0.15f, true);
                Transform effect = GameManager.PlayITOEffect(hitFloorEffect, color, null, 1f);
                effect.position = mHitInfo.point;
                effect.forward = mHitInfo.normal;

                if (needHitSoundEffect)
                {
                    GameManager.PlayEffect3D("1026", mHitInfo.point);
                }
            }

            if (bombEffect != "")
            {
                Transform effect = GameManager.PlayITOEffect(bombEffect, color, null, 5f);
                effect.position = mHitInfo.point;
                effect.localScale = Vector3.one * Mathf.Max(damageRange, 1);
            }

            //如果有伤害范围就进行伤害检测
            if (damageRange > 0)
            {
                // Uses the same mask as the ray and skips the entity hit directly, so it is not
                // damaged twice.
                Collider[] enemys = Physics.OverlapSphere(mHitInfo.point, damageRange, mHitLayerMask);

                for (int iEnemy = 0, enemyCount = enemys.Length; iEnemy < enemyCount; ++iEnemy)
                {
                    Entity entity = enemys[iEnemy].GetComponent<Entity>();

                    if (entity && entity != enemy)
                    {
                        entity.BeAttack(atk);
                    }
                }
            }

            // Kills the looping scale and rotate tweens before the object goes away.
            transform.DOKill();
            DestroyFlyEffect();
            DestroyImmediate(gameObject);
        }
        else
        {
            // On the physics path the Rigidbody moves the bullet, so only the straight path is
            // moved here.
            if (!mRigidbody)
            {
                transform.position += transform.forward * moveDistanceDelta;
            }

            mMoveDistance += moveDistanceDelta;

            if (mMoveDistance > 50)
            {
                transform.DOKill();
                DestroyFlyEffect();
                DestroyImmediate(gameObject);
            }
        }
    }
}
