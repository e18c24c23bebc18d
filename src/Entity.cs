/*
 * Base for every in-game object. Awake adds the instance to the static entities list and, by its
 * type, to monsters or obstacles. OnDestroy destroys the lifebar and removes the instance from
 * those lists again. Damage goes through BeAttack, which forwards the amount to the lifebar and
 * raises the static onBeAttack event. Subclasses lower hp before calling it. Destroy() here only
 * raises onDestroy; overrides add effects and destroy the GameObject, which later reaches
 * OnDestroy and raises onDestroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>游戏内所有对象的基类</summary>
public abstract class Entity : MonoBehaviour
{
    /// <summary>类型</summary>
    public enum Type
    {
        player,
        follower,//跟随者
        monster,
        obstacle,
        hiddenProps,//隐藏道具
        interactive,//可交互物体
    }

    /// <summary>对象被攻击时发出的通知</summary>
    public static event Action<int, Entity> onBeAttack;

    /// <summary>销毁时发出的通知</summary>
    public event Action<Entity> onDestroyed;

    /// <summary>释放时的通知</summary>
    public event Action onDestroy;

    /// <summary>创建</summary>
    public static T Create<T>(string path, Transform parent) where T : Entity
    {
        // Instantiates the prefab at path under parent and adds a new T. If the object is active,
        // T's Awake runs inside AddComponent, so the entity is already listed before the caller
        // initialises it.
        return YHUtils.Instantiate(path, parent).AddComponent<T>();
    }

    /// <summary>怪物列表</summary>
    public static List<Monster> monsters = new List<Monster>();

    /// <summary>障碍物列表</summary>
    public static List<Obstacle> obstacles = new List<Obstacle>();

    /// <summary>所有对象（包括玩家）列表</summary>
    public static List<Entity> entities = new List<Entity>();

    /// <summary>血量</summary>
    public int hp { get; protected set; }

    /// <summary>类型</summary>
    public abstract Type type { get; }

    /// <summary>中心点</summary>
    public virtual Vector3 center { get { return transform.position; } }

    protected Lifebar lifebar { get; set; }

    protected virtual void Awake()
    {
        entities.Add(this);
        // The casts require that an entity reporting monster or obstacle actually derives from
        // Monster or Obstacle.
        switch (type)
        {
            case Type.monster: monsters.Add((Monster)this); break;
            case Type.obstacle: obstacles.Add((Obstacle)this); break;
        }
    }

    protected virtual void OnDestroy()
    {
        // Unity's bool conversion also treats an already destroyed lifebar as false.
        if (lifebar)
        {
            Destroy(lifebar.gameObject);
        }
        // Raised before the list removal, so handlers can still find this entity in entities.
        onDestroyed?.Invoke(this);
        entities.Remove(this);
        switch (type)
        {
            case Type.monster: monsters.Remove((Monster)this); break;
            case Type.obstacle: obstacles.Remove((Obstacle)this); break;
        }
    }

    public virtual void BeAttack(int ATK)
    {
        // hp is not changed here; subclasses subtract ATK first and then call this to update the
        // bar and notify listeners.
        lifebar?.BeAttack(ATK);
        onBeAttack?.Invoke(ATK, this);
    }

    public virtual void PlayBulletHitEffect(RaycastHit raycastHit)
    {
        GameManager.PlayITOEffect("hurt_flash_big", null, 1f).position = raycastHit.point;
    }

    public virtual void Destroy()
    {
        // Destroys nothing itself; overrides call this first and then remove the GameObject.
        onDestroy?.Invoke();
    }

    public virtual void ShowLifebar()
    {
        lifebar?.Show();
    }

    public virtual void HideLifebar()
    {
        lifebar?.Hide();
    }

    public virtual void ShowEmoji(string spriteName)
    {
        lifebar?.ShowEmoji(spriteName);
    }
}
