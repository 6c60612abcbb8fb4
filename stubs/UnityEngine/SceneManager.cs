// Stand-in for Unity's SceneManagement: scenes built by host-registered builders, loaded at the end of the frame.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    class SceneData
    {
        internal string name;
        internal int buildIndex = -1;
        internal bool loaded = true;
    }

    /// <summary>
    /// Only isDone is kept here, unlike Unity's AsyncOperation, which also reports progress and
    /// raises a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(SceneData s, LoadSceneMode m) => sceneLoaded?.Invoke(new Scene(s), m);
        internal static void ClearEvents() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene(Host.active);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Host.builders.ContainsKey(sceneName)) Host.pendingScenes.Add((sceneName, mode, null, null));
            else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < Host.sceneNames.Count) LoadScene(Host.sceneNames[sceneBuildIndex], mode);
            else Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(new Scene(Host.scenes.Find(s => s.name == sceneName)));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return null;
            var op = new AsyncOperation();
            Host.pendingScenes.Add((null, LoadSceneMode.Additive, scene.data, op));
            return op;
        }
    }
}
