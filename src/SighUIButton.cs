/*
 * A Button that republishes select, deselect, submit, move and cancel as UniRx streams through
 * IObservableButtonHandler, which SelectableAnimatorBase subscribes to. Each handler first runs
 * the base Button behaviour where one exists, then emits on its subject. Cancel invokes the
 * serialized _onCancelEvent and then emits on the close stream. Select, submit and cancel also log
 * the object's name.
 */
using UniRx;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// オリジナルイベントを持つ
/// </summary>
public class SighUIButton : Button, ICancelHandler, IObservableButtonHandler
{
    [SerializeField] 
    private UnityEvent _onCancelEvent = new UnityEvent();

    #region IObservableButtonHandler

    private Subject<BaseEventData> _onSelectSubject = new Subject<BaseEventData>();
    private Subject<BaseEventData> _onDeselectSubject = new Subject<BaseEventData>();
    private Subject<BaseEventData> _onSubmitSubject = new Subject<BaseEventData>();
    private Subject<AxisEventData> _onMoveSubject = new Subject<AxisEventData>();
    private Subject<BaseEventData> _onCloseSubject = new Subject<BaseEventData>();

    public IObservable<BaseEventData> onSelectAsObservable
    {
        get { return _onSelectSubject; }
    }

    public IObservable<BaseEventData> onDeselectAsObservable
    {
        get { return _onDeselectSubject; }
    }

    public IObservable<BaseEventData> onSubmitAsObservable
    {
        get { return _onSubmitSubject; }
    }
    
    public IObservable<AxisEventData> onMoveAsObservable
    {
        get { return _onMoveSubject; }
    }
    

    public IObservable<BaseEventData> onCloseAsObservable
    {
        get { return _onCloseSubject; }
    }

    #endregion // IObservableButtonHandler

    #region UnityEvent

    public override void OnSelect(BaseEventData eventData)
    {
        // A disabled component ignores selection: no highlight change and no onSelect event, so
        // the animators tied to it do not react.
        if (!enabled)
        {
            return;
        }

        Debug.Log("Select " + gameObject.name);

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

        // Subscribers see the move after base.OnMove has already applied navigation.
        _onMoveSubject.OnNext(eventData);

        // selectedObject is read after navigation. If the object it names is inactive in the
        // hierarchy, the event data is reset.
        if (!eventData.selectedObject)
        {
            return;
        }

        if (!eventData.selectedObject.activeInHierarchy)
        {
            eventData.Reset();
        }
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        Debug.Log("Submit " + gameObject.name);

        // base.OnSubmit presses the button, so onClick listeners run before onSubmit stream
        // subscribers.
        base.OnSubmit(eventData);

        _onSubmitSubject.OnNext(eventData);
    }

    public void OnCancel(BaseEventData eventData)
    {
        Debug.Log("Cancel " + gameObject.name);

        // Inspector listeners run before close-stream subscribers.
        _onCancelEvent.Invoke();

        _onCloseSubject.OnNext(eventData);
    }

    #endregion // UnityEvent
}
