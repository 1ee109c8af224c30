// Stand-in for UniRx: subjects, reactive properties and the operators the game calls, handed on to System.Reactive;
// AddTo, the triggers and ObserveEveryValueChanged run on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx {
    [Serializable]
    public struct Unit : IEquatable<Unit> {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable {
        readonly System.Reactive.Subjects.Subject<T> _inner = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => _inner.OnNext(value);
        public void OnError(Exception error) => _inner.OnError(error);
        public void OnCompleted() => _inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);
        public void Dispose() => _inner.Dispose();
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T> { T Value { get; } }

    /// <summary>A value that tells each new subscriber the current value, then every change.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable {
        readonly System.Reactive.Subjects.BehaviorSubject<T> _inner;
        public ReactiveProperty(T initialValue) { _inner = new System.Reactive.Subjects.BehaviorSubject<T>(initialValue); }
        public T Value {
            get => _inner.Value;
            set { if (!EqualityComparer<T>.Default.Equals(_inner.Value, value)) _inner.OnNext(value); }
        }
        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);
        public void Dispose() => _inner.OnCompleted();
    }

    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable {
        /// <summary>
        /// The value starts at default(T), so subscribers get that value at once, and a first
        /// source value equal to it is never passed on. In UniRx, ToReadOnlyReactiveProperty
        /// without an initial value sends nothing until the source gives its first value, and that
        /// first value is always passed on.
        /// </summary>
        readonly ReactiveProperty<T> _property = new ReactiveProperty<T>(default);
        readonly IDisposable _source;
        public ReadOnlyReactiveProperty(IObservable<T> source) { _source = source.Subscribe(new Observer<T>(v => _property.Value = v)); }
        public T Value => _property.Value;
        public IDisposable Subscribe(IObserver<T> observer) => _property.Subscribe(observer);
        public void Dispose() => _source.Dispose();
    }

    public class CompositeDisposable : IDisposable {
        readonly List<IDisposable> _items = new List<IDisposable>();
        public bool IsDisposed { get; private set; }
        public void Add(IDisposable item) {
            if (IsDisposed) item.Dispose();
            else _items.Add(item);
        }
        public bool Remove(IDisposable item) {
            if (!_items.Remove(item)) return false;
            item.Dispose();
            return true;
        }
        public void Clear() {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items) item.Dispose();
        }
        public void Dispose() {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }
    }

    sealed class Observer<T> : IObserver<T> {
        readonly Action<T> _next; readonly Action<Exception> _error; readonly Action _completed;
        public Observer(Action<T> next, Action<Exception> error = null, Action completed = null) { _next = next; _error = error; _completed = completed; }
        public void OnNext(T value) => _next(value);
        /// <summary>
        /// With no error handler, the error is only logged here. UniRx rethrows it.
        /// </summary>
        public void OnError(Exception error) { if (_error != null) _error(error); else Debug.LogException(error); }
        public void OnCompleted() => _completed?.Invoke();
    }

    public static class ObservableExtensions {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new Observer<T>(onNext));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => source.Subscribe(new Observer<T>(onNext, null, onCompleted));
    }

    public static class Observable {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        /// <summary>
        /// Take(1) simply completes if the source ends without a value. UniRx's First sends an
        /// InvalidOperationException in that case.
        /// </summary>
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.Take(source, 1);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler) => Rx.FromEvent(addHandler, removeHandler);
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
    }

    public static class DisposableExtensions {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable {
            container.Add(disposable);
            return disposable;
        }
        /// <summary>Disposed when that GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable {
            if (!gameObject) { disposable.Dispose(); return disposable; }
            Triggers.ObservableTrigger.Of(gameObject).destroy.Subscribe(new Observer<Unit>(_ => disposable.Dispose()));
            return disposable;
        }
    }

    public static class ObserveExtensions {
        /// <summary>Tells the value at its first poll (the next frame), then each change, checked once a frame; ends when a Unity source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class =>
            Rx.Create<TProperty>(observer => {
                var stopped = false;
                var first = true;
                TProperty last = default;
                // UniRx sends the current value at once on subscribe. Here even the first value
                // comes only from the first poll.
                Engine.EachUpdate(() => {
                    if (stopped) return false;
                    if (source is UnityEngine.Object o && !o) { observer.OnCompleted(); return false; }
                    TProperty now;
                    try { now = propertySelector(source); } catch (Exception e) { observer.OnError(e); return false; }
                    if (first || !EqualityComparer<TProperty>.Default.Equals(now, last)) { first = false; last = now; observer.OnNext(now); }
                    return !stopped;
                });
                return () => stopped = true;
            });
    }

    public static class UnityEventExtensions {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Rx.Create<Unit>(observer => {
                UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return () => unityEvent.RemoveListener(call);
            });
        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Rx.Create<T>(observer => {
                UnityAction<T> call = observer.OnNext;
                unityEvent.AddListener(call);
                return () => unityEvent.RemoveListener(call);
            });
        public static IObservable<Unit> OnClickAsObservable(this UnityEngine.UI.Button button) => button.onClick.AsObservable();
    }
}

namespace UniRx.Triggers {
    /// <summary>The hidden component behind the triggers: it reports its GameObject's messages.</summary>
    public sealed class ObservableTrigger : MonoBehaviour {
        internal readonly Subject<Unit> destroy = new Subject<Unit>(), update = new Subject<Unit>(), enable = new Subject<Unit>(), disable = new Subject<Unit>();
        internal static ObservableTrigger Of(GameObject go) => go.GetComponent<ObservableTrigger>() ?? go.AddComponent<ObservableTrigger>();
        void Update() => update.OnNext(Unit.Default);
        void OnEnable() => enable.OnNext(Unit.Default);
        void OnDisable() => disable.OnNext(Unit.Default);
        /// <summary>
        /// Only the destroy stream completes here. UniRx also completes the UpdateAsObservable
        /// stream when the GameObject is destroyed.
        /// </summary>
        void OnDestroy() { destroy.OnNext(Unit.Default); destroy.OnCompleted(); }
    }

    public static class ObservableTriggerExtensions {
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) =>
            !component || !component.gameObject ? Rx.Return(Unit.Default) : ObservableTrigger.Of(component.gameObject).destroy;
        public static IObservable<Unit> UpdateAsObservable(this Component component) => ObservableTrigger.Of(component.gameObject).update;
        public static IObservable<Unit> OnEnableAsObservable(this Component component) => ObservableTrigger.Of(component.gameObject).enable;
        public static IObservable<Unit> OnDisableAsObservable(this Component component) => ObservableTrigger.Of(component.gameObject).disable;
    }
}
