/*
 * Covers the application object in four tests: startup from a splash through login, banner and
 * scene load; reminder notifications scheduled when focus is lost; channel flags derived from the
 * app tag; and the app's transform following a target. The last three use the GameApplication that
 * TestGame.Boot returns. The first test destroys that application and builds a fresh one. Each
 * test that changes a static or shared setting (StartupScene, appTag, followTarget) sets it back
 * before it returns.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void StartupShowsSplashThenLogsInShowsBannerAndLoadsTheGameScene()
    {
        TestGame.Boot();
        // The booted application is destroyed so that the one created below becomes Instance
        // afresh. The SplashNode must exist before that AddComponent, because the asserts right
        // after it show the startup work (analytics event, sound hookup) has already run.
        Object.DestroyImmediate(GameApplication.Instance.gameObject);
        new GameObject("SplashNode").AddComponent<SplashNode>();
        GameApplication.StartupScene = "GameScene";
        try
        {
            GameApplication app = new GameObject().AddComponent<GameApplication>();
            Assert.Same(app, GameApplication.Instance);
            Assert.Contains("gt_init_info", app.analyticsEvents);
            Assert.NotNull(SampleSound2D.OnKey2Audio);
            Assert.False(app.loggedIn);

            // Three simulated seconds are expected to cover the login, the banner and the load of
            // StartupScene.
            TestGame.Seconds(3f);

            Assert.True(app.loggedIn);
            Assert.True(app.bannerShown);
            Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        }
        finally
        {
            // StartupScene is set on the type, so it is cleared here or later boots in the same
            // run would load GameScene too.
            GameApplication.StartupScene = "";
        }
    }

    [Fact]
    public void LosingFocusSchedulesTheRemindersAndRegainingClearsThem()
    {
        GameApplication app = TestGame.Boot();

        EngineLoop.SendApplicationFocus(false);
        Assert.Equal(new[]
        {
            MessageTemplate.Tem("notify:nextday").text.text,
            MessageTemplate.Tem("notify:thirdday").text.text,
            MessageTemplate.Tem("notify:fourthday").text.text,
        }, app.notifications);
        // Each reminder text must come from its message row; an empty one means a key did not
        // resolve.
        Assert.DoesNotContain(app.notifications, string.IsNullOrEmpty);

        // A second loss of focus does not add more reminders: the count stays at 3, not 6.
        EngineLoop.SendApplicationFocus(false);
        Assert.Equal(3, app.notifications.Count);

        EngineLoop.SendApplicationFocus(true);
        Assert.Empty(app.notifications);
    }

    [Fact]
    public void ChannelSwitchesFollowTheAppTagCaseInsensitively()
    {
        GameApplication app = TestGame.Boot();
        string tag = app.appTag;
        try
        {
            app.appTag = "unknown_channel";
            Assert.False(DifferenceManager.showTaptapLogo);
            Assert.False(DifferenceManager.showSignature);
            Assert.False(DifferenceManager.showUserPrivacy);
            string defaultPrivacyKey = DifferenceManager.privacyStringKey;

            // GU_TAP in upper case still turns the TapTap logo on, which shows the tag is compared
            // without regard to case.
            app.appTag = "GU_TAP";
            Assert.True(DifferenceManager.showTaptapLogo);

            app.appTag = "cw_an";
            Assert.False(DifferenceManager.showTaptapLogo);
            Assert.NotEqual(defaultPrivacyKey, DifferenceManager.privacyStringKey);
        }
        finally
        {
            app.appTag = tag;
        }
    }

    [Fact]
    public void AppFollowsItsTargetWhileTheTargetLives()
    {
        GameApplication app = TestGame.Boot();
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(1, 2, 3);
        target.rotation = Quaternion.Euler(0, 90, 0);
        app.followTarget = target;

        TestGame.Frames(1);
        Assert.Equal(new Vector3(1, 2, 3), app.transform.position);
        Assert.True(Quaternion.Angle(target.rotation, app.transform.rotation) < 0.01f);

        // With the target destroyed, a position set by hand survives the next frame, so the app no
        // longer follows.
        Object.Destroy(target.gameObject);
        TestGame.Frames(1);
        app.transform.position = Vector3.zero;
        TestGame.Frames(1);
        Assert.Equal(Vector3.zero, app.transform.position);
        app.followTarget = null;
    }
}
