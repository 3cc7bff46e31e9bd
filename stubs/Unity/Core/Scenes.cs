// Stand-in for the engine's scene management: named scenes holding root objects; loading a scene only names it (scenes are not written).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal string sceneName;
        public string name => sceneName ?? "SampleSceneRelay";
        public bool isLoaded => SceneManager.loaded.Contains(name);
        public bool IsValid() => sceneName != null;
        /// <summary>
        /// This is always 0 in this stub. In Unity it is the scene's index in the build settings,
        /// or -1 when the scene is not in them.
        /// </summary>
        public int buildIndex => 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var n = name; return GameObject.All.Where(g => g.transform.parent == null && g.scene.name == n).ToArray(); }
        public bool Equals(Scene o) => name == o.name;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => name.GetHashCode();
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string> { "SampleSceneRelay" };
        private static string active = "SampleSceneRelay";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene { sceneName = active };
        public static Scene GetSceneAt(int index) => new Scene { sceneName = loaded[index] };
        public static Scene GetSceneByName(string name) => loaded.Contains(name) ? new Scene { sceneName = name } : default;

        public static bool SetActiveScene(Scene scene)
        {
            var old = GetActiveScene();
            active = scene.name;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        /// <summary>Marks a scene loaded (its objects are made by whoever plays the game) and raises sceneLoaded.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Single mode unloads nothing here, unlike Unity, which closes every other loaded
            // scene.
            if (!loaded.Contains(name)) loaded.Add(name);
            sceneLoaded?.Invoke(new Scene { sceneName = name }, mode);
        }

        public static void UnloadScene(string name)
        {
            foreach (var go in GetSceneByName(name).GetRootGameObjects()) Object.DestroyImmediate(go);
            loaded.Remove(name);
            sceneUnloaded?.Invoke(new Scene { sceneName = name });
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.scene = scene;
    }
}
