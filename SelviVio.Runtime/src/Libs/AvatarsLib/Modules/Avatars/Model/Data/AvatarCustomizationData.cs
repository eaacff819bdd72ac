/*
 * Collects the body pieces, heads, clothes, colours and blend-shape bytes that make up one avatar
 * customization. It derives the base prefab, and the body pieces and heads of the group, from the
 * first body group. Collections are get-only and built up front, so callers fill or clear them in
 * place rather than replacing them.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	public class AvatarCustomizationData
	{
		public List<AvatarsAssetsData.BodyGroupData> BodyGroups { get; } = new();
		public List<AvatarsAssetsData.BodyPieceData> BodyPieces { get; } = new();
		public AvatarsAssetsData.ClothesMap Clothes { get; } = new AvatarsAssetsData.ClothesMap();
		public Dictionary<ColorizeKind, Color> ColorBySpecialKind { get; } = new();
		public Dictionary<int, Color[]> ColorsByItemId { get; } = new();
		public List<AvatarsAssetsData.EyesData> Eyes { get; } = new();
		public List<AvatarsAssetsData.HaircutData> Haircuts { get; } = new();
		public List<AvatarsAssetsData.HeadData> Heads { get; } = new ();
		public List<AvatarsAssetsData.NailsData> Nails { get; } = new();
		public List<AvatarsAssetsData.PredefinedAvatarData> PredefinedAvatars { get; } = new();
		
		/// <summary>
		/// Uses the first body group's prefab, then the first predefined avatar's prefab, and is
		/// null when both lists are empty. Later entries in either list are never read.
		/// </summary>
		public AvatarHolder AvatarPrefab => BodyGroups.Count > 0 ?
			BodyGroups[0]._avatarPrefab :
			PredefinedAvatars.Count > 0 ? PredefinedAvatars[0]._avatarPrefab : null;

		public AvatarsAssetsData.BodyPieceData[] GroupBodyPieces => BodyGroups.Count > 0
			? BodyGroups[0]._bodyPieces!
			: Array.Empty<AvatarsAssetsData.BodyPieceData>();
		
		public AvatarsAssetsData.HeadData[] GroupHeads => BodyGroups.Count > 0
			? BodyGroups[0]._heads!
			: Array.Empty<AvatarsAssetsData.HeadData>();
		
		public short PrefabIndex { get; set; }
		public BodyParts SumBodyParts { get; set; } = default;
		public ClothesFeatures SumClothesFeatures { get; set; } = default;
		public bool UseBlendShapes { get; set; }
		
		/// <summary>
		/// Sized once to AvatarsConstants.NumBlendShapes. The array reference cannot be replaced,
		/// but the byte values inside it can change.
		/// </summary>
		public byte[] BlendShapes { get; } = new byte[AvatarsConstants.NumBlendShapes];
		
	}
}
