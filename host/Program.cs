using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part and no more. It builds the startup scene (a camera and the
/// "SplashNode" object), adds GameApplication with the channel tag of the first argument, and
/// steps frames until the splash, the login, the banner and the load of the startup scene have
/// happened.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Resources.directory = Path.Combine(AppContext.BaseDirectory, "Resources");

        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("SplashNode").AddComponent<SplashNode>();

        // Inactive until the tag is set, so Awake already sees it.
        GameObject appObject = new GameObject("GameApplication");
        appObject.SetActive(false);
        GameApplication app = appObject.AddComponent<GameApplication>();
        if (args.Length > 0)
        {
            app.appTag = args[0];
        }
        appObject.SetActive(true);

        for (int frame = 0; frame < 600; frame++)
        {
            EngineLoop.Step(1f / 60f);
            if (app.loggedIn && app.bannerShown && SceneManager.GetActiveScene().name == GameApplication.StartupScene)
            {
                Debug.Log("started: scene " + SceneManager.GetActiveScene().name + " after " + (frame + 1) + " frames");
                return 0;
            }
        }
        Debug.Log("the game did not reach " + GameApplication.StartupScene);
        return 1;
    }
}
