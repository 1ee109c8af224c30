/*
 * Runs a frame-by-frame countdown on an Image, showing the sprite for the whole seconds left and
 * publishing start, count-change and end events through subjects. CountStart disposes any running
 * subscription, subscribes to Update, then sets the time limit and emits the start event and the
 * first count synchronously. Each frame subtracts deltaTime and shows a new sprite whenever the
 * floor of the remaining time changes. At zero it emits 0 and then end, and disposes itself.
 * Cancel emits the same 0 and end pair, stops ticking and hides the image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class CountDown : MonoBehaviour
{
    /// <summary>
    /// Indexed by count: element n is shown while the remaining time rounds up to n.
    /// </summary>
    [SerializeField]
    private List<Sprite> _numberSpliteList = new List<Sprite>();
    private Image _image = default;

    private Subject<float> _onStartCountDownSubject = new Subject<float>();
    private Subject<int> _onCountChangeSubject = new Subject<int>();
    private Subject<Unit> _onEndCountDownSubject = new Subject<Unit>();

    private float _timeLimit = default;
    private bool _isActive = default;

    private System.IDisposable _disposable = default;

    public System.IObservable<float> onStartCountDownAsObservable => _onStartCountDownSubject;
    public System.IObservable<int> onCountChangeAsObservable => _onCountChangeSubject;
    public System.IObservable<Unit> onEndCountDownAsObservable => _onEndCountDownSubject;
    public Image image => _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
        if (_image == null)
        {
            Debug.LogError("image is not found");
        }
    }

    private void OnDestroy()
    {
        // Nothing to dispose if CountStart was never called.
        if (_disposable == default)
        {
            return;
        }
        _disposable.Dispose();
    }

    public void Cancel()
    {
        _isActive = false;
        _onCountChangeSubject.OnNext(0);
        _onEndCountDownSubject.OnNext(Unit.Default);

        if (_disposable != default)
        {
            _disposable.Dispose();
        }

        image.enabled = false;
    }

    public System.IDisposable CountStart(float second)
    {
        // Restarting replaces the previous subscription so only one countdown ticks at a time.
        if (_disposable != default)
        {
            _disposable.Dispose();
        }

        _disposable = this.UpdateAsObservable().Subscribe(_ =>
        {
            var preTimeLimit = _timeLimit;
            _timeLimit -= Time.deltaTime;
            if (_timeLimit <= 0)
            {
                _isActive = false;
                _onCountChangeSubject.OnNext(0);
                _onEndCountDownSubject.OnNext(Unit.Default);
                // Disposing from inside its own callback stops later frames; _disposable already
                // holds this subscription by the first Update.
                _disposable.Dispose();
                return;
            }

            // Example: 3.02 minus 0.03 gives 2.99, floors 3 and 2 differ, so countdown is
            // Ceil(2.99) = 3.
            if (Mathf.Floor(preTimeLimit) != Mathf.Floor(_timeLimit))
            {
                int countdown = (int)Mathf.Ceil(_timeLimit);

                Sprite sprite = null;
                // A count outside the list leaves the sprite null, which hides the image below.
                if (countdown >= 0 && countdown < _numberSpliteList.Count)
                {
                    sprite = _numberSpliteList[countdown];
                }

                _image.sprite = sprite;
                image.enabled = _image.sprite != null;
                _onCountChangeSubject.OnNext(countdown);
            }
        });
        _isActive = true;
        _timeLimit = second;

        _onStartCountDownSubject.OnNext(second);

        int _countdown = (int)Mathf.Ceil(_timeLimit);

        Sprite _sprite = null;
        if (_countdown >= 0 && _countdown < _numberSpliteList.Count)
        {
            _sprite = _numberSpliteList[_countdown];
        }

        _image.sprite = _sprite;
        image.enabled = _image.sprite != null;
        _onCountChangeSubject.OnNext(_countdown);

        // Disposing the returned handle stops ticking without emitting end.
        return _disposable;
    }
}
