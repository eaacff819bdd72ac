/*
 * Each frame, updates the input's spin angles and then turns yaw into a character rotation. The
 * angles either take a restoring step or the input's spin delta, bounded by the head or hand
 * maximum for the current spin mode. After that, if the character may spin, the per-frame angle
 * speed is raised through OnWantSpinCharacter as a rotation about Y. In head mode the accumulated
 * yaw is added to it.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Common;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.Runtime.App.Modules.Character.Components.My
{
    public class Spinner : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] private Vector2 _maxHeadSpin = new Vector2(75f, 175f);
        [SerializeField] private Vector2 _maxHandSpin = new Vector2(60f, 60f);
        [SerializeField] private Vector2 _restoringSpeed = Vector2.one * 60f;

        public event Action<Quaternion> OnWantSpinCharacter = _ => { };

        private void Update()
        {
            UpdateBySpinDelta();
            UpdateCharacterRotation();
        }

        private void UpdateCharacterRotation()
        {
            if (InputModule.CanSpinCharacter == true)
            {
                var yRotation = InputModule.AngleSpeed * Time.deltaTime;

                if (InputModule.SpinMode == SpinMode.Head)
                {
                    yRotation += InputModule.SpinAngles.y;
                    // In head mode the yaw is handed over to the character, so it is reset here
                    // and not applied twice.
                    InputModule.ResetAngleY();
                }

                if (yRotation > 0f || yRotation < 0f)
                {
                    var rotation = Quaternion.Euler(0f, yRotation, 0f);
                    OnWantSpinCharacter.Invoke(rotation);
                }
            }
        }

        private void UpdateBySpinDelta()
        {
            if (InputModule.ToRestoreSpin == true)
            {
                ProcessByRestoring();
            }
            else
            {
                var toAdd = InputModule.DeltaSpin;
                UpdateRotations(toAdd);
            }
        }

        private void ProcessByRestoring()
        {
            // Example: with RestoreSpinSpeed 1 and a 0.02 s frame, the default 60 per axis gives a
            // 1.2-degree step passed to GetRestoringDeltaAngles.
            var toAdd = InputModule.GetRestoringDeltaAngles(Time.deltaTime * InputModule.RestoreSpinSpeed * _restoringSpeed);
            UpdateRotations(toAdd);
        }

        private void UpdateRotations(Vector2 deltaAngles)
        {
            var max = InputModule.SpinMode == SpinMode.Head ? _maxHeadSpin : _maxHandSpin;
            InputModule.AddAngles(deltaAngles, max);
        }
    }
}
