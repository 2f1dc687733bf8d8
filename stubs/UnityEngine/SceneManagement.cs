// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the host registers each scene's builder in
// build order; a load takes effect at the end of the frame, replacing the old scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> _scenes = new();
        static int _active = -1, _pending = -1;

        public static int sceneCountInBuildSettings => _scenes.Count;

        /// <summary>The host's call: the next scene in the build list, made by build.</summary>
        public static void AddScene(string name, Action build) => _scenes.Add((name, build));

        public static Scene GetActiveScene() => new() { name = _active < 0 ? "" : _scenes[_active].name, buildIndex = _active };

        public static void LoadScene(int sceneBuildIndex) => _pending = sceneBuildIndex;

        public static void LoadScene(string sceneName) => _pending = _scenes.FindIndex(s => s.name == sceneName);

        internal static void Load()
        {
            if (_pending < 0)
                return;
            (_active, _pending) = (_pending, -1);
            Engine.Build(_scenes[_active].build);
        }
    }
}
