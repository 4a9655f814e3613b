// Stand-in for UnityEngine.SceneManagement (Unity is not on this machine): loads are queued and applied by
// Engine at the end of the current frame (an async load two frames later, after reporting progress 0.45 and 0.9),
// through the player's scene builder.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.QueueLoad(sceneName, op);
            return op;
        }
    }
}
