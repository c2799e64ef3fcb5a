// Stand-in for Unity's SceneManager (scenes are code in a table that the host or a test fills).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static string _active = "";

        // Stand-in hook: the code that makes a scene's objects.
        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        // During a frame the change happens at its end; outside a frame at once.
        public static void LoadScene(string sceneName)
        {
            if (EngineLoop._inFrame) EngineLoop._pendingScene = sceneName;
            else Switch(sceneName);
        }


        public static Scene GetActiveScene() => new Scene(_active);

        internal static void Switch(string sceneName)
        {
            EngineLoop.DestroyScene();
            _active = sceneName;
            if (!_scenes.TryGetValue(sceneName, out Action build)) return;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Clear()
        {
            _scenes.Clear();
            _active = "";
        }
    }
}
