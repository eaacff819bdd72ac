/*
 * Describes a mesh set: anchor mode, pose, material count, LOD meshes and LOD indices, with
 * blend-shape index lists for each LOD.
 */
using System;
using PrinoNo.CoreLib.Runtime.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	[Serializable]
	public class MeshesData
	{
		public AvatarAnchorMode _mode = AvatarAnchorMode.Root;
		public int _numMaterials;
		public Pose _pose;
		
		public LodData[] _lodes = Array.Empty<LodData>();
		public int[] _lodIndices = {0, 1, 2};

		[Serializable]
		public class LodData
		{
			public Mesh _mesh;
			/// <summary>
			/// Wrapped in SerializableList because Unity does not serialize arrays of arrays
			/// directly.
			/// </summary>
			public SerializableList<int>[] _blendShapesIndices = Array.Empty<SerializableList<int>>();
		}
	}
}
