// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are made by builders registered by name instead of scene files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
        internal readonly List<Transform> roots = new List<Transform>();
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects() => data.roots.Select(t => t.gameObject).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly List<(SceneData scene, AsyncOperation operation)> unloads = new List<(SceneData, AsyncOperation)>();
        static SceneData active, building;

        /// <summary>Where new root objects go: the scene being built, else the active scene (an empty one is made if none).</summary>
        internal static SceneData Target => building ?? Active;

        static SceneData Active
        {
            get
            {
                if (active == null)
                    scenes.Add(active = new SceneData { name = "Untitled", loaded = true });
                return active;
            }
        }

        /// <summary>Stands in for a scene file: the builder creates the scene's objects; no message runs while it does.</summary>
        public static void RegisterBuilder(string sceneName, Action builder) => builders[sceneName] = builder;

        /// <summary>Built in a later frame step (progress 0.9 first); Single unloads the other scenes first.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var operation = new AsyncOperation();
            loads.Add((sceneName, mode, operation));
            return operation;
        }

        /// <summary>Takes effect in the next frame step.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = LoadSceneAsync(sceneName, mode);
            if (operation != null)
                operation.m_Progress = 0.9f;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        /// <summary>Destroys the scene's objects in the next frame step.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var operation = new AsyncOperation();
            unloads.Add((scene.data, operation));
            return operation;
        }

        public static Scene GetSceneByName(string name) => new Scene { data = scenes.Find(s => s.name == name) };
        public static Scene GetActiveScene() => new Scene { data = Active };
        public static int sceneCount => scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene { data = scenes[index] };

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            active = scene.data;
            return true;
        }

        /// <summary>Destroys every scene without messages and clears all pending work, coroutines, invokes, tweens, Time and Input.</summary>
        public static void Reset()
        {
            foreach (var scene in scenes)
                foreach (var root in scene.roots)
                    FrameLoop.Kill(root.gameObject, false);
            scenes.Clear();
            loads.Clear();
            unloads.Clear();
            active = building = null;
            FrameLoop.Clear();
        }

        internal static void ProcessPending()
        {
            foreach (var load in loads.ToArray())
            {
                if (load.operation.m_Progress < 0.9f || !load.operation.allowSceneActivation)
                {
                    load.operation.m_Progress = 0.9f;
                    continue;
                }
                loads.Remove(load);
                if (load.mode == LoadSceneMode.Single)
                    foreach (var scene in scenes.ToArray())
                        Unload(scene);
                Build(load.name, load.mode == LoadSceneMode.Single);
                load.operation.done = true;
            }
            var pending = unloads.ToArray();
            unloads.Clear();
            foreach (var (scene, operation) in pending)
            {
                if (scene != null && scenes.Contains(scene))
                    Unload(scene);
                operation.done = true;
            }
        }

        /// <summary>Runs the builder, then Awake/OnEnable for every active object in hierarchy order; Start comes in the frame step.</summary>
        static void Build(string name, bool makeActive)
        {
            var scene = new SceneData { name = name };
            building = scene;
            try
            {
                builders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            building = null;
            scene.loaded = true;
            scenes.Add(scene);
            if (makeActive || active == null)
                active = scene;
            foreach (var root in scene.roots.ToArray())
                if (root.gameObject.IsLive)
                    FrameLoop.Activate(root.gameObject);
        }

        static void Unload(SceneData scene)
        {
            scenes.Remove(scene);
            if (active == scene)
                active = scenes.FirstOrDefault();
            foreach (var root in scene.roots.ToArray())
                FrameLoop.DestroyNow(root.gameObject);
            scene.loaded = false;
        }
    }
}
