// Stand-in for Unity Addressables (UnityEngine.AddressableAssets): assets found by key in a registry the start and tests fill; loads are cached and counted per key and type.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> Assets = new Dictionary<object, Object>();
        private static readonly Dictionary<(object, Type), ResourceOperation> Loads = new Dictionary<(object, Type), ResourceOperation>();
        private static readonly Dictionary<GameObject, ResourceOperation> Instances = new Dictionary<GameObject, ResourceOperation>(ReferenceEqualityComparer.Instance);

        // Stand-in only: makes an asset loadable under the key.
        public static void Register(object key, Object asset)
        {
            Assets[key] = asset;
        }

        // Stand-in only: EngineLoop.Reset forgets the registry and the loads.
        internal static void Clear()
        {
            Assets.Clear();
            Loads.Clear();
            Instances.Clear();
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return new AsyncOperationHandle<TObject>(Load(key, typeof(TObject)));
        }

        // The registry holds one asset per key, so the key's list is that one asset; the callback gets it once loaded.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var load = Load(key, typeof(TObject));
            return new AsyncOperationHandle<IList<TObject>>(After(load, op =>
            {
                var asset = (TObject)load.Result;
                callback?.Invoke(asset);
                op.OnReleased = load.Release;
                op.Complete(new List<TObject> { asset }, null);
            }));
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Release(handle.Op);
        }

        // Returns false for objects that InstantiateAsync did not make; destroys those that it did.
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !Instances.TryGetValue(instance, out var op))
            {
                return false;
            }

            Release(op);
            return true;
        }

        // The key names a scene in SceneManager's registry; the handle completes in the frame the scene is loaded.
        // The scene is always activated on load, and the priority is not used.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single,
            bool activateOnLoad = true, int priority = 100)
        {
            var sceneLoad = key == null ? null : SceneManager.LoadSceneAsync(key.ToString(), loadMode);
            if (sceneLoad == null)
            {
                return new AsyncOperationHandle<SceneInstance>(Failed($"No scene is registered under the key '{key}'"));
            }

            var op = new ResourceOperation();
            UniTaskLoop.Add(() =>
            {
                if (!sceneLoad.isDone)
                {
                    return false;
                }

                op.Complete(new SceneInstance(sceneLoad.scene), null);
                return true;
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        // Unloads the scene that the handle loaded, then releases that handle; completes on the next tick.
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle)
        {
            var load = handle.Op;
            if (load == null || !load.IsValid || load.Status != AsyncOperationStatus.Succeeded)
            {
                return new AsyncOperationHandle<SceneInstance>(Failed("Addressables.UnloadSceneAsync was called on a handle that holds no loaded scene"));
            }

            var instance = (SceneInstance)load.Result;
            var op = new ResourceOperation();
            UniTaskLoop.Add(() =>
            {
                SceneManager.Unload(instance.Scene);
                load.Release();
                op.Complete(instance, null);
                return true;
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        internal static void Release(ResourceOperation op)
        {
            if (op == null || !op.IsValid)
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle");
                return;
            }

            op.Release();
        }

        internal static ResourceOperation Load(object key, Type type)
        {
            if (key != null && Loads.TryGetValue((key, type), out var cached))
            {
                cached.RefCount++;
                return cached;
            }

            if (key == null || !Assets.TryGetValue(key, out var asset) || asset == null || !type.IsInstanceOfType(asset))
            {
                return Failed($"No asset of type {type.Name} is registered under the key '{key}'");
            }

            var op = new ResourceOperation();
            op.OnReleased = () => Loads.Remove((key, type));
            Loads[(key, type)] = op;
            UniTaskLoop.Add(() =>
            {
                op.Complete(asset, null);
                return true;
            });
            return op;
        }

        // Completes when the prefab's load does; releasing the instance destroys it and releases the load.
        internal static ResourceOperation Instantiate(object key)
        {
            var load = Load(key, typeof(GameObject));
            return After(load, op =>
            {
                var instance = Object.Instantiate((GameObject)load.Result);
                Instances[instance] = op;
                op.OnReleased = () =>
                {
                    Instances.Remove(instance);
                    Object.Destroy(instance);
                    load.Release();
                };
                op.Complete(instance, null);
            });
        }

        // An operation that follows the load: a failed load is released and its error passed on, a done one goes to onLoaded.
        private static ResourceOperation After(ResourceOperation load, Action<ResourceOperation> onLoaded)
        {
            var op = new ResourceOperation();
            load.AddCallback(null, () =>
            {
                if (load.Status == AsyncOperationStatus.Failed)
                {
                    load.Release();
                    op.Complete(null, load.Exception);
                    return;
                }

                onLoaded(op);
            });
            return op;
        }

        private static ResourceOperation Failed(string message)
        {
            Debug.LogError(message);
            var op = new ResourceOperation();
            op.Complete(null, new Exception(message));
            return op;
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = string.Empty;
        private AsyncOperationHandle m_Operation;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public object RuntimeKey => m_AssetGUID;

        public AsyncOperationHandle OperationHandle => m_Operation;

        public bool IsDone => m_Operation.IsDone;

        public bool IsValid()
        {
            return m_Operation.IsValid;
        }

        // One load per reference: a second load while the first is held is refused, as the engine does.
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return default;
            }

            var op = Addressables.Load(RuntimeKey, typeof(TObject));
            m_Operation = new AsyncOperationHandle(op);
            return new AsyncOperationHandle<TObject>(op);
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync()
        {
            return new AsyncOperationHandle<GameObject>(Addressables.Instantiate(RuntimeKey));
        }

        public void ReleaseAsset()
        {
            if (!IsValid())
            {
                Debug.LogWarning("Cannot release a null or unloaded asset.");
                return;
            }

            Addressables.Release(m_Operation.Op);
            m_Operation = default;
        }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }
    }
}
