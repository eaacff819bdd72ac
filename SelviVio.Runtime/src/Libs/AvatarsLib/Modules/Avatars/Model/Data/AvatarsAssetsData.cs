/*
 * Defines the serialized avatar content catalogue: prefabs, body groups, clothes, draft and
 * predefined avatars, eyes, haircuts, nails, and material and mesh assets with string keys. Every
 * item shares a prefab, id and role mask through BaseItemData. Renderable items add body parts,
 * billboard parts, blend-shape kinds, colorings, custom colour ranges and material and mesh
 * indices through BaseAvatarItemData. Array fields start empty, and blend-shape buffers start
 * zero-filled, so a freshly built instance holds no null arrays. ClothesMap groups clothing by
 * kind and also acts as an ICollection of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;
using BillboardPart = PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data.BillboardGroupData.Part;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data
{
    [Serializable]
    public class AvatarsAssetsData
    {
        public AvatarHolder[] _avatarPrefabs = Array.Empty<AvatarHolder>();
        public BodyGroupData[] _bodyGroups = Array.Empty<BodyGroupData>();
        public ClothingData[] _clothes = Array.Empty<ClothingData>();
        public DraftAvatarData[] _draftAvatars= Array.Empty<DraftAvatarData>();
        public EyesData[] _eyes= Array.Empty<EyesData>();
        public HaircutData[] _haircuts= Array.Empty<HaircutData>();
        public NailsData[] _nails= Array.Empty<NailsData>();
        public PredefinedAvatarData[] _predefinedAvatars= Array.Empty<PredefinedAvatarData>();
        
        public string[] _materialObjectsKeys = Array.Empty<string>();
        public string[] _meshesObjectsKeys= Array.Empty<string>();
        public MaterialObject[] _materialObjects = Array.Empty<MaterialObject>();
        public MeshesObject[] _meshesObjects = Array.Empty<MeshesObject>();
        
        [Serializable]
        public abstract class BaseItemData
        {
            /// <summary>
            /// Each item names its own prefab. AvatarCustomizationData.AvatarPrefab reads it from
            /// the first body group or the first predefined avatar.
            /// </summary>
            public AvatarHolder _avatarPrefab;
            public int _id;
            public long _playerRolesMask;
        }

        [Serializable]
        public abstract class BaseAvatarItemData : BaseItemData
        {
            public BodyParts _bodyParts= default;
            /// <summary>
            /// The BillboardPart alias stands for BillboardGroupData.Part, the same element type as
            /// AvatarVisualizationData.BillboardParts.
            /// </summary>
            public BillboardPart[] _billboardParts= Array.Empty<BillboardPart>();
            public BlendShapesKind[] _blendShapesKinds = Array.Empty<BlendShapesKind>();
            public MaterialData.ColoringData[] _colorings= Array.Empty<MaterialData.ColoringData>();
            /// <summary>
            /// These four custom arrays hold colorize kinds, default colours and HSV min and max
            /// ranges as separate arrays. _colorings holds the same four kinds of value grouped
            /// into one ColoringData per entry.
            /// </summary>
            public ColorizeKind[] _customColorizeKinds = Array.Empty<ColorizeKind>();
            public Color[] _customDefaultColors= Array.Empty<Color>();
            public Vector3[] _customHsvMaxRanges= Array.Empty<Vector3>();
            public Vector3[] _customHsvMinRanges= Array.Empty<Vector3>();
            public short[] _materialDataIndices= Array.Empty<short>();
            public short[] _meshesDataIndices= Array.Empty<short>();
        }

        [Serializable]
        public class BodyGroupData : BaseItemData
        {
            /// <summary>
            /// AvatarCustomizationData.GroupBodyPieces and GroupHeads return these two arrays from
            /// its first body group.
            /// </summary>
            public BodyPieceData[] _bodyPieces= Array.Empty<BodyPieceData>();
            public HeadData[] _heads= Array.Empty<HeadData>();
        }

        [Serializable]
        public class BodyPieceData : BaseAvatarItemData
        {
            public ClothesFeatures _requiresClothesFeatures = default;
        }

        /// <summary>
        /// Extends DictionaryOfLists keyed by ClothingKind. The ICollection members are explicit,
        /// so they are reachable only through an ICollection&lt;ClothingData&gt; or IEnumerable
        /// reference.
        /// </summary>
        public class ClothesMap : DictionaryOfLists<ClothingKind, ClothingData>, ICollection<ClothingData>
        {
            bool ICollection<ClothingData>.IsReadOnly => throw new NotImplementedException();
            /// <summary>
            /// Counts and enumerates across all kinds together through AllElems, not per kind.
            /// </summary>
            int ICollection<ClothingData>.Count => AllElems.Count;
            /// <summary>
            /// Files each item under its own _clothingKind, so an item whose kind is X lands in the
            /// list for X. A null item is skipped silently.
            /// </summary>
            void ICollection<ClothingData>.Add(ClothingData item)
            {
                if (item != null)
                {
                    Add(item._clothingKind, item);
                }
            }

            bool ICollection<ClothingData>.Contains(ClothingData item) => throw new NotImplementedException();
            void ICollection<ClothingData>.Clear() => ClearAll();
            void ICollection<ClothingData>.CopyTo(ClothingData[] array, int arrayIndex) => throw new NotImplementedException();
            bool ICollection<ClothingData>.Remove(ClothingData item) => throw new NotImplementedException();
            IEnumerator<ClothingData> IEnumerable<ClothingData>.GetEnumerator() => AllElems.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => AllElems.GetEnumerator();
        }
        
        [Serializable]
        public class ClothingData : BaseAvatarItemData
        {
            public ClothingKind _clothingKind = default;
            public ClothesFeatures _clothesFeatures = default;
            /// <summary>
            /// Clothing can both provide features through _clothesFeatures and require them through
            /// _requiresClothesFeatures. BodyPieceData has only the requiring side.
            /// </summary>
            public ClothesFeatures _requiresClothesFeatures = default;
        }

        [Serializable]
        public class DraftAvatarData : BaseItemData
        {
            public short _bodyGroupIndex;
            public byte[] _blendShapes = new byte[AvatarsConstants.NumBlendShapes];
            /// <summary>
            /// Draft avatars refer to pieces, clothes, haircuts and heads by short index rather
            /// than holding the item data, unlike PredefinedAvatarData.
            /// </summary>
            public short[] _bodyPiecesIndices= Array.Empty<short>();
            public short[] _clothesIndices= Array.Empty<short>();
            public short[] _haircutIndices= Array.Empty<short>();
            public short[] _headIndices = Array.Empty<short>();
        }

        [Serializable]
        public class EyesData : BaseAvatarItemData
        {
        }

        [Serializable]
        public class HaircutData : BaseAvatarItemData
        {
        }

        [Serializable]
        public class HeadData : BaseAvatarItemData
        {
            /// <summary>
            /// A zero-filled buffer of AvatarsConstants.NumBlendShapes bytes, the same size as the
            /// buffers in DraftAvatarData, PredefinedAvatarData and AvatarCustomizationData.
            /// </summary>
            public byte[] _blendShapes = new byte[AvatarsConstants.NumBlendShapes];
        }

        [Serializable]
        public class NailsData : BaseAvatarItemData
        {
        }

        [Serializable]
        public class PredefinedAvatarData : BaseAvatarItemData
        {
            public int _category;
            /// <summary>
            /// Kept beside _blendShapes, the same pairing as UseBlendShapes and BlendShapes in
            /// AvatarCustomizationData.
            /// </summary>
            public bool _useBlendShapes;
            public byte[] _blendShapes = new byte[AvatarsConstants.NumBlendShapes];
        }
    }
}
