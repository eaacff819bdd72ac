/*
 * Lookups by short index for an avatar prefab holder, material data and meshes data; the result
 * for an index out of range is left to the implementer.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Interfaces {

    public interface IAvatarsAssetsProvider {
        AvatarHolder GetAvatarPrefab(short index);

        MaterialData GetMaterialData(short index);

        MeshesData GetMeshesData(short index);
    }
}
