// Stand-in for Unity's SceneManager, Scene and AsyncOperation: scenes are the host's registered builders, loaded by name or build index.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => Engine.SceneName(buildIndex);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.currentScene };

        /// <summary>
        /// This stub only hands the load to Engine.RequestLoad, which also returns an
        /// AsyncOperation. Unity's LoadScene finishes the load in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex, true);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(Index(sceneName), true);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex, false);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(Index(sceneName), false);

        static int Index(string name)
        {
            int i = Engine.SceneIndex(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
            return i;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AsyncOperation, this stub has no progress value. isDone turns true only when
    /// Complete is called.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool allowSceneActivation = true;
        public bool isDone { get; private set; }

        internal void Complete()
        {
            isDone = true;
        }
    }
}
