/*
 * Spawns monsters at this position from a pool of template ids, and completes once spawning is
 * finished and every spawned monster is gone. Each update, while under the total and with a
 * non-empty pool, a timer runs down only if fewer than upperLimit monsters are alive and this
 * position lies on the NavMesh. When the timer drops below zero, one monster is created and
 * registered through Insert, and the timer resets to interval. Destroyed monsters remove
 * themselves from mMonsters through the onDestroyed callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 怪物刷新器（依赖） */
    public class MonsterSpawn : Dependency
    {
        /** 刷怪方法 */
        public enum SpawnType
        {
            sequence,       //以数组index顺序刷怪
            random          //随机从数组获取index刷怪
        }

        /** 刷怪依赖 */
        [Header("刷怪依赖")]
        [Tooltip("首次刷怪延时(秒)")]
        [Range(0f, 20f)]
        public float delay;

        /** 刷怪间隔(秒) */
        [Tooltip("刷怪间隔(秒)")]
        [Range(0f, 8f)]
        public float interval = 1f;

        /** 刷怪方式 */
        [Tooltip("刷怪方式")]
        public SpawnType spawnType;

        /** 当前刷怪点同时存在的怪物数量上限 */
        [Tooltip("当前刷怪点同时存在的怪物数量上限")]
        [Range(1f, 16f)]
        public int upperLimit = 8;

        /** 刷怪总数(-1怪物数量无限制 ) */
        [Tooltip("刷怪总数( -1 即刷怪数量无限制)")]
        [Range(-1f, 16f)]
        public int amount = 8;

        /** 怪物池 */
        [Tooltip("怪物池")]
        public string[] pool;

        /** 下次刷怪剩余时长 */
        float mNextSpawnRemaining;

        /** 刷怪的总数 */
        int mSpawnTimes;

        /** 记录当前刷怪池索引 */
        int mPoolIndex;

        /** 创建的怪物 */
        List<Monster> mMonsters = new List<Monster>();

        protected override void OnEnter()
        {
            mNextSpawnRemaining = delay;

            mPoolIndex = 0;
        }

        protected override bool OnUpdate(float deltaTime)
        {
            // With amount -1 this branch never ends, so with a non-empty pool the dependency keeps
            // returning false.
            if(mSpawnTimes < amount || amount == -1)
            {
                // A null or empty pool falls through to the completion check, which passes at once
                // if nothing was spawned.
                if (pool != null
                    && pool.Length > 0)
                {
                    //刷怪计时器流逝
                    if (mMonsters.Count < upperLimit)
                    {
                        //检测是否超出范围
                        NavMeshHit navHit;
                        // Sampling within 0.1 units pauses the timer while this transform is off
                        // the NavMesh.
                        if(NavMesh.SamplePosition(transform.position, out navHit, 0.1f, NavMesh.AllAreas))
                        {
                            // Example: delay 0 and interval 1 give a spawn on the first eligible
                            // update, then one per second while under upperLimit.
                            mNextSpawnRemaining -= deltaTime;

                            //刷怪计时器时间足够→刷怪
                            if (mNextSpawnRemaining < 0f)
                            {
                                Monster tCreatedMonster = null;

                                if (spawnType == SpawnType.random)
                                {
                                    //随机方式刷怪
                                    tCreatedMonster = Monster.Create(MonsterTemplate.Tem(pool[Random.Range(0, pool.Length)]), transform);
                                }
                                else
                                {
                                    //顺序方式刷怪
                                    tCreatedMonster = Monster.Create(MonsterTemplate.Tem(pool[mPoolIndex++ % pool.Length]), transform);
                                }

                                //插入刷怪对象
                                Insert(tCreatedMonster);

                                //重置计时器
                                mNextSpawnRemaining = interval;
                                ++mSpawnTimes;
                            }
                        }
                    }

                    //持续刷怪怪物池中的顺序刷
                    return false;
                }
            }

            //依赖将持续到具备-当前存在的刷怪物体-为止
            return mMonsters.Count == 0;
        }

        /// <summary>
        /// Unsubscribes before destroying, so the removal callback cannot change the list during
        /// the foreach.
        /// </summary>
        protected override void OnClear()
        {
            foreach (Monster monster in mMonsters)
            {
                monster.onDestroyed -= OnMonsterRemove;
                monster.Destroy();
            }

            mMonsters.Clear();
        }

        /** *回调* - 刷出的怪物被销毁 */
        void OnMonsterRemove(Entity monster)
        {
            mMonsters.Remove((Monster)monster);
        }

        /** *插入* - 插入刷出的怪物到被管理链表 */
        public void Insert(Monster monster)
        {
            // Public, so monsters created elsewhere can be added. Each counts toward upperLimit
            // and completion but not toward amount.
            monster.parentSpawn = this;
            monster.onDestroyed += OnMonsterRemove;
            mMonsters.Add(monster);
        }
    }
}
