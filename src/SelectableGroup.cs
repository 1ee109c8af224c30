/*
 * A Selectable that groups buttons and republishes its own select, deselect, move and cancel
 * events as UniRx streams. Each Unity event handler runs the base Selectable behaviour where one
 * exists, then pushes the event data into the matching subject. Cancel instead invokes the
 * serialized _onCancelEvent and then emits on the close stream.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ボタンを一まとめにするグループ
/// グループに配下に入っているボタンはボタンのセレクトを取る
/// </summary>
public class SelectableGroup : Selectable, ICancelHandler, IObservableSelectableHandler
{
    [SerializeField]
    private UnityEvent _onCancelEvent = new UnityEvent();

    #region IObservableSelectableHandler

    /// <summary>
    /// The subjects are exposed only as IObservable, so listeners can subscribe but cannot emit.
    /// </summary>
    private Subject<BaseEventData> _onSelectSubject = new Subject<BaseEventData>();
    private Subject<BaseEventData> _onDeselectSubject = new Subject<BaseEventData>();
    private Subject<AxisEventData> _onMoveSubject = new Subject<AxisEventData>();
    private Subject<BaseEventData> _onCloseSubject = new Subject<BaseEventData>();

    public System.IObservable<BaseEventData> onSelectAsObservable
    {
        get { return _onSelectSubject; }
    }

    public System.IObservable<BaseEventData> onDeselectAsObservable
    {
        get { return _onDeselectSubject; }
    }

    public System.IObservable<AxisEventData> onMoveAsObservable
    {
        get { return _onMoveSubject; }
    }


    /// <summary>
    /// Fed by OnCancel; there is no separate close event.
    /// </summary>
    public System.IObservable<BaseEventData> onCloseAsObservable
    {
        get { return _onCloseSubject; }
    }

    #endregion // IObservableSelectableHandler

    #region UnityEvent

    public override void OnSelect(BaseEventData eventData)
    {
        // While this component is disabled, selection is ignored completely: neither the base
        // selection handling nor the stream fires.
        if (!enabled)
        {
            return;
        }

        base.OnSelect(eventData);

        _onSelectSubject.OnNext(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        if (!enabled)
        {
            return;
        }

        base.OnDeselect(eventData);

        _onDeselectSubject.OnNext(eventData);
    }

    public override void OnMove(AxisEventData eventData)
    {
        base.OnMove(eventData);

        _onMoveSubject.OnNext(eventData);
    }

    public virtual void OnCancel(BaseEventData eventData)
    {
        // Inspector listeners run before stream subscribers.
        _onCancelEvent.Invoke();

        _onCloseSubject.OnNext(eventData);
    }

    #endregion // UnityEvent

}
