// Stand-in for the Unity engine's Resources (UnityEngine): assets found by path in a registry that the start program and tests
// fill with Resources.Register; an asset GameObject is kept out of the scene (never awakes), as a prefab is.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static void Register(string path, Func<Object> build)
        {
            builders[path] = build;
            loaded.Remove(path);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (!loaded.TryGetValue(path, out asset) || !asset)
            {
                Func<Object> build;
                if (!builders.TryGetValue(path, out build)) return null;
                asset = EngineLoop.BuildAsset(build);
                loaded[path] = asset;
            }
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            var go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
        }

        // Loaded assets stay cached (whether something still uses them is not tracked); the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Clear() { builders.Clear(); loaded.Clear(); }
    }
}
