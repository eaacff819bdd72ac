/*
 * While enabled, registers its transform as an anchor for the chosen camera kind, so CamerasModule
 * moves that camera to the latest enabled anchor.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Components
{
	public class CameraAnchor : AutoSetOnValidateMonoBehaviour
	{
		[SerializeField] private CameraKind _cameraKind;
		[SerializeField, AutoSet] private Transform _transform;

		private void OnEnable() => CamerasModule.AddCameraAnchor(_cameraKind, _transform);
		private void OnDisable() => CamerasModule.RemoveCameraAnchor(_cameraKind, _transform);
	}
}
