using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data
{
    /// <summary>
    /// One previewed part: a meshes object and the materials laid on it, in the mesh's material
    /// order.
    /// </summary>
    [Serializable]
    public class PartData
    {
        public MaterialData[] _materialData = Array.Empty<MaterialData>();

        public MeshesObject _meshesObject;

        /// <summary>
        /// A part is ready once its meshes object is set and it carries exactly the number of
        /// materials the mesh expects, each with a material.
        /// </summary>
        public static readonly Func<PartData, bool> FuncIsReady = p => p != null && p._meshesObject != null
            && p._materialData.Length == p._meshesObject._data._numMaterials
            && p._materialData.All(m => m != null && m._material != null);

        /// <summary>
        /// Materials of the ready parts only, in part order.
        /// </summary>
        public static IEnumerable<MaterialData> GetMaterialData(IEnumerable<PartData> parts)
        {
            return parts.Where(FuncIsReady).SelectMany(p => p._materialData);
        }

        /// <summary>
        /// Meshes objects of the ready parts only, in part order.
        /// </summary>
        public static IEnumerable<MeshesObject> GetMeshesObject(IEnumerable<PartData> parts)
        {
            return parts.Where(FuncIsReady).Select(p => p._meshesObject);
        }
    }
}
