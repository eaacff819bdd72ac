/*
 * Stores the avatar asset catalogue as a Unity asset in binary form and, once loaded, passes that
 * data to AvatarsModule.ChangeAvatarsAssets.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	[CreateAssetMenu(fileName = "AvatarsAssets.asset", menuName = "selviVio/AvatarsAssets")]
	[PreferBinarySerialization]
	public class AvatarsAssetsObject : BaseContentObject
	{
		public AvatarsAssetsData _data = new AvatarsAssetsData();
		
		public override void HandleLoaded() => AvatarsModule.ChangeAvatarsAssets(_data);
	}
}
