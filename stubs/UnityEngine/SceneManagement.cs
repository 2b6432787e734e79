// Stand-in for UnityEngine.SceneManagement over the scene registry that player/ fills, and for
// UnityEngine.EventSystems, which the code names only in a using.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => Engine.SceneName(buildIndex);
    }

    /// <summary>A load happens at the end of the frame, as DESIGN.md's engine says.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.s_CurrentScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => Engine.RequestScene(Index(sceneName), null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Index(sceneName));

        static int Index(string sceneName)
        {
            int i = Engine.SceneIndex(sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }
    }
}

namespace UnityEngine.EventSystems { }
