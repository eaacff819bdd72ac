/*
 * Reflection flag sets: Any sets every bit, and Fields picks instance fields declared on the type
 * itself.
 */
using System.Reflection;

namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibBindingFlags
	{
		public const BindingFlags Any = (BindingFlags) ~0;
		
		public const BindingFlags Fields = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	}
}
