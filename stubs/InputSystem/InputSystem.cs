// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the values PlayerInput sends with its
// messages, actions bound to a control path, and a device through which the host presses a key or button.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object _value;

        public InputValue(object value) => _value = value;

        public TValue Get<TValue>() where TValue : struct => (TValue)_value;
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabled = new();
        internal readonly string path;

        public InputAction(string name = null, string binding = null) => path = binding;

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!enabled.Contains(this))
                enabled.Add(this);
        }

        public void Disable() => enabled.Remove(this);

        internal void Perform() => performed?.Invoke(new CallbackContext());

        public struct CallbackContext { }
    }

    /// <summary>The host's keyboard, mouse and pad.</summary>
    public static class InputDevices
    {
        /// <summary>Performs every enabled action bound to the path, such as "&lt;Keyboard&gt;/r".</summary>
        public static void Press(string path) => InputAction.enabled.FindAll(a => a.path == path).ForEach(a => a.Perform());

        /// <summary>Disables every action, as a fresh start of the program would find them.</summary>
        public static void Reset() => InputAction.enabled.Clear();
    }
}
