/*
 * Keeps a per-type, per-key stack of Addressables load handles, so one key can be loaded several
 * times and released once per load. Each load pushes a new LoadAssetAsync handle, each release
 * pops and releases the newest, and GetAsset reads the top handle's result. Stacks are grouped by
 * the generic asset type, so a key loaded as one type and released as another touches different
 * stacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.AddressablesLib.Runtime.Model
{
    public static class AddressablesModel
    {
        /// <summary>
        /// Each T gets its own static dictionary, so handles for different asset types never mix.
        /// </summary>
        private static class LoadingMap<T>
        {
            public static readonly Dictionary<object, Stack<AsyncOperationHandle<T>>> HandlesByKey = new Dictionary<object, Stack<AsyncOperationHandle<T>>>();
        }

        public static T GetAsset<T>(object key) where T : class
        {
            var handles = GetHandles<T>(key);
            if (handles.Count <= 0)
            {
                return null;
            }

            // Reads the newest handle's Result without waiting for it to finish.
            return handles.Peek().Result;
        }

        public static IEnumerable<object> GetLoadedKeys<T>() where T : class
        {
            // Keys stay in the dictionary after their stacks empty, so this keeps only keys with
            // at least one held handle. The query is lazy and reads the live dictionary.
            return LoadingMap<T>.HandlesByKey
                .Where(p => p.Value.Count > 0)
                .Select(p => p.Key);
        }

        public static async void LoadAsset<T>(object key, Action onComplete)
        {
            await AddHandle<T>(key).ToUniTask();

            ActionsUtil.SafeInvoke(onComplete);
        }

        public static async void LoadAssets<T>(ICollection keys, Action onComplete)
        {
            await LoadAssets<T>(keys);

            ActionsUtil.SafeInvoke(onComplete);
        }

        public static async UniTask LoadAssets<T>(ICollection keys)
        {
            // Pooled list sized to the key count and returned to the pool once every load has
            // finished.
            var uniTasks = PoolLists<UniTask<T>>.Get(keys.Count);
            foreach (var key in keys)
            {
                var handle = AddHandle<T>(key);
                uniTasks.Add(handle.ToUniTask());
            }

            await UniTask.WhenAll(uniTasks);

            PoolLists<UniTask<T>>.Release(uniTasks);
        }

        public static void ReleaseAsset<T>(object key)
        {
            var handles = GetHandles<T>(key);
            // Extra releases do nothing once the stack is empty. For example, two loads followed
            // by three releases release two handles.
            if (handles.Count > 0)
            {
                Addressables.Release(handles.Pop());
            }
        }

        public static void ReleaseAssets<T>(IList keys)
        {
            foreach (var key in keys)
            {
                ReleaseAsset<T>(key);
            }
        }

        private static AsyncOperationHandle<T> AddHandle<T>(object key)
        {
            var handles = GetHandles<T>(key);
            var handle = Addressables.LoadAssetAsync<T>(key);
            handles.Push(handle);
            return handle;
        }

        private static Stack<AsyncOperationHandle<T>> GetHandles<T>(object key)
        {
            return CollectionsUtil.GetOrAddNew(key, LoadingMap<T>.HandlesByKey);
        }
    }
}
