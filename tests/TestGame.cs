using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in and the game keep static state, so no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game once as the startup scene would, without the splash, and gives each test an
/// empty scene and cleared saves.
/// </summary>
public static class TestGame
{
    // Saves of a test run go to a file of its own.
    static TestGame()
    {
        System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH",
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".txt"));
    }

    public static GameApplication Boot()
    {
        GameApplication.StartupScene = "";
        PlayerPrefs.DeleteAll();
        // The app object is kept across scenes (DontDestroyOnLoad), as on a device.
        GameApplication app = GameApplication.Instance;
        SceneManager.LoadScene("Test");
        return app;
    }

    public static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(deltaTime);
        }
    }

    public static void Seconds(float seconds, float deltaTime = 1f / 30f)
    {
        Frames((int)System.Math.Ceiling(seconds / deltaTime), deltaTime);
    }
}
