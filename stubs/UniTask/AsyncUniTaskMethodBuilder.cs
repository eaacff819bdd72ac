// Stand-in for UniTask's async method builders (Cysharp.Threading.Tasks): an `async UniTask` method runs synchronously until its first unfinished await.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    internal sealed class StateMachineRunner<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine StateMachine;

        public void Run()
        {
            StateMachine.MoveNext();
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return default;
        }

        /// <summary>
        /// This always gives a task backed by a promise, which is created here or by SetResult or
        /// SetException, even when the method finished synchronously. UniTask instead gives an
        /// already completed task, or a faulted one, with no promise in that case.
        /// </summary>
        public UniTask Task => new UniTask(_promise ??= new UniTaskPromise());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            (_promise ??= new UniTaskPromise()).TrySetResult();
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise()).TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        // The promise and runner are set on this builder before the state machine is copied into the runner, so the copy shares them.
        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            if (_moveNext == null)
            {
                var runner = new StateMachineRunner<TStateMachine>();
                _moveNext = runner.Run;
                runner.StateMachine = stateMachine;
            }

            return _moveNext;
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return default;
        }

        public UniTask<T> Task => new UniTask<T>(_promise ??= new UniTaskPromise<T>());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            (_promise ??= new UniTaskPromise<T>()).TrySetResult(result);
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise<T>()).TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
        }

        private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            if (_moveNext == null)
            {
                var runner = new StateMachineRunner<TStateMachine>();
                _moveNext = runner.Run;
                runner.StateMachine = stateMachine;
            }

            return _moveNext;
        }
    }
}
