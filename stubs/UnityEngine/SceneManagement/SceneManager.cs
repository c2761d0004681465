// Stands in for Unity's UnityEngine.SceneManagement.SceneManager: loads the scenes the host registered.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        /// <summary>
        /// Any index is queued here without a check, unlike Unity, which logs an error and returns
        /// null for an index not in the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_SceneIndex = sceneBuildIndex;
            EngineHost.s_SceneOps.Add(op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, System.Action>> pair in EngineHost.s_Scenes)
            {
                if (pair.Value.Key == sceneName)
                {
                    return LoadSceneAsync(pair.Key);
                }
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return null;
        }
    }
}
