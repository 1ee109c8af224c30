using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;

/// <summary>
/// A message text with its typewriter. StartTextView shows a TextData: lines named in
/// customEventMap run that event, other lines are typed, and the advance input skips the typing.
/// </summary>
public class ADVText : MonoBehaviour
{
	public class CustomEventArgs
	{
		public IReadOnlyList<string> args { get; }

		public CustomEventArgs(IReadOnlyList<string> setArgs)
		{
			args = setArgs;
		}
	}

	[SerializeField]
	private Text _textUI = null;
	[SerializeField]
	private ADVTextWriter _textWriter = null;

	public Text textUI { get => _textUI; }
	public ADVTextWriter textWriter { get => _textWriter; }
	public bool isRunning { get; private set; } = false;
	public Dictionary<string, Func<CustomEventArgs, UniTask>> customEventMap { get; } = new Dictionary<string, Func<CustomEventArgs, UniTask>>();

	public void Clear()
	{
		_textUI.text = string.Empty;
	}

	public async UniTask StartTextView(TextData textData)
	{
		isRunning = true;
		foreach (var line in textData.textLineList)
		{
			if (customEventMap.TryGetValue(line.name, out var customEvent))
			{
				await customEvent(new CustomEventArgs(line.args));
				continue;
			}

			if (line.args.Count < 1)
			{
				continue;
			}
			var writing = _textWriter.WriteAsync(line.args[0], _textUI.text);
			await UniTask.DelayFrame(1);
			await UniTask.WaitUntil(() => textData.isNextTextGetter() || !_textWriter.isWriting);
			_textWriter.Skip();
			await writing;
		}
		isRunning = false;
	}
}
