/*
 * Helpers that tie Addressables loads and instantiations to a state GameObject. A result reaches
 * the callback only if that object still exists and is active in the hierarchy when the operation
 * completes. Otherwise the result is released at once. LoadAssetAsync reuses the reference's
 * existing operation when there is one, and Release waits for an unfinished operation before
 * releasing.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace PrinoNo.AddressablesLib.Runtime.Model.Utils
{
    public static class AddressablesUtil
    {
        public static void ReleaseAndDestroy(GameObject gameObject)
        {
            // ReleaseInstance returns false for objects Addressables did not instantiate, so those
            // are destroyed with Object.Destroy instead.
            if (!Addressables.ReleaseInstance(gameObject))
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        public static void InstantiateAsync(AssetReference reference, GameObject stateGameObject, Action<GameObject> onComplete)
        {
            reference.InstantiateAsync().Completed += (handle =>
            {
                var instance = handle.Result;
                if (stateGameObject != null && stateGameObject.activeInHierarchy)
                {
                    onComplete(instance);
                }
                else
                {
                    ReleaseAndDestroy(instance);
                }
            });
        }

        public static void LoadAssetAsync<T>(AssetReference reference, GameObject stateGameObject, Action<T> onComplete)
        {
            // Three cases. A finished existing operation is handled at once, a running one gets a
            // completion callback, and a reference with no valid operation starts a new load.
            bool isValid = reference.IsValid();
            var handle = reference.OperationHandle;
            if (isValid && handle.IsDone)
            {
                HandleCompleted(handle, reference, stateGameObject, onComplete);
            }
            else if (isValid)
            {
                handle.Completed += h =>
                {
                    HandleCompleted(h, reference, stateGameObject, onComplete);
                };
            }
            else
            {
                reference.LoadAssetAsync<T>().CompletedTypeless += h =>
                {
                    HandleCompleted(h, reference, stateGameObject, onComplete);
                };
            }
        }

        public static void Release(AssetReference reference)
        {
            // A release requested while the load is still running is deferred until it completes.
            if (reference.IsValid() && !reference.IsDone)
            {
                reference.OperationHandle.Completed += _ =>
                {
                    reference.ReleaseAsset();
                };
            }
            else
            {
                reference.ReleaseAsset();
            }
        }

        private static void HandleCompleted<T>(AsyncOperationHandle handle, AssetReference reference, GameObject stateGameObject, Action<T> onComplete)
        {
            if (stateGameObject != null && stateGameObject.activeInHierarchy)
            {
                // The typeless result is cast to T, so the caller's T must match the loaded asset
                // type.
                onComplete((T)handle.Result);
            }
            else
            {
                reference.ReleaseAsset();
            }
        }
    }
}
