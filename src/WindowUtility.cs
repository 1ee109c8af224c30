/*
 * Opens and closes a window with scale tweens and keeps its direct children's active state in step
 * with whether this component is enabled. Open enables it and grows the scale from (0.5, 0, 1) to
 * 1. Close shrinks Y to 0 while widening X to 1.5, then disables the component unless Open ran in
 * the meantime.
 */
using DG.Tweening;
using Sigh;
using UnityEngine;
using UnityEngine.Events;

public class WindowUtility : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _onOpenEvent = new UnityEvent();
    [SerializeField]
    private UnityEvent _onCloseEvent = new UnityEvent();

    private bool _isOpening = false;

    private void OnEnable()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs in the editor, so toggling the component there also shows or hides the children.
    /// </summary>
    private void OnValidate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }

    public void Open()
    {
        _isOpening = true;
        enabled = true;
        transform.localScale = new Vector3(0.5f, 0, 1);
        transform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack).AddTo(this);
        transform.DOScaleX(1, 0.15f).SetEase(Ease.OutBack).AddTo(this);
        _onOpenEvent.Invoke();
    }

    public void Close()
    {
        _isOpening = false;
        transform.DOScaleY(0, 0.2f).SetEase(Ease.OutBack);
        transform.DOScaleX(1.5f, 0.23f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // _isOpening is true here only if Open was called during the close tween.
            enabled = _isOpening;
        });
        _onCloseEvent.Invoke();
    }
}
