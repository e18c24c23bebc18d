/*
 * Turns an existing mech GameObject into the active player. Replace copies the current player's
 * stats, mounts the old player's object on the mech, strips the old player with Clear and makes
 * the mech active. Its attack hits every monster-layer entity near the hammer point. Incoming
 * attacks only play a sound and an effect.
 */
using UnityEngine;

public class PlayerMecha : Player {
    public float damageRadius { get; private set; }
    private Transform playerMountPoint { get; set; } = null;
    private Transform effectPoint { get; set; } = null;

    public static Player Replace(Player player, GameObject target, float damageRadius = 2F) {
        var mecha = target.AddComponent<PlayerMecha>();
        // hp is fixed at 5 and Init copies it into mMaxHP, whatever the old player's hp was.
        mecha.hp = 5;
        mecha.atk = player.atk;
        mecha.color = player.color;
        mecha.pursueRange = player.pursueRange;
        mecha.damageRadius = damageRadius;
        mecha.transform.parent = player.transform.parent;
        mecha.animator.Play("idle");
        mecha.Init();

        YHUtils.AddChild(player.gameObject, mecha.playerMountPoint);
        player.Clear();
        // Set last, so onActivePlayerChanged listeners see a fully configured mech.
        active = mecha;
        return mecha;
    }

    /// <summary>
    /// Awake runs inside AddComponent on an active object, so the mount points are found before
    /// Replace uses playerMountPoint.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        playerMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "player").transform;
        effectPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "effectPoint").transform;
    }

    public override void BeAttack(int ATK) {
        SampleSound2D.PlayEffect("1040");
        GameManager.PlayITOEffect("water_hitmech", color, transform);
    }

    protected override void OnFireEvents(string stringParameter) {
        // Hits every entity on the monster layer within damageRadius of the hammer point, except
        // the mech itself.
        var colliders = Physics.OverlapSphere(effectPoint.position, damageRadius, GameManager.LayerMask_Monster);
        for (int i = 0, Count = colliders.Length; i < Count; i++) {
            var character = colliders[i].GetComponent<Entity>();
            if (character && character != this) { character.BeAttack(atk); }
        }

        GameManager.PlayEffect3D("1041", transform.position);
        // The splat scales with the radius; the default radius of 2 gives a size of 0.3.
        SplatManager.instance.Draw2Floor(transform.position, color, damageRadius * 0.15F);

        GameManager.PlayITOEffect("playermech_hammerattack", color).position = effectPoint.position;
    }

    /// <summary>
    /// Hides the mounted player and plays the dismount animation, then removes navigation,
    /// collision and this component.
    /// </summary>
    public override void Clear() {
        playerMountPoint.gameObject.SetActive(false);
        animator.CrossFade("mechgetoff", 0.15f);

        Destroy(agent);
        Destroy(GetComponent<Collider>());

        Destroy(this);
    }

    public override float attackRange { get => 1.65F; }
    public override float bodyRadius { get; protected set; } = 0.5f;
    public override bool isMecha { get { return true; } }
}
