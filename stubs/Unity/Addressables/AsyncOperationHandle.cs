// Stand-in for Addressables' operation handles (UnityEngine.ResourceManagement.AsyncOperations): a shared, reference-counted operation that completes with a result or an exception.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // Assets are registered in memory, so no bytes are ever downloaded.
    public struct DownloadStatus
    {
        public bool IsDone;

        public float Percent => IsDone ? 1f : 0f;
    }

    internal sealed class ResourceOperation
    {
        private readonly List<(Delegate Key, Action Run)> _callbacks = new List<(Delegate Key, Action Run)>();

        public AsyncOperationStatus Status;
        public object Result;
        public Exception Exception;
        public int RefCount = 1;
        public Action OnReleased;

        public bool IsDone => Status != AsyncOperationStatus.None;
        public bool IsValid => RefCount > 0;

        public void AddCallback(Delegate key, Action run)
        {
            if (IsDone)
            {
                Invoke(run);
            }
            else
            {
                _callbacks.Add((key, run));
            }
        }

        public void RemoveCallback(Delegate key)
        {
            var index = _callbacks.FindIndex(c => c.Key == key);
            if (index >= 0)
            {
                _callbacks.RemoveAt(index);
            }
        }

        public void Complete(object result, Exception exception)
        {
            Result = result;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            var callbacks = _callbacks.ToArray();
            _callbacks.Clear();
            foreach (var callback in callbacks)
            {
                Invoke(callback.Run);
            }
        }

        public void Release()
        {
            if (--RefCount == 0)
            {
                OnReleased?.Invoke();
            }
        }

        private static void Invoke(Action run)
        {
            try
            {
                run();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly ResourceOperation Op;

        internal AsyncOperationHandle(ResourceOperation op)
        {
            Op = op;
        }

        internal bool IsValid => Op != null && Op.IsValid;

        public bool IsDone => !IsValid || Op.IsDone;

        public object Result => Checked(Op).Result;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                var op = Checked(Op);
                op.AddCallback(value, () => value(new AsyncOperationHandle(op)));
            }
            remove { Op?.RemoveCallback(value); }
        }

        internal static ResourceOperation Checked(ResourceOperation op)
        {
            if (op == null || !op.IsValid)
            {
                throw new Exception("Attempting to use an invalid operation handle");
            }

            return op;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly ResourceOperation Op;

        internal AsyncOperationHandle(ResourceOperation op)
        {
            Op = op;
        }

        public bool IsDone => Op == null || !Op.IsValid || Op.IsDone;

        public bool IsValid() => Op != null && Op.IsValid;

        // Nothing is downloaded or loaded in steps here: the operation is either not done or done.
        public float PercentComplete => AsyncOperationHandle.Checked(Op).IsDone ? 1f : 0f;

        public DownloadStatus GetDownloadStatus() => new DownloadStatus { IsDone = AsyncOperationHandle.Checked(Op).IsDone };

        public AsyncOperationStatus Status => AsyncOperationHandle.Checked(Op).Status;

        public TObject Result => AsyncOperationHandle.Checked(Op).Result is TObject result ? result : default;

        public Exception OperationException => AsyncOperationHandle.Checked(Op).Exception;

        /// <summary>
        /// A handler added after the operation is done runs at once, inside the add, so before the
        /// += returns; Addressables instead defers such a handler to its next update.
        /// </summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                var op = AsyncOperationHandle.Checked(Op);
                op.AddCallback(value, () => value(new AsyncOperationHandle<TObject>(op)));
            }
            remove { Op?.RemoveCallback(value); }
        }

        public event Action<AsyncOperationHandle> CompletedTypeless
        {
            add
            {
                var op = AsyncOperationHandle.Checked(Op);
                op.AddCallback(value, () => value(new AsyncOperationHandle(op)));
            }
            remove { Op?.RemoveCallback(value); }
        }
    }
}
