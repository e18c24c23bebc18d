/*
 * Each test builds a scene with Scene(), lays out workflow KeyPoints with Workflow and the Add
 * helpers, and starts the level or plays a KeyPoint. Nodes added under another node's transform
 * start only after that node completes. The tests then advance simulated time with TestGame.Frames
 * and Seconds and check node states, entities, UI and analytics. Most check times fall between the
 * Wait durations, so changing a duration or the step order moves which assert fails. Tests that
 * hold the mouse button release it before they end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorWorkflow;
using UnityEngine;
using Xunit;
using static ScenePrefabs;
using WNode = BehaviorWorkflow.Node;

/// <summary>
/// The level controller, the workflow engine and its node life-cycle rules, the workflow steps,
/// moves and spawners. The level's KeyPoints and props are
/// built here as the scene would hold them; clips ending are sent as the engine would.
/// </summary>
public class LevelTests : IDisposable
{
    public void Dispose()
    {
        // xUnit makes one instance per test and disposes it afterwards, so Done runs after every
        // test, including failing ones.
        Done();
    }

    /// <summary>Sets up the KeyPoints and plays the first one.</summary>
    static void Play(KeyPoint keyPoint)
    {
        TestGame.Frames(1);
        keyPoint.Play();
    }

    static TargetFollowing Rig()
    {
        // The camera rig the workflow steps drive; tests read its target, following, yaw and
        // smoothness.
        return Camera.main.gameObject.AddComponent<TargetFollowing>();
    }

    static void States(State expected, params WNode[] nodes)
    {
        Assert.All(nodes, node => Assert.Equal(expected, node.state));
    }

    static bool Playing(string clip)
    {
        // A sound counts as playing if any AudioSource on SampleSound2D has that clip and is
        // playing, since several sounds can play at once.
        return GameObject.Find("SampleSound2D").GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
    }

    static void Click(string panel, string button)
    {
        // Invokes the button's onClick listeners directly, as a tap on it would.
        GameObject.Find(panel).transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    // Level controller

    [Fact]
    public void LevelControllerMakesThePlayerFollowerAndSightAndPlaysTheTriggersToTheEnd()
    {
        Scene();
        var first = Workflow(t => AddWait(t, 0.2f), "first");
        var last = Workflow(t => AddWait(t, 0.2f), "last");
        var app = GameApplication.Instance;
        int events = app.analytics.Count;
        // Starting the level is expected to spawn the player and follower and set the first
        // KeyPoint running.
        var scene = StartLevel();

        var player = Assert.IsType<PlayerDoll>(Player.active);
        Assert.Equal(new[] { 100, 10 }, new[] { player.hp, player.atk });
        Assert.Equal(5f, player.pursueRange);
        Assert.Equal(scene.playerColor, player.color);
        Assert.True(player.ai);
        var follower = Follower.active;
        Assert.Equal("1001", follower.template.key);
        Assert.Same(player.transform, follower.targetFollowing.target);
        var sight = YHUtils.RootCanvas.GetComponentInChildren<GameSceneSightRange>();
        Assert.Same(sight, follower.onAttack.Target);
        Assert.True(TokenBox.instance);
        Assert.Same(first, Runtime.instance.active);
        States(State.running, first);
        States(State.ready, last);

        // The sight locks onto what it covers and the follower shoots there while the button is down.
        var mopper = Monster("1002", new Vector3(0, 0, 8), false);
        Input.SetMouseButton(0, true);
        TestGame.Frames(2);
        Assert.True(follower.isAttacking);
        Near(mopper.center, follower.targetPoint);
        Input.SetMouseButton(0, false);
        TestGame.Frames(1);
        Assert.False(follower.isAttacking);

        // Each KeyPoint waits 0.2 s, so after 0.3 s the first is done and the last runs. The level
        // index moves from 1 to 2 only when the last KeyPoint completes.
        TestGame.Seconds(0.3f);
        States(State.completed, first);
        Assert.Same(last, Runtime.instance.active);
        Assert.Equal(1, LevelManager.instance.levelIndex);
        TestGame.Seconds(0.3f);
        States(State.completed, last);
        Assert.Equal(2, LevelManager.instance.levelIndex);
        Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("jump"));
        var tracked = app.analytics.Skip(events).Select(e => e.Key).ToList();
        // Only one start and one end play event are expected since the count taken before the
        // level started.
        Assert.Equal(new[] { "gt_start_play", "gt_end_play" }, tracked.Where(e => e.EndsWith("_play")));
        Assert.Equal("success", app.analytics.Last(e => e.Key == "gt_end_play").Value["result"]);
    }

    [Fact]
    public void SceneRewardsGoToTheWalletAndThePlayerAndPropsCountComboHits()
    {
        Scene();
        // The gem effect prefab gets a ParticleSystemTarget, so the gem clone made on the second
        // hit can be checked for a target.
        Prefab("Effect/gold/gem").AddComponent<ParticleSystemTarget>();
        StartLevel();
        var player = Player.active;
        player.BeAttack(30);
        int coin = GameManager.coin, gem = GameManager.gem;
        var box = Prop<InteractiveRewardBox>("box", new Vector3(2, 0, 2), go =>
        {
            go.AddComponent<MeshRenderer>();
            ScenePrefabs.Node("CompletedBox", go.transform).SetActive(false);
            ScenePrefabs.Node("question", go.transform);
        }, b => { b.maxHitTimes = 2; b.rewardsPoint = b.transform; });

        box.BeAttack(1);
        Assert.Equal(coin + 10, GameManager.coin);
        var combo = GameObject.Find("ComboHits(Clone)").GetComponent<ComboHits>();
        Assert.Equal("1", combo.cccount_Text.text);
        TestGame.Seconds(0.15f);
        box.BeAttack(1);
        Assert.Equal(gem + 1, GameManager.gem);
        TestGame.Seconds(0.15f);
        box.BeAttack(1);
        Assert.Equal("2", combo.cccount_Text.text);
        Assert.NotNull(GameObject.Find("gem(Clone)").GetComponent<ParticleSystemTarget>().Target);

        var decal = Prop<SplatDecalProjection>("decal", new Vector3(0, 5, 0), null, d =>
        {
            d.key = "3001";
            d.ghost = d.decal = new[] { new Texture() };
        });
        decal.OverlapSubPoint(decal.transform.position);
        // The player had 100 hp and took a 30-point hit, leaving 70; touching the decal keyed 3001
        // is expected to bring hp to 90.
        Assert.Equal(90, player.hp);

        var jar = Prop<HiddenProps>("jar", new Vector3(3, 0, 0), go => go.AddComponent<BoxCollider>());
        jar.BeAttack(1);
        // The jar gives another 10 coins: 10 from the box plus 10 from the jar makes coin + 20.
        Assert.Equal(coin + 20, GameManager.coin);
    }

    [Fact]
    public void HeldButtonFiresTheTurretWhileThePlayerIsSeatedAndTheFollowerOtherwise()
    {
        Scene();
        Rig();
        var gun = Battery<InteractiveBatteryGun>(new Vector3(0, 0, 1));
        Workflow(t =>
        {
            // The 100 s wait keeps the KeyPoint running. Once the player is seated, the battery's
            // steps take 0.1 s plus a 0.9 s child, so about 1 s.
            var battery = Add<Battery>(t, n => { n.target = gun; n.hasEnemy = false; });
            battery.onEnterBattery = AddWait(battery.transform, 0.1f);
            AddWait(battery.onEnterBattery.transform, 0.9f);
            AddWait(t, 100f);
        });
        StartLevel();
        var follower = Follower.active;
        Input.SetMouseButton(0, true);
        TestGame.Frames(2);
        Assert.True(follower.isAttacking);

        // Declining the upgrade seats the player, and from then on the held button fires the gun
        // instead of the follower.
        Click("BatteryUpgradePanel", "no");
        TestGame.Frames(2);
        Assert.True(gun.isShooting);
        Assert.False(follower.isAttacking);
        // A mouse x of 30 is expected to turn the gun's horizontal part to a yaw of 30 degrees,
        // checked to 0 decimal places, within half a second.
        Input.mousePosition = new Vector3(30, 0, 0);
        TestGame.Seconds(0.5f);
        Assert.Equal(30f, gun.horizontal.localEulerAngles.y, 0);
        Input.SetMouseButton(0, false);
        TestGame.Frames(1);
        Assert.False(gun.isShooting);

        Input.SetMouseButton(0, true);
        // About 1.1 s after seating, past the 1.0 s of battery steps, the player is unseated and
        // the held button goes back to the follower.
        TestGame.Seconds(0.6f);
        Assert.Null(Player.active.transform.parent);
        Assert.False(gun.isShooting);
        Assert.True(follower.isAttacking);
        Input.SetMouseButton(0, false);
        Input.mousePosition = Vector3.zero;
    }

    [Fact]
    public void PlayerKilledByAMonsterFailsTheLevelOnce()
    {
        Scene();
        // The level would be over in 20 s.
        Workflow(t => AddWait(t, 20f));
        var app = GameApplication.Instance;
        int events = app.analytics.Count;
        StartLevel();
        var player = Player.active;
        // At 1.2 m the monster is close enough to attack. The loop fires once a second for at most
        // 20 tries and stops as soon as the player is destroyed.
        var mopper = Monster("1002", new Vector3(0, 0, 1.2f));
        Input.SetMouseButton(0, true);
        for (int i = 0; i < 20 && player; i++)
        {
            Fire(mopper);
            TestGame.Seconds(1.05f);
        }
        Assert.False(player);
        Assert.False(Follower.active.isAttacking);
        Input.SetMouseButton(0, false);
        // Five more seconds give time for a second fail event, which must not come.
        TestGame.Seconds(5f);

        var ends = app.analytics.Skip(events).Where(e => e.Key == "gt_end_play").ToList();
        Assert.Equal("fail", Assert.Single(ends).Value["result"]);
        Assert.Equal(1, ends[0].Value["failTimes"]);
        Assert.Equal(1, LevelManager.instance.currentLevelfailedTimes);
        // A failed level keeps the level index at 1 and counts one failure.
        Assert.Equal(1, LevelManager.instance.levelIndex);
    }

    // Workflow engine and the node life-cycle rules

    [Fact]
    public void KeyPointLinksItsNodesRegistersAndRunsThemThroughTheirLifeCycle()
    {
        Scene();
        Wait a = null, b = null, c = null;
        var keyPoint = Workflow(t =>
        {
            a = AddWait(t, 0.11f);
            // b sits under a, so subNodeCount counts only the direct children a and c, giving 2.
            b = AddWait(a.transform, 0.11f);
            c = AddWait(t, 0.05f);
        });
        var next = Workflow(t => { });
        Assert.Same(keyPoint, Runtime.instance.mainTrigger);
        Assert.Same(next, keyPoint.next);
        Assert.Equal(2, keyPoint.subNodeCount);
        States(State.idle, keyPoint, a, b, c);
        Trigger exited = null;
        keyPoint.onExit = trigger => exited = trigger;

        Play(keyPoint);
        Assert.Same(keyPoint, Runtime.instance.active);
        States(State.running, keyPoint, a, c);
        // A child waits for its parent to complete.
        States(State.ready, b, next);
        // After 0.15 s, a (0.11 s) and c (0.05 s) are done and b has started. After 0.15 s more,
        // b's 0.11 s are over too, and the KeyPoint completes and calls onExit.
        TestGame.Seconds(0.15f);
        States(State.completed, a, c);
        States(State.running, keyPoint, b);
        TestGame.Seconds(0.15f);
        States(State.completed, keyPoint, b);
        Assert.Same(keyPoint, exited);
        // Completing a KeyPoint leaves the next one ready; it is not played here.
        States(State.ready, next);
    }

    [Fact]
    public void InterruptAnyClearsANodeOnTheFirstDoneAndAllOnTheLast()
    {
        Scene();
        Wait soon = null, late = null;
        Task any = null, all = null;
        var keyPoint = Workflow(t =>
        {
            soon = AddWait(t, 0.1f);
            late = AddWait(t, 0.3f);
            any = Add<Task>(t, n => { n.stringID = "@2001"; n.interrupts = new List<Dependency> { soon, late }; });
            all = Add<Task>(t, n => { n.stringID = "@2002"; n.interrupts = new List<Dependency> { soon, late }; n.interruptType = WNode.InterruptType.all; });
        });
        Play(keyPoint);
        // At 0.2 s only soon (0.1 s) is done: any is cleared and all keeps running. At 0.4 s late
        // (0.3 s) is done as well, so all is cleared.
        TestGame.Seconds(0.2f);
        States(State.cleared, any);
        States(State.running, all, keyPoint);
        TestGame.Seconds(0.2f);
        States(State.cleared, all);
    }

    [Fact]
    public void ClearedNodesCountAsDoneAndClearLeavesCompletedOnesAlone()
    {
        Scene();
        Task task = null;
        Wait wait = null;
        var keyPoint = Workflow(t =>
        {
            task = Add<Task>(t, n => n.stringID = "@2001");
            wait = AddWait(t, 0.05f);
        });
        Play(keyPoint);
        TestGame.Seconds(0.5f);
        // A task with no interrupts never ends by itself, so the KeyPoint is still running long
        // after the 0.05 s wait.
        States(State.running, keyPoint, task);
        var tips = GameObject.Find("TaskTips").GetComponent<TaskTips>();
        Assert.False(tips.cccomplete.activeSelf);

        // Clearing marks the task cleared and shows the completion tip at once. The next frame the
        // KeyPoint completes, since cleared counts as done, and the wait stays completed.
        task.Clear();
        States(State.cleared, task);
        Assert.True(tips.cccomplete.activeSelf);
        TestGame.Frames(1);
        States(State.completed, keyPoint, wait);
    }

    [Fact]
    public void PreDependencyStartsAReadyNodeTheFrameAfterItsChildrenAreDone()
    {
        Scene();
        Wait gate = null, inner = null, after = null;
        var keyPoint = Workflow(t =>
        {
            after = Add<Wait>(t, w => w.waitingSeconds = 1f);
            gate = AddWait(t, 0.05f);
            inner = AddWait(gate.transform, 0.1f);
            // after is added first but gated on gate, whose own child inner runs 0.1 s after
            // gate's 0.05 s.
            after.preDependency = gate;
        });
        Play(keyPoint);
        States(State.ready, after);
        // Each frame until inner completes, after must still be ready. The loop is capped at 30
        // frames so a stuck node fails the asserts below rather than looping forever.
        for (int i = 0; i < 30 && inner.state != State.completed; i++)
        {
            States(State.ready, after);
            TestGame.Frames(1);
        }
        States(State.completed, gate, inner);
        States(State.ready, after);
        // after starts one frame after inner completes. On its first running frame its waiting
        // time is still the full 1 s, and it drops only on the frame after.
        TestGame.Frames(1);
        States(State.running, after);
        Assert.Equal(1f, after.waitingSeconds);
        TestGame.Frames(1);
        Assert.True(after.waitingSeconds < 1f);
    }

    [Fact]
    public void PauseAndResumeTouchOnlyRunningAndPausedNodes()
    {
        Scene();
        Wait done = null, running = null, waiting = null;
        var keyPoint = Workflow(t =>
        {
            done = AddWait(t, 0.01f);
            running = AddWait(t, 1f);
            waiting = AddWait(running.transform, 1f);
        });
        Play(keyPoint);
        // Two frames are enough for done (0.01 s) to complete while running (1 s) is still going.
        TestGame.Frames(2);

        keyPoint.Pause();
        States(State.pause, keyPoint, running);
        States(State.completed, done);
        States(State.ready, waiting);
        float left = running.waitingSeconds;
        TestGame.Frames(5);
        // Five paused frames leave the remaining time untouched.
        Assert.Equal(left, running.waitingSeconds);

        // Resume brings back only what Pause stopped: the completed node and the ready child keep
        // their states.
        keyPoint.Resume();
        States(State.running, keyPoint, running);
        States(State.completed, done);
        States(State.ready, waiting);
        TestGame.Frames(1);
        Assert.True(running.waitingSeconds < left);
    }

    // Workflow steps

    [Fact]
    public void TalkTaskAndSoundStepsShowTheirLinesAndHintAndPlayTheirSounds()
    {
        Scene();
        var sign = ScenePrefabs.Node("sign", null, new Vector3(1, 0, 4));
        Talk talk = null;
        Task task = null;
        var keyPoint = Workflow(t =>
        {
            talk = Add<Talk>(t, n => n.informations = new List<TalkInformation>
            {
                new TalkInformation { stringID = "@2001", icon = "talk", duration = 0.1f },
                new TalkInformation { stringID = "@2002", icon = "talk", duration = 0.2f },
            });
            // Stops the music once the talk is over.
            Add<SoundPlay>(talk.transform, n => { n.soundKey = "1012"; n.soundType = SoundPlay.SoundType.background; n.playMode = SoundPlay.PlayMode.stop; });
            var over = AddWait(t, 2.2f);
            task = Add<Task>(t, n => { n.stringID = "@2002"; n.arrowTarget = sign.transform; n.interrupts = new List<Dependency> { over }; });
            Add<SoundPlay>(t, n => { n.soundKey = "1012"; n.soundType = SoundPlay.SoundType.background; });
            Add<SoundPlay>(t, n => n.soundKey = "1013");
        });
        Play(keyPoint);
        TestGame.Frames(1);
        var talkTips = GameObject.Find("TalkTips").GetComponent<TalkTips>();
        var taskTips = GameObject.Find("TaskTips").GetComponent<TaskTips>();
        Assert.Equal("Paint the whole area!", talkTips.cctext_Text.text);
        Assert.Equal("Follow me!", taskTips.cctext_Text.text);
        Assert.True(Playing("reward_coin"));
        Assert.True(Playing("reward_gem"));
        // The talk lines last 0.1 s and 0.2 s, so at 0.15 s the second line (@2002) shows.
        TestGame.Seconds(0.15f);
        Assert.Equal("Follow me!", talkTips.cctext_Text.text);

        // By about 0.45 s the 0.3 s talk is done, its tips object is destroyed and the music is
        // stopped.
        TestGame.Seconds(0.3f);
        States(State.completed, talk);
        Assert.False(talkTips);
        Assert.False(Playing("reward_coin"));
        // The arrow is absent at about 1.65 s and near the sign at about 2.05 s. At about 2.35 s
        // the 2.2 s wait has interrupted the task, which clears it and removes the arrow.
        TestGame.Seconds(1.2f);
        Assert.Null(GameObject.Find("ArrowTip"));
        TestGame.Seconds(0.4f);
        Near(sign.transform.position, GameObject.Find("ArrowTip").transform.position);
        TestGame.Seconds(0.3f);
        States(State.cleared, task);
        States(State.completed, keyPoint);
        Assert.True(taskTips.cccomplete.activeSelf);
        Assert.Null(GameObject.Find("ArrowTip"));
    }

    class Tweens : DG.Tweening.Core.ABSAnimationComponent
    {
        /// <summary>
        /// Counts the DOPlay and DOKill calls each tween component receives.
        /// </summary>
        public int plays, kills;
        public override void DOPlay() { plays++; }
        public override void DOKill() { kills++; }
    }

    [Fact]
    public void SceneStepsPlayTweensAndClipsMoveTheCameraAndWaitForTheSwitchAndThePlayer()
    {
        Scene();
        var rig = Rig();
        var tweened = ScenePrefabs.Node("tweened", null).AddComponent<Tweens>();
        var inner = ScenePrefabs.Node("inner", tweened.transform).AddComponent<Tweens>();
        inner.gameObject.SetActive(false);
        var door = ScenePrefabs.Node("door", null).AddComponent<Animator>();
        var sponge = Prop<InteractiveSwitchTriggerSponge>("sponge", new Vector3(3, 0, 0), go => go.AddComponent<MeshRenderer>());
        AnimationObject clip = null;
        SwitchTrigger trigger = null;
        PlayerSpeed speed = null;
        var keyPoint = Workflow(t =>
        {
            Add<DOTweenPlay>(t, n => n.target = tweened.gameObject);
            Add<DOTweenPlay>(t, n => { n.target = tweened.gameObject; n.mode = DOTweenPlay.PlayMode.stop; n.withChildren = false; });
            clip = Add<AnimationObject>(t, n => { n.target = door; n.soundKey = "1012"; });
            trigger = Add<SwitchTrigger>(t, n => n.target = sponge);
            speed = Add<PlayerSpeed>(t, n => n.speed = 5f);
            Add<FollowCameraAdjust>(t, n =>
            {
                n.coordinate = TargetFollowing.Coordinate.thirdPerson;
                n.following = new Vector3(0, 1, 0);
                n.isRelativeBaseYawX = false;
                n.baseYawX = 30f;
                n.baseYawY = 10f;
            });
        });
        StartLevel();
        // The play step reaches tweened and its inactive child inner. The stop step sets
        // withChildren to false, so it kills only tweened: the expected counts are plays 1, 1 and
        // kills 1, 0.
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { tweened.plays, inner.plays, tweened.kills, inner.kills });
        Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("active"));
        Assert.Equal(InteractiveSwitchTrigger.State.wake, sponge.state);
        // Just after start, following is still (0, 6, -6) rather than the step's (0, 1, 0), while
        // the yaw and coordinate already carry the step's values.
        Assert.Equal(new Vector3(0, 6, -6), rig.following);
        Assert.Equal(new[] { 30f, 10f }, new[] { rig.baseYawX, rig.baseYawY });
        Assert.Equal(TargetFollowing.Coordinate.thirdPerson, rig.coordinate);
        Assert.InRange(rig.smoothness, 0f, 0.5f);
        TestGame.Frames(1);
        // The speed step takes effect, and completes, one frame after start.
        Assert.Equal(5f, Player.active.agent.speed);
        States(State.completed, speed);

        TestGame.Seconds(0.5f);
        // The door clip is still running at 0.5 s and done by 1.1 s. The switch step keeps running
        // until the sponge is hit.
        States(State.running, clip, trigger);
        TestGame.Seconds(0.6f);
        States(State.completed, clip);
        sponge.BeAttack(1);
        TestGame.Frames(2);
        States(State.completed, trigger, keyPoint);
        Assert.Equal(2, LevelManager.instance.levelIndex);
    }

    // Workflow moves

    [Fact]
    public void ComeHereWalksThePlayerOnAndStartsItsAiAtTheTerminus()
    {
        Scene();
        var rig = Rig();
        ComeHere waypoint = null, terminus = null;
        Workflow(t =>
        {
            waypoint = Add<ComeHere>(t, n => n.isTerminus = false, new Vector3(0, 0, 3));
            // Positions given to Add are local to the parent node, so the terminus at (3, 0, 0)
            // under the waypoint at (0, 0, 3) sits at (3, 0, 3) in the world.
            terminus = Add<ComeHere>(waypoint.transform, null, new Vector3(3, 0, 0));
        });
        StartLevel();
        var player = Player.active;
        // While walking the route the player has no AI; it gets its AI and the rig switches to the
        // terminus once the terminus completes.
        Assert.False(player.ai);
        Assert.Same(player.transform, rig.target);

        TestGame.Seconds(1f);
        States(State.completed, waypoint);
        States(State.running, terminus);
        TestGame.Seconds(2f);
        States(State.completed, terminus);
        Assert.InRange(Vector3.Distance(new Vector3(3, 0, 3), player.transform.position), 0f, 0.1f);
        Assert.True(player.ai);
        Assert.Same(terminus.transform, rig.target);
    }

    [Fact]
    public void EnterMechaSwapsThePlayerForTheMechaAndLeaveMechaMakesANewPlayerThere()
    {
        Scene();
        var rig = Rig();
        var app = GameApplication.Instance;
        // The incentivized-ad flags are set so that confirming the mecha succeeds; they are reset
        // in finally so other tests see them off.
        app.incentivizedAvailable = app.incentivizedRewarded = true;
        var mecha = ScenePrefabs.Node("mecha", null, new Vector3(0, 0, 4));
        mecha.AddComponent<UnityEngine.AI.NavMeshAgent>();
        mecha.AddComponent<Animator>();
        mecha.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        ScenePrefabs.Node("player", mecha.transform, new Vector3(0, 1, 0));
        ScenePrefabs.Node("effectPoint", mecha.transform, new Vector3(0, 0, 1));
        EnterMecha enter = null;
        LeaveMecha leave = null;
        Workflow(t =>
        {
            enter = Add<EnterMecha>(t, n => n.target = mecha);
            leave = Add<LeaveMecha>(enter.transform, null, new Vector3(2, 0, 2));
        });
        StartLevel();
        var doll = Player.active;
        TestGame.Seconds(1.5f);
        try
        {
            Click("MechaConfirmPanel", "yes");
        }
        finally
        {
            app.incentivizedAvailable = app.incentivizedRewarded = false;
        }
        Assert.Same(mecha, Assert.IsType<PlayerMecha>(Player.active).gameObject);
        Assert.Same(mecha.transform, rig.target);
        Assert.Same(mecha.transform, Follower.active.targetFollowing.target);

        // Two frames after entering, both steps are done. The doll is destroyed, and a new
        // PlayerDoll with AI stands at the LeaveMecha spot, which the follower now tracks.
        TestGame.Frames(2);
        States(State.completed, enter, leave);
        Assert.False(doll);
        var player = Assert.IsType<PlayerDoll>(Player.active);
        Near(new Vector3(2, 0, 2), player.transform.position);
        Assert.True(player.ai);
        Assert.Same(player.transform, Follower.active.targetFollowing.target);
        Assert.False(mecha.GetComponent<PlayerMecha>());
    }

    [Fact]
    public void BatterySeatsThePlayerUntilItsStepsAreDoneThenDropsItBack()
    {
        Scene();
        var rig = Rig();
        var gun = Battery<InteractiveBatteryGun>(new Vector3(0, 0, 4));
        Battery battery = null;
        Wait seated = null, shooting = null;
        Workflow(t =>
        {
            battery = Add<Battery>(t, n => { n.target = gun; n.hasEnemy = false; });
            seated = AddWait(battery.transform, 0.1f);
            shooting = AddWait(seated.transform, 0.3f);
            battery.onEnterBattery = seated;
        });
        StartLevel();
        var player = Player.active;
        TestGame.Seconds(1.5f);
        // After a 1.5 s walk to the gun, declining the upgrade seats the player on the mount
        // point; the camera then tracks the gun's vertical part with smoothness 32.
        Click("BatteryUpgradePanel", "no");
        TestGame.Frames(1);
        Assert.Same(gun.playerMountPoint, player.transform.parent);
        Assert.Same(gun.vertical, rig.target);
        Assert.Equal(32f, rig.smoothness);
        int splats = SplatManager.instance.splats.Count;

        // seated takes 0.1 s and shooting 0.3 s after it. At 0.3 s only seated is done, and by 0.6
        // s the battery completes: the player drops off, the gun hides and the smoothness goes
        // back to 4.
        TestGame.Seconds(0.3f);
        States(State.completed, seated);
        States(State.running, battery, shooting);
        TestGame.Seconds(0.3f);
        States(State.completed, battery);
        Assert.Null(player.transform.parent);
        Assert.True(player.ai);
        Assert.False(gun.gameObject.activeSelf);
        Assert.Same(player.transform, rig.target);
        Assert.Equal(4f, rig.smoothness);
        TestGame.Seconds(0.3f);
        // The landing paints two splats 0.2 s after the step ends.
        Assert.Equal(splats + 2, SplatManager.instance.splats.Count);
    }

    [Fact]
    public void SpringBoardLaunchesThePlayerWhichLandsAheadAndGoesOn()
    {
        Scene();
        Rig();
        // The spine node is added to the cached Player prefab, so players cloned from it
        // afterwards carry it.
        ScenePrefabs.Node("Bip001 Spine", Resources.Load<GameObject>("Entities/Character/Player").transform);
        var board = ScenePrefabs.Node("board", null, new Vector3(0, 0, 4)).AddComponent<Animator>();
        SpringBoard spring = null;
        Workflow(t => spring = Add<SpringBoard>(t, n => n.target = board.gameObject));
        StartLevel();
        var player = Player.active;
        // The player has walked onto the board within 1.3 s, with its agent off and the board
        // playing its active state.
        TestGame.Seconds(1.3f);
        Assert.False(player.agent.enabled);
        Near(board.transform.position, player.transform.position);
        Assert.True(board.GetCurrentAnimatorStateInfo(0).IsName("active"));

        TestGame.Seconds(1f);
        Assert.True(player.transform.position.y > 1f);
        // The player is expected to land 10 to 14 m along z on the ground in jumpend. The step
        // stays running until the animator leaves that state.
        TestGame.Seconds(3f);
        Assert.True(player.animator.GetCurrentAnimatorStateInfo(0).IsName("jumpend"));
        Assert.InRange(player.transform.position.z, 10f, 14f);
        Assert.Equal(0f, player.transform.position.y, 3);
        States(State.running, spring);
        // The landing clip ends.
        player.animator.Play("idle");
        TestGame.Frames(1);
        States(State.completed, spring);
        Assert.True(player.agent.enabled);
        Assert.True(player.ai);
    }

    [Fact]
    public void MovementPlatformCarriesThePlayerToItsEndOnceHit()
    {
        Scene();
        var rig = Rig();
        // The platform starts at z = 3 and moves 4 m along z, so a ride ends near z = 7.
        var platform = Prop<InteractiveMovementPlatform>("platform", new Vector3(0, 0, 3), go => ScenePrefabs.Node("top", go.transform, new Vector3(0, 0.5f, 0)),
            p => p.relativeMovement = new Vector3(0, 0, 4));
        MovementPlatform move = null;
        Wait onBoard = null;
        Workflow(t =>
        {
            move = Add<MovementPlatform>(t, n => n.target = platform);
            onBoard = AddWait(move.transform, 5f);
            move.onReached = onBoard;
        });
        StartLevel();
        var player = Player.active;
        TestGame.Seconds(1.5f);
        Assert.Same(platform.transform, player.transform.parent);
        Assert.False(player.agent.enabled);
        // Once the player is aboard, the platform waits in fallback until it is hit; after the hit
        // it carries the player to the end within 1.3 s.
        Assert.Equal(InteractiveMovementPlatform.State.fallback, platform.state);
        States(State.running, move, onBoard);

        platform.BeAttack(1);
        TestGame.Seconds(1.3f);
        States(State.completed, move);
        Assert.Null(player.transform.parent);
        Assert.True(player.agent.enabled);
        Assert.True(player.ai);
        Assert.InRange(player.transform.position.z, 6.5f, 7.5f);
        Assert.Same(platform.transform, rig.target);
    }

    // Spawners

    [Fact]
    public void SpawnersKeepTheirMonstersAndObstaclesAndAreDoneWhenAllAreGone()
    {
        Scene();
        var prefab = Prefab("Entities/MapElement/Obstacle/box01");
        foreach (var x in new[] { -1f, 1f })
        {
            // The box01 prefab gets two parts with renderers. Each of the two ObstacleSpawns is
            // expected to place one copy, making the 4 obstacles counted below.
            Box("part", prefab.transform, new Vector3(x, 0.5f, 0), Vector3.one).gameObject.AddComponent<MeshRenderer>();
        }
        MonsterSpawn spawn = null, random = null;
        ObstacleSpawn kept = null, cleared = null;
        var keyPoint = Workflow(t =>
        {
            // Delay 0.2 s, interval 0.1 s, at most 2 alive and 3 in all, so the pool is used in
            // turn: 1002, 1004, then 1002 again.
            spawn = Add<MonsterSpawn>(t, n => { n.delay = 0.2f; n.interval = 0.1f; n.upperLimit = 2; n.amount = 3; n.pool = new[] { "1002", "1004" }; }, new Vector3(0, 0, 6));
            random = Add<MonsterSpawn>(t, n => { n.spawnType = MonsterSpawn.SpawnType.random; n.amount = 1; n.pool = new[] { "1005" }; }, new Vector3(5, 0, 6));
            kept = Add<ObstacleSpawn>(t, null, new Vector3(-5, 0, 3));
            cleared = Add<ObstacleSpawn>(t, n => n.interrupts = new List<Dependency> { kept }, new Vector3(5, 0, 3));
        });
        Play(keyPoint);
        Assert.Equal(4, Entity.obstacles.Count);
        Func<MonsterSpawn, string[]> keys = s => Entity.monsters.Where(m => m.parentSpawn == s).Select(m => m.template.key).ToArray();

        // At 0.1 s the random spawn has placed its 1005 while the regular spawn is still inside
        // its 0.2 s delay.
        TestGame.Seconds(0.1f);
        Assert.Equal(new[] { "1005" }, keys(random));
        Assert.Empty(keys(spawn));
        TestGame.Seconds(0.6f);
        Assert.Equal(new[] { "1002", "1004" }, keys(spawn));
        // Killing the first monster frees a place under the limit of 2, so the third, 1002, spawns
        // behind 1004.
        Entity.monsters.First(m => m.parentSpawn == spawn).BeAttack(1000);
        TestGame.Seconds(0.3f);
        Assert.Equal(new[] { "1004", "1002" }, keys(spawn));

        foreach (var monster in Entity.monsters.ToArray()) monster.BeAttack(1000);
        TestGame.Seconds(0.5f);
        Assert.Empty(Entity.monsters);
        States(State.completed, spawn, random);
        States(State.running, kept, cleared);

        // A part's parent is the box01 copy, whose parent is the spawn, so this destroys only
        // kept's obstacles.
        foreach (var obstacle in Entity.obstacles.Where(o => o.transform.parent.parent == kept.transform).ToArray()) obstacle.BeAttack(1000);
        TestGame.Frames(3);
        // kept completes, which interrupts cleared, and no obstacles remain: cleared's obstacles
        // are gone too.
        States(State.completed, kept, keyPoint);
        States(State.cleared, cleared);
        Assert.Empty(Entity.obstacles);
    }
}
