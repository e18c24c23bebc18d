/*
 * Runs scene tests on monsters and the player through the ScenePrefabs helpers. Each test builds a
 * scene with Scene(), places the player and monsters by template key, then advances time with
 * TestGame.Seconds or TestGame.Frames and asserts on hp, animator states, positions and splats.
 * Fire sends an attack's animation event, and playing "idle" ends the current clip, so where these
 * calls fall between time steps decides what each assertion sees. The player starts at 100 hp
 * unless a second argument is given.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static ScenePrefabs;

/// <summary>
/// Monsters and the player, with the rules they rest on. Scenes run at level "2"
/// (hp factors 1.5); animation clips ending and animation events are sent as the engine would.
/// </summary>
public class MonsterSceneTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each fact and disposes it afterwards, so Done runs once
    /// after every test, including one whose assertion throws.
    /// </summary>
    public void Dispose()
    {
        Done();
    }

    /// <summary>
    /// Reads the current state of animator layer 0 only, so a test sees a new state only once the
    /// animator has moved into it.
    /// </summary>
    static bool InState(Character character, string state)
    {
        return character.animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void MopperWalksToPlayerAttacksOnItsIntervalAndPaints()
    {
        Scene();
        var player = Player(Vector3.zero);
        var mopper = Monster("1002", new Vector3(0, 0, 6));
        // hp 40 by the level's monsterHPfactor 1.5.
        Assert.Equal(60, mopper.hp);

        // After 1.8 s the mopper has covered most of its 6 units and halted about 1.4 from the
        // player, the check allowing 1.3 to 1.5. It has painted splats on the way but has not yet
        // attacked.
        TestGame.Seconds(1.8f);
        float distance = Vector3.Distance(mopper.transform.position, player.transform.position);
        Assert.InRange(distance, 1.3f, 1.5f);
        Assert.NotEmpty(SplatManager.instance.splats);
        Assert.False(InState(mopper, "attack"));

        // By 2.1 s in all the first attack has started, and Fire lands one hit of 8, taking the
        // player from 100 to 92.
        TestGame.Seconds(0.3f);
        Assert.True(InState(mopper, "attack"));
        Fire(mopper);
        Assert.Equal(92, player.hp);

        // The clip ends; the next attack waits a full interval from then.
        mopper.animator.Play("idle");
        // At 1.8 s after the clip ended it still waits, and by 2.2 s it attacks again, so its
        // interval falls between those two times.
        TestGame.Seconds(1.8f);
        Assert.False(InState(mopper, "attack"));
        TestGame.Seconds(0.4f);
        Assert.True(InState(mopper, "attack"));
    }

    [Fact]
    public void MonsterIgnoresNonPositiveDamageHurtsAndDiesOnce()
    {
        Scene();
        var mopper = Monster("1002", new Vector3(0, 0, 20));
        // Counts onDestroyed calls so the test can show the death is raised once, even though
        // another attack arrives at zero hp.
        int destroyed = 0;
        mopper.onDestroyed += entity => destroyed++;
        TestGame.Frames(2);

        // Zero and negative damage leave hp at 60. The 10 that follows takes it to 50 and moves
        // the animator into hit.
        mopper.BeAttack(0);
        mopper.BeAttack(-5);
        Assert.Equal(60, mopper.hp);
        mopper.BeAttack(10);
        Assert.Equal(50, mopper.hp);
        Assert.True(InState(mopper, "hit"));

        // 50 brings hp to exactly 0, and the extra 10 keeps it at 0 rather than negative. One
        // frame later the Unity object compares false, the event has run once and the monster is
        // out of Entity.monsters.
        mopper.BeAttack(50);
        mopper.BeAttack(10);
        Assert.Equal(0, mopper.hp);
        TestGame.Frames(1);
        Assert.False(mopper);
        Assert.Equal(1, destroyed);
        Assert.DoesNotContain(mopper, Entity.monsters);
    }

    [Fact]
    public void UmbrellaTakesHitsInItsStrongStateWithoutFlinching()
    {
        Scene();
        var umbrella = Monster("1005", new Vector3(0, 0, 20));
        // The umbrella's body material has _RimActive at 1 as soon as it spawns.
        Assert.Equal(1f, YHUtils.FindComponent<SkinnedMeshRenderer>(umbrella.gameObject, "body").material.GetFloat("_RimActive"));
        TestGame.Frames(2);
        // Playing defend directly puts it in the state where isStrongState reads true.
        umbrella.animator.Play("defend");
        Assert.True(umbrella.isStrongState);

        // Hp was 75 here, since the 10 leaves 65, yet the animator stays in defend instead of
        // moving to hit.
        umbrella.BeAttack(10);
        TestGame.Frames(1);
        Assert.Equal(65, umbrella.hp);
        Assert.True(InState(umbrella, "defend"));
    }

    [Fact]
    public void UmbrellaShotHitsPlayerAndPaintsThreeSplatsAhead()
    {
        Scene();
        var player = Player(Vector3.zero);
        var umbrella = Monster("1005", new Vector3(0, 0, 5));
        // Facing -z turns it toward the player at the origin, so its shot's splats fall between
        // them.
        umbrella.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));

        Fire(umbrella);
        Assert.Equal(90, player.hp);
        // Each splat's distance ahead of the umbrella is 5 minus its z. The loop requires them in
        // order: the first 1 to 2 units ahead, then 2 to 3, then 3 to 4.
        var z = SplatManager.instance.splats.Select(p => 5 - p.z).ToArray();
        Assert.Equal(3, z.Length);
        for (int i = 0; i < 3; i++) Assert.InRange(z[i], i + 1f, i + 2f);
    }

    [Fact]
    public void SlimePaintsItsTrailAndWhereItStrikesInADarkerTone()
    {
        Scene();
        var player = Player(Vector3.zero);
        var slime = Monster("1003", new Vector3(0, 0, 4));
        // The rgb parts of bodyColor are compared through Near, and alpha is compared exactly.
        var tone = slime.bodyColor;
        Near(new Vector3(0.15f, 0.45f, 0.75f), new Vector3(tone.r, tone.g, tone.b));
        Assert.Equal(1f, tone.a);

        // In one second the slime moves from z 4 toward the player and leaves 15 to 30 trail
        // splats, all with z between 1.4 and 4.
        TestGame.Seconds(1f);
        var splats = SplatManager.instance.splats;
        int trail = splats.Count;
        Assert.InRange(trail, 15, 30);
        Assert.All(splats, p => Assert.InRange(p.z, 1.4f, 4f));
        // The strike takes 8 off the player and adds exactly one splat, the last one, one unit in
        // front of the slime toward -z.
        Fire(slime);
        Assert.Equal(92, player.hp);
        Assert.Equal(trail + 1, splats.Count);
        Near(slime.transform.position + new Vector3(0, 0, -1), splats.Last());
    }

    [Fact]
    public void SlimeSplitsIntoItsChildrenOnARingAroundIt()
    {
        Scene();
        // The slime is put in a MonsterSpawn with Insert, and the children are found afterwards by
        // their parentSpawn pointing back at that spawn.
        var spawn = new GameObject("spawn").AddComponent<BehaviorWorkflow.MonsterSpawn>();
        var slime = Monster("1003", new Vector3(2, 0, 3), true, spawn.transform);
        spawn.Insert(slime);

        // 60 is all of the slime's hp, so one frame later it is gone. Two 1006 children exist,
        // each at 15 hp, parented to the spawn and at half scale.
        slime.BeAttack(60);
        TestGame.Frames(1);
        Assert.False(slime);
        var children = Entity.monsters.Where(m => m.parentSpawn == spawn).ToArray();
        Assert.Equal(2, children.Length);
        Assert.All(children, child =>
        {
            Assert.Equal("1006", child.template.key);
            Assert.Equal(15, child.hp);
            Assert.Same(spawn.transform, child.transform.parent);
            Assert.Equal(0.5f, child.transform.localScale.x, 3);
        });
        // The children sit 0.5 to either side of the slime's x of 2, the first at 2.5 and the
        // second at 1.5, at its z of 3.
        Assert.Equal(2.5f, children[0].transform.position.x, 3);
        Assert.Equal(1.5f, children[1].transform.position.x, 3);
        Assert.All(children, child => Assert.Equal(3f, child.transform.position.z, 3));
    }

    [Fact]
    public void BomberBlowsItselfUpHurtingPlayerAndMonstersAround()
    {
        Scene();
        var player = Player(Vector3.zero);
        var bomber = Monster("1001", new Vector3(0, 0, 1.2f), false);
        var neighbour = Monster("1002", new Vector3(0, 0, 2.4f), false);
        var bomberObject = bomber.gameObject;
        var body = YHUtils.FindGameObjectByNameInAllChildren(bomberObject, "body");
        var sphere = YHUtils.FindGameObjectByNameInAllChildren(bomber.gameObject, "Sphere02");
        // onSelfDestroy is static, so the handler is removed in finally to keep it from counting
        // in later tests, even when an assertion throws.
        int blasts = 0;
        Action onBlast = () => blasts++;
        MonsterBomber.onSelfDestroy += onBlast;
        try
        {
            // By 2.1 s the bomber has dropped to 0 hp by itself, hidden its body and shown
            // Sphere02, but the player has not been hurt yet.
            TestGame.Seconds(2.1f);
            Assert.Equal(0, bomber.hp);
            Assert.False(body.activeSelf);
            Assert.True(sphere.activeSelf);
            Assert.Equal(100, player.hp);

            // 0.7 s later the blast has taken 10 off the player, killed the neighbour 1.2 beyond
            // the bomber, and raised onSelfDestroy once. The bomber compares false while its
            // GameObject still exists, and that object is gone within another 2.1 s.
            TestGame.Seconds(0.7f);
            Assert.Equal(90, player.hp);
            Assert.False(neighbour);
            Assert.False(bomber);
            Assert.Equal(1, blasts);
            Assert.True(bomberObject);
            TestGame.Seconds(2.1f);
            Assert.False(bomberObject);
        }
        finally
        {
            MonsterBomber.onSelfDestroy -= onBlast;
        }
    }

    [Fact]
    public void SniperAimsItsSightLineThenShootsThePlayer()
    {
        Scene();
        var player = Player(Vector3.zero);
        var sniper = Monster("1004", new Vector3(0, 0, 8));
        var line = sniper.GetComponentInChildren<LineRenderer>();

        // After one second point 1 of the sight line is on the player at height 0.5, and point 0
        // is away from the origin.
        TestGame.Seconds(1f);
        Near(new Vector3(0, 0.5f, 0), line.GetPosition(1));
        Assert.NotEqual(Vector3.zero, line.GetPosition(0));

        // By 3.2 s the sniper is in attack, the player is at 88 after a hit of 12, and point 1 is
        // back at zero.
        TestGame.Seconds(2.2f);
        Assert.True(InState(sniper, "attack"));
        Assert.Equal(88, player.hp);
        Assert.Equal(Vector3.zero, line.GetPosition(1));
    }

    [Fact]
    public void PlayerAiPursuesToReachFromTheBodySurfaceHitsAndReturns()
    {
        Scene();
        var player = Player(Vector3.zero);
        var mopper = Monster("1002", new Vector3(0, 0, 3), false);
        player.StartAI();

        TestGame.Seconds(1f);
        // Reach is attackRange 0.65 plus the target's body radius 0.5.
        Assert.InRange(Vector3.Distance(player.transform.position, mopper.transform.position), 1f, 1.15f);
        Assert.True(InState(player, "attack"));
        // One Fire takes 10 off the mopper, from 60 to 50.
        Fire(player);
        Assert.Equal(50, mopper.hp);

        // Killing the mopper with its last 50 and ending the attack clip leaves the player no
        // target. Within 1.5 s it walks back to within 0.05 of the origin.
        mopper.BeAttack(50);
        player.animator.Play("idle");
        TestGame.Seconds(1.5f);
        Assert.True(player.transform.position.magnitude < 0.05f);
        Assert.False(InState(player, "attack"));
    }

    [Fact]
    public void PlayerIsProtectedForASecondAfterAHitAndDiesAtZero()
    {
        Scene();
        var player = Player(Vector3.zero, 10);
        var body = player.GetComponentInChildren<SkinnedMeshRenderer>();
        int died = 0;
        player.onDestroy += () => died++;

        // Zero and negative hits change nothing. The 3 hit takes hp to 7, and within four frames
        // the body renderer is off.
        player.BeAttack(0);
        player.BeAttack(-2);
        Assert.Equal(10, player.hp);
        player.BeAttack(3);
        TestGame.Frames(4);
        Assert.False(body.enabled);
        // A second 3 arriving 0.4 s after the first is ignored, so hp stays at 7.
        TestGame.Seconds(0.4f);
        player.BeAttack(3);
        Assert.Equal(7, player.hp);

        // By 0.9 s the body shows again and a hit lands, leaving 4. The 5 that comes 1.1 s later
        // is more than the 4 left, so the object goes, Player.active is cleared and onDestroy runs
        // once.
        TestGame.Seconds(0.5f);
        Assert.True(body.enabled);
        player.BeAttack(3);
        Assert.Equal(4, player.hp);
        TestGame.Seconds(1.1f);
        player.BeAttack(5);
        TestGame.Frames(1);
        Assert.False(player);
        // global:: reaches the Player type, because the statically imported Player helper takes
        // the plain name.
        Assert.False(global::Player.active);
        Assert.Equal(1, died);
    }

    [Fact]
    public void RecoverIsCappedAtTheStartingHp()
    {
        Scene();
        var player = Player(Vector3.zero, 10);
        // 4 off 10 leaves 6, Recover(2) gives 8, and Recover(100) stops at the starting 10.
        player.BeAttack(4);
        player.Recover(2);
        Assert.Equal(8, player.hp);
        player.Recover(100);
        Assert.Equal(10, player.hp);
    }

    [Fact]
    public void WinJumpsHidesTheLifebarAndTurnsToTheGivenSide()
    {
        Scene();
        var player = Player(Vector3.zero);
        // Play brings up a PlayerLifebar. Win removes it at once and plays jump, and by 1.1 s the
        // player faces the given side within 0.01.
        player.Play();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PlayerLifebar>());

        player.Win(Vector3.right);
        Assert.True(InState(player, "jump"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<PlayerLifebar>());
        TestGame.Seconds(1.1f);
        Assert.True(Vector3.Distance(Vector3.right, player.transform.forward) < 0.01f);
    }

    [Fact]
    public void SeatedPlayerShootsFromTheTurretAndIsReachedFromItsWiderBody()
    {
        Scene();
        var battery = Battery<InteractiveBatteryGun>(Vector3.zero);
        battery.Init(false);
        Assert.True(battery.playerCanSit);
        var player = Player(new Vector3(0, 0, -2));

        // Entering parents the player to the mount point, turns off its NavMeshAgent and widens
        // bodyRadius from 0 to 1.
        player.EnterBattery(battery);
        Assert.Same(battery.playerMountPoint, player.transform.parent);
        Assert.False(player.agent.enabled);
        Assert.Equal(1f, player.bodyRadius);
        // 2.45 from the seat: out of the mopper's 1.5 reach but within it from the body surface.
        var mopper = Monster("1002", new Vector3(0, 0, -2.9f));

        // The x of 30 becomes the horizontal part's local y rotation by 2.2 s. Meanwhile the
        // mopper attacks from where it spawned, without moving.
        player.BatteryShoot(new Vector2(30, 0));
        Assert.True(battery.isShooting);
        Assert.True(player.animator.GetBool("BatteryShooting"));
        TestGame.Seconds(2.2f);
        Assert.Equal(30f, battery.horizontal.localEulerAngles.y, 1);
        Assert.True(InState(mopper, "attack"));
        Assert.Equal(-2.9f, mopper.transform.position.z, 3);

        // Stopping and leaving undo each step: the parent is cleared, the agent is on again and
        // bodyRadius is back to 0.
        player.StopBatteryShoot();
        Assert.False(battery.isShooting);
        player.LeaveBattery();
        Assert.Null(player.transform.parent);
        Assert.True(player.agent.enabled);
        Assert.Equal(0f, player.bodyRadius);
    }

    [Fact]
    public void MechaReplacesThePlayerTakesNoDamageAndHammersAround()
    {
        Scene();
        var player = Player(Vector3.zero);
        var near = Monster("1002", new Vector3(0, 0, 2.5f), false);
        var far = Monster("1002", new Vector3(0, 0, 6), false);
        // The mecha target is built by hand, with an agent, an animator, a player mount 1 above
        // its root and an effectPoint 1.5 ahead.
        var target = Node("mecha", null);
        target.AddComponent<UnityEngine.AI.NavMeshAgent>();
        target.AddComponent<Animator>();
        Node("player", target.transform, new Vector3(0, 1, 0));
        Node("effectPoint", target.transform, new Vector3(0, 0, 1.5f));

        // Replace makes the mecha Player.active with 5 hp and parents the old player under the
        // mount. The old player is destroyed by the next frame.
        var mecha = PlayerMecha.Replace(player, target);
        Assert.Same(mecha, global::Player.active);
        Assert.Equal(5, mecha.hp);
        Assert.Equal("player", player.transform.parent.name);
        TestGame.Frames(1);
        Assert.False(player);

        // A 3 hit leaves the mecha at 5. Its hammer takes 10 off the mopper 2.5 away and leaves
        // the one at 6 at its full 60.
        mecha.BeAttack(3);
        Assert.Equal(5, mecha.hp);
        Fire(mecha);
        Assert.Equal(50, near.hp);
        Assert.Equal(60, far.hp);
    }
}
