/*
 * Drives an AvatarVisualizer from a previewed avatar prefab and a list of parts, and acts as the
 * asset provider that the visualizer reads from. The UpdateIfNeed overloads and UpdateBlendShapes
 * store the inputs. ProcessPreview then builds the visualization data and passes it to the
 * visualizer along with this component. Each ready part owns a block of IndexStep short indices
 * starting at IndexOffset, and the provider methods decode an index back to a part and a material
 * slot. IndexOffset moves by one block whenever material CRCs or mesh objects change, so the
 * indices handed out differ from the previous ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Interfaces;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components
{
    [RequireComponent(typeof(AvatarVisualizer))]
    public class AvatarPreview : AutoSetOnValidateMonoBehaviour, IAvatarsAssetsProvider
    {
        /// <summary>
        /// Width of each part's index block. A part's meshes use the first index of its block, and
        /// its materials use the slots counted from that index.
        /// </summary>
        private const short IndexStep = 32;

        [SerializeField]
        [AutoSet]
        [HideInInspector]
        private AvatarVisualizer _avatarVisualizer = null;

        /// <summary>
        /// ResetPreview replaces this object as a whole, which drops the avatar and parts and
        /// returns IndexOffset to 0.
        /// </summary>
        private AvatarPreviewData PreviewData { get; set; } = new AvatarPreviewData();

        private AvatarVisualizationData Visualization { get; } = new AvatarVisualizationData();
        /// <summary>
        /// Holds one CRC per material, taken from the last parts update and compared against the
        /// next one.
        /// </summary>
        private int[] _lastMaterialsCrc = Array.Empty<int>();

        /// <summary>
        /// Holds the mesh objects from the last parts update, compared element by element against
        /// the next one.
        /// </summary>
        private MeshesObject[] _lastMeshesObjects = Array.Empty<MeshesObject>();

        AvatarHolder IAvatarsAssetsProvider.GetAvatarPrefab(short index)
        {
            // The index is ignored, so every call returns the current preview avatar.
            return PreviewData.Avatar;
        }

        MaterialData IAvatarsAssetsProvider.GetMaterialData(short index)
        {
            // The slot uses index % 32, not index - offset, so both agree only while IndexOffset
            // stays a multiple of IndexStep; it grows by 32 and goes back to 0 before indices leave
            // the short range.
            return PreviewData.ReadyParts[GetPartIndex(index, PreviewData)]._materialData[index % IndexStep];
        }

        MeshesData IAvatarsAssetsProvider.GetMeshesData(short index)
        {
            // Every index in a part's block maps to that part's single meshes data.
            return PreviewData.ReadyParts[GetPartIndex(index, PreviewData)]._meshesObject._data;
        }

        public void ProcessPreview(int lod, Color[] previewColors = null)
        {
            // Nothing is built or sent until an avatar and at least one ready part are both set.
            if (PreviewData.Avatar != null && PreviewData.ReadyParts.Count > 0)
            {
                UpdateVisualization(previewColors);

                _avatarVisualizer.UpdateVisualization(Visualization, this);
                _avatarVisualizer.UpdateLod((AvatarLodState) lod);
            }
        }

        public void ResetPreview()
        {
            // The CRC and mesh caches and Visualization are kept, so a later parts update moves
            // IndexOffset only if the parts differ from those seen before the reset.
            PreviewData = new AvatarPreviewData();
        }

        public void UpdateBlendShapes(byte[] blendShapes)
        {
            Visualization.BlendShapes = blendShapes;
        }

        public void UpdateIfNeed(AvatarHolder avatar)
        {
            if (PreviewData.Avatar != avatar)
            {
                PreviewData.Avatar = avatar;
                ++Visualization.PrefabIndex;
            }
        }

        public void UpdateIfNeed(List<PartData> parts)
        {
            // Materials and meshes are taken from all given parts, but only ready parts get index
            // blocks.
            List<MaterialData> materialData = PartData.GetMaterialData(parts).ToList();
            List<MeshesObject> meshesObjects = PartData.GetMeshesObject(parts).ToList();
            List<PartData> readyParts = parts.Where(PartData.FuncIsReady).ToList();
            bool wasUpdated = false;

            // Both calls run, so both caches are refreshed even when the first one already flagged
            // a change.
            UpdateIfNeed(materialData, m => m._material.ComputeCRC(), ref _lastMaterialsCrc, ref wasUpdated);
            UpdateIfNeed(meshesObjects, m => m, ref _lastMeshesObjects, ref wasUpdated);

            PreviewData.ReadyParts = readyParts;
            PreviewData.IndexOffset += wasUpdated ? IndexStep : 0;
            // Example with three ready parts: the reset happens once IndexOffset + 96 exceeds
            // 32768, which keeps the highest index, IndexOffset + 2*32 + 31, at or below 32767.
            if (PreviewData.IndexOffset + readyParts.Count * IndexStep > short.MaxValue + 1)
            {
                PreviewData.IndexOffset = 0;
            }
        }

        private static short GetPartIndex(short index, AvatarPreviewData previewData)
        {
            // Example: with IndexOffset 64, index 98 gives (98 - 64) / 32 = part 1, and
            // GetMaterialData reads slot 98 % 32 = 2.
            return (short)((index - previewData.IndexOffset) / IndexStep);
        }

        private static void UpdateIfNeed<T0, T1>(IReadOnlyList<T0> objects, Func<T0, T1> funcLast, ref T1[] lasts, ref bool wasUpdated)
        {
            // A change in count counts as an update on its own, and slots added by the resize hold
            // default values until the loop fills them.
            if (objects.Count != lasts.Length)
            {
                Array.Resize(ref lasts, objects.Count);
                wasUpdated = true;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                T1 lastValue = funcLast(objects[i]);
                wasUpdated |= !EqualityComparer<T1>.Default.Equals(lasts[i], lastValue);
                lasts[i] = lastValue;
            }
        }

        private void UpdateVisualization(IReadOnlyList<Color> previewColors)
        {
            int readyPartsCount = PreviewData.ReadyParts.Count;
            Visualization.OwnColors.Clear();
            Visualization.MaterialDataIndices.Clear();
            Visualization.MeshesDataIndices.Clear();
            Visualization.UseOwnMaterials.Clear();

            for (int i = 0; i < readyPartsCount; ++i)
            {
                int indexOffset = PreviewData.IndexOffset + i * IndexStep;
                PartData part = PreviewData.ReadyParts[i];

                for (int f = 0; f < part._materialData.Length; ++f)
                {
                    // previewColors is a flat list of three colors per material, ordered as
                    // materials are visited across all ready parts, so this is the first entry for
                    // the current material.
                    int ownColorIndex = Visualization.MaterialDataIndices.Count * 3;
                    Color[] colors = PoolArrays<Color>.Get(3);
                    MaterialData material = part._materialData[f];
                    bool useOwnMaterial = false;

                    for (int j = 0; j < 3; j++)
                    {
                        Color defaultColor = material._coloring._defaultColors[j];
                        int colorIndex = ownColorIndex + j;
                        // A preview color replaces the default only when it is present and
                        // different. A single replaced channel makes the whole material use its
                        // own colors.
                        if (previewColors != null && previewColors.Count > colorIndex && previewColors[colorIndex] != defaultColor)
                        {
                            defaultColor = previewColors[colorIndex];
                            useOwnMaterial = true;
                        }

                        colors[j] = defaultColor;
                    }

                    if (useOwnMaterial)
                    {
                        // OwnColors gets three entries only for flagged materials, so its
                        // positions do not line up with MaterialDataIndices.
                        Visualization.OwnColors.AddRange(colors);
                    }

                    PoolArrays<Color>.Release(colors, false);


                    // Slot f must stay below IndexStep for the index to decode back to this part.
                    Visualization.MaterialDataIndices.Add((short)(indexOffset + f));
                    Visualization.UseOwnMaterials.Add(useOwnMaterial);
                }

                Visualization.MeshesDataIndices.Add((short)indexOffset);
            }
        }

        /// <summary>
        /// Holds the avatar, index base and ready parts that both UpdateVisualization and the
        /// provider methods read, so indices are built and decoded against the same IndexOffset and
        /// ReadyParts.
        /// </summary>
        private class AvatarPreviewData
        {
            public AvatarHolder Avatar { get; set; }
            public int IndexOffset { get; set; }
            public List<PartData> ReadyParts { get; set; } = new List<PartData>();
        }
    }
}
