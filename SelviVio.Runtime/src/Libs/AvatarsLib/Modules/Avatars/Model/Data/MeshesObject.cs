/*
 * Wraps one MeshesData as a Unity asset kept in binary serialization form.
 */
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
	[CreateAssetMenu(fileName = "MeshesObject.asset", menuName = "selviVio/Meshes", order = 0)]
	[PreferBinarySerialization]
	public class MeshesObject : ScriptableObject
	{
		public MeshesData _data = new MeshesData();
	}
}
