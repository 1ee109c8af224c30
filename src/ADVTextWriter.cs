using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;

/// <summary>
/// Types a text into its Text one character per writeTime seconds of game time. Skip shows the
/// rest at once; onEndWriteAsObservable tells the end either way.
/// </summary>
public class ADVTextWriter : MonoBehaviour
{
	[SerializeField]
	private Text _textUI = null;
	[SerializeField]
	private float _writeTime = 0.03f;

	private bool _isSkip = false;
	private Subject<Unit> _onEndWriteSubject = new Subject<Unit>();

	public float writeTime { get => _writeTime; set => _writeTime = value; }
	public bool isWriting { get; private set; } = false;
	public IObservable<Unit> onEndWriteAsObservable { get => _onEndWriteSubject; }

	public async UniTask WriteAsync(string text, string startText = "")
	{
		_isSkip = false;
		isWriting = true;
		float startTime = Time.time;

		while (!_isSkip)
		{
			int count = _writeTime <= 0 ? text.Length : Mathf.Min(text.Length, Mathf.FloorToInt((Time.time - startTime) / _writeTime));
			_textUI.text = startText + text.Substring(0, count);
			if (count >= text.Length)
			{
				break;
			}
			await UniTask.DelayFrame(1);
		}

		_textUI.text = startText + text;
		isWriting = false;
		_onEndWriteSubject.OnNext(Unit.Default);
	}

	public void Skip()
	{
		_isSkip = true;
	}
}
