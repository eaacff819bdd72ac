/*
 * Kinds under which cameras and anchors are registered and looked up.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations
{
	public enum CameraKind
	{
		Main = 0,
		Second
	}
}
