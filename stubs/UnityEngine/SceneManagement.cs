// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): scenes are engine content, so a loaded
// scene is empty. LoadScene destroys at once every scene object not kept by DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        static Scene sActive = new Scene { name = "" };

        public static Scene GetActiveScene() { return sActive; }

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in EngineLoop.Objects())
            {
                if (go.transform.parent is null && !go.mAsset && !go.mDontDestroyOnLoad) Object.DestroyImmediate(go);
            }
            sActive = new Scene { name = sceneName };
        }
    }
}
