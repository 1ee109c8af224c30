/*
 * Base for components that animate selection state. Awake finds an IObservableButtonHandler on the
 * same object and routes its select and deselect streams to _OnSelect and _OnDeselect. Both hooks
 * call _CancelControlledTween first, so a subclass that overrides it and calls base before
 * starting a tween stops its previous tween.
 */
using UniRx;
using UnityEngine;

/// <summary>
/// 選択状態を表示するUIのベースになるクラス
/// </summary>
public abstract class SelectableAnimatorBase : MonoBehaviour
{
    // SighUIButton.onSelect()を呼ぶためのIObservableSelectHandler
    private IObservableButtonHandler _selectHandler;

    protected virtual void Awake()
    {
        // 必要なコンポーネントを取得
        _selectHandler = GetComponent<IObservableButtonHandler>();
        // Without a handler only a warning is logged and no hooks are wired, so the subclass never
        // animates.
        if (_selectHandler == null)
        {
            Debug.LogWarning(gameObject.name + "." + nameof(SelectableAnimatorBase) + "\n IObservableSelectHandler is not found");
            return;
        }

        // 登録
        _selectHandler
            .onSelectAsObservable
            .Subscribe(_ => _OnSelect()).AddTo(this); // Selectした時に呼ばれる処理

        // Both subscriptions use AddTo(this), so they are disposed when this object is destroyed.
        _selectHandler
            .onDeselectAsObservable
            .Subscribe(_ => _OnDeselect()).AddTo(this); // Deselctした時の処理
    }


    // 進行中のアニメーションを中止する
    protected virtual void _CancelControlledTween()
    {
    }


    // Select状態の時に呼ばれる
    protected virtual void _OnSelect()
    {
        // 何かDOしてたら場合止める
        _CancelControlledTween();
    }


    // Select状態を解除した時に呼ばれる
    protected virtual void _OnDeselect()
    {
        // 何かDOしてたら場合止める
        _CancelControlledTween();
    }
}
