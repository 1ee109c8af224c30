// Stand-in for UniTask (namespace UniRx.Async): awaitable tasks whose continuations and waits run on the frame loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx.Async {
    public enum PlayerLoopTiming { Initialization, EarlyUpdate, FixedUpdate, PreUpdate, Update, PreLateUpdate, PostLateUpdate }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask {
        readonly Task _task;
        public UniTask(Task task) { _task = task; }
        internal Task task => _task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => task.GetAwaiter();
        public bool IsCompleted => task.IsCompleted;
        public static UniTask CompletedTask => default;

        /// <summary>Waits this many milliseconds of game time (scaled unless ignoreTimeScale).</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) {
            Func<float> now = () => ignoreTimeScale ? Time.unscaledTime : Time.time;
            var end = now() + millisecondsDelay / 1000f;
            return WaitUntil(() => now() >= end - 1e-5f, delayTiming, cancellationToken);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) {
            var end = Time.frameCount + delayFrameCount;
            return WaitUntil(() => Time.frameCount >= end, delayTiming, cancellationToken);
        }

        /// <summary>Checks the predicate once each frame until it holds.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) {
            var done = new TaskCompletionSource<bool>();
            // The timing argument is ignored in this stub: every wait is checked on the one frame
            // loop, unlike UniTask, which runs it in the chosen player-loop phase.
            Engine.EachFrame(() => {
                if (cancellationToken.IsCancellationRequested) { done.TrySetCanceled(cancellationToken); return false; }
                try {
                    if (!predicate()) return true;
                    done.TrySetResult(true);
                } catch (Exception e) { done.TrySetException(e); }
                return false;
            });
            return new UniTask(Engine.Own(done.Task));
        }
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T> {
        readonly Task<T> _task;
        public UniTask(Task<T> task) { _task = task; }
        public TaskAwaiter<T> GetAwaiter() => (_task ?? Task.FromResult(default(T))).GetAwaiter();
        public static implicit operator UniTask(UniTask<T> t) => new UniTask(t._task);
    }

    public static class UniTaskExtensions {
        /// <summary>Runs without awaiting; an exception is logged.</summary>
        public static async void Forget(this UniTask task) {
            try { await task; }
            catch (OperationCanceledException) { }
            catch (Exception e) { Debug.LogException(e); }
        }
        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();
    }

    public struct UniTaskMethodBuilder {
        AsyncTaskMethodBuilder _inner;
        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { _inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(Engine.Own(_inner.Task));
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _inner.SetStateMachine(stateMachine);
        public void SetResult() => _inner.SetResult();
        public void SetException(Exception exception) => _inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine {
            _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
            Engine.AwaitingOutside(awaiter);
        }
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine {
            _inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
            Engine.AwaitingOutside(awaiter);
        }
    }

    public struct UniTaskMethodBuilder<T> {
        AsyncTaskMethodBuilder<T> _inner;
        public static UniTaskMethodBuilder<T> Create() => new UniTaskMethodBuilder<T> { _inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>((Task<T>)Engine.Own(_inner.Task));
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => _inner.SetResult(result);
        public void SetException(Exception exception) => _inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine {
            _inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
            Engine.AwaitingOutside(awaiter);
        }
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine {
            _inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
            Engine.AwaitingOutside(awaiter);
        }
    }
}
