/*
 * On entry, sets the camera rig's coordinate mode and adjusts its follow offset and both base yaw
 * values. Each value is either added to the current one or replaces it, and ResetSmoothness is
 * then called with duration. The dependency completes on the first update. If no TargetFollowing
 * is found among the main camera's parents, nothing changes.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 调整相机视角 */
    public class FollowCameraAdjust : Dependency
    {
        /** 坐标系(常规/第三人称)  */
        [Header("坐标系")]
        public TargetFollowing.Coordinate coordinate;

        /** 偏移 */
        [Header("偏移")]
        public bool isRelativeFollowing = true;

        /** 偏移 */
        public Vector3 following = Vector3.zero;

        /** 摇摆 */
        [Header("摇摆")]
        public bool isRelativeBaseYawX = true;

        /** 摇摆 */
        public float baseYawX = 0f;

        /** 摇摆 */
        [Space]
        public bool isRelativeBaseYawY = true;

        /** 摇摆 */
        public float baseYawY = 0f;

        /** 重置平滑度持续时长 */
        [Header("重置平滑度持续时长")]
        [Range(1f, 8f)]
        public float duration = 2f;

        protected override void OnEnter()
        {
            TargetFollowing tCameraObject = Camera.main.GetComponentInParent<TargetFollowing>();
            if (tCameraObject)
            {
                tCameraObject.coordinate = coordinate;

                if (isRelativeFollowing)
                {
                    // Relative mode accumulates. Example: a current offset of (0, 5, -3) with
                    // following (0, 2, 0) becomes (0, 7, -3), and entering again adds another (0,
                    // 2, 0).
                    tCameraObject.following += following;
                }
                else
                {
                    tCameraObject.following = following;
                }

                if (isRelativeBaseYawX)
                {
                    tCameraObject.baseYawX += baseYawX;
                }
                else
                {
                    tCameraObject.baseYawX = baseYawX;
                }

                if (isRelativeBaseYawY)
                {
                    tCameraObject.baseYawY += baseYawY;
                }
                else
                {
                    tCameraObject.baseYawY = baseYawY;
                }

                tCameraObject.ResetSmoothness(duration);
            }
        }

        protected override bool OnUpdate(float deltaTime)
        {
            return true;
        }
    }
}
