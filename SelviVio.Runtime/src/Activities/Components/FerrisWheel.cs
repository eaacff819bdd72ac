/*
 * Spins a wheel at an angle computed from the UTC time of day and holds every car at the rotation
 * the wheel had on Awake, so cars do not tilt with the wheel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Components
{
    public class FerrisWheel : MonoBehaviour, IFixedUpdateLooped
    {
        [SerializeField]
        float _speed = 3f;

        [SerializeField]
        List<Transform> _transformsCars;

        Quaternion _rotation;
        Transform _transform;

        int _lastFrame;

        void IFixedUpdateLooped.ProcessFixedUpdate()
        {
            // Several fixed updates can run in one frame; comparing frame counts rotates at most
            // once per frame.
            if (_lastFrame != Time.frameCount)
            {
                _lastFrame = Time.frameCount;
                RotateWheel();
            }
        }

        void Awake()
        {
            _transform = transform;
            _rotation = _transform.rotation;
        }

        void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }

        void RotateWheel()
        {
            // Example: speed 3 at 10 s past a multiple of 360 s gives euler (0, 0, -30). At the
            // wrap 3 × 360 is 1080, three full turns, so resetting to 0 lines up.
            _transform.localEulerAngles = _speed * (float) (DateTime.UtcNow.TimeOfDay.TotalSeconds % 360) * Vector3.back;
            foreach (Transform car in _transformsCars)
                car.rotation = _rotation;
        }
    }
}
