using UnityEngine;

/// <summary>
/// The player's lifebar.
/// </summary>
public class PlayerLifebar : Lifebar {
    public static PlayerLifebar Create(Transform target, Vector3 offset, int maxHp) {
        return Create<PlayerLifebar>(target, offset, maxHp);
    }
}
