/*
 * Single-method contract invoked at the fixed-update step.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces
{
	public interface IFixedUpdateLooped
	{
		void ProcessFixedUpdate();
	}
}
