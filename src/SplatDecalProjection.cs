/*
 * On start it casts a ray forward up to 8 units. If SplatManager projects a randomly chosen ghost
 * and decal pair, the object snaps to the hit point and surface normal, parents itself to the hit
 * object, and fills the splat area with a grid of check-point objects. OverlapSubPoint passes a
 * position on to the static onGetRewards callback. The reward template is looked up from the
 * serialized key in Awake.
 */
using System;
using UnityEngine;

public class SplatDecalProjection : MonoBehaviour
{
    public static Action<SplatDecalProjection,Vector3> onGetRewards;
    public const float maxProjectionDistance = 8;
    public const float worldSplatSizeScale = 10;
    public const float precision = .65f;
    [Header("贴图随机池设置")]
    public Texture[] ghost;
    public Texture[] decal;
    public float textureRotation;

    public SceneRewardTemplate template { get;private set; }
    void Awake()
    {
        template = SceneRewardTemplate.Tem(key);
    }

    private bool mIsProjected;
    [Header("喷射检测区域大小")]
    [Range(0.01f, 1)]
    public float splatSize = .15f;
    [Header("贴图渲染调整")]
    public float textureScale = 1;
    [Header("场景奖励")]
    public string key = "1001";
    void Start()
    {
        // One index picks from both arrays, so ghost and decal must be paired and decal at least
        // as long as ghost.
        int randomIndex = UnityEngine.Random.Range(0, ghost.Length);
        RaycastHit hit;
        Ray ray = new Ray(transform.position, transform.forward);
        if (SplatManager.instance.ProjectDecal(ray, out hit, maxProjectionDistance, ghost[randomIndex], decal[randomIndex], splatSize*textureScale, textureRotation))
        {
            transform.position = hit.point;
            transform.forward = hit.normal;
            transform.parent = hit.transform;
            float size=splatSize * worldSplatSizeScale;
            // With splatSize 0.15, size is 1.5 and the span is 3. 3/0.65 ≈ 4.6 truncates to 4
            // steps of 0.75, and the inclusive loops place 5×5 = 25 points from -1.5 to +1.5. Max
            // keeps at least one step.
            int step = Mathf.Max(1, (int)((size * 2) / precision));
            float stepValue = (size * 2) / step;
            Vector2 start = -Vector2.one * size;
            for (int i = 0;i <= step ; i++)
            {
                for (int j = 0;j <= step ; j++)
	            {
                    Vector2 offset =start+ new Vector2(i * stepValue, j * stepValue);
		            YHUtils.Instantiate("Entities/Cache/SplatDecalCheckPoint", transform,offset,Quaternion.identity,Vector3.one);
	            }
            }
            mIsProjected = true;
        }
    }
    /// <summary>
    /// Listeners receive this decal and the overlap position; nothing happens when none is
    /// registered.
    /// </summary>
    public void OverlapSubPoint(Vector3 position)
    {
        if (onGetRewards!=null)
        {
            onGetRewards(this,position);
        }
   
    }
}
