/*
 * Single-method contract invoked at the per-frame update step.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces
{
	public interface IUpdateLooped
	{
		void ProcessUpdate();
	}
}
