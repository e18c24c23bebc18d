using UnityEngine;

/// <summary>
/// One arrow beside a world target, kept at the target plus the offset until hidden.
/// </summary>
public class ArrowTip : MonoBehaviour {
    static ArrowTip sArrowTip;
    Transform mTarget;
    Vector3 mOffset;

    public static void Show(Transform target, Vector3 offset) {
        if (!sArrowTip) sArrowTip = new GameObject("ArrowTip").AddComponent<ArrowTip>();
        sArrowTip.mTarget = target;
        sArrowTip.mOffset = offset;
        sArrowTip.LateUpdate();
    }

    public static void Hide() {
        if (!sArrowTip) return;
        Destroy(sArrowTip.gameObject);
        sArrowTip = null;
    }

    void LateUpdate() {
        if (mTarget) transform.position = mTarget.position + mOffset;
    }
}
