using System;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Libs.InputLib.Modules.Input
{
    /// <summary>
    /// The player's input. UI and spin modes are stacks keyed by their owners; the rest is read
    /// from the engine's input by the instance once a frame. Keys: W/S or the up/down arrows move,
    /// A/D strafe, the left/right arrows turn, Shift boosts, Space jumps and E is the user action;
    /// dragging the pointer spins, and the wheel or a pinch zooms.
    /// </summary>
    public class InputModule : BaseMonoModule<InputModule>
    {
        /// <summary>
        /// Defaults match the launching data's, for input read before it arrives.
        /// </summary>
        public class PlatformSpecificValues
        {
            public float AccelerationTime { get; set; } = 0.5f;
            public float BrakingTime { get; set; } = 0.2f;
            public float DraggingFactor { get; set; } = 1f;
            public float GamerModeSmooth { get; set; } = 0.5f;
            public float RestoreSpinFactor { get; set; } = 1f;
            public float RotateFactor { get; set; } = 1f;
        }

        /// <summary>
        /// The sensitivity setting at which drag spin is taken as is; 1 doubles it.
        /// </summary>
        private const float NeutralRotateSensitivity = 0.5f;
        private const KeyCode KeyCodeJump = KeyCode.Space;
        private const KeyCode KeyCodeUserAction = KeyCode.E;

        private static readonly KeyCode[] KeyCodesForward = { KeyCode.W, KeyCode.UpArrow };
        private static readonly KeyCode[] KeyCodesBack = { KeyCode.S, KeyCode.DownArrow };
        private static readonly KeyCode[] KeyCodesRight = { KeyCode.D };
        private static readonly KeyCode[] KeyCodesLeft = { KeyCode.A };
        private static readonly KeyCode[] KeyCodesTurnRight = { KeyCode.RightArrow };
        private static readonly KeyCode[] KeyCodesTurnLeft = { KeyCode.LeftArrow };
        private static readonly KeyCode[] KeyCodesSpeedBoost = { KeyCode.LeftShift, KeyCode.RightShift };

        private static readonly List<KeyValuePair<UIMode, GameObject>> UIModes = new List<KeyValuePair<UIMode, GameObject>>();
        private static readonly List<KeyValuePair<SpinMode, GameObject>> SpinModes = new List<KeyValuePair<SpinMode, GameObject>>();
        private static readonly HashSet<SpinCharacterBlocker> SpinCharacterBlockers = new HashSet<SpinCharacterBlocker>();

        private static PlatformSpecificValues _platformValues = new PlatformSpecificValues();
        private static float _rotateSensitivity = NeutralRotateSensitivity;
        private static bool _isGamerMode;

        /// <summary>
        /// Right in x and forward in y, from -1 to 1 after acceleration and braking.
        /// </summary>
        private static Vector2 _moveFactors;
        private static float _turnFactor;
        private static Vector2 _deltaSpin;
        private static Vector2 _smoothedPointerDelta;
        private static bool _isPressed;
        private static bool _isDragging;
        private static Vector2 _pressPosition;
        private static int _lastTouchCount;
        private static float _lastPinchDistance;


        public static event Action OnUIModeChanged = () => { };
        public static event Action OnUserActionChanged = () => { };
        public static event Action OnWantJump = () => { };

        /// <summary>
        /// Hud when nothing is pushed.
        /// </summary>
        public static UIMode UIMode => UIModes.Count > 0 ? UIModes[UIModes.Count - 1].Key : UIMode.Hud;
        public static bool IsHudUIMode => UIMode == UIMode.Hud;
        public static bool IsHudOrMiddleUIMode => UIMode == UIMode.Hud || UIMode == UIMode.Middle;

        public static SpinMode SpinMode => SpinModes.Count > 0 ? SpinModes[SpinModes.Count - 1].Key : SpinMode.None;
        public static bool CanSpinCharacter => SpinMode != SpinMode.None && SpinCharacterBlockers.Count == 0;

        /// <summary>
        /// Pitch in x and yaw in y, in degrees.
        /// </summary>
        public static Vector2 SpinAngles { get; private set; }
        public static Vector2 DeltaSpin => SpinMode != SpinMode.None ? _deltaSpin : Vector2.zero;

        /// <summary>
        /// The head turns back to straight while the character moves and the pointer is not held.
        /// </summary>
        public static bool ToRestoreSpin => SpinMode == SpinMode.Head && !_isGamerMode && !_isPressed && _moveFactors != Vector2.zero;
        public static float RestoreSpinSpeed => _platformValues.RestoreSpinFactor;

        /// <summary>
        /// Positive zooms in.
        /// </summary>
        public static float DeltaZoom { get; private set; }

        public static bool CanGaze => IsHudOrMiddleUIMode;
        public static bool CanUserAction => IsHudOrMiddleUIMode;
        public static bool IsUserActionByKey { get; private set; }
        public static bool IsUserActionByTap { get; private set; }
        public static bool IsAnyUserAction => IsUserActionByKey || IsUserActionByTap;
        public static Vector2 LastPointerPosition { get; private set; }

        /// <summary>
        /// Degrees per second; positive turns right.
        /// </summary>
        public static float AngleSpeed => _turnFactor * Config._angleSpeed * _platformValues.RotateFactor;
        public static bool IsSpeedBoost => InputUtil.IsAnyKey(KeyCodesSpeedBoost);
        public static float MoveSpeedForward => _moveFactors.y * MoveSpeed;
        public static float MoveSpeedRight => _moveFactors.x * MoveSpeed;
        public static bool IsRunningMoveSpeed => (_moveFactors * MoveSpeed).magnitude >= Config._minRunningSpeed;

        private static InputConfig Config => ConfigModule.GetConfig<InputConfig>();
        private static float MoveSpeed => IsSpeedBoost ? Config._boostedSpeed : Config._moveSpeed;

        public static void InitPlatformValues(PlatformSpecificValues values)
        {
            _platformValues = values;

            // From here on the instance, found in the scene or created, reads the input each frame.
            _ = Instance;
        }

        public static void ChangeRotateSensitivity(float value) => _rotateSensitivity = value;
        public static void ChangeIsGamerMode(bool value) => _isGamerMode = value;

        public static void PushToUIModes(UIMode mode, GameObject owner)
        {
            UIMode previous = UIMode;
            UIModes.Add(new KeyValuePair<UIMode, GameObject>(mode, owner));
            DispatchIfUIModeChanged(previous);
        }

        public static void PopFromUIModes(GameObject owner)
        {
            UIMode previous = UIMode;
            RemoveLast(UIModes, owner);
            DispatchIfUIModeChanged(previous);
        }

        public static void PushToSpinModes(SpinMode mode, GameObject owner) => SpinModes.Add(new KeyValuePair<SpinMode, GameObject>(mode, owner));
        public static void PopFromSpinModes(GameObject owner) => RemoveLast(SpinModes, owner);

        public static void RegisterSpinCharacterBlocker(SpinCharacterBlocker blocker) => SpinCharacterBlockers.Add(blocker);
        public static void UnregisterSpinCharacterBlocker(SpinCharacterBlocker blocker) => SpinCharacterBlockers.Remove(blocker);

        /// <summary>
        /// Each axis is kept within plus or minus its max.
        /// </summary>
        public static void AddAngles(Vector2 deltaAngles, Vector2 max) => SpinAngles = Vector2.Max(-max, Vector2.Min(max, SpinAngles + deltaAngles));

        /// <summary>
        /// The step towards zero angles, at most maxDelta on each axis.
        /// </summary>
        public static Vector2 GetRestoringDeltaAngles(Vector2 maxDelta) => Vector2.Max(-maxDelta, Vector2.Min(maxDelta, -SpinAngles));
        public static void ResetAngles() => SpinAngles = Vector2.zero;
        public static void ResetAngleY() => SpinAngles = new Vector2(SpinAngles.x, 0f);
        public static void ResetMoveSpeed() => _moveFactors = Vector2.zero;

        private void Update()
        {
            bool wasAnyUserAction = IsAnyUserAction;

            UpdatePointer();
            UpdateZoom();
            UpdateKeys();
            UpdateMoving(Time.deltaTime);

            if (IsAnyUserAction != wasAnyUserAction)
            {
                ActionsUtil.SafeInvoke(OnUserActionChanged);
            }
        }

        private static void DispatchIfUIModeChanged(UIMode previous)
        {
            if (UIMode != previous)
            {
                ActionsUtil.SafeInvoke(OnUIModeChanged);
            }
        }

        /// <summary>
        /// The owner's last entry goes wherever it is in the stack, so owners may leave in any
        /// order.
        /// </summary>
        private static void RemoveLast<T>(List<KeyValuePair<T, GameObject>> modes, GameObject owner)
        {
            int index = modes.FindLastIndex(pair => ReferenceEquals(pair.Value, owner));
            if (index >= 0)
            {
                modes.RemoveAt(index);
            }
        }

        private static void UpdatePointer()
        {
            Vector2 position = InputUtil.TouchPosition;
            Vector2 pointerDelta = position - LastPointerPosition;
            bool isBegan = InputUtil.IsTouchBegan;
            bool isEnded = InputUtil.IsTouchEnded;
            int touchCount = UnityEngine.Input.touchCount;
            bool isPinch = touchCount > 1;

            if (isBegan)
            {
                _isPressed = true;
                _isDragging = false;
                _pressPosition = position;
            }

            // Past the tap distance, or with a second finger, a press is a drag and no longer a tap.
            _isDragging |= _isPressed && (isPinch || (position - _pressPosition).magnitude > Screen.height * Config._maxTapRelativeDistance);

            if (_isGamerMode)
            {
                // A press acts at once, and the pointer spins without a press, smoothed.
                IsUserActionByTap = isBegan;
                _smoothedPointerDelta = Vector2.Lerp(pointerDelta, _smoothedPointerDelta, _platformValues.GamerModeSmooth);
                _deltaSpin = ToSpinAngles(_smoothedPointerDelta);
            }
            else
            {
                IsUserActionByTap = isEnded && _isPressed && !_isDragging;
                // A frame where fingers come or go has no drag delta, as the position jumps.
                bool isDrag = _isPressed && !isBegan && !isPinch && touchCount == _lastTouchCount;
                _deltaSpin = isDrag ? ToSpinAngles(pointerDelta) : Vector2.zero;
            }

            _isPressed &= !isEnded;
            _lastTouchCount = touchCount;
            LastPointerPosition = position;
        }

        /// <summary>
        /// Moving the pointer right turns right, and moving it up looks up.
        /// </summary>
        private static Vector2 ToSpinAngles(Vector2 pointerDelta)
        {
            float factor = Config._spinByScreenDrag / Screen.height * _platformValues.DraggingFactor
                           * _rotateSensitivity / NeutralRotateSensitivity;
            return new Vector2(-pointerDelta.y, pointerDelta.x) * factor;
        }

        private static void UpdateZoom()
        {
            if (UnityEngine.Input.touchCount == 2)
            {
                float distance = Vector2.Distance(UnityEngine.Input.GetTouch(0).position, UnityEngine.Input.GetTouch(1).position);
                // Spreading the fingers zooms in, like scrolling up.
                DeltaZoom = _lastPinchDistance > 0f ? (distance - _lastPinchDistance) / Screen.height * Config._zoomByPinch : 0f;
                _lastPinchDistance = distance;
            }
            else
            {
                DeltaZoom = UnityEngine.Input.mouseScrollDelta.y * Config._zoomByScroll;
                _lastPinchDistance = 0f;
            }
        }

        private static void UpdateKeys()
        {
            IsUserActionByKey = UnityEngine.Input.GetKeyDown(KeyCodeUserAction);

            if (UnityEngine.Input.GetKeyDown(KeyCodeJump))
            {
                ActionsUtil.SafeInvoke(OnWantJump);
            }
        }

        private static void UpdateMoving(float deltaTime)
        {
            var target = new Vector2(GetKeysAxis(KeyCodesRight, KeyCodesLeft), GetKeysAxis(KeyCodesForward, KeyCodesBack));
            // Diagonal moves are no faster than straight ones.
            target = target.sqrMagnitude > 1f ? target.normalized : target;

            _moveFactors = new Vector2(Smooth(_moveFactors.x, target.x, deltaTime), Smooth(_moveFactors.y, target.y, deltaTime));
            _turnFactor = Mathf.Clamp(GetKeysAxis(KeyCodesTurnRight, KeyCodesTurnLeft), -1f, 1f);
        }

        private static float GetKeysAxis(KeyCode[] positive, KeyCode[] negative)
        {
            return (InputUtil.IsAnyKey(positive) ? 1f : 0f) - (InputUtil.IsAnyKey(negative) ? 1f : 0f);
        }

        /// <summary>
        /// Going from rest to full takes AccelerationTime, and from full to rest, or turning back,
        /// BrakingTime; a zero time reaches the target at once.
        /// </summary>
        private static float Smooth(float current, float target, float deltaTime)
        {
            bool isAccelerating = Mathf.Abs(target) > Mathf.Abs(current) && current * target >= 0f;
            float maxStep = deltaTime / (isAccelerating ? _platformValues.AccelerationTime : _platformValues.BrakingTime);
            return current + Mathf.Clamp(target - current, -maxStep, maxStep);
        }
    }
}
