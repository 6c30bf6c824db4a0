// Stand-in for Unity's UnityEngine.SceneManagement. Scenes are built in code by builders
// registered by name (RegisterScene, not a Unity member), which stand in for scene files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object obj) => obj is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(AsyncOperation op, Action work, int frame)> operations = new List<(AsyncOperation, Action, int)>();
        static SceneData active;
        internal static SceneData building;

        /// <summary>Host side: the builder that creates a scene's objects and values.</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }

        /// <summary>Loads at once, as the editor opens a scene.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var data = new SceneData { name = name };
            scenes.Add(data);
            // In play mode Unity finishes this load on the next frame, so the new scene's objects
            // are not there in the calling frame; here they are built before LoadScene returns.
            Build(data, mode);
        }

        /// <summary>The scene is built, and the operation done, on the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var data = new SceneData { name = name };
            scenes.Add(data);
            return Schedule(() => Build(data, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            // Unity will not unload the last loaded scene; this stub unloads it too, and Unload
            // then leaves no active scene.
            return Schedule(() => Unload(scene.data));
        }

        static AsyncOperation Schedule(Action work)
        {
            var op = new AsyncOperation();
            operations.Add((op, work, Time.frameCount));
            return op;
        }

        internal static void CompleteOperations()
        {
            foreach (var entry in operations.Where(o => o.frame < Time.frameCount).ToList())
            {
                operations.Remove(entry);
                entry.work();
                entry.op.isDone = true;
            }
        }

        static void Build(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var other in scenes.Where(s => s != data).ToList()) Unload(other);
            active ??= data;
            if (!builders.TryGetValue(data.name, out var build))
            {
                scenes.Remove(data);
                Debug.LogError($"Scene '{data.name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            building = data;
            Engine.buildingBehaviours = new List<MonoBehaviour>();
            Engine.buildingAssets = new List<ScriptableObject>();
            try
            {
                build();
            }
            finally
            {
                var built = Engine.buildingBehaviours;
                var builtAssets = Engine.buildingAssets;
                building = null;
                Engine.buildingBehaviours = null;
                Engine.buildingAssets = null;
                data.loaded = true;
                Engine.FinishBuild(built, builtAssets);
            }
        }

        static void Unload(SceneData data)
        {
            foreach (var root in data.roots.ToList()) root.DestroyNow();
            data.loaded = false;
            scenes.Remove(data);
            if (active == data) active = scenes.FirstOrDefault();
        }

        internal static SceneData NewObjectScene() => building ?? active;

        internal static IEnumerable<GameObject> AllRoots() => scenes.SelectMany(s => s.roots).ToList();

        internal static IEnumerable<GameObject> AllObjects() => AllRoots().SelectMany(r => r.SelfAndDescendants());

        internal static void Reset()
        {
            foreach (var s in scenes.ToList()) Unload(s);
            operations.Clear();
            builders.Clear();
            active = null;
        }
    }
}
