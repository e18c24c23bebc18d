/*
 * These tests drive the code-built views through the same entry points the game uses (playing a
 * workflow step on a key point, calling a panel's Create, or acting on the player and wallet),
 * then advance the engine with TestGame and check the popup layer, the lifebar or the camera rig.
 * Popups are looked up by name under GameManager.popupLayer, and a destroyed one compares false,
 * which is how closing is asserted. Dispose also resets the ad flags, because
 * GameApplication.Instance is the same object in every test.
 */
using System;
using System.Collections.Generic;
using BehaviorWorkflow;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static ScenePrefabs;

/// <summary>
/// The code-built views as their callers see them: task hint, talk queue, ad panels, TokenBox,
/// lifebar and camera rig.
/// </summary>
public class ViewTests : IDisposable
{
    public void Dispose()
    {
        Done();
        var app = GameApplication.Instance;
        // Both ad flags go back to false so a test that set them cannot make a later panel's yes
        // path succeed.
        app.incentivizedAvailable = app.incentivizedRewarded = false;
    }

    // A key point with one workflow step, set up and played.
    static T PlayStep<T>(Action<T> setup) where T : BehaviorWorkflow.Node
    {
        // The step is made a child of the root and set up before KeyPoint is added, and one frame
        // runs before Play; the helpers keep this order.
        var root = new GameObject("KeyPoint");
        var step = new GameObject(typeof(T).Name).AddComponent<T>();
        step.transform.SetParent(root.transform);
        setup(step);
        var keyPoint = root.AddComponent<KeyPoint>();
        TestGame.Frames(1);
        keyPoint.Play();
        return step;
    }

    static T Popup<T>(string name) where T : Component
    {
        // A missing popup gives null instead of throwing, which the upgrade test relies on after
        // the panel closes.
        Transform node = GameManager.popupLayer.Find(name);
        return node ? node.GetComponent<T>() : null;
    }

    [Fact]
    public void TaskHintShowsThenCompletes()
    {
        Scene();
        // The hint's text is looked up from the string ID @2001, not taken as given.
        var task = PlayStep<Task>(t => { t.stringID = "@2001"; t.icon = "icon_task"; });

        var tips = Popup<TaskTips>("TaskTips");
        Assert.Equal("Paint the whole area!", tips.cctext_Text.text);
        Assert.Equal("icon_task", tips.ccicon_Image.sprite.name);
        Assert.False(tips.cccomplete.activeSelf);

        // Clearing the task shows the complete mark first; the popup itself closes only after time
        // passes.
        task.Clear();
        Assert.True(tips.cccomplete.activeSelf);
        TestGame.Seconds(1.1f);
        // A destroyed Unity object converts to false, so this checks that the popup is gone.
        Assert.False(tips);
    }

    [Fact]
    public void TalkLinesShowOneAfterAnotherWithThePlayersEmoji()
    {
        Scene();
        Player(Vector3.zero).Play();
        // The lifebar is looked up only after the player has played.
        var lifebar = UnityEngine.Object.FindObjectOfType<PlayerLifebar>();
        PlayStep<Talk>(t => t.informations = new List<TalkInformation> {
            new TalkInformation { stringID = "@2001", icon = "icon_a", playerEmoji = "emoji_smile", duration = 1f },
            new TalkInformation { stringID = "@2002", icon = "icon_b", duration = 2f },
        });

        var tips = Popup<TalkTips>("TalkTips");
        Assert.Equal("Paint the whole area!", tips.cctext_Text.text);
        // Only the first talk line names an emoji, and it appears on the player's lifebar, not in
        // the talk popup.
        Assert.Equal("emoji_smile", lifebar.ccemoji_Image.sprite.name);
        Assert.True(lifebar.ccemoji.activeSelf);
        // Advancing 1.2 seconds passes the first line's 1 second, so the second line and its icon
        // take over.
        TestGame.Seconds(1.2f);
        Assert.Equal("Follow me!", tips.cctext_Text.text);
        Assert.Equal("icon_b", tips.ccicon_Image.sprite.name);
        // Two more seconds use up the second line's duration, which closes the popup and hides the
        // emoji.
        TestGame.Seconds(2f);
        Assert.False(tips);
        Assert.False(lifebar.ccemoji.activeSelf);
    }

