using UnityEngine;

/// <summary>
/// A monster's lifebar (Monster.Init scales it with the monster).
/// </summary>
public class MonsterLifebar : Lifebar {
    public static MonsterLifebar Create(Transform target, Vector3 offset, int maxHp) {
        return Create<MonsterLifebar>(target, offset, maxHp);
    }
}
