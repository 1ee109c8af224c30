using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Async;

/// <summary>
/// Runs a scenario line by line: each TextLineData goes to the command of its name in commandMap,
/// which the Adv*Customize components fill in their Awake. A command that sets isBreak ends the
/// run; the end is told through onEndAsObservable, whose handlers may start the next run.
/// </summary>
public class AdvExecuter : MonoBehaviour, IAdvExecuter
{
	/// <summary>
	/// Arguments and control flags for one command.
	/// </summary>
	private class CustomEventArgs : ICustomEventArgs
	{
		public IReadOnlyList<string> args { get; }
		public bool isBreak { get; set; }
		public IAdvExecuter executer { get; }
		public Func<bool> isNextTextGetter { get; }

		public CustomEventArgs(IReadOnlyList<string> setArgs, IAdvExecuter setExecuter, Func<bool> setIsNextTextGetter)
		{
			args = setArgs;
			executer = setExecuter;
			isNextTextGetter = setIsNextTextGetter;
		}
	}

	public Dictionary<string, Func<ICustomEventArgs, UniTask>> commandMap { get; } = new Dictionary<string, Func<ICustomEventArgs, UniTask>>();
	public bool isQuit { get; private set; } = false;
	public bool isSkip { get; private set; } = false;
	public TextData currentTextData { get; private set; } = null;

	private int _currentIndex = 0;
	private Subject<Unit> _onEndSubject = new Subject<Unit>();
	private Subject<TextLineData> _onCommandExecuteSubject = new Subject<TextLineData>();

	public IObservable<Unit> onEndAsObservable { get => _onEndSubject; }
	public IObservable<TextLineData> onCommandExecuteAsObservable { get => _onCommandExecuteSubject; }

	/// <summary>
	/// While skipping, every wait for the advance input passes at once.
	/// </summary>
	public void Skip(bool flag)
	{
		isSkip = flag;
	}

	/// <summary>
	/// The run goes on from this line index after the current command; -1 (a line not found)
	/// leaves it on the next line.
	/// </summary>
	public void SkipCurrentIndex(int index)
	{
		if (index >= 0)
		{
			_currentIndex = index;
		}
	}

	public UniTask ExecuteScenario(string text)
	{
		return ExecuteScenario(new TextData(text));
	}

	public async UniTask ExecuteScenario(TextData textData)
	{
		currentTextData = textData;
		_currentIndex = 0;
		Func<bool> isNextTextGetter = () => isSkip || textData.isNextTextGetter();

		while (!isQuit && _currentIndex < textData.textLineList.Count)
		{
			var line = textData.textLineList[_currentIndex];
			_currentIndex++;

			if (!commandMap.TryGetValue(line.name, out var command))
			{
				Debug.LogError($"command<{line.name}> is not registered");
				continue;
			}

			var arg = new CustomEventArgs(line.args, this, isNextTextGetter);
			_onCommandExecuteSubject.OnNext(line);
			await command(arg);
			if (arg.isBreak)
			{
				break;
			}
		}

		_onEndSubject.OnNext(Unit.Default);
	}

	private void OnDestroy()
	{
		isQuit = true;
	}
}
