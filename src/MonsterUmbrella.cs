/*
 * Umbrella monster that adds three splats in a line ahead of itself, growing from 0.05 to 0.15, on
 * each fire event after the base damage check. On entering attack it plays a sound and a gunfire
 * effect at its muzzle.
 */
using UnityEngine;

/// <summary>遮阳伞怪</summary>
public class MonsterUmbrella : Monster
{
    protected override void OnFireEvents(string stringParameter)
    {
        base.OnFireEvents(stringParameter);
        // Each splat is shifted forward by up to one unit, so they land 1–2, 2–3 and 3–4 units
        // ahead.
        SplatManager.instance.Draw2Floor(transform.position + transform.forward * (1 + UnityEngine.Random.Range(0f, 1f)), bodyColor, 0.05f, true, "Entities/Brush/splat01");
        SplatManager.instance.Draw2Floor(transform.position + transform.forward * (2 + UnityEngine.Random.Range(0f, 1f)), bodyColor, 0.10f, true, "Entities/Brush/splat01");
        SplatManager.instance.Draw2Floor(transform.position + transform.forward * (3 + UnityEngine.Random.Range(0f, 1f)), bodyColor, 0.15f, true, "Entities/Brush/splat01");
    }


    protected override void OnAttackEnter(LiteFSMState obj)
    {
        base.OnAttackEnter(obj);
        // The muzzle is looked up by name on every attack.
        var muzzle = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "muzzle").transform;
        GameManager.PlayEffect3D("1018", muzzle.position);
        GameManager.PlayITOEffect("gunfire_umbrella", bodyColor, muzzle, 1);
    }
}
