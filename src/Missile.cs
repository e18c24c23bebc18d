/*
 * Homing projectile: Create adds this component to a loaded prefab, and Shoot places it and sets
 * its contact mask. Each Update raycasts the distance of this frame's move. On contact, Bomb plays
 * effects, paints a splat, damages entities in a sphere and destroys the object. Otherwise the
 * missile moves forward and turns toward the target's center, or toward the stored point once the
 * target is gone. It self-destroys after 100 units.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    public static Missile Create(string resPath)
    {
        return YHUtils.Instantiate(resPath).AddComponent<Missile>();
    }

    public int atk;
    public float speed = 16;
    public float angularSpeed = 300;
    public float damageRange;
    public string trialEffect = "";
    public string bombEffect = "";
    public string bombSoundKey = "";
    public Entity target;
    public Vector3 point;
    public Color color;

    private Transform mTrialEffect;
    private Transform mSelfTrans;
    private int mLayerMask = ~0;
    private float mTotalMoveDistance = 0;

    private Vector3 targetPosition
    {
        get
        {
            // Uses the target's center while the target object still exists, otherwise the stored
            // point.
            return target ? target.center : point;
        }
    }

    private void Awake()
    {
        mSelfTrans = transform;
    }

    public void Shoot(Vector3 origin, Vector3 forward)
    {
        if (trialEffect != "")
        {
            mTrialEffect = GameManager.PlayITOEffect(trialEffect, mSelfTrans);
        }

        mSelfTrans.position = origin;
        mSelfTrans.forward = forward;
        // Excludes the player and bomb layers from the contact raycast; Shoot should run once, as
        // the toggles would otherwise undo themselves.
        mLayerMask ^= GameManager.LayerMask_Player;
        mLayerMask ^= GameManager.LayerMask_Bomb;
    }

    private void Bomb(Vector3 point, Vector3 normal)
    {
        if (bombEffect != "")
        {
            Transform effect = GameManager.PlayITOEffect(bombEffect, color, null, 3f);
            effect.position = point;
            effect.forward = normal;
        }

        if (bombSoundKey != "")
        {
            GameManager.PlayEffect3D(bombSoundKey, point);
        }

        // The ray starts one normal length above the contact and points back at it, so the paint
        // lands on the surface, with radius damageRange * 0.15.
        SplatManager.instance.DrawRay(new Ray(point + normal, -normal), color, damageRange * 0.15f, true, 2f, "Entities/Brush/splat01");
        // The blast damages only colliders on the default and monster layers, independent of the
        // contact mask.
        Collider[] enemys = Physics.OverlapSphere(point, damageRange, GameManager.LayerMask_Default | GameManager.LayerMask_Monster);

        for (int iEnemy = 0, enemyCount = enemys.Length; iEnemy < enemyCount; ++iEnemy)
        {
            Entity enemy = enemys[iEnemy].GetComponent<Entity>();

            if (enemy)
            {
                enemy.BeAttack(atk);
            }
        }

        if (mTrialEffect)
        {
            // Detached so the trail lingers 3 seconds after the missile is destroyed.
            mTrialEffect.parent = null;
            Destroy(mTrialEffect.gameObject, 3);
        }

        Destroy(gameObject);
    }

    private void Update()
    {
        float moveDistanceDelta = speed * Time.deltaTime;
        RaycastHit hitInfo;

        //碰撞检测
        if (Physics.Raycast(mSelfTrans.position, mSelfTrans.forward, out hitInfo, moveDistanceDelta, mLayerMask))
        {
            Bomb(hitInfo.point, hitInfo.normal);
        }
        else
        {
            mTotalMoveDistance += moveDistanceDelta;
            mSelfTrans.position += mSelfTrans.forward * moveDistanceDelta;
            Vector3 lookDir = (targetPosition - mSelfTrans.position).normalized;
            // This double cross product is the part of the current forward perpendicular to
            // lookDir, so the turn keeps to the plane of the two directions.
            Vector3 upDir = Vector3.Cross(lookDir, Vector3.Cross(mSelfTrans.forward, lookDir));
            // Turning is capped at angularSpeed degrees per second, e.g. 300 * 0.02 s allows 6
            // degrees this frame.
            mSelfTrans.rotation = Quaternion.RotateTowards(mSelfTrans.rotation, Quaternion.LookRotation(lookDir, upDir), Time.deltaTime * angularSpeed);

            if (mTotalMoveDistance > 100)
            {
                Destroy(gameObject);
                return;
            }

            if (target)
            {
                // While the target exists, point is refreshed to 1000 units straight ahead, so if
                // the target is destroyed the missile continues roughly on its last heading.
                point = mSelfTrans.position + mSelfTrans.forward * 1000;
            }
        }
    }
}
