/*
 * Lists local object IDs grouped as vegetation.
 */
namespace SelviVio.Runtime.App.Constants
{
	public static class SpecialObjectLocalId
	{
		public static readonly int[] VegetationIds = new[] { 1, 2, 3, 4 };
	}
}
