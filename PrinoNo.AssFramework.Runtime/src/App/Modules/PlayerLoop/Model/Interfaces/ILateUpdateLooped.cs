/*
 * Single-method contract invoked at the late-update step.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces
{
	public interface ILateUpdateLooped
	{
		void ProcessLateUpdate();
	}
}
