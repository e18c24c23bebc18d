/*
 * Draws a water jet as a skinned tube mesh with one bone per ring, built once in Awake. While
 * shooting, LateUpdate advances a chain of reference points that each fly along their launch
 * direction and fall once gravity applies. It shifts the chain so the emitter's current pose
 * enters at the head, then places bones every segmentLength along the resulting polyline.
 * Linecasts between consecutive bones find hits: floor hits get pooled splash effects every frame,
 * while damage, painting and sounds happen only when the 1/atkHz cooldown has run out. Shoot
 * starts the jet and Stop hides it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class WaterColumn : MonoBehaviour
{
    /// <summary>
    /// The prefab must carry a WaterColumn; the material tint and attack settings are written after
    /// instantiation.
    /// </summary>
    private static WaterColumn Create(string resPath, Color color, float atkHz, int atk, string hitEffect)
    {
        WaterColumn waterColumn = YHUtils.Instantiate(resPath).GetComponent<WaterColumn>();
        waterColumn.GetComponent<SkinnedMeshRenderer>().material.color = color;
        waterColumn.atk = atk;
        waterColumn.atkHz = atkHz;
        waterColumn.hitEffect = hitEffect;
        waterColumn.color = color;
        return waterColumn;
    }
    public static WaterColumn CreateForBattery(Color color, float atkHz, int atk, string hitEffect)
    {
        return Create("Entities/Cache/WaterColumn", color, atkHz, atk, hitEffect);
    }
    public static WaterColumn CreateForGun(Color color, float atkHz, int atk, string hitEffect)
    {
        return Create("Entities/Cache/WaterColumnGun", color, atkHz, atk, hitEffect);
    }

    [Header("水柱构建参数")]
    //水柱数据
    public int columnarSegments = 32;
    //截面边数
    public int sectionSegments = 12;
    //截面半径
    public float sectionRadius = 0.1f;
    //水柱段长度
    public float segmentLength = 1f;
    //尾部渐粗系数
    public float flareFactor = 0.1f;

    [Header("速度/重力/重力生效延时")]
    public float speed = 32f;
    public float gravity = 50f;
    /// <summary>
    /// A point falls only once it is older than this many seconds.
    /// </summary>
    public float gravityTakeEffectDelay = 0.25f;
    [HideInInspector]
    public int atk;
    [HideInInspector]
    public float atkHz = 1f;
    [HideInInspector]
    public string hitEffect = "";
    [HideInInspector]
    public Color color = Color.white;

    //击中信息
    private List<RaycastHit> mRaycastHits = new List<RaycastHit>(4);
    //组件数据
    private SkinnedMeshRenderer mSkinnedMeshRenderer;
    //骨骼数组
    private Transform[] mBones;
    //发射器
    private Transform mOrigin;
    //发射缓存
    private Vector3 mLastShootOrigin;
    private Vector3 mLastShootForward;
    //路径参考
    private Vector3[] mRefPoints;
    private Vector3[] mRefForwards;
    private float[] mRefGravitys;
    private float[] mRefLengthArray;
    //状态
    private bool mIsShooting = false;
    //攻击间隔
    private float mAttackInterval = 0;
    //水流特效缓存
    private List<ParticleSystem> mEffectBuffer = new List<ParticleSystem>();
    //当前特效状态，这样能简化逻辑
    private int mBufferIndex;
    //攻击层级
    private int mHitLayerMask = ~GameManager.LayerMask_Player;

    private void Awake()
    {
        Mesh mesh = new Mesh();
        //骨骼数组
        Transform[] bones = new Transform[columnarSegments];
        Matrix4x4[] bindPoses = new Matrix4x4[columnarSegments];
        Vector3[] vertices = new Vector3[columnarSegments * sectionSegments];
        BoneWeight[] boneWeights = new BoneWeight[vertices.Length];
        Vector2[] uv = new Vector2[vertices.Length];
        Color[] colors = new Color[vertices.Length];
        // Six indices per quad, sectionSegments quads per ring gap and columnarSegments - 1 gaps,
        // e.g. 6 * 12 * 31 = 2232.
        int[] triangles = new int[6 * sectionSegments * (columnarSegments - 1)];

        float radSpace = Mathf.PI * 2f / sectionSegments;
        // The mesh spans 0 to 1 on z, e.g. 32 rings are spaced 1/31 apart; bones later stretch it
        // to the real length.
        float zSpace = 1f / (columnarSegments - 1);
        float rad = 0;
        float curZPos = 0;
        int vertIndex = 0;

        for (int iColumnar = 0; iColumnar < columnarSegments; ++iColumnar)
        {
            rad = 0;

            for (int iSpace = 0; iSpace < sectionSegments; ++iSpace)
            {
                vertices[vertIndex] = new Vector3(Mathf.Cos(rad) * sectionRadius, Mathf.Sin(rad) * sectionRadius, curZPos);
                // u rises from 0 at angle 0 to 1 at pi and falls back, mirroring the texture so
                // there is no jump where the ring closes.
                uv[vertIndex] = new Vector2(1 - Mathf.Abs(rad / Mathf.PI - 1), curZPos);
                colors[vertIndex] = Color.white;
                // Each vertex follows only its own ring's bone.
                boneWeights[vertIndex] = new BoneWeight() { boneIndex0 = iColumnar, weight0 = 1 };
                rad += radSpace;
                vertIndex++;
            }

            //创建每个位置的骨骼
            bones[iColumnar] = YHUtils.AddChild(new GameObject("bone"), transform, new Vector3(0, 0, curZPos), Quaternion.identity, Vector3.one).transform;
            // Records each bone's pose relative to the mesh at creation, so the unmoved bones
            // leave the mesh as built.
            bindPoses[iColumnar] = bones[iColumnar].worldToLocalMatrix * transform.localToWorldMatrix;

            curZPos += zSpace;
        }

        int triangleCount = 0;
        int nextSpace = 0;
        vertIndex = 0;

        for (int iColumnar = 0; iColumnar < columnarSegments - 1; ++iColumnar)
        {
            for (int iSpace = 0; iSpace < sectionSegments; ++iSpace)
            {
                // Wraps the last side back to the first, e.g. side 11 of 12 joins side 0.
                nextSpace = (iSpace + 1) % sectionSegments;
                triangles[triangleCount++] = vertIndex + iSpace;
                triangles[triangleCount++] = vertIndex + nextSpace;
                triangles[triangleCount++] = vertIndex + nextSpace + sectionSegments;
                triangles[triangleCount++] = vertIndex + iSpace;
                triangles[triangleCount++] = vertIndex + nextSpace + sectionSegments;
                triangles[triangleCount++] = vertIndex + iSpace + sectionSegments;
            }

            vertIndex += sectionSegments;
        }

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.boneWeights = boneWeights;
        mesh.bindposes = bindPoses;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        for (int iFlare = 0; iFlare < 3; ++iFlare)
        {
            // Tapers the head: sin(0), sin(pi/4) and sin(pi/2) give scales 0.5, about 0.854 and 1.
            bones[iFlare].localScale = Vector3.one * Mathf.Sin(iFlare * Mathf.PI * 0.25f) * 0.5f + Vector3.one * 0.5f;
        }

        for (int iFlare = 3; iFlare < columnarSegments; ++iFlare)
        {
            // From bone 3 each ring grows by flareFactor, e.g. bone 10 with 0.1 is 1.7.
            bones[iFlare].localScale = Vector3.one + Vector3.one * (iFlare - 3) * flareFactor;
        }

        mSkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        // The bones move far from the mesh's original bounds, so bounds are recomputed instead of
        // culling the renderer.
        mSkinnedMeshRenderer.updateWhenOffscreen = true;
        mSkinnedMeshRenderer.sharedMesh = mesh;
        mSkinnedMeshRenderer.bones = mBones = bones;
        mSkinnedMeshRenderer.enabled = false;
        //创建参考点
        mRefPoints = new Vector3[columnarSegments];
        mRefForwards = new Vector3[columnarSegments];
        mRefGravitys = new float[columnarSegments];
        mRefLengthArray = new float[columnarSegments];
    }

    private void LateUpdate()
    {
        //刷新攻击CD
        mAttackInterval -= Time.deltaTime;

        if (!mIsShooting)
        {
            //不发射结束
            return;
        }

        if (mOrigin)
        {
            // Follows the emitter transform if one was given; otherwise the pose pushed by
            // Shoot(Vector3, Vector3) is reused.
            mLastShootOrigin = mOrigin.position;
            mLastShootForward = mOrigin.forward;
        }

        float moveDistanceDelta = speed * Time.deltaTime;

        //更新所有锚点坐标数据
        for (int iPos = 0; iPos < columnarSegments; ++iPos)
        {
            //根据时间修改重力的作用效果
            mRefGravitys[iPos] += Time.deltaTime;
            // The drop per frame is max(age - delay, 0) * dt * gravity, e.g. age 0.35, delay 0.25,
            // gravity 50 and dt 0.02 drop 0.1 units.
            mRefPoints[iPos] += mRefForwards[iPos] * moveDistanceDelta + Vector3.down * (Mathf.Max(mRefGravitys[iPos] - gravityTakeEffectDelay, 0) * Time.deltaTime * gravity);
        }

        //加入新的锚点坐标
        for (int iPos = columnarSegments - 1; iPos > 0; --iPos)
        {
            mRefPoints[iPos] = mRefPoints[iPos - 1];
            mRefForwards[iPos] = mRefForwards[iPos - 1];
            mRefGravitys[iPos] = mRefGravitys[iPos - 1];
        }

        mRefPoints[0] = mLastShootOrigin;
        mRefForwards[0] = mLastShootForward;
        mRefGravitys[0] = 0;

        for (int iPos = 0; iPos < columnarSegments - 1; ++iPos)
        {
            // Only the first columnarSegments - 1 entries are set; the last is never read.
            mRefLengthArray[iPos] = Vector3.Distance(mRefPoints[iPos], mRefPoints[iPos + 1]);
        }

        //刷新所有骨骼的位置数据
        int idx = 0;
        float distanceInSegment = 0;
        Vector3 lastPos = mLastShootOrigin;

        // Walks the polyline, placing a bone every segmentLength. With gaps of 0.6 and
        // segmentLength 1, bone 0 sits at point 0 and bone 1 sits 0.4 into the second gap. If the
        // polyline runs out, the remaining bones stay at the last placed position; zero-length
        // gaps, as right after the first Shoot, are skipped.
        for (int iPos = 0; iPos < columnarSegments; ++iPos)
        {
            for (int iRefPos = idx; iRefPos < columnarSegments - 1; ++iRefPos)
            {
                if (distanceInSegment < mRefLengthArray[iRefPos])
                {
                    lastPos = Vector3.Lerp(mRefPoints[iRefPos], mRefPoints[iRefPos + 1], distanceInSegment / mRefLengthArray[iRefPos]);
                    distanceInSegment += segmentLength;
                    break;
                }

                distanceInSegment -= mRefLengthArray[iRefPos];
                idx++;
            }

            mBones[iPos].position = lastPos;
        }

        //假装两段骨骼之间有关系，对骨头方向做个调整
        for (int iBone = 0; iBone < columnarSegments - 1; ++iBone)
        {
            // Coincident bones are skipped because a zero vector gives no direction.
            if (mBones[iBone + 1].position != mBones[iBone].position)
            {
                mBones[iBone].forward = mBones[iBone + 1].position - mBones[iBone].position;
            }
        }

        // The tail has no next bone, so it copies its neighbour's facing.
        mBones[columnarSegments - 1].forward = mBones[columnarSegments - 2].forward;
        mRaycastHits.Clear();

        //击中检测/涂地
        for (int iBone = 0; iBone < columnarSegments - 1; ++iBone)
        {
            RaycastHit hit;

            // Each gap is tested separately, so one frame can record several hits.
            if (mBones[iBone + 1].position != mBones[iBone].position && Physics.Linecast(mBones[iBone].position, mBones[iBone + 1].position, out hit, mHitLayerMask))
            {
                mRaycastHits.Add(hit);
            }
        }

        //重置状态
        mBufferIndex = 0;
        bool hasEnemyHitSoundEffect = false;
        bool hasFloorHitSoundEffect = false;

        for (int iRaycastHit = 0, hitCount = mRaycastHits.Count; iRaycastHit < hitCount; ++iRaycastHit)
        {
            RaycastHit hit = mRaycastHits[iRaycastHit];
            Entity enemy = hit.collider.GetComponentInParent<Entity>();

            //处理击中特效
            if (!enemy)
            {
                Transform effect = GetEffectBuffer(mBufferIndex).transform;
                effect.position = hit.point;
                effect.forward = hit.normal;
                ++mBufferIndex;
            }

            // Damage, painting and sound only run when the cooldown has expired, with at most one
            // sound of each kind per frame.
            if (mAttackInterval < 0)
            {
                //处理击中
                if (enemy)
                {
                    enemy.BeAttack(atk);
                    enemy.PlayBulletHitEffect(hit);

                    if (!hasEnemyHitSoundEffect)
                    {
                        GameManager.PlayEffect3D("1025", hit.point);
                        hasEnemyHitSoundEffect = true;
                    }
                }
                else
                {
                    //处理涂地
                    SplatManager.instance.Draw(hit, color, 0.15f, true);

                    if (!hasFloorHitSoundEffect)
                    {
                        GameManager.PlayEffect3D("1026", hit.point);
                        hasFloorHitSoundEffect = true;
                    }
                }
            }
        }

        //隐藏多余的显示效果
        for (int iEffect = mBufferIndex, effectCount = mEffectBuffer.Count; iEffect < effectCount; ++iEffect)
        {
            // Unused pooled effects are moved far away instead of being disabled.
            mEffectBuffer[iEffect].transform.position = new Vector3(100000, 0, 0);
        }

        //重置攻击CD
        if (mAttackInterval < 0)
        {
            // Resets even when nothing was hit, e.g. atkHz 4 gives 0.25 s.
            mAttackInterval = 1f / atkHz;
        }
    }

    private ParticleSystem GetEffectBuffer(int index)
    {
        // Callers request indices 0, 1, 2 and so on in order, so the pool grows by one at a time
        // and the index never skips past its count.
        if (index == mEffectBuffer.Count)
        {
            mEffectBuffer.Add(GameManager.PlayITOEffect(hitEffect, color, transform, -1f).GetComponent<ParticleSystem>());
        }

        return mEffectBuffer[index];
    }
    /// <summary>
    /// 使用水羽
    /// </summary>
    public void Shoot(Transform origin)
    {
        mOrigin = origin;
        Shoot(origin.position, origin.forward);
    }
    /// <summary>
    /// 使用水羽
    /// </summary>
    public void Shoot(Vector3 origin, Vector3 forward)
    {
        // The first call collapses every reference point onto the origin so the jet grows outward;
        // later calls only update the emitter pose.
        if (!mIsShooting)
        {
            //补充参考点数据
            for (int iPos = 0; iPos < columnarSegments; ++iPos)
            {
                mRefPoints[iPos] = origin;
                mRefForwards[iPos] = forward;
                mRefGravitys[iPos] = 0;
            }

            mIsShooting = true;
            mSkinnedMeshRenderer.enabled = true;
        }

        //用于补充注入发射器位置信息
        mLastShootOrigin = origin;
        mLastShootForward = forward;
    }

    public void Stop()
    {
        if (mIsShooting)
        {
            // Clearing the transform lets a later Shoot(Vector3, Vector3) set the origin without
            // it being overwritten in LateUpdate.
            mOrigin = null;
            mIsShooting = false;
            mSkinnedMeshRenderer.enabled = false;

            for (int iBuffer = 0, bufferCount = mEffectBuffer.Count; iBuffer < bufferCount; ++iBuffer)
            {
                mEffectBuffer[iBuffer].transform.position = new Vector3(100000, 0, 0);
            }
        }
    }
}
