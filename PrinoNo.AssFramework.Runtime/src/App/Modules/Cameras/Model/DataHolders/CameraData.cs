/*
 * Serializable pairing of a camera and its transform with the kind CamerasModule uses to register
 * and look them up.
 */
using System;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Attributes;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders
{
	[Serializable]
	public class CameraData
	{
		public CameraKind _cameraKind;
		[AutoSet]
		public Camera _camera;
		[AutoSet]
		public Transform _transform;
	}
}
