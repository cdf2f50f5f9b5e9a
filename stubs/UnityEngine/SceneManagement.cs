// Stand-in for UnityEngine.SceneManagement. A scene is a name and a builder registered with
// RegisterScene, as Unity's build settings list scenes; loading runs the builder, then the
// Awake of every object it made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static string building;

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        internal static string CurrentSceneName() { return building ?? loaded.FirstOrDefault(); }

        public static Scene GetActiveScene()
        {
            // Always the first scene loaded; Unity can move the active scene with SetActiveScene,
            // which this class lacks.
            return new Scene { name = loaded.FirstOrDefault() };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { name = loaded.Contains(name) ? name : null };
        }

        /// <summary>
        /// Takes effect at the end of the frame: every object not kept with DontDestroyOnLoad goes,
        /// then the scene is built.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!IsRegistered(sceneName)) return;
            Engine.AtEndOfFrame(() => Load(sceneName, LoadSceneMode.Single));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            if (!IsRegistered(sceneName)) return operation;
            Engine.AtEndOfFrame(() =>
            {
                Load(sceneName, mode);
                operation.isDone = true;
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.AtEndOfFrame(() =>
            {
                Engine.DestroyScenes(s => s == sceneName);
                loaded.Remove(sceneName);
                operation.isDone = true;
            });
            return operation;
        }

        static bool IsRegistered(string sceneName)
        {
            if (builders.ContainsKey(sceneName)) return true;
            Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.", sceneName));
            return false;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyScenes(s => s != DontDestroyOnLoadScene);
                loaded.Clear();
            }
            loaded.Add(sceneName);
            building = sceneName;
            Engine.buildingScene = true;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                Engine.buildingScene = false;
                building = null;
            }
            Engine.AwakePending();
        }
    }
}
