// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable tasks whose continuations run on the engine loop's thread inside the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum DelayType
    {
        DeltaTime,
        Realtime
    }

    public enum PlayerLoopTiming
    {
        Update,
        LastPostLateUpdate
    }

    internal class UniTaskPromise
    {
        private bool _completed;
        private ExceptionDispatchInfo _error;
        private Action _continuations;

        public bool IsCompleted => _completed;

        /// <summary>
        /// Any number of continuations can be attached, and each one runs on completion. A UniTask
        /// returned by a UniTask async method may be awaited only once and throws on a second
        /// await.
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            if (_completed)
            {
                continuation();
            }
            else
            {
                _continuations += continuation;
            }
        }

        public bool TrySetResult()
        {
            return TryComplete(null);
        }

        public bool TrySetException(Exception exception)
        {
            return TryComplete(ExceptionDispatchInfo.Capture(exception));
        }

        protected bool TryComplete(ExceptionDispatchInfo error)
        {
            if (_completed)
            {
                return false;
            }

            _completed = true;
            _error = error;
            var continuations = _continuations;
            _continuations = null;
            continuations?.Invoke();
            return true;
        }

        public void ThrowIfFailed()
        {
            if (!_completed)
            {
                throw new InvalidOperationException("The task has not completed yet.");
            }

            _error?.Throw();
        }
    }

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        private T _result;

        public bool TrySetResult(T result)
        {
            if (IsCompleted)
            {
                return false;
            }

            _result = result;
            return TryComplete(null);
        }

        public T GetResult()
        {
            ThrowIfFailed();
            return _result;
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _promise;

        internal UniTask(UniTaskPromise promise)
        {
            _promise = promise;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        // Resumes on a later frame than the one it is called in.
        public static UniTask Yield()
        {
            var promise = new UniTaskPromise();
            var frame = Time.frameCount;
            UniTaskLoop.Add(() =>
            {
                if (Time.frameCount <= frame)
                {
                    return false;
                }

                promise.TrySetResult();
                return true;
            });
            return new UniTask(promise);
        }

        // Checked once a frame against Time.time (DeltaTime) or Time.unscaledTime (Realtime); the timing only names the frame phase.
        // A cancelled token ends the wait with an OperationCanceledException, checked on the same frame poll.
        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var promise = new UniTaskPromise();
            var seconds = millisecondsDelay / 1000f;
            var realtime = delayType == DelayType.Realtime;
            var start = realtime ? Time.unscaledTime : Time.time;
            UniTaskLoop.Add(() =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    promise.TrySetException(new OperationCanceledException(cancellationToken));
                    return true;
                }

                var now = realtime ? Time.unscaledTime : Time.time;
                if (now - start < seconds)
                {
                    return false;
                }

                promise.TrySetResult();
                return true;
            });
            return new UniTask(promise);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return Delay(millisecondsDelay, ignoreTimeScale ? DelayType.Realtime : DelayType.DeltaTime, delayTiming, cancellationToken);
        }

        /// <summary>
        /// The cancellationToken is never checked and delayTiming is ignored, so a cancelled token
        /// does not end this wait. UniTask's DelayFrame ends the wait with an
        /// OperationCanceledException instead.
        /// </summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming, CancellationToken cancellationToken)
        {
            var promise = new UniTaskPromise();
            var frame = Time.frameCount + delayFrameCount;
            UniTaskLoop.Add(() =>
            {
                if (Time.frameCount < frame)
                {
                    return false;
                }

                promise.TrySetResult();
                return true;
            });
            return new UniTask(promise);
        }

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            var all = tasks.ToArray();
            var results = new T[all.Length];
            var promise = new UniTaskPromise<T[]>();
            var remaining = all.Length;
            if (remaining == 0)
            {
                promise.TrySetResult(results);
            }

            for (var i = 0; i < all.Length; i++)
            {
                var index = i;
                var awaiter = all[i].GetAwaiter();
                Action onDone = () =>
                {
                    try
                    {
                        results[index] = awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        promise.TrySetException(e);
                        return;
                    }

                    if (--remaining == 0)
                    {
                        promise.TrySetResult(results);
                    }
                };
                awaiter.OnCompleted(onDone);
            }

            return new UniTask<T[]>(promise);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise _promise;

            internal Awaiter(UniTaskPromise promise)
            {
                _promise = promise;
            }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public void GetResult()
            {
                _promise?.ThrowIfFailed();
            }

            public void OnCompleted(Action continuation)
            {
                if (_promise == null)
                {
                    continuation();
                }
                else
                {
                    _promise.OnCompleted(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> _promise;

        internal UniTask(UniTaskPromise<T> promise)
        {
            _promise = promise;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise<T> _promise;

            internal Awaiter(UniTaskPromise<T> promise)
            {
                _promise = promise;
            }

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public T GetResult()
            {
                return _promise == null ? default : _promise.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                if (_promise == null)
                {
                    continuation();
                }
                else
                {
                    _promise.OnCompleted(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
