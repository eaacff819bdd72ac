namespace PrinoNo.CoreLib.Runtime.Utils.FuncBased
{
	public static class MeshPrimitives
	{
		/// <summary>
		/// Twelve clockwise triangles over the eight box corners: 0-3 on the -z face and 4-7 on the
		/// +z face, each face in the order (-x,-y), (-x,+y), (+x,+y), (+x,-y).
		/// </summary>
		public static readonly int[] CubeIndices =
		{
			0, 1, 2, 0, 2, 3,
			7, 6, 5, 7, 5, 4,
			4, 5, 1, 4, 1, 0,
			3, 2, 6, 3, 6, 7,
			1, 5, 6, 1, 6, 2,
			4, 0, 3, 4, 3, 7
		};
	}
}
