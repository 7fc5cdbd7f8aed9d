// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): scenes are builders the host registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int index;

        public string name => Engine.SceneName(index);
        public int buildIndex => index;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneCount;

        public static Scene GetActiveScene() => new Scene { index = Engine.activeScene };

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Async(Index(sceneName));

        static int Index(string sceneName)
        {
            int i = Engine.SceneIndex(sceneName);
            if (i < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
            return i;
        }

        static AsyncOperation Async(int index)
        {
            var op = new AsyncOperation();
            return Engine.RequestLoad(index, op) ? op : null;
        }
    }
}
