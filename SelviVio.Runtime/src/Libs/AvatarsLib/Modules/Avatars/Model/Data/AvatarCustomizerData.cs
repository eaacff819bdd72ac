/*
 * Holds an asset catalogue beside per-kind lists of items offered to a customizer, plus a role
 * mask. The lists are get-only and start empty, so they are filled in place, while AvatarsAssets
 * and PlayerRolesMask are assigned whole.
 */
using System.Collections.Generic;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	public class AvatarCustomizerData
	{
		public AvatarsAssetsData AvatarsAssets { get; set; }
		public List<AvatarsAssetsData.BodyPieceData> AvailableBodyPieces { get; } = new List<AvatarsAssetsData.BodyPieceData>();
		public AvatarsAssetsData.ClothesMap AvailableClothes { get; } = new AvatarsAssetsData.ClothesMap();
		public List<AvatarsAssetsData.DraftAvatarData> AvailableDraftAvatars { get; } = new List<AvatarsAssetsData.DraftAvatarData>();
		public List<AvatarsAssetsData.EyesData> AvailableEyes { get; } = new List<AvatarsAssetsData.EyesData>();
		public List<AvatarsAssetsData.HaircutData> AvailableHaircuts { get; } = new List<AvatarsAssetsData.HaircutData>();
		public List<AvatarsAssetsData.HeadData> AvailableHeads { get; } = new ();
		public List<AvatarsAssetsData.NailsData> AvailableNails { get; } = new List<AvatarsAssetsData.NailsData>();
		public List<AvatarsAssetsData.PredefinedAvatarData> AvailablePredefinedAvatars { get; } = new List<AvatarsAssetsData.PredefinedAvatarData>();
		/// <summary>
		/// A 64-bit mask, the same width as _playerRolesMask on every asset item.
		/// </summary>
		public long PlayerRolesMask { get; set; }
	}
}
