/*
 * Boots the game as a Unity component. Awake wires up sound, the game manager, input,
 * notifications and device settings, then shows the splash; when the splash finishes it calls
 * Login, shows the banner and loads StartupScene through the loading scene. Losing focus schedules
 * three local notifications whose texts come from message templates, and each frame the object
 * copies followTarget's position and rotation.
 */
using UnityEngine;
using ALVOFEN;
using Logger = ALVOFEN.DebugLogger;

public class GameApplication : YHApplicationImp
{
    public static string StartupScene = "GameScene";
    private static GameApplication _instance = null;

    public static GameApplication Instance
    {
        get
        {
            // With no instance yet, a new GameObject gets the component, and AddComponent runs
            // Awake, which stores _instance.
            return _instance ?? new GameObject().AddComponent<GameApplication>();
        }
    }

    public Transform followTarget;
    private Transform mSelfTrans;

    protected override void Awake()
    {
        // _instance is set before base.Awake, so code reached from base.Awake that reads Instance
        // gets this object rather than creating another one.
        _instance = this;
        mSelfTrans = transform;

        base.Awake();
        Application.targetFrameRate = 60;

        SampleSound2D.OnKey2Audio = Sound2DKey2AudioProxy.OnKey2Audio;
        SampleSound2D.OnKey2AudioNoParam = Sound2DKey2AudioProxy.OnKey2AudioNoParam;
        GameManager.Init();
        Input.multiTouchEnabled = false;
        RegisterLocalNotification();
        DevicePerformanceUtil.ModifySettings(); //根据机器性能,调节游戏特效,主要自定义特效

        // An empty StartupScene skips both the splash and the scene load.
        if (StartupScene != "")
        {
            GameObject.Find("SplashNode").GetComponent<SplashNode>().Show(() =>
            {
                Login();
                GameManager.ShowBanner();
                LoadingScene.GotoScene(StartupScene, "LoadingScene");
            });
        }
    }

    private void OnApplicationFocus(bool isFocus)
    {
        // Pending notifications are cleared on every focus change, so regaining focus cancels the
        // ones scheduled when focus was lost.
        ClearAllLocalNotifications();
        if (isFocus == false)
        {
            AddCommonLocalNotifications(
                MessageTemplate.Tem("notify:nextday").text.text,
                MessageTemplate.Tem("notify:thirdday").text.text,
                MessageTemplate.Tem("notify:fourthday").text.text
                );
        }
    }

    protected override void Update()
    {
        if (followTarget)
        {
            mSelfTrans.position = followTarget.position;
            mSelfTrans.rotation = followTarget.rotation;
        }
    }
}
