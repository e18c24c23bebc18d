// Stand-in for the maker's small helpers: UGUIAtlas, ABTestManager, DevicePerformanceUtil, LoadingScene and
// ALVOFEN.DebugLogger.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class UGUIAtlas
{
    // The atlas is engine content: a blank sprite named so.
    public static Sprite GetSprite(string spriteName)
    {
        return new Sprite { name = spriteName };
    }
}

public static class ABTestManager
{
    const string Key = "__abtest_group__";

    // "A", "B", ... by the group's index.
    public static string abtValue { get; private set; }

    // The group is chosen once by weight and kept in PlayerPrefs.
    public static void SetWithWeights(int[] weights)
    {
        int index = PlayerPrefs.GetInt(Key, -1);
        if (index < 0 || index >= weights.Length)
        {
            int total = 0;
            foreach (int w in weights) total += w;
            int pick = Random.Range(0, total);
            for (index = 0; pick >= weights[index]; index++) pick -= weights[index];
            PlayerPrefs.SetInt(Key, index);
            PlayerPrefs.Save();
        }
        abtValue = ((char)('A' + index)).ToString();
    }
}

public static class DevicePerformanceUtil
{
    // There is no device to tune the effects for.
    public static void ModifySettings()
    {
    }
}

// Loads the loading scene at once, then the target scene on the next frame (this object belongs to the
// loading scene, so the target's load removes it).
public class LoadingScene : MonoBehaviour
{
    string mTarget;

    public static void GotoScene(string targetScene, string loadingScene)
    {
        SceneManager.LoadScene(loadingScene);
        new GameObject("LoadingScene").AddComponent<LoadingScene>().mTarget = targetScene;
    }

    void Update()
    {
        SceneManager.LoadScene(mTarget);
    }
}

namespace ALVOFEN
{
    public class DebugLogger
    {
    }
}
