/*
 * Integration tests for the follower, the sight, the combo counter, effects, sounds and the cheat
 * panel, each run in a fresh scene from ScenePrefabs.Scene. Scene redirects console output, and
 * Dispose calls Done, which restores it and fails the test if anything logged "Error:". Time
 * passes only through TestGame.Frames and TestGame.Seconds, and the mouse is driven through
 * Input.SetMouseButton. Level builds a full level through GameScene, while Armed makes a lone
 * follower without the level controller. Damage checks assume the mopper row "1002" starts at 60
 * hp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ScenePrefabs;

/// <summary>
/// The follower and sight, the combo counter, effects and sounds, and the cheat panel.
/// </summary>
public class SceneTests : IDisposable
{
    /// <summary>
    /// xUnit disposes the test class after each test, so the error log is checked once per test.
    /// </summary>
    public void Dispose()
    {
        Done();
    }

    /// <summary>
    /// Equips the weapon's base attributeSet and returns the shop row, so tests can read its atk
    /// and fire rate.
    /// </summary>
    static Follower Armed(string weaponKey, out ShopData weapon)
    {
        weapon = ShopManagerPrimaryWeapon.Instance.keyValues[weaponKey];
        var follower = Follower.Create(null, new Color(1, 0, 0, 1));
        follower.Equip(PrimaryWeaponTemplate.Tem(weaponKey), weapon.attributeSet);
        return follower;
    }

    /// <summary>A level through GameScene with the weapon in hand, a mopper 8 units ahead of the player and the
    /// camera above and behind, looking past the player at it.</summary>
    static Monster Level(string weaponKey)
    {
        Scene();
        // The workflow gets one KeyPoint whose only step is a 100 s Wait, longer than any test
        // here runs.
        Workflow(t => AddWait(t, 100f));
        // spawned is false, so the mopper's animator is not sent to idle.
        var mopper = Monster("1002", new Vector3(0, 0, 8), false);
        Camera.main.transform.position = new Vector3(0, 3, -6);
        Camera.main.transform.LookAt(mopper.center);
        StartLevel(weaponKey);
        return mopper;
    }

    /// <summary>
    /// Releases after the given time, then waits 1 s so bullets still in flight land before the
    /// asserts.
    /// </summary>
    static void HoldMouse(float seconds)
    {
        Input.SetMouseButton(0, true);
        TestGame.Seconds(seconds);
        Input.SetMouseButton(0, false);
        TestGame.Seconds(1f);
    }

    [Fact]
    public void FollowerFiresAtItsRateOnceAimedAndItsBulletsHitEntities()
    {
        var mopper = Level("1001");
        // The level controller made the player and follower, so the active instance is the one
        // under test.
        var follower = Follower.active;
        var rifle = GameManager.playingPrimaryWeapon.playingAttributeSet;
        int atk = (int)rifle[AttributeType.atk].value;
        float hz = rifle[AttributeType.atk_hz].value;
        var intervals = new List<float>();
        var sightAttack = follower.onAttack;
        // The wrapper records each interval and still calls the handler the level had set, so the
        // sight keeps working.
        follower.onAttack = interval => { intervals.Add(interval); sightAttack(interval); };

        HoldMouse(1f);
        Assert.Same(Player.active.transform, follower.targetFollowing.target);
        Near(mopper.center, follower.aimIK.solver.IKPosition);
        Assert.Equal(1 / hz, intervals[0], 4);
        // The first volley waits for the aim weight to reach 1 (0.125 s).
        Assert.InRange(intervals.Count, (int)(hz * 0.875f), (int)hz + 1);
        // Every volley hits the mopper; for example, 4 volleys of atk 10 would leave 20 hp.
        Assert.Equal(60 - intervals.Count * atk, mopper.hp);

        // Far away, but inside the crosshair (51 px from its centre, 60 px to its edge).
        UnityEngine.Object.DestroyImmediate(mopper.gameObject);
        var far = Monster("1002", new Vector3(0.8f, 0, 20), false);
        // The camera centres on z = 20 at x = 0, so the target sits 0.8 units off the screen
        // centre.
        Camera.main.transform.LookAt(new Vector3(0, 0.5f, 20));
        Input.SetMouseButton(0, true);
        TestGame.Frames(2);
        Input.SetMouseButton(0, false);
        // The follower aims at the monster's centre, not at the centre-ray point, so the crosshair
        // locked onto it.
        Near(far.center, follower.targetPoint);
    }

    [Fact]
    public void WaterGunAndScatterHitWhatTheSightCoversInALevel()
    {
        foreach (var weapon in new[] { "1003", "1004" })
        {
            // Level calls Scene, which calls Done first, so an error logged while testing the
            // first weapon still fails the test.
            var mopper = Level(weapon);
            HoldMouse(1f);
            Assert.True(mopper.hp < 60, weapon);
        }
    }

    [Fact]
    public void TwinGunsAimEachAtItsOwnTargetAndScatterFiresEveryPellet()
    {
        Scene();
        var follower = Armed("1005", out var twin);
        int atk = (int)twin.attributeSet[AttributeType.atk].value;
        var left = Monster("1002", new Vector3(-2, 0, 8), false);
        var right = Monster("1002", new Vector3(2, 0, 8), false);
        int volleys = 0;
        follower.onAttack = interval => volleys++;
        follower.targetPoint = left.center;
        follower.targetPoint2 = right.center;
        // Each twin gun aims at its own target point; each monster losing exactly atk shows one
        // shot per gun per volley.
        Volley(follower, ref volleys);
        Assert.Equal(60 - atk, left.hp);
        Assert.Equal(60 - atk, right.hp);

        var scatter = ShopManagerPrimaryWeapon.Instance.keyValues["1004"];
        follower.Equip(PrimaryWeaponTemplate.Tem("1004"), scatter.attributeSet);
        // The wall's near face is at z 11.9, where every scatter target lies.
        Box("wall", null, new Vector3(0, 1, 12), new Vector3(20, 10, 0.2f));
        // i % 4 gives columns at x -1.5 to 1.5, and integer i / 4 gives rows at y 0.6 to 3.6; for
        // example, i = 5 gives (-0.5, 1.6, 11.9).
        follower.scatterTargets = Enumerable.Range(0, 16).Select(i => new Vector3(i % 4 - 1.5f, 0.6f + i / 4, 11.9f)).ToArray();
        // Cleared so that only this volley's splats are counted.
        SplatManager.instance.splats.Clear();
        Volley(follower, ref volleys);
        Assert.Equal(16, SplatManager.instance.splats.Count);
        Assert.All(follower.scatterTargets, t => Assert.Contains(SplatManager.instance.splats, p => Vector3.Distance(p, t) < 1e-3f));
    }

    // Attacks for one volley, then lets the bullets land.
    static void Volley(Follower follower, ref int volleys)
    {
        int before = volleys;
        // Steps one frame at a time until onAttack bumps the counter, then stops at once, so
        // exactly one volley is fired.
        follower.StartAttack();
        while (volleys == before) TestGame.Frames(1);
        follower.StopAttack();
        TestGame.Seconds(1f);
    }

    [Fact]
    public void FollowerBulletsThatMissPaintTheFloor()
    {
        Scene();
        var follower = Armed("1001", out _);
        // No monster stands there, so the bullets can only hit the floor box, whose top face is at
        // y 0.
        follower.targetPoint = new Vector3(0, 0, 6);
        follower.StartAttack();
        TestGame.Seconds(1f);

        Assert.NotEmpty(SplatManager.instance.splats);
        Assert.All(SplatManager.instance.splats, p => Assert.Equal(0f, p.y, 3));
    }

    [Fact]
    public void WaterGunStreamsAColumnThatHitsAtItsRateUntilStopped()
    {
        Scene();
        var follower = Armed("1003", out var water);
        int atk = (int)water.attributeSet[AttributeType.atk].value;
        var mopper = Monster("1002", new Vector3(0, 0, 3), false);
        int volleys = 0;
        // Counts onAttack calls; the assert below expects none while the water column streams.
        follower.onAttack = interval => volleys++;
        follower.targetPoint = mopper.center;

        follower.StartAttack();
        // The muzzle effect is a clone of the Effect/ITO/muzzle_water_gun prefab, and it plays as
        // soon as the attack starts.
        Assert.True(follower.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == "muzzle_water_gun(Clone)").isPlaying);
        TestGame.Seconds(0.5f);
        follower.StopAttack();
        // Snapshot taken right after stopping; the later 0.5 s wait shows that no hit lands after
        // the stop.
        int hp = mopper.hp;
        TestGame.Seconds(0.5f);

        Assert.Equal(0, volleys);
        Assert.InRange(hp, 1, 60 - atk);
        // Damage comes in whole hits; for example, atk 5 and 45 hp left is three hits.
        Assert.Equal(0, (60 - hp) % atk);
        Assert.Equal(hp, mopper.hp);

        // A later Equip's attributes reach the column, and a weapon change and back makes the
        // muzzle effect again on the new muzzle.
        follower.Equip(PrimaryWeaponTemplate.Tem("1001"), ShopManagerPrimaryWeapon.Instance.keyValues["1001"].attributeSet);
        // Switching to the rifle and back with maxAttributeSet checks that the new attributes
        // reach the column.
        follower.Equip(PrimaryWeaponTemplate.Tem("1003"), water.maxAttributeSet);
        TestGame.Frames(1);
        follower.StartAttack();
        Assert.True(follower.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == "muzzle_water_gun(Clone)").isPlaying);
        TestGame.Seconds(0.35f);
        follower.StopAttack();
        Assert.InRange(hp - mopper.hp, 1, hp - 1);
        // A multiple of the max atk shows that the hits use the later Equip's values.
        Assert.Equal(0, (hp - mopper.hp) % (int)water.maxAttributeSet[AttributeType.atk].value);
    }

    [Fact]
    public void SightLocksOnTheMonsterInItsAreaAndSpreadsScatterShots()
    {
        Scene();
        var sight = GameSceneSightRange.Create(YHUtils.RootCanvas.transform);
        Vector3 left = Vector3.zero, right = Vector3.zero;
        Vector3[] pellets = null;
        // The callback stores the left and right aim points and the scatter points each time the
        // sight reports.
        sight.onUpdateSightTarget = (l, r, s) => { left = l; right = r; pellets = s; };
        // The box spans x -0.2 to 0.8 and z 4.5 to 5.5, so the centre ray from the camera at (0,
        // 0.5, -10) hits it.
        var mopper = Monster("1002", new Vector3(0.3f, 0, 5), false);

        sight.template = PrimaryWeaponTemplate.Tem("1001");
        sight.Launch();
        TestGame.Frames(1);
        Assert.Equal(mopper.center, left);
        Assert.Equal(left, right);
        // Weapons other than the scatter report no pellet points.
        Assert.Null(pellets);

        sight.template = PrimaryWeaponTemplate.Tem("1004");
        TestGame.Frames(1);
        Assert.Equal(16, pellets.Length);
        Assert.True(pellets.Distinct().Count() > 8);
        // The scatter's main point is where the centre ray hits the mopper's front face: (0, 0.5,
        // 4.5).
        Near(new Vector3(0, 0.5f, 4.5f), left);
        sight.ExecuteAttack(0.5f);
        TestGame.Seconds(0.25f);
        // A 0.5 s cooldown is half filled after 0.25 s, checked to one decimal.
        Assert.Equal(0.5f, sight.cccooldownValue_Image.fillAmount, 1);

        // Twin sights both lock on the one target; the water gun aims through the centre.
        sight.template = PrimaryWeaponTemplate.Tem("1005");
        // The twin template moves the right sight to x 32 when set, before any frame runs.
        Near(new Vector3(32, 0, 0), sight.ccrightSightTransform.localPosition);
        TestGame.Frames(1);
        Assert.Equal(mopper.center, left);
        Assert.Equal(mopper.center, right);
        sight.template = PrimaryWeaponTemplate.Tem("1003");
        TestGame.Frames(1);
        // The water gun reports the centre-ray hit, and its left sight is hidden.
        Near(new Vector3(0, 0.5f, 4.5f), right);
        Assert.False(sight.ccleftSight.activeSelf);
        sight.template = PrimaryWeaponTemplate.Tem("1001");
        Assert.True(sight.ccleftSight.activeSelf);

        // After Stop the callback is no longer called, so pellets stays at the null set below.
        sight.Stop();
        pellets = null;
        TestGame.Frames(1);
        Assert.Null(pellets);
    }

    [Fact]
    public void ComboCounterCountsHitsAndHidesThreeSecondsAfterTheLast()
    {
        Scene();
        var canvas = YHUtils.RootCanvas.transform;
        ComboHits.Show(canvas);
        // A second Show reuses the one counter and raises its count instead of making another.
        ComboHits.Show(canvas);
        var combo = UnityEngine.Object.FindObjectOfType<ComboHits>();
        Assert.Same(canvas, combo.transform.parent);
        Assert.Equal("2", combo.cccount_Text.text);

        TestGame.Seconds(2.5f);
        // This hit at 2.5 s restarts the 3 s timer, so the counter is still shown at 5 s; 0.6 s
        // later, 3.1 s after the last hit, it is gone.
        ComboHits.Show(canvas);
        TestGame.Seconds(2.5f);
        Assert.Equal("3", combo.cccount_Text.text);
        TestGame.Seconds(0.6f);
        // Unity's bool conversion is false for a destroyed object.
        Assert.False(combo);

        ComboHits.Show(canvas);
        // A new counter starts again from 1.
        Assert.Equal("1", UnityEngine.Object.FindObjectOfType<ComboHits>().cccount_Text.text);
    }

    [Fact]
    public void ItoEffectsTakeColourAndParentAndGoAfterTheirDelay()
    {
        Scene();
        var parent = Node("parent", null, new Vector3(1, 2, 3));
        // special_birth was built with a child system, so the colour must reach both systems.
        var timed = GameManager.PlayITOEffect("special_birth", new Color(0, 1, 0, 1), parent.transform, 1f);
        var kept = GameManager.PlayITOEffect("special_birth", new Color(0, 1, 0, 1));

        Assert.Same(parent.transform, timed.parent);
        Near(new Vector3(1, 2, 3), timed.position);
        Assert.All(timed.GetComponentsInChildren<ParticleSystem>(), ps => Assert.Equal(new Color(0, 1, 0, 1), ps.main.startColor.color));
        Assert.Equal(2, timed.GetComponentsInChildren<ParticleSystem>().Length);
        Assert.Null(kept.parent);
        // Still alive at 0.9 s and gone by 1.1 s, which brackets the 1 s delay.
        TestGame.Seconds(0.9f);
        Assert.True(timed);
        TestGame.Seconds(0.2f);
        Assert.False(timed);
        Assert.True(kept);
    }

    [Fact]
    public void Sounds3DArePooledPlacedAndSilentWhenMuted()
    {
        Scene();
        TestGame.Seconds(1.1f);
        var a = new Vector3(5, 0, 0);
        var b = new Vector3(-5, 0, 0);
        GameManager.PlayEffect3D("1025", a);
        GameManager.PlayEffect3D("1025", b);
        // The two plays at different positions use two separate pooled sources.
        var playing = SoundsAt(a).Concat(SoundsAt(b)).ToArray();
        Assert.Equal(2, playing.Length);
        Assert.All(playing, s => Assert.Same(Resources.Load<AudioClip>("Sound/bullet_hit"), s.clip));

        TestGame.Seconds(1.1f);
        Assert.Empty(SoundsAt(a));
        GameManager.PlayEffect3D("1026", a);
        // After both finish, a new play reuses one of the earlier sources from the pool.
        Assert.Contains(SoundsAt(a).Single(), playing);

        // The mute flag is static, so finally resets it for later tests.
        SampleSound2D.IsSoundEffectMute = true;
        try
        {
            GameManager.PlayEffect3D("1026", b);
            Assert.Empty(SoundsAt(b));
        }
        finally
        {
            SampleSound2D.IsSoundEffectMute = false;
        }
    }

    // The pooled 3D sources, kept across scenes.
    static IEnumerable<AudioSource> SoundsAt(Vector3 position)
    {
        // Reads the private static pool by reflection; ToArray takes a snapshot of it.
        var pool = (List<AudioSource>)typeof(GameManager).GetField("sAudioSourceCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return pool.Where(s => s.isPlaying && s.transform.position == position).ToArray();
    }

    [Fact]
    public void FlashCoinFlightAndDisplayDecorateTheirTargets()
    {
        Scene();
        var model = Node("model", null);
        var mesh = Node("mesh", model.transform).AddComponent<MeshRenderer>();
        var skin = Node("skin", model.transform).AddComponent<SkinnedMeshRenderer>();
        GameManager.PlayFlash(model.transform);
        var flashes = model.GetComponentsInChildren<ParticleSystem>();
        Assert.Equal(2, flashes.Length);
        // One flash per renderer, following child order: the mesh first, then the skin.
        Assert.Same(mesh, flashes[0].shape.meshRenderer);
        Assert.Same(skin, flashes[1].shape.skinnedMeshRenderer);
        Assert.Equal(ParticleSystemShapeType.SkinnedMeshRenderer, flashes[1].shape.shapeType);

        var from = Node("chest", null, new Vector3(0, 1, 2)).transform;
        GameManager.FlyCoinFrom(from);
        // With no TokenBox there is no coin icon, so no coin flies.
        Assert.Null(UnityEngine.Object.FindObjectOfType<ParticleSystemTarget>());
        TokenBox.Create(GameManager.popupLayer);
        GameManager.FlyCoinFrom(from);
        var coin = UnityEngine.Object.FindObjectOfType<ParticleSystemTarget>();
        Assert.Same(TokenBox.instance.cccoinIconTransform, coin.Target);
        TestGame.Seconds(2.1f);
        Assert.False(coin);

        var image = ViewNode.Add<Image>(YHUtils.RootCanvas.transform, "glow");
        image.Display();
        Assert.Same(Resources.Load<Material>("UI/Materials/highlight"), image.material);
        TestGame.Frames(3, 0.25f);
        Assert.Equal(8f, image.transform.localPosition.y, 3);
    }

    [Fact]
    public void CheatPanelSwitchesOffTheNodeNamedInItsField()
    {
        Scene();
        var door = Node("Door", null);
        CheatingNodeDebugger.Create();
        var panel = UnityEngine.Object.FindObjectOfType<CheatingNodeDebugger>();
        Assert.Same(YHUtils.RootCanvas.transform, panel.transform.parent);

        panel.ccInputField_InputField.text = "Door";
        // Clicking hide switches off the scene object whose name was typed into the field.
        panel.cchide_Button.onClick.Invoke();
        Assert.False(door.activeSelf);
    }
}
