/*
 * Holds the game's input actions in two groups, Player and UI, each action created with one
 * binding path. Enable turns on all twelve listed in Actions, and Dispose turns them off again. An
 * owner calls Enable after construction and Dispose when done; after Dispose, Enable works again.
 */
using System;
using UnityEngine.InputSystem;

namespace Settings
{
    /// <summary>
    /// The input actions of the game's controls asset: the Player map and the UI map.
    /// </summary>
    public class Controls : IDisposable
    {
        public readonly PlayerActions Player = new PlayerActions();
        public readonly UIActions UI = new UIActions();

        public class PlayerActions
        {
            /// <summary>
            /// Created per instance, so two Controls objects that are both enabled would each
            /// perform for one press of the same path.
            /// </summary>
            public readonly InputAction Fire = new InputAction("Fire", binding: "<Mouse>/leftButton");
            public readonly InputAction Interact = new InputAction("Interact", binding: "<Keyboard>/e");
            public readonly InputAction ResetPlayer = new InputAction("ResetPlayer", binding: "<Keyboard>/r");
        }

        public class UIActions
        {
            public readonly InputAction Reset = new InputAction("Reset", binding: "<Keyboard>/backspace");
            public readonly InputAction LoadScene1 = new InputAction("LoadScene1", binding: "<Keyboard>/1");
            public readonly InputAction LoadScene2 = new InputAction("LoadScene2", binding: "<Keyboard>/2");
            public readonly InputAction LoadScene3 = new InputAction("LoadScene3", binding: "<Keyboard>/3");
            public readonly InputAction LoadScene4 = new InputAction("LoadScene4", binding: "<Keyboard>/4");
            public readonly InputAction LoadScene5 = new InputAction("LoadScene5", binding: "<Keyboard>/5");
            public readonly InputAction LoadScene6 = new InputAction("LoadScene6", binding: "<Keyboard>/6");
            public readonly InputAction LoadScene7 = new InputAction("LoadScene7", binding: "<Keyboard>/7");
            public readonly InputAction LoadScene8 = new InputAction("LoadScene8", binding: "<Keyboard>/8");
        }

        /// <summary>
        /// A fresh array on each use; an action added to PlayerActions or UIActions must also be
        /// listed here, or Enable and Dispose skip it.
        /// </summary>
        private InputAction[] Actions => new[]
        {
            Player.Fire, Player.Interact, Player.ResetPlayer, UI.Reset, UI.LoadScene1, UI.LoadScene2,
            UI.LoadScene3, UI.LoadScene4, UI.LoadScene5, UI.LoadScene6, UI.LoadScene7, UI.LoadScene8
        };

        public void Enable()
        {
            foreach (var action in Actions)
                action.Enable();
        }

        public void Dispose()
        {
            foreach (var action in Actions)
                action.Disable();
        }
    }
}
