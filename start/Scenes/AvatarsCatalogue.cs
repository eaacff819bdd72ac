using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The avatar catalogue that the content steps load: SelviVio.Runtime/data/avatars.json holds the items
    /// (ids, roles, which materials and meshes each uses, by index); the art behind the material and mesh keys and
    /// the avatar body prefab that every item fits are blank objects; every material has a blank detail mask.
    /// </summary>
    internal static class AvatarsCatalogue
    {
        const int NumLods = 3;
        // The blank detail mask of every material, where the skirmish's paint shows.
        static readonly Texture2D DetailMask = new Texture2D(16, 16) { name = "detailMask" };

        public static AvatarsAssetsObject Load()
        {
            var data = JsonUtility.FromJson<AvatarsAssetsData>(ShippedData.ReadText("avatars.json"));
            var body = (AvatarHolder)Placing.Prefab(typeof(AvatarHolder), "Avatar", holder =>
            {
                var avatar = ((AvatarHolder)holder)._data;
                avatar._transformHead = Placing.Node("Head", holder.transform);
                avatar._transformHand = Placing.Node("Hand", holder.transform);
                avatar._animator.SetBoneTransform(HumanBodyBones.RightHand, avatar._transformHand);
            });
            data._avatarPrefabs = new[] { body };
            foreach (var item in Items(data)) item._avatarPrefab = body;

            data._materialObjects = data._materialObjectsKeys.Select(key =>
            {
                var material = ScriptableObject.CreateInstance<MaterialObject>();
                material.name = key;
                material._data._material = new Material(Shader.Find("Standard")) { name = key };
                material._data._material.SetTexture(ShadersProperties.IdDetailMask, DetailMask);
                return material;
            }).ToArray();
            data._meshesObjects = data._meshesObjectsKeys.Select(key =>
            {
                var meshes = ScriptableObject.CreateInstance<MeshesObject>();
                meshes.name = key;
                meshes._data._numMaterials = 1;
                // Every piece is worn on the body, skinned to it.
                meshes._data._mode = AvatarAnchorMode.Skinned;
                meshes._data._lodes = Enumerable.Range(0, NumLods)
                    .Select(lod => new MeshesData.LodData { _mesh = new Mesh { name = key + "-lod" + lod } }).ToArray();
                return meshes;
            }).ToArray();

            var asset = ScriptableObject.CreateInstance<AvatarsAssetsObject>();
            asset.name = LaterScenes.AvatarsAssetsAddress;
            asset._data = data;
            return asset;
        }

        static IEnumerable<AvatarsAssetsData.BaseItemData> Items(AvatarsAssetsData data)
        {
            return data._bodyGroups.Cast<AvatarsAssetsData.BaseItemData>()
                .Concat(data._bodyGroups.SelectMany(g => g._bodyPieces)).Concat(data._bodyGroups.SelectMany(g => g._heads))
                .Concat(data._clothes).Concat(data._draftAvatars).Concat(data._eyes).Concat(data._haircuts)
                .Concat(data._nails).Concat(data._predefinedAvatars);
        }
    }
}
