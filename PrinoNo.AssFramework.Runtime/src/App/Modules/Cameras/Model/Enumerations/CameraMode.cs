/*
 * Modes stored by CamerasModule and grouped by its Is...Mode checks.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations
{
	public enum CameraMode
	{
		PersonA = 0,
		PersonB = 1,
		SelfieA = 2,
		SelfieB = 3,
		Eye = 4,
		Drone = 5
	}
}
