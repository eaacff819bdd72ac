/*
 * A debug free-fly controller that reads keyboard keys each LateUpdate and rotates or moves a
 * target transform, which is this object's own transform if none is set. One key pauses and
 * resumes control, and another teleports the target to a random point. In Awake it also passes the
 * target to CamerasModule as a main-camera anchor, and it can switch itself off outside the
 * editor.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/" + nameof(MovingHelper))]
    public class MovingHelper : MonoBehaviour
    {
        [SerializeField] private bool _workOnlyInEditor;
        /// <summary>
        /// In degrees per second: at 120 with a 0.016 s frame, each step turns about 1.9 degrees.
        /// </summary>
        [SerializeField] private float _rotationSpeed = 120;
        /// <summary>
        /// In units per second, along the target's local axes.
        /// </summary>
        [SerializeField] private float _movingSpeed = 2;
        
        [SerializeField] private bool _isMovingActive = true;
        
        /// <summary>
        /// A teleport lands anywhere inside a sphere of _teleportRadius around this world point,
        /// for example within 100 units of (0, 0, 200).
        /// </summary>
        [SerializeField] private Vector3 _teleportCenter = Vector3.forward * 200;
        [SerializeField] private float _teleportRadius = 100;
        
        [SerializeField] private Transform _transformTarget;
        
        [SerializeField] private KeyCode _keyCodeRotateUp = KeyCode.UpArrow;
        [SerializeField] private KeyCode _keyCodeRotateDown = KeyCode.DownArrow;
        [SerializeField] private KeyCode _keyCodeRotateRight = KeyCode.RightArrow;
        [SerializeField] private KeyCode _keyCodeRotateLeft = KeyCode.LeftArrow;
        
        [SerializeField] private KeyCode _keyCodeMoveRight = KeyCode.D;
        [SerializeField] private KeyCode _keyCodeMoveLeft = KeyCode.A;
        [SerializeField] private KeyCode _keyCodeMoveForward = KeyCode.W;
        [SerializeField] private KeyCode _keyCodeMoveUp = KeyCode.E;
        [SerializeField] private KeyCode _keyCodeMoveDown = KeyCode.Q;
        [SerializeField] private KeyCode _keyCodeMoveBack = KeyCode.S;
        [SerializeField] private KeyCode _keyCodeTeleport = KeyCode.T;
        
        [SerializeField] private KeyCode _keyCodeActivateDeactivate = KeyCode.Tab;
        
        
        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
            
            // With _workOnlyInEditor set, the component disables itself in player builds so
            // LateUpdate never runs, but the camera anchor below is still registered.
            enabled = Application.isEditor || !_workOnlyInEditor;
            CamerasModule.AddCameraAnchor(CameraKind.Main, _transformTarget);
        }

        private void LateUpdate()
        {
            // The toggle is read before the movement check and even while movement is paused, so
            // the same key can resume control.
            ProcessActivationDeactivation();
            ProcessMovingIfNeed();
        }

        private void ProcessMovingIfNeed()
        {
            if (_isMovingActive)
            {
                ProcessRotation();
                ProcessMoving();
            }
        }

        private void ProcessActivationDeactivation()
        {
            if (Input.GetKeyDown(_keyCodeActivateDeactivate))
                _isMovingActive = !_isMovingActive;
        }

        private void ProcessRotation()
        {
            // Only one rotation happens per frame. Keys are checked in the order left, right,
            // down, up, and the first held key wins; Rotate works in local space.
            if (Input.GetKey(_keyCodeRotateLeft))
                _transformTarget.Rotate(0, -_rotationSpeed * Time.deltaTime, 0);
            else if (Input.GetKey(_keyCodeRotateRight))
                _transformTarget.Rotate(0, _rotationSpeed * Time.deltaTime, 0);
            else if (Input.GetKey(_keyCodeRotateDown))
                _transformTarget.Rotate(_rotationSpeed * Time.deltaTime, 0, 0);
            else if (Input.GetKey(_keyCodeRotateUp))
                _transformTarget.Rotate(-_rotationSpeed * Time.deltaTime, 0, 0);
        }

        private void ProcessMoving()
        {
            // Also one action per frame. The teleport fires only on the frame its key is pressed
            // while no move key is held.
            if (Input.GetKey(_keyCodeMoveForward))
                _transformTarget.Translate(0, 0, _movingSpeed * Time.deltaTime);
            else if (Input.GetKey(_keyCodeMoveBack))
                _transformTarget.Translate(0, 0, -_movingSpeed * Time.deltaTime);
            else if (Input.GetKey(_keyCodeMoveLeft))
                _transformTarget.Translate(-_movingSpeed * Time.deltaTime, 0, 0);
            else if (Input.GetKey(_keyCodeMoveRight))
                _transformTarget.Translate(_movingSpeed * Time.deltaTime, 0, 0);
            else if (Input.GetKey(_keyCodeMoveUp))
                _transformTarget.Translate(0, _movingSpeed * Time.deltaTime, 0);
            else if (Input.GetKey(_keyCodeMoveDown))
                _transformTarget.Translate(0, -_movingSpeed * Time.deltaTime, 0);
            else if (Input.GetKeyDown(_keyCodeTeleport))
                _transformTarget.position = _teleportCenter + Random.insideUnitSphere * _teleportRadius;
        }
    }
}
