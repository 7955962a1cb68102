// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are the builders the host registered).
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);

        public static void LoadScene(string sceneName) => Runtime.QueueLoad(sceneName, LoadSceneMode.Single, false);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Runtime.QueueLoad(sceneName, mode, true);
    }
}
