using UnityEngine;

/// <summary>
/// Camera rig: each LateUpdate it eases its object toward the target at the following offset
/// and looks at the target.
/// </summary>
public class TargetFollowing : MonoBehaviour {
    /// <summary>
    /// normal: the offset is turned by the base yaw only; thirdPerson: also by the target's
    /// heading.
    /// </summary>
    public enum Coordinate {
        normal,
        thirdPerson,
    }

    public Transform target;
    public Vector3 following = new Vector3(0f, 5f, -6f);
    public Coordinate coordinate = Coordinate.normal;
    // Degrees the offset is turned about the vertical axis (X) and pitched (Y).
    public float baseYawX = 0f;
    public float baseYawY = 0f;
    public float defaultSmoothness = 4f;

    public float smoothness { get; private set; }
    float mResetDuration;
    float mResetTime;

    void Awake() {
        smoothness = defaultSmoothness;
    }

    public void SetSmoothness(float value) {
        smoothness = value;
        mResetDuration = 0f;
    }

    /// <summary>
    /// Starts again from still and eases up to the default over the duration, so a change of target
    /// or offset is glided to rather than jumped to.
    /// </summary>
    public void ResetSmoothness(float duration) {
        smoothness = 0f;
        mResetDuration = duration;
        mResetTime = 0f;
    }

    void LateUpdate() {
        if (mResetDuration > 0f) {
            mResetTime += Time.deltaTime;
            smoothness = Mathf.Lerp(0f, defaultSmoothness, mResetTime / mResetDuration);
            if (mResetTime >= mResetDuration) mResetDuration = 0f;
        }
        if (!target) return;

        float yaw = baseYawX + (coordinate == Coordinate.thirdPerson ? target.eulerAngles.y : 0f);
        Vector3 goal = target.position + Quaternion.Euler(baseYawY, yaw, 0f) * following;
        transform.position = Vector3.Lerp(transform.position, goal, smoothness * Time.deltaTime);
        transform.LookAt(target.position);
    }
}
