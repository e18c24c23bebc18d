/*
 * Creates obstacles from a template in OnSetup, before entry, and completes once every one of them
 * has been destroyed. OnClear unsubscribes from each remaining obstacle and, when autoDestroy is
 * set, destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 障碍物刷新器（依赖） */
    public class ObstacleSpawn : Dependency
    {
        /** 障碍物ID */
        [Tooltip("障碍物ID")]
        public string obstacleId = "1001";

        /** 依赖被销毁时，障碍物将自动被销毁 */
        [Tooltip("依赖被销毁时，障碍物将自动被销毁")]
        public bool autoDestroy = true;

        /** 创建的障碍物 */
        List<Obstacle> mObstacles;

        protected override void OnSetup()
        {
            mObstacles = Obstacle.Create(ObstacleTemplate.Tem(obstacleId), transform);

            foreach (Obstacle obstacle in mObstacles)
            {
                obstacle.onDestroyed += OnObstacleRemove;
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            // If Obstacle.Create returns an empty list, the dependency completes on the first
            // update.
            return mObstacles.Count == 0;
        }

        protected override void OnClear()
        {
            foreach(Obstacle obstacle in mObstacles)
            {
                // Unsubscribing first keeps Destroy from removing items from mObstacles while it
                // is being enumerated.
                obstacle.onDestroyed -= OnObstacleRemove;

                if(autoDestroy)
                {
                    obstacle.Destroy();
                }
            }

            mObstacles.Clear();
        }

        /** *回调* - 刷出的障碍物被销毁 */
        void OnObstacleRemove(Entity obstacle)
        {
            mObstacles.Remove((Obstacle)obstacle);
        }
    }
}
