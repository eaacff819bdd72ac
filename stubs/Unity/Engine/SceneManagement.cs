// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): scenes are registered by name with a builder
// (SceneManager.Register, stand-in only; build index = registration order); loading runs the builder at the next EngineLoop frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleField;
        internal Scene(int handle) { handleField = handle; }

        public string name { get { return SceneManager.Info(this)?.name; } }
        public bool IsValid() { return SceneManager.Info(this) != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handleField;
            return GameObject.all.Where(g => !g.destroyed && g.transformField.parentField == null && g.sceneField.handleField == h).ToArray();
        }
        public bool Equals(Scene other) { return handleField == other.handleField; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handleField; }
        public static bool operator ==(Scene a, Scene b) { return a.handleField == b.handleField; }
        public static bool operator !=(Scene a, Scene b) { return a.handleField != b.handleField; }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo { public string name; }
        sealed class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static int nextHandle;
        static Scene active = NewScene("Main");
        internal static Scene? loadingScene;
        static Scene? dontDestroyScene;

        internal static Scene DontDestroyScene
        {
            get
            {
                if (dontDestroyScene == null) dontDestroyScene = NewScene("DontDestroyOnLoad");
                return dontDestroyScene.Value;
            }
        }


        public static void Register(string name, Action build)
        {
            registered.RemoveAll(p => p.Key == name);
            registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        static Scene NewScene(string name)
        {
            var s = new Scene(++nextHandle);
            scenes[s.handleField] = new SceneInfo { name = name };
            return s;
        }
        internal static SceneInfo Info(Scene s) { return scenes.TryGetValue(s.handleField, out var i) ? i : null; }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneName, mode); }
        /// <summary>
        /// Unity spreads an async load over several frames, but here the queued load is built in
        /// one go the next time RunPendingLoads runs. The operation completes only then.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(NameOf(sceneBuildIndex), mode); }

        static string NameOf(int index) { return index >= 0 && index < registered.Count ? registered[index].Key : "#" + index; }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (!registered.Any(p => p.Key == name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var load = new PendingLoad { name = name, mode = mode, op = new AsyncOperation() };
            pending.Add(load);
            return load.op;
        }

        internal static void RunPendingLoads()
        {
            foreach (var load in pending.ToArray())
            {
                pending.Remove(load);
                load.op.scene = Load(load.name, load.mode);
                load.op.Complete();
            }
        }

        static Scene Load(string name, LoadSceneMode mode)
        {
            int index = registered.FindIndex(p => p.Key == name);
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroyAllButDontDestroyOnLoad();
                foreach (var pair in scenes.ToArray())
                {
                    if (dontDestroyScene != null && pair.Key == dontDestroyScene.Value.handleField) continue;
                    scenes.Remove(pair.Key);
                }
            }
            var scene = NewScene(name);
            if (mode == LoadSceneMode.Single) active = scene;
            loadingScene = scene;
            try { registered[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingScene = null; }
            return scene;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (Info(scene) == null || (dontDestroyScene != null && scene == dontDestroyScene.Value)) return false;
            active = scene;
            return true;
        }

        // Destroys the scene's objects; when it was the active scene, another loaded scene becomes active.
        internal static void Unload(Scene scene)
        {
            if (Info(scene) == null) return;
            EngineLoop.DestroyScene(scene);
            scenes.Remove(scene.handleField);
            if (active != scene) return;
            foreach (var handle in scenes.Keys)
            {
                if (dontDestroyScene != null && handle == dontDestroyScene.Value.handleField) continue;
                active = new Scene(handle);
                return;
            }
        }

        internal static void Reset()
        {
            registered.Clear();
            scenes.Clear();
            pending.Clear();
            dontDestroyScene = null;
            active = NewScene("Main");
        }
    }
}
