/*
 * Tests interactive props, obstacles, hidden props, the skill missile and splat decals. Each fact
 * calls Scene() to build a level, then uses ScenePrefabs helpers such as Prop, Battery, Box and
 * Node to make objects with just the children each prop looks up by name. It drives them with
 * BeAttack calls and TestGame time steps, then checks state, hp, rewards and splats. Static reward
 * events are subscribed inside try and removed in finally so they never count in another test. A
 * mopper starts at 60 hp throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ScenePrefabs;

/// <summary>
/// Interactive props, obstacles and hidden props, the skill missile and splat decals. Scenes run
/// at level "2" (hp and attack factors 1.5).
/// </summary>
public class PropSceneTests : IDisposable
{
    /// <summary>
    /// xUnit disposes each instance after its fact, so Done runs after every test, as in the
    /// monster tests.
    /// </summary>
    public void Dispose()
    {
        Done();
    }

    [Fact]
    public void EnemyTurretFiresAtOnceUntilAHitKillsItsRider()
    {
        Scene();
        var battery = Battery<InteractiveBatteryGun>(Vector3.zero);
        var mopper = Monster("1002", new Vector3(0, 0, 5), false);
        // Init(true) puts an enemy rider on the turret, so the seat is closed and it shoots at
        // once.
        battery.Init(true);
        Assert.False(battery.playerCanSit);
        Assert.True(battery.isShooting);

        // One shot of 100 × 1.5 fells the mopper in its line of fire.
        TestGame.Seconds(0.5f);
        Assert.False(mopper);

        // One 1-point hit ends the rider. A frame later the turret has stopped shooting and the
        // player may sit.
        battery.BeAttack(1);
        TestGame.Frames(1);
        Assert.False(battery.isShooting);
        Assert.True(battery.playerCanSit);
    }

    [Fact]
    public void WaterTurretStreamsItsColumnWhileShooting()
    {
        Scene();
        var turret = Battery<InteractiveBatteryWaterColumn>(Vector3.zero);
        turret.Init(false);
        // The muzzle's particle system shows whether the column is streaming.
        var muzzleEffect = turret.muzzle.GetComponentInChildren<ParticleSystem>();
        var mopper = Monster("1002", new Vector3(0, 0, 4), false);
        Assert.False(muzzleEffect.isPlaying);

        // A zero aim fires straight ahead, and within 0.5 s the column fells the mopper 4 units
        // away. StopShoot stops the effect and hides the WaterColumn renderer.
        turret.Shoot(Vector2.zero);
        Assert.True(muzzleEffect.isPlaying);
        TestGame.Seconds(0.5f);
        Assert.False(mopper);
        turret.StopShoot();
        Assert.False(muzzleEffect.isPlaying);
        Assert.False(UnityEngine.Object.FindObjectOfType<WaterColumn>().GetComponent<SkinnedMeshRenderer>().enabled);

        // An enemy rider fires from the start, with its muzzle effect.
        var manned = Battery<InteractiveBatteryWaterColumn>(new Vector3(3, 0, 0));
        manned.Init(true);
        Assert.True(manned.isShooting);
        Assert.True(manned.muzzle.GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void RewardBoxPaysGenericRewardsThenTheSuperOneOnItsLastHit()
    {
        Scene();
        // The box gets a MeshRenderer plus the CompletedBox and question children that it switches
        // when it is used up.
        var box = Prop<InteractiveRewardBox>("box", Vector3.zero, go =>
        {
            go.AddComponent<MeshRenderer>();
            Node("CompletedBox", go.transform).SetActive(false);
            Node("question", go.transform);
        });
        var keys = new List<string>();
        // Records each reward key in the order the event raises them.
        Action<SceneRewardTemplate, Transform> onReward = (reward, point) => keys.Add(reward.key);
        InteractiveRewardBox.onRewardsGetted += onReward;
        try
        {
            // Nine rounds 0.15 s apart yield eight rewards: seven of 1001, then 2001.
            for (int i = 0; i < 9; i++)
            {
                // The second hit of a frame comes within minHitInterval and is ignored.
                box.BeAttack(1);
                box.BeAttack(1);
                TestGame.Seconds(0.15f);
            }
        }
        finally
        {
            InteractiveRewardBox.onRewardsGetted -= onReward;
        }
        Assert.Equal(Enumerable.Repeat("1001", 7).Append("2001"), keys);
        // After the last reward the box hides its mesh, shows CompletedBox, hides question and
        // stops taking combo hits.
        Assert.False(box.GetComponent<MeshRenderer>().enabled);
        Assert.True(box.transform.Find("CompletedBox").gameObject.activeSelf);
        Assert.False(box.transform.Find("question").gameObject.activeSelf);
        Assert.False(box.canComboHit);
    }

    [Fact]
    public void WindmillSpinsFasterAndPaysTheSuperRewardOnItsLastHit()
    {
        Scene();
        var windmill = Prop<InteractiveWindmill>("windmill", Vector3.zero, null, w =>
        {
            // With maxHitTimes at 2, the second hit is the last one and pays 2001 after the first
            // hit's 1001.
            w.maxHitTimes = 2;
            w.flabellum = Node("flabellum", w.transform).transform;
            w.endEffect = Node("endEffect", w.transform);
        });
        Assert.False(windmill.endEffect.activeSelf);
        var keys = new List<string>();
        Action<SceneRewardTemplate, Transform> onReward = (reward, point) => keys.Add(reward.key);
        InteractiveWindmill.onRewardsGetted += onReward;
        try
        {
            windmill.BeAttack(1);
            TestGame.Seconds(0.15f);
            windmill.BeAttack(1);
        }
        finally
        {
            InteractiveWindmill.onRewardsGetted -= onReward;
        }
        Assert.Equal(new[] { "1001", "2001" }, keys);
        Assert.True(windmill.endEffect.activeSelf);
        // 0.25 s later the blades have turned away from a z angle of 0.
        TestGame.Seconds(0.25f);
        Assert.NotEqual(0f, windmill.flabellum.localEulerAngles.z);
    }

    [Fact]
    public void BombCoreBlowsUpOnItsThirdHitAndIsRebornLater()
    {
        Scene();
        // Bone001 is the bomb core, which hides at the blast and comes back later.
        var bomb = Prop<InteractiveBomb>("bomb", Vector3.zero, go => Box("Bone001", go.transform, new Vector3(0, 0.5f, 0), Vector3.one));
        var bone = bomb.transform.Find("Bone001");
        var near = Monster("1002", new Vector3(0, 0, 1.5f), false);
        var far = Monster("1002", new Vector3(0, 0, 4f), false);

        // Combo hits are still open after two hits, and the third closes them.
        bomb.BeAttack(1);
        bomb.BeAttack(1);
        Assert.True(bomb.canComboHit);
        bomb.BeAttack(1);
        Assert.False(bomb.canComboHit);

        // Within 0.5 s the core is hidden, the mopper 1.5 away is killed, the one at 4 keeps its
        // 60, and splats are painted.
        TestGame.Seconds(0.5f);
        Assert.False(bone.gameObject.activeSelf);
        Assert.False(near);
        Assert.Equal(60, far.hp);
        Assert.NotEmpty(SplatManager.instance.splats);

        // At 5.3 s the core is still hidden. By 6.2 s it is back at full scale and takes combo
        // hits again, so it is reborn between those times.
        TestGame.Seconds(4.8f);
        Assert.False(bone.gameObject.activeSelf);
        TestGame.Seconds(0.9f);
        Assert.True(bone.gameObject.activeSelf);
        Assert.Equal(1f, bone.localScale.x, 3);
        Assert.True(bomb.canComboHit);
    }

    [Fact]
    public void LavaActivatesOnAnyHitButASpongeOnlyOnceWoken()
    {
        Scene();
        var lava = Prop<InteractiveSwitchTriggerLava>("lava", Vector3.zero, go => Node("magma", go.transform).AddComponent<MeshRenderer>());
        Action<GameObject> body = go =>
        {
            go.AddComponent<MeshRenderer>();
            go.transform.localScale = Vector3.one * 0.5f;
        };
        var sleeping = Prop<InteractiveSwitchTriggerSponge>("sponge", new Vector3(3, 0, 0), body);
        // The same sponge prop with awake set, which puts it in wake before any hit.
        var woken = Prop<InteractiveSwitchTriggerSponge>("sponge", new Vector3(-3, 0, 0), body, s => s.awake = true);
        Assert.Equal(InteractiveSwitchTrigger.State.wake, woken.state);

        lava.BeAttack(1);
        sleeping.BeAttack(1);
        woken.BeAttack(1);
        TestGame.Seconds(0.7f);
        lava.state = InteractiveSwitchTrigger.State.idle;

        Assert.Equal(InteractiveSwitchTrigger.State.active, lava.state);
        // The magma's _lenque value reaches 1.
        Assert.Equal(1f, lava.transform.Find("magma").GetComponent<MeshRenderer>().material.GetFloat("_lenque"), 3);
        // The sleeping sponge ignores its hit: it is still idle and fully transparent. The woken
        // sponge is active, grown from 0.5 to scale 1 and opaque.
        Assert.Equal(InteractiveSwitchTrigger.State.idle, sleeping.state);
        Assert.Equal(0f, sleeping.GetComponent<MeshRenderer>().material.color.a, 3);
        Assert.Equal(InteractiveSwitchTrigger.State.active, woken.state);
        Assert.Equal(1f, woken.transform.localScale.x, 3);
        Assert.Equal(1f, woken.GetComponent<MeshRenderer>().material.color.a, 3);
    }

    [Fact]
    public void MovementPlatformAdvancesWhenHitAfterActivationAndStopsAtItsEnd()
    {
        Scene();
        var platform = Prop<InteractiveMovementPlatform>("platform", Vector3.zero, go => Node("top", go.transform, new Vector3(0, 0.5f, 0)),
            p => p.relativeMovement = new Vector3(0, 0, 4));
        var line = platform.GetComponentInChildren<LineRenderer>();
        // The path line ends at the top's height 4 units ahead, at (0, 0.5, 4).
        Near(new Vector3(0, 0.5f, 4), line.GetPosition(1));

        // A hit before Active leaves the platform idle, and Active alone does not move it either.
        platform.BeAttack(1);
        TestGame.Seconds(0.5f);
        Assert.Equal(InteractiveMovementPlatform.State.idle, platform.state);
        platform.Active();
        TestGame.Seconds(0.5f);
        Near(Vector3.zero, platform.transform.position);

        // After activation a hit starts advance. By 1.2 s the platform has reached its end 4 units
        // along, and the line is destroyed.
        platform.BeAttack(1);
        Assert.Equal(InteractiveMovementPlatform.State.advance, platform.state);
        TestGame.Seconds(1.2f);
        Assert.Equal(InteractiveMovementPlatform.State.reached, platform.state);
        Near(new Vector3(0, 0, 4), platform.transform.position);
        Assert.False(line);
    }

    [Fact]
    public void ManholeDamagesWhatStandsOnItUntilItsDurationEnds()
    {
        Scene();
        var manhole = Prop<InteractiveManhole>("manhole", Vector3.zero, go => Node("lid", go.transform).AddComponent<Animator>(), m => m.duration = 1f);
        var animator = manhole.GetComponentInChildren<Animator>();
        var onIt = Monster("1002", new Vector3(0, 0, 0.5f), false);
        var beside = Monster("1002", new Vector3(0, 0, 2.5f), false);

        // The hit sets start. The mopper on the lid keeps 60 at 0.2 s and is dead by 0.4 s, while
        // the one 2.5 away keeps 60.
        manhole.BeAttack(1);
        Assert.True(animator.GetBool("start"));
        TestGame.Seconds(0.2f);
        Assert.Equal(60, onIt.hp);
        TestGame.Seconds(0.2f);
        Assert.False(onIt);
        Assert.Equal(60, beside.hp);
        Assert.False(animator.GetBool("stop"));
        // stop is still false at 0.4 s and true by 1.1 s, after the 1 s duration.
        TestGame.Seconds(0.7f);
        Assert.True(animator.GetBool("stop"));
    }

    [Fact]
    public void SprayOpensAndShootsFromItsThreeMuzzlesEachInterval()
    {
        Scene();
        var spray = Prop<InteractiveSpray>("spray", Vector3.zero, go =>
        {
            go.AddComponent<Animator>();
            // Three muzzles sit at x -1, 0 and 1, each 0.5 up.
            for (int i = 1; i <= 3; i++) Node("muzzle0" + i, go.transform, new Vector3(i - 2, 0.5f, 0));
        }, s => s.duration = 0.5f);
        // The wall's near face is at z 0.9, its centre of 1 minus half its 0.2 depth, and that is
        // where each bullet's splat lands.
        Box("wall", null, new Vector3(0, 1, 1), new Vector3(10, 4, 0.2f));
        // The spray is on layer 9, and its atk of 150 is 100 times the level's 1.5 attack factor.
        Assert.Equal(9, spray.gameObject.layer);
        Assert.Equal(150, spray.atk);

        spray.BeAttack(1);
        Assert.True(spray.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("open"));
        TestGame.Seconds(1.5f);
        // Ticks at 0.3 s only (0.6 s is past the duration), three bullets each.
        Assert.Equal(3, SplatManager.instance.splats.Count);
        Assert.All(SplatManager.instance.splats, p => Assert.Equal(0.9f, p.z, 3));
        Assert.True(spray.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("close"));
    }

    [Fact]
    public void ObstacleGivesEachRendererItsOwnHpAndBreaksWithItsEffect()
    {
        Scene();
        // Two renderer parts are added to the box01 prefab before Obstacle.Create, which yields
        // one obstacle for each part.
        var prefab = Prefab("Entities/MapElement/Obstacle/box01");
        foreach (var x in new[] { -1f, 1f })
        {
            Box("part", prefab.transform, new Vector3(x, 0.5f, 3), Vector3.one).gameObject.AddComponent<MeshRenderer>();
        }

        var parts = Obstacle.Create(ObstacleTemplate.Tem("1001"), null);
        Assert.Equal(2, parts.Count);
        // Each part has 30 hp. 0 is ignored, 29 leaves 1, and 5 more kills part 0, leaving only
        // part 1 in Entity.obstacles.
        Assert.All(parts, part => Assert.Equal(30, part.hp));
        parts[0].BeAttack(0);
        parts[0].BeAttack(29);
        Assert.Equal(1, parts[0].hp);
        parts[0].BeAttack(5);
        TestGame.Frames(1);

        Assert.False(parts[0]);
        Assert.Equal(new[] { parts[1] }, Entity.obstacles);
        // The break effect is unparented and placed at the broken part's position.
        var effect = GameObject.Find("break_box(Clone)");
        Assert.Null(effect.transform.parent);
        Near(new Vector3(-1, 0.5f, 3), effect.transform.position);
    }

    [Fact]
    public void HiddenPropBreaksOnAnyHitAndHoldsItsReward()
    {
        Scene();
        var jar = Prop<HiddenProps>("jar", new Vector3(3, 0, 0), go => go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0));
        Assert.Equal("1001", jar.sceneRewardTemplate.key);

        // Zero does not break the jar, so hp stays 1. A hit of 1 does, and the break effect
        // appears at the collider centre, (3, 0.5, 0).
        jar.BeAttack(0);
        Assert.Equal(1, jar.hp);
        jar.BeAttack(1);
        TestGame.Frames(1);
        Assert.False(jar);
        Near(new Vector3(3, 0.5f, 0), GameObject.Find("box_break(Clone)").transform.position);
    }

    [Fact]
    public void MissileHomesOnItsTargetAndBlastsAllWithinRange()
    {
        Scene();
        var target = Monster("1002", new Vector3(6, 0, 6), false);
        var near = Monster("1002", new Vector3(6, 0, 7.5f), false);
        var far = Monster("1002", new Vector3(6, 0, 10f), false);
        var missile = Missile.Create("Entities/Skill/missile");
        missile.atk = 25;
        missile.damageRange = 2;
        missile.target = target;
        missile.color = new Color(1, 1, 0, 1);

        // Launched from 1 up along (1, 1, 0), the missile reaches the target at (6, 0, 6) within 2
        // s. It takes 25 off the target and off the mopper 1.5 away, inside the range of 2, and
        // nothing off the one 4 away.
        missile.Shoot(new Vector3(0, 1, 0), new Vector3(1, 1, 0));
        TestGame.Seconds(2f);
        Assert.False(missile);
        Assert.Equal(35, target.hp);
        Assert.Equal(35, near.hp);
        Assert.Equal(60, far.hp);
        Assert.NotEmpty(SplatManager.instance.splats);
    }

    [Fact]
    public void SplatDecalProjectsOntoAWallAndPaintOverItsCheckPointsPaysEachOnce()
    {
        Scene();
        var checkPoint = Prefab("Entities/Cache/SplatDecalCheckPoint");
        checkPoint.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        checkPoint.layer = 11;
        // The workflow only waits 100 s, so the level is still running while the test fires.
        Workflow(t => AddWait(t, 100f));
        var wall = Box("wall", null, new Vector3(0, 1, 12), new Vector3(6, 4, 0.2f));
        var decal = Prop<SplatDecalProjection>("decal", new Vector3(0, 1, 9), null, d =>
        {
            d.ghost = new[] { new Texture() };
            d.decal = new[] { new Texture() };
            d.transform.forward = Vector3.forward;
        });
        Camera.main.transform.position = new Vector3(0, 3, -6);
        Camera.main.transform.LookAt(new Vector3(0, 1, 11.9f));
        // StartLevel projects the decal from (0, 1, 9) onto the wall's near face at z 11.9 and
        // turns it toward -z. It parents the decal to the wall and gives it 25 check points.
        StartLevel();
        Near(new Vector3(0, 1, 11.9f), decal.transform.position);
        Near(new Vector3(0, 0, -1), decal.transform.forward);
        Assert.Same(wall.transform, decal.transform.parent);
        Assert.Equal(25, decal.transform.childCount);

        // Rifle shots at its centre paint the check points within 1.5 of it (a rifle splat 0.15 times 10).
        int coin = GameManager.coin;
        // Holding the button for a second fires the rifle at the decal's centre. 13 of the 25
        // points are painted and removed, each paying 10 times the gold factor truncated to an
        // int, and the coin effect targets the token box icon.
        Input.SetMouseButton(0, true);
        TestGame.Seconds(1f);
        Input.SetMouseButton(0, false);
        TestGame.Frames(1);
        Assert.Equal(25 - 13, decal.transform.childCount);
        Assert.Equal(coin + 13 * (int)(10 * GameManager.commonAttributeSet_game_gold_factor), GameManager.coin);
        Assert.Same(TokenBox.instance.cccoinIconTransform, UnityEngine.Object.FindObjectOfType<ParticleSystemTarget>().Target);

        // A second burst at the same spot pays no coins.
        coin = GameManager.coin;
        Input.SetMouseButton(0, true);
        TestGame.Seconds(1f);
        Input.SetMouseButton(0, false);
        Assert.Equal(coin, GameManager.coin);
    }

    [Fact]
    public void AnimatedSplatGrowsForAFewFramesThenGoes()
    {
        Scene();
        // The ray from (2, 1, 2) straight down finds the floor point the animated splat starts
        // from.
        Physics.Raycast(new Vector3(2, 1, 2), Vector3.down, out RaycastHit hit);
        SplatAnimatedNode.Create(hit, new Texture(), new Texture(), new Color(0, 0, 1, 1), 0.2f);
        var node = UnityEngine.Object.FindObjectOfType<SplatAnimatedNode>();

        // Within 0.3 s the node has gone after adding 4 to 6 splats, all at the hit point.
        TestGame.Seconds(0.3f);
        Assert.False(node);
        Assert.InRange(SplatManager.instance.splats.Count, 4, 6);
        Assert.All(SplatManager.instance.splats, p => Assert.Equal(hit.point, p));
    }
}
