/*
 * Keeps one persistent object that listens to Rewired controller connect, pre-disconnect and
 * disconnect events and records readable status text in serialized fields. Connecting stores the
 * device name and type. Either kind of disconnect resets the status to show no controller. A
 * current type field flips to Joystick on connect and to Mouse on disconnect.
 */
using UnityEngine;
using Rewired;

public class ControllerConnectManager : MonoBehaviour
{
	static ControllerConnectManager _instance;

	// プレイヤーが接続しているのコントローラー型
	[SerializeField, ReadOnly]
	private string _controllerStatus = string.Empty;

	// プレイヤーが直近で使ったコントローラ
	[SerializeField, ReadOnly]
	private string _inputControllerType = string.Empty;

	// プレイヤーが直近で使ったコントローラのRewired内のID
	private string _controllerID;

	// 直近で使ったコントローラ型
	private ControllerType _currentControllerType;

	// 新規で使われたコントローラ
	private ControllerType _newControllerType;

	private void Awake()
	{
		// Only the first instance registers the handlers, because a duplicate is destroyed before
		// it reaches the subscriptions.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);

		// コントローラー接続情報を購読
		ReInput.ControllerConnectedEvent += _OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += _OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent += _OnControllerPreDisconnect;
	}

	private void _OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);

		// The name is kept only for the controller whose Rewired id is 0.
		if (args.controllerId == 0)
		{
			_controllerID = args.name;
		}

		_controllerStatus = "*Controller Connected : " + args.name;

		_newControllerType = ReInput.controllers.GetLastActiveControllerType();
		_inputControllerType = "*Controller Type : " + args.controllerType.ToString();
		_currentControllerType = ControllerType.Joystick;
	}

	private void _OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
		_controllerStatus = "*Controller Connected : Nothing";
		_currentControllerType = ControllerType.Mouse;
	}

	private void _OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
		_controllerStatus = "*Controller Connected : Nothing";
	}
}
