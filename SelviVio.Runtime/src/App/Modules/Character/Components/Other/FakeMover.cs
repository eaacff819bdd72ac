/*
 * Animates a character that is not driven locally. It places the character at random points in
 * navigation areas and walks it to the next one, or switches to chasing a position and rotation
 * read from the network each frame. Each move has three phases: turn toward the target, walk, then
 * turn to the final rotation. The component runs in the player loop while enabled, and StartMoving
 * enables it. OnDisable unregisters it and forgets the last area. Speed changes are reported only
 * when the whole-unit value changes.
 */
using System;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;

namespace SelviVio.Runtime.App.Modules.Character.Components.Other
{
    public class FakeMover : AutoSetOnValidateMonoBehaviour, ILateUpdateLooped
    {
        private const float PositionRandomness = 0.6f;
        private const float RotationRandomness = 60f;

        [SerializeField, AutoSet] private Transform _transformCharacter;

        public event Action OnMovingFinish = () => { };
        public event Action OnSpeedChanged = () => { };

        private float _startTime;
        private float _currentMovingDuration;
        private Vector3 _targetPosition;
        private Quaternion _targetRotation;
        private Func<Vector3> _getNetworkPositionMethod;
        private Func<Quaternion> _getNetworkRotationMethod;
        private bool _isMovingPaused;

        private RoomsData _lastRooms;
        private int _lastAreaIndex;

        /// <summary>
        /// Tied to enabled, which StartMoving sets; finishing or pausing a move leaves it true.
        /// </summary>
        public bool IsBusy => enabled;
        public float LastSpeed { get; private set; }
        public bool WasTransitionFromFake { get; private set; }

        public void StartWith(RoomsData rooms, int roomId, int areaIndex)
        {
            _transformCharacter.position = NavigationModule.GetRandomPosition(
                rooms,
                roomId,
                areaIndex,
                PositionRandomness
            );
            _transformCharacter.rotation = RandomUtil.GetRandomRotationY();
        }

        public void MoveToOrPause(
            RoomsData rooms,
            int roomId,
            int areaIndex
        )
        {
            // Only the rooms instance and the area index are compared, and roomId plays no part. A
            // repeated request for the same area pauses the character instead of choosing a new
            // point.
            if (_lastRooms == rooms && _lastAreaIndex == areaIndex)
            {
                PauseMoving();
                return;
            }

            _lastRooms = rooms;
            _lastAreaIndex = areaIndex;
            _isMovingPaused = false;
            _targetPosition = NavigationModule.GetRandomPosition(
                rooms,
                roomId,
                areaIndex,
                PositionRandomness
            );
            _targetRotation = GetRotation(_targetPosition - _transformCharacter.position);
            // The heading toward the target is offset by a yaw from
            // RandomUtil.GetRandomPlusMinus(RotationRandomness), so the final pose is not exactly
            // along the path.
            _targetRotation = Quaternion.Euler(Vector3.up * RandomUtil.GetRandomPlusMinus(RotationRandomness)) *
                              _targetRotation;
            StartMoving(false);
        }

        public void TransitFromFake(Func<Vector3> getNetworkPositionMethod, Func<Quaternion> getNetworkRotationMethod)
        {
            _isMovingPaused = false;
            _getNetworkPositionMethod = getNetworkPositionMethod;
            _getNetworkRotationMethod = getNetworkRotationMethod;
            StartMoving(true);
        }

        public void PauseMoving()
        {
            _isMovingPaused = true;
            ChangeSpeedIfNeed(0f);
        }

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            if (_isMovingPaused == true)
            {
                return;
            }

            var timeGone = Time.time - _startTime;
            // During a transition the targets are refreshed from the network callbacks every frame
            // and stored back into the fields.
            var targetPosition = _targetPosition = WasTransitionFromFake ? _getNetworkPositionMethod() : _targetPosition;
            var targetRotation = _targetRotation = WasTransitionFromFake ? _getNetworkRotationMethod() : _targetRotation;

