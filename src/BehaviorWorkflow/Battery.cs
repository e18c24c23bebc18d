/*
 * Drives the player through a turret sequence. Once the turret reports that the player can sit,
 * the player's AI stops and it walks over, an upgrade panel is shown, and then the player enters
 * the turret while the camera follows the turret's vertical transform. mCurrentState advances one
 * step per OnUpdate, and the dependency completes only after entry, once onEnterBattery reports
 * all its children completed. OnEnter must run before OnUpdate because it caches the camera rig
 * and its smoothness. OnExit restores that smoothness, takes the player out of the turret, hides
 * the turret and schedules a delayed landing effect.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 炮台 */
    public class Battery : Dependency
    {
        /** 炮台状态 */
        public enum State
        {
            wait,               //等待
            moving,             //移动过去的过程
            upgrade,            //执行升级询问
            /// <summary>
            /// No OnUpdate case handles upgradeWaiting, so the state holds here until the
            /// BatteryUpgradePanel callback sets it to enter.
            /// </summary>
            upgradeWaiting,     //等待
            enter,              //进入炮台
            enterOver,          //进入炮台结束
        }

        /** 有敌人在炮台里 */
        [Header("有敌人在炮台里?")]
        public bool hasEnemy = true;

        /** 指定炮台 */
        [Header("指定炮台")]
        public InteractiveBattery target;

        /** 移动到机炮主动触发的依赖 */
        [Header("移动到机炮主动触发的依赖(*非必需*)")]
        public Dependency onMoveToBattery;

        /** 进入机炮后主动触发的依赖 */
        [Header("进入机炮后主动触发的依赖(*必需*)")]
        public Dependency onEnterBattery;

        /** 升级后的炮台资源路径 */
        [Header("升级后的炮台资源路径")]
        public string upgradedBatteryResPath = "Entities/MapElement/Interactive/battery002";

        /** 上一次相机的缓动值 */
        float mLastCameraSmoothness;

        /** 当前状态 */
        State mCurrentState;

        /// <summary>
        /// Found among the main camera's parents in OnEnter; every later step uses it without a
        /// null check.
        /// </summary>
        TargetFollowing mTargetFollowing;

        protected override void OnSetup()
        {
            //初始化炮台
            target.Init(hasEnemy);
        }

        protected override void OnEnter()
        {
            mTargetFollowing = Camera.main.GetComponentInParent<TargetFollowing>();
            // Saved so that OnExit can undo the SetSmoothness(32f) applied when the player enters
            // the turret.
            mLastCameraSmoothness = mTargetFollowing.smoothness;
        }

        protected override bool OnUpdate(float deltaTime)
        {
            switch (mCurrentState)
            {
                case State.wait:
                    if (target.playerCanSit)
                    {
                        Move2TargetBattery();
                    }
                    break;

                case State.moving:
                    // 1.25 is tighter than the 1.5 threshold in Move2TargetBattery that decides
                    // whether to walk, so a walking player must get closer than one who starts
                    // already near.
                    if (Vector3.Distance(Player.active.transform.position, target.transform.position) < 1.25f)
                    {
                        mCurrentState = State.upgrade;
                    }
                    break;

                case State.upgrade:
                    Player.active.StopMove();
                    // The state is set before the panel is created, so the next update does not
                    // open a second panel while waiting for the answer.
                    mCurrentState = State.upgradeWaiting;

                    BatteryUpgradePanel.Create((bool upgraded) =>
                    {
                        if (upgraded)
                        {
                            //安装升级后的模型
                            InteractiveBattery upBattery = YHUtils.Instantiate(upgradedBatteryResPath, target.transform).GetComponent<InteractiveBattery>();
                            // Reparented under this dependency rather than left under the old
                            // turret, which is hidden just below.
                            upBattery.transform.parent = transform;
                            upBattery.Init(false);

                            //销毁升级前的模型
                            target.gameObject.SetActive(false);
                            // From here on, EnterBattery, the camera target and OnExit all act on
                            // the upgraded turret.
                            target = upBattery;
                        }

                        // Set whether or not the player chose to upgrade.
                        mCurrentState = State.enter;
                    });
                    break;

                case State.enter:
                    Player.active.StopMove();

                    //特效
                    GameManager.PlayITOEffect("battery_in", null, 2f).position = Player.active.transform.position;

                    //进入状态
                    Player.active.EnterBattery(target);
                    SampleSound2D.PlayEffect("1039");

                    //特效
                    GameManager.PlayITOEffect("battery_out", null, 2f).position = Player.active.transform.position;

                    //修改相机设置
                    mTargetFollowing.SetSmoothness(32f);
                    mTargetFollowing.target = target.vertical;

                    //主动开启后续依赖
                    State2Enter(onEnterBattery);

                    // enterOver is reached in the same update, but completion still waits on
                    // onEnterBattery, which is read without a null check.
                    mCurrentState = State.enterOver;
                    break;
            }

            return mCurrentState == State.enterOver && onEnterBattery.IsAllChildrenCompleted();
        }

        /// <summary>
        /// Rewinds half-done steps. An interrupted walk restarts from wait so the destination is
        /// issued again, and enterOver goes back to enter so the player re-enters the turret and
        /// onEnterBattery is started again.
        /// </summary>
        protected override void OnResume()
        {
            if (mCurrentState == State.moving)
            {
                mCurrentState = State.wait;
            }
            else if (mCurrentState == State.enterOver)
            {
                mCurrentState = State.enter;
            }
        }

        protected override void OnExit()
        {
            // Keeps the base Dependency behaviour, which calls ProcessEnter, before the player is
            // taken out of the turret.
            base.OnExit();

            //角色退出炮台
            Player.active.LeaveBattery();
            Player.active.StartAI();

            //恢复相机设置
            mTargetFollowing.SetSmoothness(mLastCameraSmoothness);
            // Camera returns to the player, since the turret is put away below.
            mTargetFollowing.target = Player.active.transform;

            //收起炮台
            GameManager.PlayITOEffect("battery_out", null, 2f).position = Player.active.transform.position;
            target.gameObject.SetActive(false);

            //角色落地
            Invoke("OnDelayHitFloor", 0.2f);
        }

        /** 角色落地 */
        void OnDelayHitFloor()
        {
            //效果
            Player tplayer = Player.active;
            // Landing effect half a unit ahead of the player, plus two paint splats (one at the
            // feet, one a unit forward), all in the player's color.
            Transform ttransform = tplayer.transform;
            GameManager.PlayITOEffect("triggeritem_springlanding", tplayer.color, null, 3f).position = ttransform.position + ttransform.forward * 0.5f;
            //涂志
            SplatManager.instance.Draw2Floor(ttransform.position + ttransform.forward, tplayer.color, 0.15f);
            SplatManager.instance.Draw2Floor(ttransform.position, tplayer.color, 0.15f);
            //音效
            GameManager.PlayEffect3D("1036", ttransform.position);
        }

        /** *方法* - 移动到目标机炮 */
        void Move2TargetBattery()
        {
            // Example: at distance 2.0 the player is sent walking and onMoveToBattery, if set, is
            // started; at 1.4 it skips walking and goes straight to upgrade.
            Player.active.StopAI();

            mTargetFollowing.target = Player.active.transform;

            //非必须的后续依赖
            if (Vector3.Distance(Player.active.transform.position, target.transform.position) > 1.5f)
            {
                if (onMoveToBattery != null)
                {
                    State2Enter(onMoveToBattery);
                }

                Player.active.SetDestination(target.transform.position);
                mCurrentState = State.moving;
            }
            else
            {
                mCurrentState = State.upgrade;
            }
        }
    }
}
