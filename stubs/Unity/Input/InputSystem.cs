// Stand-in for the engine's input package (UnityEngine.InputSystem): a keyboard with no key pressed.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum Key { None, Space, Enter, Tab, Escape, LeftShift, LeftCtrl, A, D, E, F, Q, R, S, W }

    public class KeyControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
        public bool wasReleasedThisFrame { get; internal set; }
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        /// <summary>
        /// This is never null here, unlike the package, where it is null while no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();
        public KeyControl this[Key key] => keys.TryGetValue(key, out var k) ? k : keys[key] = new KeyControl();
    }
}
