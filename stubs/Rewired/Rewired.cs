// Stand-in for Rewired (a gamepad): player 0's actions and axes are set by the host, connects and disconnects are
// raised by the host; input event delegates get every action each frame, before the scripts' Update.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired {
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }

    public class ControllerStatusChangedEventArgs : EventArgs {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType) {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType;
        }
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    public struct InputActionEventData {
        readonly Player.Action _action;
        internal InputActionEventData(Player.Action action) { _action = action; }
        public string actionName => _action.name;
        public bool GetButton() => _action.held;
        public bool GetButtonDown() => _action.held && !_action.wasHeld;
        public bool GetButtonUp() => !_action.held && _action.wasHeld;
        public float GetAxis() => _action.axis;
    }

    public class Player {
        internal sealed class Action {
            public string name;
            public bool held, wasHeld, pressQueued;
            public float axis;
        }
        readonly Dictionary<string, Action> _actions = new Dictionary<string, Action>();
        readonly List<Action<InputActionEventData>> _delegates = new List<Action<InputActionEventData>>();
        public int id { get; }
        internal Player(int id) { this.id = id; }

        Action Get(string name) {
            if (!_actions.TryGetValue(name, out var action)) _actions[name] = action = new Action { name = name };
            return action;
        }
        public bool GetButton(string actionName) => Get(actionName).held;
        public bool GetButtonDown(string actionName) => new InputActionEventData(Get(actionName)).GetButtonDown();
        public bool GetButtonUp(string actionName) => new InputActionEventData(Get(actionName)).GetButtonUp();
        public float GetAxis(string actionName) => Get(actionName).axis;
        public bool GetAnyButton() => _actions.Values.Any(a => a.held);
        public void AddInputEventDelegate(Action<InputActionEventData> callback) => _delegates.Add(callback);
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback) => _delegates.RemoveAll(d => d == callback);

        /// <summary>The host presses the action for one frame.</summary>
        public void Press(string actionName) => Get(actionName).pressQueued = true;
        /// <summary>The host sets an axis; it stays until set again.</summary>
        public void SetAxis(string actionName, float value) => Get(actionName).axis = value;

        internal void Tick() {
            foreach (var a in _actions.Values) {
                a.wasHeld = a.held;
                a.held = a.pressQueued;
                a.pressQueued = false;
            }
            foreach (var a in _actions.Values.ToList())
                foreach (var d in _delegates.ToList()) {
                    try { d(new InputActionEventData(a)); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
        }

        internal void Clear() { _actions.Clear(); _delegates.Clear(); }
    }

    public static class ReInput {
        public sealed class PlayerHelper {
            internal readonly Player first = new Player(0);
            /// <summary>
            /// This is fixed at 1 here. In Rewired it is the number of players set up in the Input
            /// Manager.
            /// </summary>
            public int playerCount => 1;
            public Player GetPlayer(int playerId) => playerId == 0 ? first : null;
        }
        public sealed class ControllerHelper {
            internal ControllerType lastActive = ControllerType.Mouse;
            public ControllerType GetLastActiveControllerType() => lastActive;
        }
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        static string _connected;

        /// <summary>The host plugs in a gamepad as controller 0.</summary>
        public static void Connect(string name) {
            _connected = name;
            // Here, plugging in makes the joystick the last active controller type at once, and
            // unplugging sets it back to Mouse. Rewired instead follows whichever controller last
            // gave input.
            controllers.lastActive = ControllerType.Joystick;
            // The id is always 0 here. Rewired gives each connected joystick its own id.
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(name, 0, ControllerType.Joystick));
        }

        /// <summary>The host unplugs the gamepad: pre-disconnect, then disconnect.</summary>
        public static void Disconnect() {
            if (_connected == null) return;
            var args = new ControllerStatusChangedEventArgs(_connected, 0, ControllerType.Joystick);
            _connected = null;
            ControllerPreDisconnectEvent?.Invoke(args);
            controllers.lastActive = ControllerType.Mouse;
            ControllerDisconnectedEvent?.Invoke(args);
        }

        internal static void Tick() => players.first.Tick();
        internal static void Reset() {
            players.first.Clear();
            _connected = null;
            controllers.lastActive = ControllerType.Mouse;
            ControllerConnectedEvent = ControllerPreDisconnectEvent = ControllerDisconnectedEvent = null;
        }
    }
}
