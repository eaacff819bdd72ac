// Stand-in for UniTask's engine bridges (Cysharp.Threading.Tasks): awaiting an engine AsyncOperation and turning an Addressables handle into a UniTask.
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        // The operation is polled once a frame until isDone.
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone)
            {
                return default(UniTask).GetAwaiter();
            }

            var promise = new UniTaskPromise();
            UniTaskLoop.Add(() =>
            {
                if (!asyncOperation.isDone)
                {
                    return false;
                }

                promise.TrySetResult();
                return true;
            });
            return new UniTask(promise).GetAwaiter();
        }

        // A failed handle makes the task throw its OperationException.
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle)
        {
            var promise = new UniTaskPromise<T>();
            Action<AsyncOperationHandle<T>> onCompleted = h =>
            {
                if (h.Status == AsyncOperationStatus.Failed)
                {
                    promise.TrySetException(h.OperationException ?? new Exception("The operation failed."));
                }
                else
                {
                    promise.TrySetResult(h.Result);
                }
            };
            handle.Completed += onCompleted;
            return new UniTask<T>(promise);
        }
    }
}
