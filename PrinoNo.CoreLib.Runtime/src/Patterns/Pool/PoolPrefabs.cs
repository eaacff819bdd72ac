/*
 * Pools instantiated GameObjects and components, keyed by the prefab they came from. In play mode,
 * Get pops a pooled instance, skipping destroyed ones, or instantiates the prefab, then places and
 * activates it through Activate. Release deactivates the instance, reparents it and pushes it
 * under its prefab. Outside play mode, Get always instantiates and Release destroys, so no pool is
 * kept. The overloads without a prefab use a template that Create builds for one component type or
 * a pair of types, held in a static field of PrefabPreset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Patterns.Pool
{
    public static class PoolPrefabs
    {
        private static class PrefabPreset<T0, T1> where T0 : Component where T1 : Component
        {
            /// <summary>
            /// Template with T1 and then T0 on one inactive GameObject, built once per pair of
            /// types, no later than its first use.
            /// </summary>
            public static readonly T0 Prefab = Create<T0>(typeof(T1));
        }

        private static class PrefabPreset<T> where T : Component
        {
            /// <summary>
            /// Template with only T on an inactive GameObject, built once per T.
            /// </summary>
            public static readonly T Prefab = Create<T>();
        }
        
        /// <summary>
        /// Maps a prefab to its released instances. Values are stored as UnityEngine.Object, so
        /// GameObject and component pools share one dictionary. A component prefab and its
        /// GameObject are separate keys, so an instance must be released through the same kind of
        /// reference it was got with.
        /// </summary>
        private class PoolsDictionary : Dictionary<UnityEngine.Object, Stack<UnityEngine.Object>> { }
        
        private static readonly PoolsDictionary Dictionary = new PoolsDictionary();

        public static GameObject Get(this GameObject prefab, Transform parent = null, bool lastSibling = false)
        {
            // Outside play mode, each call makes a new instance and keeps the prefab's name
            // through ObjectUtil.InstantiateKeepName.
            GameObject result = Application.isPlaying
                ? GetOrInstantiate(prefab)
                : ObjectUtil.InstantiateKeepName(prefab);
            
            Activate(result, prefab.transform, result.transform, parent, lastSibling);
            
            return result;
        }

        public static T Get<T>(this T prefab, Transform parent = null, bool lastSibling = false) where T : Component
        {
            T result = Application.isPlaying
                ? GetOrInstantiate(prefab)
                : ObjectUtil.InstantiateKeepName(prefab);
            
            Activate(result.gameObject, prefab.transform, result.transform, parent, lastSibling);
            
            return result;
        }

        public static T Get<T>(Transform parent = null, bool lastSibling = false) where T : Component
        {
            // Outside play mode, a fresh template object is built instead of touching
            // PrefabPreset. Placement uses the identity pose, not a prefab's pose.
            T result = Application.isPlaying
                ? GetOrInstantiate(PrefabPreset<T>.Prefab)
                : Create<T>();
            
            return Activate(result, parent, lastSibling);
        }

        public static T0 Get<T0, T1>(Transform parent = null, bool lastSibling = false) where T0 : Component where T1 : Component
        {
            T0 result = Application.isPlaying
                ? GetOrInstantiate(PrefabPreset<T0, T1>.Prefab)
                : Create<T0>(typeof(T1));
            
            return Activate(result, parent, lastSibling);
        }

        public static void Release(this GameObject instance, GameObject prefab, Transform parent = null)
        {
            // A GameObject serves both as the pooled instance and as the object to deactivate or
            // destroy.
            Release(instance, prefab, instance, parent);
        }

        public static void Release<T>(this T instance, T prefab, Transform parent = null) where T : Component
        {
            // The check keeps gameObject from being read on a null or destroyed component; the
            // private Release then returns early for it.
            Release(instance, prefab, instance != null ? instance.gameObject : null, parent);
        }

        public static void Release<T>(T instance, Transform parent = null) where T : Component
        {
            // Outside play mode the prefab is default. That path only destroys the instance, and
            // it keeps PrefabPreset from building a template object in the editor.
            Release(instance, Application.isPlaying ? PrefabPreset<T>.Prefab : default, parent);
        }

        public static void Release<T0, T1>(T0 instance, Transform parent = null) where T0 : Component where T1 : Component
        {
            Release(instance, Application.isPlaying ? PrefabPreset<T0, T1>.Prefab : default, parent);
        }

        public static void ReleaseAndClear(ICollection<GameObject> instances, GameObject prefab, Transform parent = null)
        {
            foreach (GameObject element in instances)
                Release(element, prefab, parent);
            
            instances.Clear();
        }
        
        public static void ReleaseAndClear<T>(this ICollection<T> instances, T prefab, Transform parent = null) where T : Component
        {
            foreach (T element in instances)
                Release(element, prefab, parent);
            
            instances.Clear();
        }

        public static void ReleaseRange<T>(int index, int count, List<T> instances, T prefab, Transform parent = null) where T : Component
        {
            // Releases elements index through index + count - 1 and then removes them. For
            // example, index 2 and count 3 release and remove elements 2, 3 and 4. A range past
            // the end throws from the list indexer.
            for (int i = 0; i < count; i++)
            {
                Release(instances[index + i], prefab, parent);
            }
            
            instances.RemoveRange(index, count);
        }
        
        private static T GetOrInstantiate<T>(T prefab) where T : UnityEngine.Object
        {
            Stack<UnityEngine.Object> pool = CollectionsUtil.GetOrAddNew<UnityEngine.Object, Stack<UnityEngine.Object>>(prefab, Dictionary);

            // Unity's null check is true for destroyed objects, so pooled entries destroyed
            // elsewhere, for example with their parent, are dropped here. The loop stops at the
            // first live entry or an empty stack.
            while (pool.Count > 0)
            {
                T pooled = (T) pool.Pop();
                if (pooled != null)
                    return pooled;
            }

            T result = UnityEngine.Object.Instantiate(prefab);
            // Instantiate appends "(Clone)" to the name; this restores the prefab's name.
            result.name = prefab.name;
            
            return result;
        }

        private static T Activate<T>(T instance, Transform parent = null, bool lastSibling = false)
            where T : Component
        {
            // Generated templates have no pose of their own, so these instances start at the
            // identity local pose.
            Activate(instance.gameObject, Pose.identity, instance.transform, parent, lastSibling);
            return instance;
        }

        private static void Activate(GameObject go, Transform prefabTransform, Transform t, Transform parent, bool lastSibling)
        {
            Activate(go, PoseUtil.GetLocalPose(prefabTransform), t, parent, lastSibling);
        }
        
        private static void Activate(GameObject go, Pose localPose, Transform t, Transform parent, bool lastSibling)
        {
            // Local values are set before SetParent with worldPositionStays false, which keeps
            // them. The instance therefore ends at the given local pose relative to the new
            // parent. Activation comes last, so enable callbacks see the final placement.
            t.localPosition = localPose.position;
            t.localRotation = localPose.rotation;
            
            t.SetParent(parent, false);
            
            if (lastSibling)
                t.SetAsLastSibling();
            
            go.SetActive(true);
        }

        private static void Release<T>(T instance, T prefab, GameObject goInstance, Transform parent) where T : UnityEngine.Object
        {
            // Nothing is done for a null or destroyed instance, or while
            // ApplicationUtil.IsQuitting is true.
            if (instance == null || ApplicationUtil.IsQuitting)
                return;

            if (Application.isPlaying)
            {
                // The instance is pooled, then deactivated and moved under parent with its local
                // pose kept.
                CollectionsUtil.GetOrAddNew<UnityEngine.Object, Stack<UnityEngine.Object>>(prefab, Dictionary).Push(instance);
                goInstance.SetActive(false);
                goInstance.transform.SetParent(parent, false);

                // DontDestroyOnLoad only applies to root objects, so only unparented pooled
                // instances survive scene loads. Parented ones go with their parent and are later
                // skipped by GetOrInstantiate.
                if (parent == null)
                    UnityEngine.Object.DontDestroyOnLoad(goInstance);
            }
            else
            {
                GameObjectUtil.Destroy(goInstance);
            }
        }

        private static T Create<T>(params Type[] extraComponents) where T : Component
        {
            // The object is deactivated before components are added, so the template's components
            // never run Awake or OnEnable. Copies of it start inactive until Activate turns them
            // on. Extra types are added before T, and in play mode the template survives scene
            // loads.
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            foreach (Type extraComponent in extraComponents)
                go.AddComponent(extraComponent);
            
            if (Application.isPlaying)
                UnityEngine.Object.DontDestroyOnLoad(go);
            
            return go.AddComponent<T>();
        }
    }
}
