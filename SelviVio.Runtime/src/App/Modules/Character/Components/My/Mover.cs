/*
 * Turns movement input into events for the local character once per physics step. While
 * InputModule.IsHudOrMiddleUIMode holds and AvatarsModule.IsCustomizerMode does not, a latched
 * jump request is raised first. Then the input's forward and right speeds are combined along the
 * character's axes into a move vector. In any other state the character is reported as stopped.
 * Start and stop events fire only when the moving state changes, or once after
 * MarkAsNeedUpdateState.
 */
using System;
using UnityEngine;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace SelviVio.Runtime.App.Modules.Character.Components.My
{
    public class Mover : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField, AutoSet] private Transform _transformCharacter;

        public event Action OnJump = () => { };
        public event Action<Vector3> OnMoveSpeed = _ => { };
        public event Action OnStartMoving = () => { };
        public event Action OnStopMoving = () => { };

        private static bool CanMoveOrJump =>
            InputModule.IsHudOrMiddleUIMode && AvatarsModule.IsCustomizerMode == false;

        private bool _isMoving;
        private bool _wasJump;
        private bool _needUpdateState;

        /// <summary>
        /// Makes the next ProcessMovingState call raise the start or stop event for the current
        /// state even if it equals _isMoving. The flag is cleared there.
        /// </summary>
        public void MarkAsNeedUpdateState()
        {
            _needUpdateState = true;
        }

        private void OnEnable()
        {
            InputModule.OnWantJump += WantJumpHandler;
        }

        private void OnDisable()
        {
            InputModule.OnWantJump -= WantJumpHandler;
        }

        private void FixedUpdate()
        {
            if (CanMoveOrJump == true)
            {
                ProcessJumping();
                ProcessMoving();
            }
            else
            {
                ProcessMovingState(false);
            }
        }

        private void WantJumpHandler()
        {
            // The request is kept only if movement is allowed at that moment. It is consumed by
            // the next FixedUpdate that can move, so each request yields at most one OnJump.
            _wasJump = CanMoveOrJump;
        }

        private void ProcessJumping()
        {
            if (_wasJump == true)
            {
                _wasJump = false;
                OnJump.Invoke();
            }
        }

        private void ProcessMoving()
        {
            var moveForward = InputModule.MoveSpeedForward * _transformCharacter.forward;
            var moveRight = InputModule.MoveSpeedRight * _transformCharacter.right;
            var wantMove = moveForward + moveRight;
            // Example: forward speed 1 and right speed 0 give the character's forward vector,
            // squared length 1, so the character counts as moving. Both zero means not moving, yet
            // OnMoveSpeed still fires with the zero vector.
            var isMoving = wantMove.sqrMagnitude > 0f;

            ProcessMovingState(isMoving);
            OnMoveSpeed.Invoke(wantMove);
        }

        private void ProcessMovingState(bool isMoving)
        {
            if (isMoving != _isMoving || _needUpdateState == true)
            {
                if (isMoving == true)
                {
                    OnStartMoving.Invoke();
                }
                else
                {
                    OnStopMoving.Invoke();
                }

                _isMoving = isMoving;
                _needUpdateState = false;
            }
        }
    }
}
