/*
 * Fixed keyboard bindings for app actions. Single keys are consts, and the two arrays each hold
 * two keys.
 */
using UnityEngine;

namespace SelviVio.Runtime.Core.Constants
{
    public static class KeyCodes
    {
        public const KeyCode SwitchDroneMode = KeyCode.Tab;
        public const KeyCode Chat = KeyCode.C;
        public const KeyCode Microphone = KeyCode.M;
        public const KeyCode GameSettings = KeyCode.G;
        /// <summary>
        /// Two keys raise the volume: KeyCode.Plus and KeyCode.Equals, the key that carries + on a
        /// US layout.
        /// </summary>
        public const KeyCode VolumeUpPlus = KeyCode.Plus;
        public const KeyCode VolumeUp = KeyCode.Equals;
        public const KeyCode VolumeDown = KeyCode.Minus;
        public const KeyCode Tutorial = KeyCode.T;
        public const KeyCode Exit = KeyCode.Escape;
        public const KeyCode AdminSubview = KeyCode.O;
        public const KeyCode Yes = KeyCode.Y;
        public const KeyCode No = KeyCode.N;

        /// <summary>
        /// The array reference is readonly but its elements are not, so writing into it changes the
        /// keys for every reader.
        /// </summary>
        public static readonly KeyCode[] DebugKeys =
        {
            KeyCode.D,
            KeyCode.Alpha7
        };

        public static readonly KeyCode[] SwitchFullScreenKeys =
        {
            KeyCode.RightAlt,
            KeyCode.Return
        };
    }
}
