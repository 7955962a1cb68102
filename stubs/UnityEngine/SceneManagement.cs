// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are the builders the host registered).
using System.Linq;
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
        public int handle => _data?.Handle ?? 0;
        public bool isLoaded => _data != null && _data.Loaded;

        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : Runtime.Roots(_data);

        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object other) => other is Scene s && s._data == _data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Runtime.QueueLoad(sceneName, mode, false);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Runtime.QueueLoad(sceneName, mode, true);
    }
}
