/*
 * Declares observable streams for selectable UI events (select, deselect, move and close), plus a
 * button variant that adds a submit stream. Subscribers receive Unity's event data objects.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UniRx;

public interface IObservableButtonHandler : IObservableSelectableHandler
{
    IObservable<BaseEventData> onSubmitAsObservable { get; }
}

public interface IObservableSelectableHandler
{
    IObservable<BaseEventData> onSelectAsObservable { get; }
    IObservable<BaseEventData> onDeselectAsObservable { get; }
    IObservable<AxisEventData> onMoveAsObservable { get; }
    IObservable<BaseEventData> onCloseAsObservable { get; }
}
