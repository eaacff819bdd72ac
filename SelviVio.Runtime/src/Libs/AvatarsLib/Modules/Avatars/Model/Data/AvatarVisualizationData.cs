/*
 * Carries what drawing one avatar needs: prefab index, blend-shape bytes, billboard fragments and
 * parts, colours, material and mesh indices, and own-material flags.
 */
using System;
using System.Collections.Generic;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	public class AvatarVisualizationData
	{
		/// <summary>
		/// Starts as an empty array rather than null, and unlike the fixed buffer in
		/// AvatarCustomizationData it can be replaced whole.
		/// </summary>
		public byte[] BlendShapes
		{
			get;
			set;
		} = Array.Empty<byte>();
		
		public readonly List<BillboardFrag> BillboardCustomFrags = new ();
		public readonly List<PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data.BillboardGroupData.Part> BillboardParts = new ();

		public List<Color> OwnColors { get; } = new List<Color>();
		public List<short> MaterialDataIndices { get; } = new List<short>();
		public List<short> MeshesDataIndices { get; } = new List<short>();
		public List<bool> UseOwnMaterials { get; } = new List<bool>();
		public short PrefabIndex { get; set; }
	}
}
