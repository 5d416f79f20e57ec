// Stand-in for UnityEngine.SceneManagement (Unity engine): the build list cover(0), start(1), game(2);
// a load happens at the end of the frame, and the host (Stubs.Engine.Scene_Builder) builds the scene.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly string[] build_list = { "cover", "start", "game" };
        public static Scene GetActiveScene() => new Scene { name = Stubs.Engine.scene, buildIndex = Array.IndexOf(build_list, Stubs.Engine.scene) };
        /// <summary>
        /// Queues unknown names too; Unity returns null for those.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Stubs.Engine.loads.Add((sceneName, op));
            return op;
        }
    }
}
