using System;
using System.IO;
using BehaviorWorkflow;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Test input for the level-scene tests: the prefab layouts the scene scripts look up (engine
/// content), put at their Resources paths, and a booted empty scene with a camera and a floor.
/// Layers: 0 ground and props, 8 monsters, 9 the player and the follower.
/// </summary>
public static class ScenePrefabs
{
    public const int MonsterLayer = 8, PlayerLayer = 9;

    static TextWriter sOut;
    static StringWriter sLog;

    /// <summary>Boots an empty scene at the given level index (1 = level "2", hp factors 1.5). The engine
    /// logs an exception thrown in a message and goes on, so the log is kept for <see cref="Done"/>.</summary>
    public static void Scene(int levelIndex = 1)
    {
        Done();
        sOut = Console.Out;
        sLog = new StringWriter();
        Console.SetOut(sLog);
        TestGame.Boot();
        TestGame.Frames(6);
        PlayerPrefs.SetInt("levelIndex", levelIndex);
        LevelManager.sInstance = null;
        Assert.Equal(levelIndex, LevelManager.instance.levelIndex);
        SplatManager.instance.splats.Clear();
        Put();
        Node("Main Camera", null, new Vector3(0, 0.5f, -10)).AddComponent<Camera>();
        // The canvas's camera is orthographic: a canvas unit is a screen pixel.
        var uiCamera = Node("UI Camera", null, new Vector3(0, 0.5f, -10)).AddComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 9.6f;
        var canvas = Node("Canvas", null, new Vector3(0, 0.5f, -5)).AddComponent<Canvas>();
        canvas.transform.localScale = Vector3.one * 0.01f;
        canvas.worldCamera = uiCamera;
        Box("floor", null, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        new GameObject("GameScene").AddComponent<GameScene>().enabled = false;
    }

    /// <summary>Fails if the scene logged an error.</summary>
    public static void Done()
    {
        if (sLog == null) return;
        Console.SetOut(sOut);
        string log = sLog.ToString();
        sLog = null;
        Assert.DoesNotContain("Error:", log);
    }

    /// <summary>A KeyPoint with the child nodes build adds; they wake together, as a loaded scene.</summary>
    public static KeyPoint Workflow(Action<Transform> build, string name = "KeyPoint")
    {
        var root = Node(name, null);
        root.SetActive(false);
        var keyPoint = root.AddComponent<KeyPoint>();
        build(root.transform);
        root.SetActive(true);
        return keyPoint;
    }

    public static T Add<T>(Transform parent, Action<T> set = null, Vector3 position = default(Vector3)) where T : Component
    {
        var node = Node(typeof(T).Name, parent, position).AddComponent<T>();
        set?.Invoke(node);
        return node;
    }

    public static Wait AddWait(Transform parent, float seconds, Dependency preDependency = null)
    {
        return Add<Wait>(parent, w => { w.waitingSeconds = seconds; w.preDependency = preDependency; });
    }

    /// <summary>Turns on the scene's level controller (the scene helper leaves it off), the weapon in hand.</summary>
    public static GameScene StartLevel(string weaponKey = "1001")
    {
        GameManager.playingPrimaryWeapon = ShopManagerPrimaryWeapon.Instance.keyValues[weaponKey];
        var scene = GameObject.Find("GameScene").GetComponent<GameScene>();
        scene.enabled = true;
        TestGame.Frames(1);
        return scene;
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
    }

    public static GameObject Node(string name, Transform parent, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    public static BoxCollider Box(string name, Transform parent, Vector3 localPosition, Vector3 size, int layer = 0)
    {
        var box = Node(name, parent, localPosition).AddComponent<BoxCollider>();
        box.size = size;
        box.gameObject.layer = layer;
        return box;
    }

    /// <summary>A prefab root put at the path; what is added to it afterwards does not wake.</summary>
    public static GameObject Prefab(string path, bool rect = false)
    {
        var go = rect ? new GameObject(Path.GetFileName(path), typeof(RectTransform)) : new GameObject(Path.GetFileName(path));
        Resources.Put(path, go);
        return go;
    }

    static void Effect(string path, bool childSystem = false)
    {
        var root = Prefab(path);
        root.AddComponent<ParticleSystem>();
        if (childSystem) Node("sub", root.transform).AddComponent<ParticleSystem>();
    }

    static void Body(Transform parent, Color color)
    {
        var body = Node("body", parent, new Vector3(0, 0.5f, 0)).AddComponent<SkinnedMeshRenderer>();
        body.sharedMaterial = new Material { color = color };
    }

    static void Put()
    {
        foreach (var name in new[] { "splash_ball", "splash_brush", "splash_slime_move", "muzzle_water_gun", "bullet_hitfloor", "gunfire_middle", "splash_hit" })
        {
            Effect("Effect/ITO/" + name);
        }
        Effect("Effect/ITO/special_birth", true);
        Effect("Effect/flash/flash");
        Prefab("Entities/Cache/AudioSource3D").AddComponent<AudioSource>();
        Prefab("Entities/Cache/sightline").AddComponent<LineRenderer>();
        Prefab("Entities/Cache/DottedLine").AddComponent<LineRenderer>();
        Prefab("Entities/Cache/SplatAnimatedNode").AddComponent<SplatAnimatedNode>();
        Prefab("Effect/gold/gold").AddComponent<ParticleSystemTarget>();
        foreach (var path in new[] { "Entities/Cache/bullet", "Entities/Bullet/bullet_rifle", "Entities/Bullet/bullet_two_gun", "Entities/Bullet/bullet_scatter" })
        {
            var bullet = Prefab(path);
            bullet.AddComponent<MeshRenderer>();
            bullet.AddComponent<Bullet>();
        }

        // Monsters: agent, animator and body box on the root; the parts each type looks up.
        foreach (var kind in new[] { "bomber", "mopper", "slime", "sniper", "umbrella" })
        {
            var root = Prefab("Entities/Monster/" + kind);
            root.layer = MonsterLayer;
            root.AddComponent<NavMeshAgent>();
            root.AddComponent<Animator>();
            root.AddComponent<LookAtIK>();
            root.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            Body(root.transform, new Color(0.2f, 0.6f, 1f));
            Node("muzzle", Node("gun", root.transform, new Vector3(0, 1.2f, 0.6f)).transform);
            Node("mop", root.transform, new Vector3(0, 0.5f, 0.6f)).transform.localRotation = Quaternion.Euler(90, 0, 0);
            Node("Sphere02", root.transform).AddComponent<MeshRenderer>().gameObject.SetActive(false);
        }

        var player = Prefab("Entities/Character/Player");
        player.layer = PlayerLayer;
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<Animator>();
        player.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        Body(player.transform, Color.white);
        Node("WeaponMountPoint", player.transform, new Vector3(0.3f, 0.5f, 0.3f));

        var rider = Prefab("Entities/Character/monster_battery");
        Node("enamy_1", rider.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { color = new Color(0, 1, 0, 1) };

        // Follower: weapon mount points and aim nodes; a weapon's first child is its muzzle.
        var follower = Prefab("Entities/Character/follower");
        follower.layer = PlayerLayer;
        follower.AddComponent<Animator>();
        follower.AddComponent<NavMeshAgent>();
        follower.AddComponent<AimIK>();
        foreach (var name in new[] { "forward", "nozzle_l", "nozzle_r" }) Node(name, follower.transform, new Vector3(0, 0.5f, 0));
        Node("weapon_r", follower.transform, new Vector3(0.3f, 0.5f, 0));
        Node("weapon_r_L", follower.transform, new Vector3(-0.3f, 0.5f, 0));
        foreach (var path in new[] { "Entities/Weapon/rifle", "Entities/Weapon/water_gun", "Entities/Weapon/two_gun", "Entities/Weapon/scatter" })
        {
            Node("muzzle", Prefab(path).transform, new Vector3(0, 0, 0.5f));
        }
        Prefab("Entities/Cache/WaterColumnGun").AddComponent<WaterColumn>();
        Prefab("Entities/Cache/WaterColumn").AddComponent<WaterColumn>();

        var sight = Prefab("UI/Prefabs/GameSceneSightRange", true);
        sight.AddComponent<Image>();
        ViewNode.Add<Image>(sight.transform, "leftSight");
        ViewNode.Add<Image>(sight.transform, "rightSight");
        ViewNode.Add<Image>(ViewNode.Add<Image>(sight.transform, "cooldown").transform, "cooldownValue");

        var combo = Prefab("UI/Prefabs/ComboHits", true);
        ViewNode.Add<Image>(combo.transform, "bg");
        ViewNode.Add<Text>(combo.transform, "count");

        var cheat = Prefab("UI/Prefabs/CheatingNodeDebugger", true);
        ViewNode.Add<Button>(cheat.transform, "hide");
        ViewNode.Add<Text>(ViewNode.Add<InputField>(cheat.transform, "InputField").transform, "Placeholder");
    }

    /// <summary>A monster of the config row at the point, its spawn clip over (the engine's controller would
    /// go to idle).</summary>
    public static Monster Monster(string key, Vector3 position, bool spawned = true, Transform parent = null)
    {
        var monster = global::Monster.Create(MonsterTemplate.Tem(key), parent ? parent : Node("spawn point", null, position).transform);
        monster.transform.position = position;
        if (spawned) monster.animator.Play("idle");
        return monster;
    }

    public static PlayerDoll Player(Vector3 position, int hp = 100, int atk = 10, float pursueRange = 5)
    {
        var player = PlayerDoll.Create(null, new Color(1, 0, 0, 1), hp, atk, pursueRange);
        player.transform.position = position;
        return player;
    }

    /// <summary>An animation event as the engine sends it: OnFireEvents by name on the entity.</summary>
    public static void Fire(Component target)
    {
        target.GetType().GetMethod("OnFireEvents", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(target, new object[] { "attack" });
    }

    /// <summary>A scene prop of type T on a new object, made inactive first so its fields can be set before
    /// Awake.</summary>
    public static T Prop<T>(string name, Vector3 position, Action<GameObject> build = null, Action<T> set = null) where T : Component
    {
        var go = Node(name, null, position);
        go.SetActive(false);
        build?.Invoke(go);
        var prop = go.AddComponent<T>();
        set?.Invoke(prop);
        go.SetActive(true);
        return prop;
    }

    /// <summary>A turret: yaw, pitch, recoil and barrel nodes down to the muzzle, and the seat.</summary>
    public static T Battery<T>(Vector3 position) where T : InteractiveBattery
    {
        return Prop<T>("battery", position, go =>
        {
            go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            var barrel = Node("barrel", Node("vertical_1", Node("vertical", Node("horizontal", go.transform, new Vector3(0, 1, 0)).transform).transform).transform);
            Node("muzzle", barrel.transform, new Vector3(0, 0, 1));
            Node("player", go.transform, new Vector3(0, 0.5f, -0.5f));
        });
    }
}
