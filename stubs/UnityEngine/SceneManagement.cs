// Stand-in for UnityEngine.SceneManagement: scenes are build actions registered by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pending;
        static Scene active = new Scene("");

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Only names given to RegisterScene count as in the build here; Unity checks the scenes in
        /// the build settings.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending = sceneName;
        }

        internal static void ApplyPending()
        {
            var name = pending;
            pending = null;
            if (name != null) Load(name);
        }

        static void Load(string name)
        {
            Engine.UnloadScene();
            active = new Scene(name);
            Engine.Build(scenes[name]);
        }

        internal static void Clear()
        {
            pending = null;
            active = new Scene("");
        }
    }
}
