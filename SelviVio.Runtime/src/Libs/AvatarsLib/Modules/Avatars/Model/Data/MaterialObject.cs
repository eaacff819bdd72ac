/*
 * Wraps one MaterialData as a Unity asset kept in binary serialization form.
 */
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	[CreateAssetMenu(fileName = "MaterialObject.asset", menuName = "selviVio/Materials", order = 0)]
	[PreferBinarySerialization]
	public class MaterialObject : ScriptableObject
	{
		public MaterialData _data = new MaterialData();
	}
}
