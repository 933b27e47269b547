// Stand-in for UnityEngine.SceneManagement: scenes by name, built by the host's builders; a load takes effect at the end of the frame (no engine here).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;
        internal Scene(string name, int buildIndex) { sceneName = name; index = buildIndex; }
        public string name => sceneName;
        public int buildIndex => sceneName == null ? -1 : index;
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
    }
}
