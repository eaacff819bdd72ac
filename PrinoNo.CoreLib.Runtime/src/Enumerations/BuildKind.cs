/*
 * Three build kinds with implicit values 0, 1 and 2.
 */
namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	public enum BuildKind
	{
		Dev,
		PreProd,
		Prod
	}
}