            // Snaps exactly onto the target, pauses so later frames do nothing until the next move
            // starts, and raises OnMovingFinish; enabled stays true, so IsBusy remains true until
            // the owner disables the component.
            if (timeGone >= _currentMovingDuration)
            {
                _transformCharacter.position = targetPosition;
                _transformCharacter.rotation = targetRotation;
                StopMoving();
                return;
            }

            // With the default 0.6: the first 0.3 s turns toward the target, walking lasts until
            // 0.3 s before the end, and the last 0.3 s turns to the target rotation.
            if (timeGone < PositionRandomness / 2f)
            {
                var timeLeft = PositionRandomness / 2f - timeGone;
                var diff = targetPosition - _transformCharacter.position;
                if (diff.sqrMagnitude > 0f)
                {
                    Rotate(GetRotation(diff), timeLeft);
                }
            }
            else if (timeGone < _currentMovingDuration - PositionRandomness / 2f)
            {
                var timeLeft = _currentMovingDuration - PositionRandomness / 2f - timeGone;
                Move(targetPosition, timeLeft);
            }
            else
            {
                var timeLeft = _currentMovingDuration - timeGone;
                Rotate(targetRotation, timeLeft);
            }
        }

        private static Quaternion GetRotation(Vector3 direction)
        {
            return Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
            _lastRooms = null;
        }

        private void StartMoving(bool isTransitionFromFake)
        {
            var distance = (_targetPosition - _transformCharacter.position).magnitude;
            // The minimum speed is distance/4.4 clamped to 1..8, and the maximum is 8. Example:
            // 8.8 units gives a speed in [2, 8]; at speed 4 the duration is 0.6 + 2.2 = 2.8 s.
            var speed = UnityEngine.Random.Range(Mathf.Min(Mathf.Max(distance / 4.4f, 1f), 8f), 8f);
            _startTime = Time.time;
            _currentMovingDuration = PositionRandomness + distance / speed;
            // Moves longer than 5 s get zero duration, so the next late update snaps onto the
            // target. Example: 40 units at the capped speed 8 gives 5.6 s, so it snaps.
            _currentMovingDuration = _currentMovingDuration > 5f ? 0f : _currentMovingDuration;
            WasTransitionFromFake = isTransitionFromFake;
            enabled = true;
        }

        private void StopMoving()
        {
            _isMovingPaused = true;
            OnMovingFinish.Invoke();
        }

        private void Rotate(Quaternion targetRotation, float timeLeft)
        {
            var startRotation = _transformCharacter.rotation;
            // Turns by this frame's share of the remaining angle. Example: 90 degrees left, 0.3 s
            // to go and a 0.02 s frame turns 6 degrees, so the turn ends as timeLeft runs out.
            var angle = Quaternion.Angle(startRotation, targetRotation) * Time.deltaTime / timeLeft;
            _transformCharacter.rotation = Quaternion.RotateTowards(startRotation, targetRotation, angle);
            ChangeSpeedIfNeed(0f);
        }

        private void Move(Vector3 targetPosition, float timeLeft)
        {
            var position = _transformCharacter.position;
            var toTarget = targetPosition - position;
            var toTravelDistance = toTarget.magnitude;

            if (toTravelDistance > Mathf.Epsilon)
            {
                // Speed is recomputed each frame as the remaining distance over the remaining walk
                // time, so the walk ends with the phase even if the target moves.
                var speed = toTravelDistance / timeLeft;
                var toTravelDistanceForFrame = speed * Time.deltaTime;
                _transformCharacter.position =
                    Vector3.MoveTowards(position, targetPosition, toTravelDistanceForFrame);
                _transformCharacter.rotation = GetRotation(toTarget);
                ChangeSpeedIfNeed(speed);
            }
        }

        /// <summary>
        /// Only whole parts are compared: 0.4 after 0 raises no event, while 1.2 after 0.9 does.
        /// </summary>
        private void ChangeSpeedIfNeed(float speed)
        {
            if ((int)speed != (int)LastSpeed)
            {
                LastSpeed = speed;
                OnSpeedChanged.Invoke();
            }
        }
    }
}
