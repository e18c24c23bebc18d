using UnityEngine;

/// <summary>
/// On a flying coin or gem effect: the effect flies from where it starts to Target in one second
/// (GameManager.PlayFlyEffect destroys it after two).
/// </summary>
public class ParticleSystemTarget : MonoBehaviour {
    public Transform Target;
    public float duration = 1f;

    Vector3 mFrom;
    float mTime;

    void Start() {
        mFrom = transform.position;
    }

    void Update() {
        if (!Target) return;
        mTime += Time.deltaTime;
        transform.position = Vector3.Lerp(mFrom, Target.position, mTime / duration);
    }
}
