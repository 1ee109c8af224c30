/*
 * Runs one text display inside a panel. StartTextView fades the panel in, lets ADVText show the
 * given TextData, and fades the panel out, raising the start and end events around this sequence.
 * DoAlpha tweens the back image and the text alpha together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TextAreaExecuter : MonoBehaviour
{
	[SerializeField]
	AlphaHideTween _hideTween;
	[SerializeField]
	ADVText _advText;
	[SerializeField]
	UnityEngine.Events.UnityEvent _onStartEvent = new UnityEngine.Events.UnityEvent();
	[SerializeField]
	UnityEngine.Events.UnityEvent _onEndEvent = new UnityEngine.Events.UnityEvent();
	[SerializeField]
	Image _textAreaBack;

	bool _isRunning = false;
	public bool visible
	{
		get => backImage.enabled;
		set
		{
			backImage.enabled = value;
			_advText.textUI.enabled = value;
		}
	}
	public Image backImage
	{
		get => _textAreaBack;
	}

	public ADVText advText { get => _advText; }

	/// <summary>
	/// True from the start of StartTextView until after the hide tween ends, or while ADVText
	/// itself is running text.
	/// </summary>
	public bool isRunning { get => _isRunning || _advText.isRunning; }

	public Dictionary<string, Func<ADVText.CustomEventArgs, UniRx.Async.UniTask>> customEventMap { get => _advText.customEventMap; }

	public async UniRx.Async.UniTask StartTextView(TextData textData)
	{
		// A call made while ADVText is already showing text returns at once without waiting or
		// raising events.
		if (_advText.isRunning)
		{
			return;
		}
		_isRunning = true;

		_advText.gameObject.SetActive(true);
		_onStartEvent.Invoke();
		_advText.Clear();
		bool _isEndAppear = false;
		// The appear observable's completion sets the flag, and the await polls it each frame
		// until then.
		_hideTween.Appear().Subscribe((_) => { }, () => { _isEndAppear = true; });
		await UniRx.Async.UniTask.WaitUntil(() => _isEndAppear);

		await _advText.StartTextView(textData);
		_isEndAppear = false;
		_hideTween.Hide().Subscribe((_) => { }, () => { _isEndAppear = true; });
		await UniRx.Async.UniTask.WaitUntil(() => _isEndAppear);


		_isRunning = false;
		_onEndEvent.Invoke();
	}

	void Awake()
	{
		if (_hideTween == null) { Debug.LogError("_hideTween is not valid"); }
		if (_advText == null) { Debug.LogError("_textArea is not valid"); }
		// If no back image is assigned, an Image on the same object is used.
		if (_textAreaBack == null) { _textAreaBack = GetComponent<Image>(); }
	}

	public DG.Tweening.Tween DoAlpha(float toAlpha, float duration)
	{
		return DG.Tweening.DOTween.To(() => _textAreaBack.color.a,
										(alpha) =>
										{
											_textAreaBack.color = new Color(_textAreaBack.color.r, _textAreaBack.color.g, _textAreaBack.color.b, alpha);
											_advText.textUI.color = new Color(_advText.textUI.color.r, _advText.textUI.color.g, _advText.textUI.color.b, alpha);
										},
										toAlpha, duration);
	}
}
