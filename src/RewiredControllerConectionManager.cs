/*
 * Keeps one persistent input hub over Rewired. It exposes the controller connect, disconnect and
 * pre-disconnect events as shared observables. It forwards the first Rewired player's input into a
 * subject, which callers read through a filter that drops events while isLock is set. The player 0
 * delegate is attached in Awake, reattached when controller 0 connects and removed just before it
 * disconnects. Changing isLock fires the serialized lock or unlock event, but only on an actual
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Rewired;
using System.Linq;
using UnityEngine.Events;

public class RewiredControllerConectionManager : MonoBehaviour
{
	/// <summary>
	/// FromEvent adds a Rewired handler for each subscriber and removes it when that subscription
	/// is disposed.
	/// </summary>
	public static readonly IObservable<ControllerStatusChangedEventArgs>
	ControllerConnectedAsObservable =
		Observable
		.FromEvent<ControllerStatusChangedEventArgs>(
			handler => ReInput.ControllerConnectedEvent += handler,
			handler => ReInput.ControllerConnectedEvent -= handler
		);

	public static readonly IObservable<ControllerStatusChangedEventArgs>
	ControllerDisconnectedAsObservable =
		Observable
		.FromEvent<ControllerStatusChangedEventArgs>(
			handler => ReInput.ControllerDisconnectedEvent += handler,
			handler => ReInput.ControllerDisconnectedEvent -= handler
		);

	public static readonly IObservable<ControllerStatusChangedEventArgs>
	ControllerPreDisconnectAsObservable =
		Observable
		.FromEvent<ControllerStatusChangedEventArgs>(
			handler => ReInput.ControllerPreDisconnectEvent += handler,
			handler => ReInput.ControllerPreDisconnectEvent -= handler
		);

	private static RewiredControllerConectionManager _instance = null;

	private List<Subject<InputActionEventData>> _inputActionSubjectList = new List<Subject<InputActionEventData>>();

	// インプット受け取るかのロック
	private bool _isLock = false;

	public static bool isLock
	{
		get
		{
			// The static lock and input members go through the single instance, so they need Awake
			// to have run.
			return _instance._isLock;
		}
		set
		{
			if (_instance._isLock == value)
			{
				return;
			}

			_instance._isLock = value;

			if (_instance._isLock)
			{
				_instance._onLockEvent.Invoke();
			}
			else
			{
				_instance._onUnlockEvent.Invoke();
			}
		}
	}

	/// <summary> プレイヤーのインプットを取得 </summary>
	public static IReadOnlyList<IObservable<InputActionEventData>> inputActionAsObservableList
	{
		get
		{
			// Builds a fresh list of filtered views on each read. The lock is checked per event,
			// so a subscription made while unlocked still drops events if the lock is set later.
			return 
			_instance._inputActionSubjectList
			.Select(m => m.Where(_ => !isLock)).ToList();
		}
	}

	public static IObservable<InputActionEventData> firstPlayerInputActionAsObservable
	{
		get
		{
			// Player 0's stream, the only subject that Awake creates.
			return inputActionAsObservableList[0];
		}
	}

	[SerializeField]
	private UnityEvent _onLockEvent = new UnityEvent();

	[SerializeField]
	private UnityEvent _onUnlockEvent = new UnityEvent();

	private void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;

		DontDestroyOnLoad(gameObject);

		// Slot 0 must exist before _OnFirstPlayerInput forwards any input into it.
		_inputActionSubjectList.Add(new Subject<InputActionEventData>());

		ControllerConnectedAsObservable
		.Subscribe(_OnControllerConnected)
		.AddTo(this);

		ControllerDisconnectedAsObservable
		.Subscribe(_OnControllerDisconnected)
		.AddTo(this);

		ControllerPreDisconnectAsObservable
		.Subscribe(_OnControllerPreDisconnect)
		.AddTo(this);

		_AttachToFirstPlayerInputEvent();
	}

	private void _AttachToFirstPlayerInputEvent()
	{
		if (ReInput.players.playerCount <= 0)
		{
			return;
		}

		Player player = ReInput.players.GetPlayer(0);

		// ダブリをなくすため
		_RemoveFirstPlayerInputEvent();
		// Without the removal above, each connect of controller 0 would add another delegate and
		// forward every input once more.
		player.AddInputEventDelegate(_OnFirstPlayerInput);
	}

	private void _RemoveFirstPlayerInputEvent()
	{
		if (ReInput.players.playerCount <= 0)
		{
			return;
		}

		Player player = ReInput.players.GetPlayer(0);
		player.RemoveInputEventDelegate(_OnFirstPlayerInput);
	}

	private void _OnFirstPlayerInput(InputActionEventData eventData)
	{
		_inputActionSubjectList[0].OnNext(eventData);
	}

	private void _OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller was connected! Name : " + args.name + " Id : " + args.controllerId + " Type : " + args.controllerType);

		if (args.controllerId == 0)
		{
			_AttachToFirstPlayerInputEvent();
		}
	}

	private void _OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller was disconnected! Name : " + args.name + " Id : " + args.controllerId + " Type : " + args.controllerType);
	}

	private void _OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller was pre disconnected! Name : " + args.name + " Id : " + args.controllerId + " Type : " + args.controllerType);

		if (args.controllerId == 0)
		{
			_RemoveFirstPlayerInputEvent();
		}
	}
}
