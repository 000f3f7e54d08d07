// Stand-in for the Unity engine: scene loading. Scenes are not written: loading one, at the start of
// the next frame, destroys the objects that DontDestroyOnLoad does not keep, sets the active scene
// and raises sceneLoaded, in which the host builds what the scene holds.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public static class SceneManager
    {
        private static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads the scene at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Later(0, () => Load(sceneName));
        }

        private static void Load(string sceneName)
        {
            foreach (GameObject go in GameObject.All.Where(g => g.transform.parent == null && !g.keep).ToList())
                Object.DestroyImmediate(go);
            active = new Scene { name = sceneName };
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }

        /// <summary>Loads the scene at the start of the next frame, then completes the operation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.Later(0, () =>
            {
                Load(sceneName);
                op.Complete();
            });
            return op;
        }
    }
}
