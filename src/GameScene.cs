using BehaviorWorkflow;
using UnityEngine;

/// <summary>
/// Level controller on the scene object "GameScene": creates the player, the follower and the
/// sight, plays the workflow's triggers in order and grants the scene rewards. The held mouse button fires the
/// follower, or the turret while the player is seated in one; the player's death fails the level.
/// </summary>
public class GameScene : MonoBehaviour {
    // Read by every InteractiveObject.Awake, so it is set before any prop awakes.
    public Color playerColor = new Color(1F, 0.35F, 0.6F);

    private Follower mFollower;
    private GameSceneSightRange mSight;
    private bool mAttacking = false;
    private bool mSeated = false;
    private bool mBatteryShooting = false;
    private Vector3 mLastMousePosition;
    private bool mWorkflowStarted = false;
    private float mStartTime;
    private int mKills;

    void Start() {
        if (GameManager.playingPrimaryWeapon == null) { GameManager.RefreshPlayingWeapons(); }
        var weapon = GameManager.playingPrimaryWeapon;

        Player.onActivePlayerChanged += OnActivePlayerChanged;
        LeaveMecha.onCreatePlayer += CreatePlayer;
        InteractiveRewardBox.onRewardsGetted += GrantReward;
        InteractiveWindmill.onRewardsGetted += GrantReward;
        SplatDecalProjection.onGetRewards += OnSplatDecalRewards;
        Entity.onBeAttack += OnBeAttack;

        // The follower comes first so that it follows every player made from now on.
        mFollower = Follower.Create(null, playerColor);
        mFollower.transform.position = transform.position;
        mFollower.Equip(weapon.template, weapon.playingAttributeSet);
        CreatePlayer(transform, true);

        mSight = GameSceneSightRange.Create(YHUtils.RootCanvas.transform);
        mSight.template = weapon.template;
        mSight.onUpdateSightTarget = (left, right, scatter) => {
            mFollower.targetPoint = left;
            mFollower.targetPoint2 = right;
            mFollower.scatterTargets = scatter;
        };
        mFollower.onAttack = mSight.ExecuteAttack;

        TokenBox.Create(GameManager.popupLayer);

        mStartTime = Time.time;
        GameManager.TrackStartPlay();
    }

    void Update() {
        // Every KeyPoint has run its setup in Start by the first frame, so the workflow starts here.
        if (!mWorkflowStarted) {
            mWorkflowStarted = true;
            PlayTrigger(Runtime.instance.mainTrigger);
        }

        ApplyInput(Input.GetMouseButton(0));
    }

    /// <summary>
    /// The held button fires the turret while the player is seated, turned by the mouse's movement since the last
    /// frame; otherwise it fires the follower.
    /// </summary>
    private void ApplyInput(bool held) {
        if (mSeated && held) {
            mBatteryShooting = true;
            Player.active.BatteryShoot(Input.mousePosition - mLastMousePosition);
        } else if (mBatteryShooting) {
            mBatteryShooting = false;
            Player.active.StopBatteryShoot();
        }
        mLastMousePosition = Input.mousePosition;
        SetAttacking(held && !mSeated);
    }

    void OnDestroy() {
        Player.onActivePlayerChanged -= OnActivePlayerChanged;
        LeaveMecha.onCreatePlayer -= CreatePlayer;
        InteractiveRewardBox.onRewardsGetted -= GrantReward;
        InteractiveWindmill.onRewardsGetted -= GrantReward;
        SplatDecalProjection.onGetRewards -= OnSplatDecalRewards;
        Entity.onBeAttack -= OnBeAttack;
    }

    /// <summary>
    /// Makes a player doll at the point with the common stats; also the LeaveMecha callback.
    /// </summary>
    private void CreatePlayer(Transform point, bool startAI) {
        var attributes = GameManager.commonAttributeSet;
        var player = PlayerDoll.Create(null, playerColor, (int)attributes[AttributeType.hp].value,
            (int)attributes[AttributeType.atk].value, attributes[AttributeType.atk_distance].value);
        player.transform.position = point.position;
        player.transform.rotation = point.rotation;
        player.Play();
        if (startAI) { player.StartAI(); }
    }

    private void OnActivePlayerChanged() {
        if (mFollower && Player.active) { mFollower.targetFollowing.target = Player.active.transform; }
        if (Player.active) {
            Player.active.onEnterBattery += OnEnterBattery;
            Player.active.onLeaveBattery += OnLeaveBattery;
        }
    }

    private void OnEnterBattery() {
        mSeated = true;
    }

    private void OnLeaveBattery() {
        mSeated = false;
        mBatteryShooting = false;
    }

    private void SetAttacking(bool attacking) {
        if (attacking == mAttacking) { return; }
        mAttacking = attacking;
        if (attacking) {
            mSight.Launch();
            mFollower.StartAttack();
        } else {
            mSight.Stop();
            mFollower.StopAttack();
        }
    }

    /// <summary>
    /// Plays a trigger and the next one when it exits; after the last one the level is complete.
    /// </summary>
    private void PlayTrigger(Trigger trigger) {
        if (trigger == null) {
            CompleteLevel();
            return;
        }
        trigger.onExit += OnTriggerExit;
        trigger.Play();
    }

    private void OnTriggerExit(Trigger trigger) {
        trigger.onExit -= OnTriggerExit;
        // A failed level does not go on.
        if (enabled) { PlayTrigger(trigger.next); }
    }

    private void CompleteLevel() {
        // Tracked before CompleteGame so the event names the level just played.
        EndLevel(GameManager.EndPlayType.success);
        LevelManager.instance.CompleteGame();
        if (Player.active) { Player.active.Win(-Camera.main.transform.forward); }
    }

    private void FailLevel() {
        LevelManager.instance.currentLevelfailedTimes++;
        EndLevel(GameManager.EndPlayType.fail);
    }

    private void EndLevel(GameManager.EndPlayType result) {
        ApplyInput(false);
        enabled = false;
        GameManager.TrackEndPlay(result, Time.time - mStartTime, mKills, 1, "none", 0, "none", 0, 0, 0, 0);
    }

    private void GrantReward(SceneRewardTemplate reward, Transform from) {
        switch (reward.type) {
            case SplatRewardType.coin:
                GameManager.AddCoin((int)(reward.rewardValue * GameManager.commonAttributeSet_game_gold_factor), "scene");
                GameManager.FlyCoinFrom(from);
                break;
            case SplatRewardType.gem:
                GameManager.AddGem(reward.rewardValue, "scene");
                GameManager.FlyGemFrom(from);
                break;
            case SplatRewardType.hp:
                if (Player.active) { Player.active.Recover(reward.rewardValue); }
                break;
            // Energy has no store in these scripts.
        }
    }

    private void OnSplatDecalRewards(SplatDecalProjection decal, Vector3 position) {
        GrantReward(decal.template, decal.transform);
    }

    private void OnBeAttack(int atk, Entity entity) {
        // Props that take combo hits count them; a monster or hidden prop at 0 hp was just killed.
        var prop = entity as InteractiveObject;
        if (prop && prop.canComboHit) { ComboHits.Show(YHUtils.RootCanvas.transform); }
        if (entity.hp > 0) { return; }
        if (entity == Player.active && enabled) { FailLevel(); }
        if (entity.type == Entity.Type.monster) { mKills++; }
        var hidden = entity as HiddenProps;
        if (hidden && hidden.sceneRewardTemplate != null) { GrantReward(hidden.sceneRewardTemplate, hidden.transform); }
    }
}
