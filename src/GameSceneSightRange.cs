/*
 * Drives a UI crosshair that turns sight positions on the canvas into 3D aim points for the
 * primary weapon. Create instantiates the prefab and attaches this component, and the template
 * setter then sizes the range image and picks sprites, visible sights and rest positions by weapon
 * type. After Launch sets the running flag, Update dispatches each frame by weapon type. The
 * chosen routine either raycasts from a sight's canvas position through the main camera or locks
 * onto the nearest monster or obstacle inside the range, then reports the result through
 * onUpdateSightTarget. Stop clears the flag and tweens the sights back; ExecuteAttack animates the
 * scatter cooldown fill. The template must be set before Launch, because Update dereferences it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameSceneSightRange : MonoBehaviour
{
    /// <summary>
    /// Each accessor below looks up its object or component on first use and caches it. The
    /// GameObject and Transform caches test with Unity's bool conversion, and the component caches
    /// with Unity's overloaded ==; both treat a destroyed object as missing and look it up again.
    /// </summary>
    private GameObject mGameSceneSightRange;

    public GameObject ccGameSceneSightRange
    {
        get
        {
            if (!mGameSceneSightRange)
                mGameSceneSightRange = gameObject;
            return mGameSceneSightRange;
        }
    }

    private Transform mGameSceneSightRangeTransform;

    public Transform ccGameSceneSightRangeTransform
    {
        get
        {
            if (!mGameSceneSightRangeTransform)
                mGameSceneSightRangeTransform = ccGameSceneSightRange.transform;
            return mGameSceneSightRangeTransform;
        }
    }

    private RectTransform mGameSceneSightRange_RectTransform;

    public RectTransform ccGameSceneSightRange_RectTransform
    {
        get
        {
            if (mGameSceneSightRange_RectTransform == null)
                mGameSceneSightRange_RectTransform = ccGameSceneSightRange.GetComponent<RectTransform>();

            return mGameSceneSightRange_RectTransform;
        }
    }

    private CanvasRenderer mGameSceneSightRange_CanvasRenderer;

    public CanvasRenderer ccGameSceneSightRange_CanvasRenderer
    {
        get
        {
            if (mGameSceneSightRange_CanvasRenderer == null)
                mGameSceneSightRange_CanvasRenderer = ccGameSceneSightRange.GetComponent<CanvasRenderer>();

            return mGameSceneSightRange_CanvasRenderer;
        }
    }

    private Image mGameSceneSightRange_Image;

    public Image ccGameSceneSightRange_Image
    {
        get
        {
            if (mGameSceneSightRange_Image == null)
                mGameSceneSightRange_Image = ccGameSceneSightRange.GetComponent<Image>();

            return mGameSceneSightRange_Image;
        }
    }

    private Shadow mGameSceneSightRange_Shadow;

    public Shadow ccGameSceneSightRange_Shadow
    {
        get
        {
            if (mGameSceneSightRange_Shadow == null)
                mGameSceneSightRange_Shadow = ccGameSceneSightRange.GetComponent<Shadow>();

            return mGameSceneSightRange_Shadow;
        }
    }

    private GameObject mleftSight;

    /// <summary>
    /// The child is found by name anywhere under this object, so renaming "leftSight" in the prefab
    /// breaks this and every accessor built on it.
    /// </summary>
    public GameObject ccleftSight
    {
        get
        {
            if (!mleftSight)
                mleftSight = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "leftSight");
            return mleftSight;
        }
    }

    private Transform mleftSightTransform;

    public Transform ccleftSightTransform
    {
        get
        {
            if (!mleftSightTransform)
                mleftSightTransform = ccleftSight.transform;
            return mleftSightTransform;
        }
    }

    private RectTransform mleftSight_RectTransform;

    public RectTransform ccleftSight_RectTransform
    {
        get
        {
            if (mleftSight_RectTransform == null)
                mleftSight_RectTransform = ccleftSight.GetComponent<RectTransform>();

            return mleftSight_RectTransform;
        }
    }

    private CanvasRenderer mleftSight_CanvasRenderer;

    public CanvasRenderer ccleftSight_CanvasRenderer
    {
        get
        {
            if (mleftSight_CanvasRenderer == null)
                mleftSight_CanvasRenderer = ccleftSight.GetComponent<CanvasRenderer>();

            return mleftSight_CanvasRenderer;
        }
    }

    private Image mleftSight_Image;

    public Image ccleftSight_Image
    {
        get
        {
            if (mleftSight_Image == null)
                mleftSight_Image = ccleftSight.GetComponent<Image>();

            return mleftSight_Image;
        }
    }

    private GameObject mrightSight;

    /// <summary>
    /// Looked up by the name "rightSight"; only the two_gun mode shows this sight.
    /// </summary>
    public GameObject ccrightSight
    {
        get
        {
            if (!mrightSight)
                mrightSight = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "rightSight");
            return mrightSight;
        }
    }

    private Transform mrightSightTransform;

    public Transform ccrightSightTransform
    {
        get
        {
            if (!mrightSightTransform)
                mrightSightTransform = ccrightSight.transform;
            return mrightSightTransform;
        }
    }

    private RectTransform mrightSight_RectTransform;

    public RectTransform ccrightSight_RectTransform
    {
        get
        {
            if (mrightSight_RectTransform == null)
                mrightSight_RectTransform = ccrightSight.GetComponent<RectTransform>();

            return mrightSight_RectTransform;
        }
    }

    private CanvasRenderer mrightSight_CanvasRenderer;

    public CanvasRenderer ccrightSight_CanvasRenderer
    {
        get
        {
            if (mrightSight_CanvasRenderer == null)
                mrightSight_CanvasRenderer = ccrightSight.GetComponent<CanvasRenderer>();

            return mrightSight_CanvasRenderer;
        }
    }

    private Image mrightSight_Image;

    public Image ccrightSight_Image
    {
        get
        {
            if (mrightSight_Image == null)
                mrightSight_Image = ccrightSight.GetComponent<Image>();

            return mrightSight_Image;
        }
    }

    private GameObject mcooldown;

    /// <summary>
    /// The "cooldown" child is shown only for scatter, and its "cooldownValue" image is filled by
    /// ExecuteAttack.
    /// </summary>
    public GameObject cccooldown
    {
        get
        {
            if (!mcooldown)
                mcooldown = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "cooldown");
            return mcooldown;
        }
    }

    private Transform mcooldownTransform;

    public Transform cccooldownTransform
    {
        get
        {
            if (!mcooldownTransform)
                mcooldownTransform = cccooldown.transform;
            return mcooldownTransform;
        }
    }

    private RectTransform mcooldown_RectTransform;

    public RectTransform cccooldown_RectTransform
    {
        get
        {
            if (mcooldown_RectTransform == null)
                mcooldown_RectTransform = cccooldown.GetComponent<RectTransform>();

            return mcooldown_RectTransform;
        }
    }

    private CanvasRenderer mcooldown_CanvasRenderer;

    public CanvasRenderer cccooldown_CanvasRenderer
    {
        get
        {
            if (mcooldown_CanvasRenderer == null)
                mcooldown_CanvasRenderer = cccooldown.GetComponent<CanvasRenderer>();

            return mcooldown_CanvasRenderer;
        }
    }

    private Image mcooldown_Image;

    public Image cccooldown_Image
    {
        get
        {
            if (mcooldown_Image == null)
                mcooldown_Image = cccooldown.GetComponent<Image>();

            return mcooldown_Image;
        }
    }

    private GameObject mcooldownValue;

    public GameObject cccooldownValue
    {
        get
        {
            if (!mcooldownValue)
                mcooldownValue = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "cooldownValue");
            return mcooldownValue;
        }
    }

    private Transform mcooldownValueTransform;

    public Transform cccooldownValueTransform
    {
        get
        {
            if (!mcooldownValueTransform)
                mcooldownValueTransform = cccooldownValue.transform;
            return mcooldownValueTransform;
        }
    }

    private RectTransform mcooldownValue_RectTransform;

    public RectTransform cccooldownValue_RectTransform
    {
        get
        {
            if (mcooldownValue_RectTransform == null)
                mcooldownValue_RectTransform = cccooldownValue.GetComponent<RectTransform>();

            return mcooldownValue_RectTransform;
        }
    }

    private CanvasRenderer mcooldownValue_CanvasRenderer;

    public CanvasRenderer cccooldownValue_CanvasRenderer
    {
        get
        {
            if (mcooldownValue_CanvasRenderer == null)
                mcooldownValue_CanvasRenderer = cccooldownValue.GetComponent<CanvasRenderer>();

            return mcooldownValue_CanvasRenderer;
        }
    }

    private Image mcooldownValue_Image;

    public Image cccooldownValue_Image
    {
        get
        {
            if (mcooldownValue_Image == null)
                mcooldownValue_Image = cccooldownValue.GetComponent<Image>();

            return mcooldownValue_Image;
        }
    }

    /// <summary>
    /// Awake runs inside AddComponent here, so a main camera and the root canvas must already exist
    /// when Create is called.
    /// </summary>
    public static GameSceneSightRange Create(Transform parent)
    {
        var root = YHUtils.Instantiate("UI/Prefabs/GameSceneSightRange", parent);
        var nodeIns = root.AddComponent<GameSceneSightRange>();
		
		// Moving it to first sibling makes UGUI draw it behind the other children of the parent.
		nodeIns.transform.SetAsFirstSibling();
		
        return nodeIns;
    }

    /// <summary>
    /// The arguments are the left target, the right target, and the scatter points. The points are
    /// null except in scatter mode, and the single-sight modes pass the same point twice.
    /// </summary>
    public Action<Vector3, Vector3, Vector3[]> onUpdateSightTarget;

    private PrimaryWeaponTemplate mTemplate;

    /// <summary>
    /// These are rest positions in the range's local space. They are set by the template setter,
    /// and Stop tweens the sights back to them.
    /// </summary>
    private Vector2 mLeftSightLocalPos = Vector2.zero;
    private Vector2 mRightSightLocalPos = Vector2.zero;

    public PrimaryWeaponTemplate template
    {
        set
        {
            mTemplate = value;
            // This size is the range rectangle. GetSightNearestTarget, UpdateGatlin and
            // UpdateScatter use half of it as their bounds. For the water gun, SetNativeSize below
            // replaces it with the sprite's size.
            ccGameSceneSightRange_RectTransform.sizeDelta = new Vector2(mTemplate.sightWidth, mTemplate.sightHeight);
            // The water gun hides the left sight; every other type shows it again.
            ccleftSight.SetActive(true);
            // A weapon type not listed here keeps whatever sprites and cooldown visibility were
            // set before.
            switch (mTemplate.type)
            {
                case PrimaryWeaponType.gatlin:
                    ccGameSceneSightRange_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_3");
                    ccGameSceneSightRange_Image.type = Image.Type.Simple;
                    ccleftSight_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_4");
                    cccooldown.SetActive(false);
                    break;
                case PrimaryWeaponType.water_gun:
                    ccGameSceneSightRange_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_8");
                    ccGameSceneSightRange_Image.type = Image.Type.Simple;
                    ccGameSceneSightRange_Image.SetNativeSize();
                    ccleftSight.SetActive(false);
                    cccooldown.SetActive(false);
                    break;
                case PrimaryWeaponType.bubbles:
                case PrimaryWeaponType.rifle:
                case PrimaryWeaponType.two_gun:
                    ccGameSceneSightRange_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_2");
                    ccGameSceneSightRange_Image.type = Image.Type.Sliced;
                    ccleftSight_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair");
                    cccooldown.SetActive(false);
                    break;
                case PrimaryWeaponType.scatter:
                    ccGameSceneSightRange_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_5");
                    ccGameSceneSightRange_Image.type = Image.Type.Sliced;
                    ccleftSight_Image.sprite = UGUIAtlas.GetSprite("level_CrossHair_6");
                    cccooldown.SetActive(true);
                    break;
            }
            // The right sight always mirrors the left sprite. For the water gun the left sprite is
            // left as it was, since that sight is hidden.
            ccrightSight_Image.sprite = ccleftSight_Image.sprite;
            ccleftSight_Image.SetNativeSize();
            ccrightSight_Image.SetNativeSize();
            // For two_gun the sights rest at (-32, 0) and (32, 0), so each looks for targets
            // around its own side. Every other type centres the left sight and hides the right
            // one.
            if (mTemplate.type == PrimaryWeaponType.two_gun)
            {
                ccrightSight.SetActive(true);
                mLeftSightLocalPos = new Vector2(-32, 0);
                mRightSightLocalPos = new Vector2(32, 0);
            }
            else
            {
                ccrightSight.SetActive(false);
                mLeftSightLocalPos = Vector2.zero;
            }
            ccleftSightTransform.localPosition = mLeftSightLocalPos;
            ccrightSightTransform.localPosition = mRightSightLocalPos;
        }
    }

    /// <summary>
    /// The main camera casts rays into the 3D scene. The canvas world camera converts between UI
    /// world positions and screen pixels.
    /// </summary>
    private Camera mCanvasWorldCamera;
    private Transform mMainCameraTrans;
    private Camera mMainCamera;

    private bool mRunning = false;

    void Awake()
    {
        // Camera.main is read once, so a later change of main camera is not followed.
        mMainCamera = Camera.main;
        mMainCameraTrans = mMainCamera.transform;
        mCanvasWorldCamera = YHUtils.RootCanvas.worldCamera;
    }

    void Update()
    {
        // Nothing runs until Launch. A weapon type missing from the switch reports no target.
        if (mRunning)
        {
            switch (mTemplate.type)
            {
                case PrimaryWeaponType.gatlin:
                    UpdateGatlin();
                    break;
                case PrimaryWeaponType.water_gun:
                    UpdateWatergun();
                    break;
                case PrimaryWeaponType.bubbles:
                case PrimaryWeaponType.rifle:
                    UpdateRifle();
                    break;
                case PrimaryWeaponType.scatter:
                    UpdateScatter();
                    break;
                case PrimaryWeaponType.two_gun:
                    UpdateTwogun();
                    break;
            }
        }
    }

    /// <summary>
    /// The chain is: sight local position, to world space through this transform, to screen pixels
    /// through the canvas camera, then to a ray from the main camera through that pixel.
    /// </summary>
    private Vector3 Raycast(Vector2 sightLocalPos)
    {
        //计算射线
        var ray = mMainCamera.ScreenPointToRay(mCanvasWorldCamera.WorldToScreenPoint(transform.localToWorldMatrix.MultiplyPoint(sightLocalPos)));
        RaycastHit hit;
        // The ray is capped at 30 units and skips the bomb layer; on a miss the point 30 units
        // along the ray from the main camera is returned, so callers always get a point to shoot
        // at.
        if (Physics.Raycast(ray, out hit, 30, ~GameManager.LayerMask_Bomb))
        {
            return hit.point;
        }
        else
            return mMainCameraTrans.position + ray.direction * 30;
    }

    /// <summary>
    /// Scans every entity and keeps monsters and obstacles whose projected centre falls strictly
    /// inside the range rectangle. It returns the one nearest to sightLocalPos by squared distance.
    /// With none, it returns null and targetSightLocalPos stays equal to sightLocalPos.
    /// </summary>
    private Entity GetSightNearestTarget(Vector2 sightLocalPos, out Vector2 targetSightLocalPos)
    {
        var rangeSize = ccGameSceneSightRange_RectTransform.sizeDelta * 0.5f;

        Entity minDistEntity = null;
        float minDist = float.MaxValue;
        targetSightLocalPos = sightLocalPos;
        foreach (var entity in Entity.entities)
        {
            var pos = entity.center;
            if (entity.type == Entity.Type.monster || entity.type == Entity.Type.obstacle)
            {
                // Only points in front of the camera are used, since projecting a point behind the
                // camera would place it on screen in mirrored form.
                if (Vector3.Dot(pos - mMainCameraTrans.position, mMainCameraTrans.forward) > 0)
                {
                    // The centre goes from world to screen through the main camera, then back into
                    // the canvas's world through the canvas camera, so it can be compared in this
                    // rectangle's local space.
                    pos = mMainCamera.WorldToScreenPoint(pos);
                    pos = mCanvasWorldCamera.ScreenToWorldPoint(pos);
                    var sightPos = (Vector2)transform.worldToLocalMatrix.MultiplyPoint(pos);
                    float curdist = (sightPos - sightLocalPos).sqrMagnitude;
                    // For a 400x300 range the half size is 200x150. A target projected at (190, 0)
                    // qualifies, while one at (210, 0) or exactly (200, 0) does not.
                    if (sightPos.x > -rangeSize.x && sightPos.x < rangeSize.x && sightPos.y < rangeSize.y && sightPos.y > -rangeSize.y && curdist < minDist)
                    {
                        minDist = curdist;
                        minDistEntity = entity;
                        targetSightLocalPos = sightPos;
                    }
                }
            }
        }
        return minDistEntity;
    }

    /// <summary>
    /// Each frame aims at a random offset from the centre, up to half the range width away, so
    /// bullets spread inside the circle.
    /// </summary>
    private void UpdateGatlin()
    {
        var distance = UnityEngine.Random.Range(0, ccGameSceneSightRange_RectTransform.sizeDelta.x * 0.5f);
        var angle = UnityEngine.Random.Range(0, 360);
        var point = Raycast(distance * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
        onUpdateSightTarget?.Invoke(point, point, null);
    }

    /// <summary>
    /// The water gun always aims straight through the centre of the range.
    /// </summary>
    private void UpdateWatergun()
    {
        var point = Raycast(Vector2.zero);
        onUpdateSightTarget?.Invoke(point, point, null);
    }

    /// <summary>
    /// Each sight searches around its own rest position. When only one finds a target, the other
    /// takes the same target, so both guns fire at it.
    /// </summary>
    private void UpdateTwogun()
    {
        //选择距离自己最近的怪物目标
        Entity lentity, rentity;
        Vector2 ltargetSightLocalPos, rtargetSightLocalPos;
        lentity = GetSightNearestTarget(mLeftSightLocalPos, out ltargetSightLocalPos);
        rentity = GetSightNearestTarget(mRightSightLocalPos, out rtargetSightLocalPos);
        if (!lentity && rentity)
        {
            lentity = rentity;
            ltargetSightLocalPos = rtargetSightLocalPos;
        }
        else if (lentity && !rentity)
        {
            rentity = lentity;
            rtargetSightLocalPos = ltargetSightLocalPos;
        }

        //发射枪
        ccleftSightTransform.localPosition = Vector3.Lerp(ccleftSightTransform.localPosition, ltargetSightLocalPos, Time.deltaTime * 12);
        ccrightSightTransform.localPosition = Vector3.Lerp(ccrightSightTransform.localPosition, rtargetSightLocalPos, Time.deltaTime * 12);
        // With a lock, the range fades to 0.25 alpha and the sights go solid; without one it is
        // the opposite. The lock state of the left sight decides both.
        ccGameSceneSightRange_Image.color = new Color(1, 1, 1, lentity ? 0.25f : 1);
        ccleftSight_Image.color = new Color(1, 1, 1, lentity ? 1 : 0.25f);
        ccrightSight_Image.color = ccleftSight_Image.color;

        // A locked sight aims at the entity's centre. An unlocked one raycasts from its target
        // position, which is then its rest position.
        Vector3 ltarget = lentity ? lentity.center : Raycast(ltargetSightLocalPos);
        Vector3 rtarget = rentity ? rentity.center : Raycast(rtargetSightLocalPos);
        onUpdateSightTarget?.Invoke(ltarget, rtarget, null);
    }

    /// <summary>
    /// The rifle and bubbles modes use only the left sight and search around the centre of the
    /// range.
    /// </summary>
    private void UpdateRifle()
    {
        //选择距离自己最近的怪物目标
        Entity lentity;
        Vector2 ltargetSightLocalPos;
        lentity = GetSightNearestTarget(Vector2.zero, out ltargetSightLocalPos);

        //发射枪
        ccleftSightTransform.localPosition = Vector3.Lerp(ccleftSightTransform.localPosition, ltargetSightLocalPos, Time.deltaTime * 12);
        ccGameSceneSightRange_Image.color = new Color(1, 1, 1, lentity ? 0.25f : 1);
        ccleftSight_Image.color = new Color(1, 1, 1, lentity ? 1 : 0.25f);

        // Without a lock the shot goes straight through the centre, even while the sight is still
        // lerping back.
        Vector3 ltarget = lentity ? lentity.center : Raycast(Vector2.zero);
        onUpdateSightTarget?.Invoke(ltarget, ltarget, null);
    }

    /// <summary>
    /// Sixteen scatter pellets. The same array is refilled every frame and passed to the callback,
    /// so a receiver that keeps the points must copy them.
    /// </summary>
    Vector3[] mScatterTargetPoints = new Vector3[16];

    private void UpdateScatter()
    {
        var rangeSize = ccGameSceneSightRange_RectTransform.sizeDelta * 0.5f;

        for (int i = 0, count = mScatterTargetPoints.Length; i < count; i++)
        {
            // Each pellet aims at a uniformly random point inside the full range rectangle.
            mScatterTargetPoints[i] = Raycast(new Vector2(UnityEngine.Random.Range(-rangeSize.x, rangeSize.x), UnityEngine.Random.Range(-rangeSize.y, rangeSize.y)));
        }

        // The central ray gives the main aim point sent as both the left and the right target.
        var point = Raycast(Vector3.zero);

        onUpdateSightTarget?.Invoke(point, point, mScatterTargetPoints);
    }

    /// <summary>
    /// Killing the tweens that Stop started keeps them from fighting the per-frame Lerp once Update
    /// resumes.
    /// </summary>
    public void Launch()
    {
        mRunning = true;
        ccleftSightTransform.DOKill();
        ccrightSightTransform.DOKill();
        ccGameSceneSightRange_Image.color = new Color(1, 1, 1, 1);
        ccleftSight_Image.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Clearing the flag halts Update first, so the 0.15 s tweens back to the rest positions are
    /// not overridden by Lerp.
    /// </summary>
    public void Stop()
    {
        mRunning = false;
        ccleftSightTransform.DOKill();
        ccrightSightTransform.DOKill();
        ccleftSightTransform.DOLocalMove(mLeftSightLocalPos, 0.15f).SetEase(Ease.InSine);
        ccrightSightTransform.DOLocalMove(mRightSightLocalPos, 0.15f).SetEase(Ease.InSine);
        // A faded crosshair marks the stopped state until Launch restores full alpha.
        ccGameSceneSightRange_Image.color = new Color(1, 1, 1, 0.25f);
        ccrightSight_Image.color = new Color(1, 1, 1, 0.25f);
        ccleftSight_Image.color = new Color(1, 1, 1, 0.25f);
    }

    /// <summary>
    /// Only scatter shows a cooldown. The fill restarts from 0 and reaches 1 over
    /// nextAttackInterval seconds, and DOKill stops an earlier fill that is still running from
    /// carrying on.
    /// </summary>
    public void ExecuteAttack(float nextAttackInterval)
    {
        if (mTemplate.type == PrimaryWeaponType.scatter)
        {
            cccooldownValue_Image.DOKill();
            cccooldownValue_Image.fillAmount = 0f;
            cccooldownValue_Image.DOFillAmount(1f, nextAttackInterval);
        }
    }

}
