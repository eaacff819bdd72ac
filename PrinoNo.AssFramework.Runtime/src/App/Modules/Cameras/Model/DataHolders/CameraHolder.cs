/*
 * Registers its CameraData with CamerasModule while enabled; there is at most one per GameObject,
 * which must have a Camera.
 */
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders
{
	[RequireComponent(typeof(Camera))]
	[DisallowMultipleComponent]
	public class CameraHolder : DataHolder<CameraData>
	{
		private void OnEnable() => CamerasModule.RegisterCamera(_data);
		private void OnDisable() => CamerasModule.UnregisterCamera(_data);
	}
}
