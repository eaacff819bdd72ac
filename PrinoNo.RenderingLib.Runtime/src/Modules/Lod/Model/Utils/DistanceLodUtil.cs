using PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.Lod.Model.Utils
{
	public static class DistanceLodUtil
	{
		/// <summary>
		/// Moves and scales the sphere of each subgroup whose id an override names.
		/// </summary>
		public static void ApplyOverrides(DistanceLodData data) {
			foreach (DistanceLodData.PositionRadiusOverride positionRadiusOverride in data._positionRadiusOverrides) {
				foreach (DistanceLodData.Subgroup subgroup in data._subgroups) {
					if (subgroup._id != positionRadiusOverride._id) {
						continue;
					}

					subgroup._localPosition += positionRadiusOverride._offset;
					subgroup._radius *= positionRadiusOverride._radiusScale;
				}
			}
		}
	}
}
