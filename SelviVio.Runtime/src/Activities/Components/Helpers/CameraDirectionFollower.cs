/*
 * Turns a target transform along a camera-based direction after each frame's updates. OnEnable
 * caches the main camera's transform from CamerasModule and registers with PlayerLoopModule. Each
 * ProcessLateUpdate then checks whether the target is within _maxDistance of the camera and, if
 * so, passes either the camera-to-target vector or the camera's forward to SetDirection.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Components.Helpers
{
    public class CameraDirectionFollower : MonoBehaviour, ILateUpdateLooped
    {
        [SerializeField]
        private Transform _transformTarget;
        [SerializeField]
        private float _maxDistance = 30.0f;
        [SerializeField]
        private float _multiplierY;
        [SerializeField]
        private bool _usePositionsDirection = true;
        [SerializeField]
        private bool _useReverse = true;

        private Transform TransformCamera { get; set;} = default!;

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            Vector3 positionsDirection = _transformTarget.position - TransformCamera.position;

            // Squared lengths avoid a square root. With the default of 30 the limit is 900: a
            // target 20 units away (400) turns, while one 40 away (1600) keeps its last rotation.
            if (positionsDirection.sqrMagnitude <= _maxDistance * _maxDistance)
            {
                Vector3 direction = _usePositionsDirection ? positionsDirection : TransformCamera.forward;
                _transformTarget.SetDirection(direction, _useReverse, _multiplierY);
            }
        }

        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
        }

        private void OnEnable()
        {
            TransformCamera = CamerasModule.GetCameraData(CameraKind.Main)._transform;
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
    }
}