    [Fact]
    public void ConfirmingTheMechaWithAWatchedAdSwitchesIntoIt()
    {
        Scene();
        var rig = Camera.main.gameObject.AddComponent<TargetFollowing>();
        Player(Vector3.zero);
        var target = Node("mecha", null, new Vector3(0, 0, 1));
        target.AddComponent<NavMeshAgent>();
        target.AddComponent<Animator>();
        Node("player", target.transform, new Vector3(0, 1, 0));
        Node("effectPoint", target.transform, new Vector3(0, 0, 1.5f));
        var step = PlayStep<EnterMecha>(s => s.target = target);
        // Three frames pass so the confirm panel exists before it is looked up.
        TestGame.Frames(3);

        var app = GameApplication.Instance;
        // The ad is made available and rewarded only now, just before yes is pressed.
        app.incentivizedAvailable = app.incentivizedRewarded = true;
        var panel = Popup<MechaConfirmPanel>("MechaConfirmPanel");
        panel.ccyes_Button.onClick.Invoke();
        TestGame.Frames(1);

        Assert.False(panel);
        Assert.IsType<PlayerMecha>(global::Player.active);
        Assert.Same(target.transform, rig.target);
        // While following the mecha, the rig smooths less than its default.
        Assert.True(rig.smoothness < rig.defaultSmoothness);
        Assert.Equal(BehaviorWorkflow.State.completed, step.state);
    }

    [Fact]
    public void UpgradePanelGivesFalseOnNoAndWhenNoAdIsAvailable()
    {
        Scene();
        var results = new List<bool>();

        // The first panel answers no; the second answers yes with no ad available, since the flags
        // are still false.
        BatteryUpgradePanel.Create(results.Add);
        Popup<BatteryUpgradePanel>("BatteryUpgradePanel").ccno_Button.onClick.Invoke();
        TestGame.Frames(1);
        BatteryUpgradePanel.Create(results.Add);
        Popup<BatteryUpgradePanel>("BatteryUpgradePanel").ccyes_Button.onClick.Invoke();
        TestGame.Frames(1);

        Assert.Equal(new[] { false, false }, results);
        Assert.Null(Popup<BatteryUpgradePanel>("BatteryUpgradePanel"));
        // The failed yes path leaves a Tips popup with the text for @1004.
        Assert.Equal(GameManager.GetText("@1004"), Popup<Tips>("Tips").cctext_Text.text);
    }

    [Fact]
    public void TokenBoxFollowsTheWalletAndCoinsFlyToItsIcon()
    {
        Scene();
        var box = TokenBox.Create(GameManager.popupLayer);
        Assert.Same(box, TokenBox.instance);
        // The wallet starts at 500 coins, so adding 1000 shows 1500 as "1.5K".
        Assert.Equal("500", box.cccoin_Text.text);

        GameManager.AddCoin(1000, "test");
        GameManager.AddGem(7, "test");
        Assert.Equal("1.5K", box.cccoin_Text.text);
        Assert.Equal(GameManager.gem.ToString(), box.ccgem_Text.text);

        GameManager.FlyCoinFrom(Node("chest", null, new Vector3(0, 1, 2)).transform);
        var coin = UnityEngine.Object.FindObjectOfType<ParticleSystemTarget>();
        // The coin flown from the chest is expected to sit at the coin icon 1.1 seconds later.
        TestGame.Seconds(1.1f);
        Near(box.cccoinIconTransform.position, coin.transform.position);
    }

    [Fact]
    public void PlayerLifebarShowsHpDownAndUpAndFollowsThePlayer()
    {
        Scene();
        var player = Player(Vector3.zero, 10);
        player.Play();
        var lifebar = UnityEngine.Object.FindObjectOfType<PlayerLifebar>();

        // With 10 max hp, 4 damage leaves 6, a fill of 0.6; recovering 2 gives 8, a fill of 0.8.
        player.BeAttack(4);
        Assert.Equal(6, lifebar.hp);
        Assert.Equal(0.6f, lifebar.ccfill_Image.fillAmount, 3);
        player.Recover(2);
        Assert.Equal(0.8f, lifebar.ccfill_Image.fillAmount, 3);

        player.transform.position = new Vector3(3, 0, 0);
        TestGame.Frames(1);
        // The lifebar follows the player at 1.3 units above it after one frame.
        Near(new Vector3(3, 1.3f, 0), lifebar.transform.position);
        player.HideLifebar();
        Assert.False(lifebar.gameObject.activeSelf);
    }

    [Fact]
    public void CameraRigGlidesToItsAdjustedOffset()
    {
        Scene();
        var rig = Camera.main.gameObject.AddComponent<TargetFollowing>();
        rig.target = Node("target", null, new Vector3(10, 0, 0)).transform;

        PlayStep<FollowCameraAdjust>(s => { s.following = Vector3.up; s.duration = 1f; });
        // Smoothness is held at zero while the adjustment runs and returns to the default once it
        // ends.
        Assert.Equal(0f, rig.smoothness);
        TestGame.Seconds(5f);

        Assert.Equal(rig.defaultSmoothness, rig.smoothness);
        // With the target at (10,0,0), the rig is expected to settle at (10,6,-6), looking along
        // (0,-6,6) toward the target.
        Assert.True(Vector3.Distance(new Vector3(10, 6, -6), rig.transform.position) < 0.01f);
        Near(new Vector3(0, -6, 6).normalized, rig.transform.forward);
    }
}
